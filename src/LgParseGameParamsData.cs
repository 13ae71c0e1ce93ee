/*
 * Turns downloaded records with "Key" and "Value" fields into one static key-to-string table and
 * reads typed values from it. OnPostInit builds the table once an Init method of LgParseData has
 * run, so every static getter needs that first. Because the table is static, the most recently
 * initialized instance replaces earlier data.
 */
using UnityEngine;
using System;
using System.Collections;
using EvbeNia.Parse;
using EvbeNia.LGJSONNODES;
using EvbeNia;


public class LgParseGameParamsData :  LgParseData
{
	private static HashNode GameParamHash;

	public LgParseGameParamsData(string className) : base (className)
	{
	}
	
	protected override void OnPostInit()
	{
		//put into hashnode				
		Hashtable tmpHash = new Hashtable();
		for(int i=0; i<this.GetElementCount(); i++)
		{
			ParseHash tmpParam = this.GetElement(i);
			// Null elements are skipped; Hashtable.Add throws ArgumentException if two records
			// share a Key.
			if (tmpParam != null)
			{
				tmpHash.Add(tmpParam.GetValue<string>("Key"), tmpParam.GetValue<string>("Value"));													
			}			
		}
		
		GameParamHash = SimpleNode.Create<HashNode>(tmpHash, null, "root");
	}
	
	public static int GetIndexedIntValue(string key, int index)
	{
		string indexedString = GetStringValue(key);
		// Values hold dash-separated lists: "3-7-12" with index 1 yields 7, and an index past the
		// last part throws IndexOutOfRangeException.
		string[] splitString = indexedString.Split(	new Char[] {'-'} );
		return int.Parse(splitString[index]);
	}
	
	public static float GetIndexedFloatValue(string key, int index)
	{
		string indexedString = GetStringValue(key);
		// Same split for floats: "0.5-1.25" with index 1 yields 1.25.
		string[] splitString = indexedString.Split(	new Char[] {'-'} );
		// float.Parse uses the invariant culture, so the decimal separator is always a dot.
		return float.Parse(splitString[index], System.Globalization.CultureInfo.InvariantCulture);
	}
	
	public static string GetStringValue(string key)
	{
		return GameParamHash.GetValue<string>(key);
	}
	
	public static int GetIntValue(string key)
	{
		return GameParamHash.GetValue<int>(key);
	}
	
	public static float GetFloatValue(string key)
	{
		return GameParamHash.GetValue<float>(key);
	}
		
	public static double GetDoubleValue(string key)
	{
		return GameParamHash.GetValue<double>(key);
	}	
	
	public static bool GetBoolValue(string key)
	{
		return GameParamHash.GetValue<bool>(key);
	}
}
