/*
 * String key/value store whose typed setters and getters convert through string concatenation and
 * Parse. GetParam stores the default when a key is missing. Serialize writes key==value~~ pairs
 * and Deserialize reads them back. keyList caches the key order for access by index.
 */
using UnityEngine;

using System.Collections.Generic;

namespace EvbeNia
{
	public class LgParamsArray : LgBaseClass {

		Dictionary< string, string > ParamsDictionary = new Dictionary<string, string>();
		private List<string> keyList;

		public LgParamsArray() {

		}

		public int GetCount()
		{
			return ParamsDictionary.Count;
		}

		/// <summary>
		/// The list is built from the dictionary's key order on first use. It is reset only when
		/// SetParam adds a new key, so changing a value keeps the cached order.
		/// </summary>
		public string GetParamName(int index)
		{
			if(keyList == null){
				keyList = new List<string>(ParamsDictionary.Keys);
			}

			DebugAssert(index < keyList.Count, "requested out of bounds key index");

			return keyList[index];
		}

		public void SetParam(string name, string value) 
		{
			if(ParamsDictionary.ContainsKey(name))
			{
				ParamsDictionary[name] = value;
			}else{
				ParamsDictionary.Add( name, value );
				keyList = null;
			}
		}
		public void SetParamInt(string name, int value) {
			SetParam( name, ""+value );
		}
		public void SetParamBool(string name, bool value) {
			SetParam( name, ""+value );
		}
		public void SetParamFloat(string name, float value) {
            SetParam(name, "" + value);
        }
		public void SetParamDouble(string name, double value) {
			SetParam( name, ""+value );
		}

		/// <summary>
		/// A missing key is stored with the default, so afterwards IsParam returns true and
		/// GetCount grows by one.
		/// </summary>
		public string GetParam(string name, string defaultVal) {

			string retval = defaultVal;
			if (!ParamsDictionary.TryGetValue(name, out retval)) {
				SetParam( name, defaultVal );
				retval = defaultVal;
			}

			return retval;
		}
		/// <summary>
		/// Parses whatever string is stored, so a value set as text that is not a number throws a
		/// FormatException.
		/// </summary>
		public int GetParamInt(string name, int defaultVal) {
			return int.Parse( GetParam( name, ""+defaultVal ) );
		}
		public bool GetParamBool(string name, bool defaultVal) {
			return bool.Parse( GetParam( name, ""+defaultVal ) );
		}
		public float GetParamFloat(string name, float defaultVal) {
			return float.Parse( GetParam( name, ""+defaultVal ) );
		}
		public double GetParamDouble(string name, double defaultVal) {
			return double.Parse( GetParam( name, ""+defaultVal ) );
		}

		public bool IsParam(string paramName) {
			return ParamsDictionary.ContainsKey( paramName );
		}

		/// <summary>
		/// For example, a=1 and b=true produce "a==1~~b==True~~". Keys or values containing "==" or
		/// "~~" do not split back the same way.
		/// </summary>
		public string Serialize() {

			string theString = string.Empty;

			foreach ( KeyValuePair<string, string> kvp in ParamsDictionary ) {
				theString += kvp.Key + "==" + kvp.Value + "~~";
			}

			return theString;
		}

		/// <summary>
		/// Merges into the existing entries without clearing them first. Empty pieces are dropped,
		/// so "a==~~" gives key a with an empty value. "x==y==z" has three parts, so key x is
		/// stored with an empty value.
		/// </summary>
		public void Deserialize( string sourceString ) {

			string[] fields = sourceString.Split( new string[]{"~~"}, System.StringSplitOptions.RemoveEmptyEntries );
			if( fields != null ) {
				
				for( int i = 0; i < fields.Length; i++ ) {

					string[] kvp = fields[i].Split( new string[]{"=="}, System.StringSplitOptions.RemoveEmptyEntries );
					if( kvp.Length == 2 ) {
						SetParam( kvp[0], kvp[1] );
					} else {
						SetParam( kvp[0], string.Empty );
					}
					
				}
			}
		}
    }
}
