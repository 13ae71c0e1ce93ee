using System.Collections;
using UnityEngine;
using EvbeNia;
using EvbeNia.LGJSONNODES;

namespace EvbeNia.Parse
{
	/// <summary>
	/// The bundle of every Parse class the game reads at launch, as one serialized class: Base64
	/// of {"results":[...]}, from the server's custom parameter "SerializedData" or the shipped
	/// file of that name. Each record holds one class's data for one game version:
	/// {"objectId": unique id, "ClassName": name, "GameVersion": version, "results": [the class's
	/// records]}.
	/// </summary>
	public class LgParseSerializedClassData : LgParseData
	{
		public const string CLASS_NAME_KEY = "ClassName";
		public const string GAME_VERSION_KEY = "GameVersion";
		public const string RESULTS_KEY = "results";

		public LgParseSerializedClassData(string classname) : base(classname)
		{
		}

		/// <summary>
		/// Reads the shipped copy of the bundle: a text resource (Resources/<name>.txt) holding the
		/// same Base64 text the server sends. Empty when there is no such file.
		/// </summary>
		public static string ReadParseData64FromFile(string name)
		{
			TextAsset textAsset = Resources.Load(name, typeof(TextAsset)) as TextAsset;
			if (textAsset == null)
			{
				DebugLogWarning("No shipped serialized data at: " + name);
				return string.Empty;
			}
			return textAsset.text.Trim();
		}

		/// <summary>
		/// One class's data for one game version, as its own serialized class (Base64 of
		/// {"results":[...]}), ready for that class's InitFromString64. Empty when the bundle has no
		/// record for that class and version.
		/// </summary>
		public string GetSerializedClass64(string className, string gameVersion)
		{
			for (int i = 0; i < GetElementCount(); i++)
			{
				ParseHash record = GetElement(i);
				if (record.TryGetValue<string>(CLASS_NAME_KEY, string.Empty) == className &&
					record.TryGetValue<string>(GAME_VERSION_KEY, string.Empty) == gameVersion)
				{
					Hashtable classData = new Hashtable();
					classData.Add(RESULTS_KEY, record.hash[RESULTS_KEY]);
					return SimpleNode.EncodeTo64(JSON.JsonEncode(classData));
				}
			}
			DebugLogWarning("No serialized data for class " + className + " and game version " + gameVersion + " in " + GetClassname());
			return string.Empty;
		}
	}
}
