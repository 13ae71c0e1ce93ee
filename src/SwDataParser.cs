using System.Collections;

using UnityEngine;
using EvbeNia;
using EvbeNia.FileIO;

/// <summary>
/// Single-instance JSON loader. Constructing a second one trips the debug assert and replaces
/// onlyInstance.
/// </summary>
public class SwDataParser
{
	// Data
	public static SwDataParser onlyInstance;
	private LgTxtFileReader fileReader;

	public SwDataParser()
	{
		LgCore.DebugAssert (onlyInstance == null, "Multiple SwDataParser instances not supported!");
		onlyInstance = this;
		fileReader = new LgTxtFileReader ();
	}

	/// <summary>
	/// Use only for files whose top-level JSON value is an object. An array root fails the assert,
	/// and then the cast throws.
	/// </summary>
	public Hashtable GetGameDataTable(string filename)
	{
		object rawGameData = JSON.JsonDecode (fileReader.ReadFile(filename));

		// Check if this decoded data is in the correct form for what function was called
		LgCore.DebugAssert(rawGameData.GetType() == typeof(Hashtable), 
		                   "First JSON element must be a Hashtable! If ArrayList, use GetGameDataArray!");

		ResultLogger.logObject (rawGameData);
		return (Hashtable)rawGameData;
	}

	/// <summary>
	/// Counterpart of GetGameDataTable, for files whose top-level JSON value is an array.
	/// </summary>
	public ArrayList GetGameDataArray(string filename)
	{
		object rawGameData = JSON.JsonDecode (fileReader.ReadFile(filename));
		
		// Check if this decoded data is in the correct form for what function was called
		LgCore.DebugAssert(rawGameData.GetType() == typeof(ArrayList), 
		                   "First JSON element must be an ArrayList! If Hashtable, use GetGameDataTable!");

		ResultLogger.logObject (rawGameData);

		return (ArrayList)rawGameData;
	}

	public void PrintGameData(string filename)
	{
        object rawGameData = JSON.JsonDecode (fileReader.ReadFile(filename));
		
		// This function is just for seeing what data looks like.
		ResultLogger.logObject (rawGameData);
	}
}
