/*
 * Loads a Parse class's records from base64-encoded JSON whose "results" array holds objects keyed
 * by "objectId". It can cache that base64 text in PlayerPrefs under the class name plus
 * "_local_copy". InitFromString64, or InitFromJson, which funnels into it, must run before any
 * element lookup: it fills both the ordered array and the objectId dictionary, then calls the
 * OnPostInit hook for subclasses. ParseDownloadDataState is a one-shot FSM state that waits for
 * the Parse API to be idle, sends one query and leaves, and the result arrives later through its
 * callback.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;
using EvbeNia;
using EvbeNia.LGJSONNODES;
using EvbeNia.FsmManagement;

namespace EvbeNia.Parse
{
	public class LgParseData : LgBaseClass
	{
		/// <summary>
		/// Null until an Init method runs; the count and element getters assert on that.
		/// </summary>
		protected NodeArrayNode<ParseHash> paramsArray;
		/// <summary>
		/// Built from paramsArray in the same order; the lookups below throw KeyNotFoundException
		/// for an unknown objectId.
		/// </summary>
		Dictionary<string, ParseHash> itemsById;

		string classname;
		public LgParseData(string classname)
		{
			this.classname = classname;
		}

		public string GetClassname() {
			return classname;
		}

		public ParseHash GetElement(int element)
		{
			LgBaseClass.DebugAssert(this.paramsArray != null, "Params havent finished downloading: " + this.classname);
			return this.paramsArray [element];
		}

		public T GetElementAs<T>(int element) where T : SimpleNode, new()
		{
			// Wraps the element's raw JSON in a new node of type T rooted at "root", giving
			// callers a typed view of that record.
			return SimpleNode.Create<T>(GetElement(element).json, null, "root");
		}

		public int GetElementCount()
		{
			LgBaseClass.DebugAssert(this.paramsArray != null, "Params havent finished downloading: " + this.classname);
			return this.paramsArray.Count();
		}

		/// <summary>
		/// Key under which InitFromString64 reads and writes the cached base64 text; a classname of
		/// "Items" gives "Items_local_copy".
		/// </summary>
		public string GetPrefName()
		{
			return this.classname + "_local_copy";
		}

		public class ResultsHash : HashNode
		{
			public NodeArrayNode<ParseHash> Results {get{return GetChild<NodeArrayNode<ParseHash>>("results");} }
		}

		// if bTryLoadFirst is set and the version wasn't upgraded, the previously saved string (saved to pref) is used if there is one
		// if bSavePref is set, the resulting string is saved to pref
		public void InitFromString64(string serialized64,
			bool bTryLoadFirst, bool bSavePref, bool bUpgradedVersion = false)
		{
			object json = null;

			string prefName = GetPrefName();
			
			// A saved copy replaces the passed string only when loading first is requested and no
			// upgrade is flagged; with bUpgradedVersion true the passed string is used and, if
			// bSavePref is set, overwrites the old copy.
			if(bTryLoadFirst && ! bUpgradedVersion)
			{
				if(PlayerPrefs.HasKey(prefName))
				{
					DebugLog("Reading locally saved data for: "+classname);
					serialized64 = PlayerPrefs.GetString(prefName);	
				}
				else
				{
					DebugLog("No local data saved for: "+classname);
				}			
			}

			// Runs after the load step, so with both flags set a cached string is written back
			// unchanged.
			if(bSavePref)
			{
				DebugLog("Saving local copy: "+classname);
				PlayerPrefs.SetString(prefName, serialized64);
			}

			string jsonString = SimpleNode.DecodeFrom64(serialized64);
		
			json = JSON.JsonDecode(jsonString);				
		
			ResultsHash resultsHash = SimpleNode.Create<ResultsHash>(json, null, "root");
						
			this.paramsArray = resultsHash.Results;
			// An empty results array only triggers the assertion; initialization goes on with zero
			// elements.
			DebugAssert(this.paramsArray.Count() > 0, "no data for "+ this.classname);		
			DebugLog(this.classname+" Loaded: " + resultsHash.Results.DebugPrint(true));

			itemsById = new Dictionary<string, ParseHash>();
			for (int i = 0; i < this.paramsArray.Count(); i++)
			{
				// Dictionary.Add throws ArgumentException if two records share an objectId.
				itemsById.Add (this.paramsArray [i].objectId, this.paramsArray [i]);
			}

			// Called last so overrides see both paramsArray and itemsById filled.
			OnPostInit();
		}
		
		public void InitFromJson(object json, bool bSavePref)
		{
			DebugAssert(json != null, "invalid json provided");
			// Re-encodes the object to JSON text and then base64 so it takes the same path, and is
			// stored in PlayerPrefs in the same format, as downloaded data.
			string jsonStr64 =  SimpleNode.EncodeTo64(JSON.JsonEncode(json));
			// Load-first is off, so the given JSON is used even if a cached copy exists.
			InitFromString64(jsonStr64, false, bSavePref);
		}

		protected virtual void OnPostInit()
		{

		}

		public void DeleteLocalSerialized()
		{
			PlayerPrefs.DeleteKey(GetPrefName());
		}

		public EvbeNia.LGJSONNODES.HashNode GetById(string objectId)
		{
			return itemsById[objectId];
		}

		public T GetByIdAs<T>(string objectId) where T : SimpleNode, new()
		{
			return SimpleNode.Create<T>(itemsById[objectId].json, null, "root");
		}
	}

	public class ParseHash : HashNode
	{
		/// <summary>
		/// Read from each record's "objectId" field; InitFromString64 uses it as the dictionary
		/// key.
		/// </summary>
		public string objectId {get{return GetValue<string>("objectId");}}
	}
	public class ParseFileHash : ParseHash
	{
		public string url {get{return GetValue<string>("url");}}
	}

	public class ParseDownloadDataState : LgFsmState
	{
		string classname;
		string where;		
		int limit;
		/// <summary>
		/// Cleared by ResultCallback after its first invocation.
		/// </summary>
		Action<bool, string, object> HandleResult;
		
		public ParseDownloadDataState(LgFsm parent, string classname, string where, int limit, Action<bool, string, object> handleResult) : base(parent) 
		{
			this.classname = classname;
			this.where = where;
			this.limit = limit;
			this.HandleResult = handleResult;
		}
		
		/// <summary>
		/// Polled on each update; while the API is available but busy, neither branch runs and the
		/// check repeats on the next update.
		/// </summary>
		public override void DoUpdate()
		{
			// An unavailable API fails the request at once and the state is dropped.
			if(!LgParseManager.GetApi().IsAvailable())
			{
				ResultCallback(false, "LgParseManager.GetApi().IsAvailable() is false.", null);
				SwapState(null);
				return;
			}
			
			// wait till it is done 
			if(!LgParseManager.GetApi().IsBusy())
			{
				// do the query
				LgParseManager.GetApi().Query( classname, where, limit, ResultCallback );					
				// The state leaves right after sending; the answer arrives later through
				// ResultCallback, passed to Query above.
				SwapState(null);	
				return;
			}			
		}

		public void ResultCallback(bool bSuccess, string error, object result)
		{
			if(this.HandleResult != null)
			{
				this.HandleResult(bSuccess, error, result); 
			}
			// Later calls to ResultCallback no longer reach the handler, so it runs at most once.
			this.HandleResult = null;
		}
	}

} // end of EvbeNia.Parse namspace
