/*
 * Reads and writes named fields of one object (an "instance") inside a named branch of the JSON
 * tree held by LgRuntimeVars. Every Get, Set, GetArray or Name access must sit between Start and
 * Stop. Start asserts that no other session is open, records the caller, and changes the selected
 * instance only when the requested one differs from the current one. An instance is addressed by
 * index when InstanceIndex is in use, and otherwise by name. Each constructed accessor is kept in
 * a static list so that debugGetFirstOpenAccessor can report one that was started and not stopped.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Reflection;
using System;

using EvbeNia.LGJSON;

namespace EvbeNia.DataManagement
{
	public class LgRuntimeAccessor : LgBaseClass
	{
		/// <summary>
		/// Filled with GetCaller() on Start and emptied on Stop; it is only used in assert messages
		/// and debug info.
		/// </summary>
		string startedInstanceName; //name of the wrapper that we started with
		bool StartedInstance;

		string InstanceName;
		int InstanceIndex;
		string BranchName;

		/// <summary>
		/// Single-entry cache for GetArray, keyed by array name only. ClearCurrentInstance empties
		/// the name so that a wrapper from the previous instance is never returned.
		/// </summary>
		object PreviousArray;
		string PrevioudArrayName;

		/// <summary>
		/// Shared by every accessor. It is created lazily by the first constructor and read by
		/// debugGetFirstOpenAccessor.
		/// </summary>
		private static List<LgRuntimeAccessor> accessorList;

		/// <summary>
		/// Registers the branch with LgRuntimeVars and adds this accessor to the static list. No
		/// instance is selected yet: InstanceName starts null and InstanceIndex starts at 0.
		/// </summary>
		public LgRuntimeAccessor(string branchName)
		{
			this.BranchName = branchName;
			this.PrevioudArrayName = string.Empty;
			
			LgRuntimeVars.AddBranch(BranchName);
			StartedInstance = false;
			startedInstanceName = string.Empty;

			if(accessorList == null){
				accessorList = new List<LgRuntimeAccessor>();
			}

			if(!accessorList.Contains(this)){
				accessorList.Add(this);
			}
		}

		/// <summary>
		/// Returns info for the first accessor in creation order whose StartedInstance flag is set.
		/// It returns null when none is open or no accessor was ever built.
		/// </summary>
		public static LgRuntimeDebugAccessorInfo debugGetFirstOpenAccessor(){

			LgRuntimeDebugAccessorInfo info = null;

			if(accessorList != null){

				foreach(LgRuntimeAccessor accessor in accessorList){
					if(accessor.StartedInstance){
						info = new LgRuntimeDebugAccessorInfo(accessor.InstanceName, accessor.startedInstanceName, accessor.InstanceIndex.ToString(), accessor.BranchName);
						break;
					}
				}
			}

			return info;
		}
		
		public void AddSelfToTree()
		{
			LgRuntimeVars.AddBranch(BranchName);
		}

		public void RemoveSelfFromTree()
		{
			LgRuntimeVars.RemoveBranchFromTree(BranchName);
		}

		public string MyBranch{ get{ return BranchName; } }

		/// <summary>
		/// If the name equals the current InstanceName, SetInstance is skipped, so the current
		/// index and the cached array stay as they were.
		/// </summary>
		internal void Start(string param_instanceName)
		{
			DebugAssert(!StartedInstance, startedInstanceName + " is already operating on another instance '" + InstanceName + "'. Call Stop() before operating on another instance");
			StartedInstance = true;
			this.startedInstanceName = GetCaller();
			
			if(param_instanceName != this.InstanceName)
			{
				SetInstance(param_instanceName);
			}
		}
		internal void Start(int param_instanceIndex)
		{
			DebugAssert(!StartedInstance, startedInstanceName + " is already operating on another instance at index " + InstanceIndex.ToString() + ". Call Stop() before operating on another instance");
			StartedInstance = true;
			this.startedInstanceName = GetCaller();

			if(param_instanceIndex != this.InstanceIndex)
			{
				SetInstance(param_instanceIndex);
			}
		}

		internal void Stop()
		{
			DebugAssert(StartedInstance, GetCaller() + " calling Stop without starting an instance! You must start an instance before calling Stop!");
			StartedInstance = false;
			startedInstanceName = string.Empty;
		}

		/// <summary>
		/// The index path is used only when InstanceIndex lies within 0..count-1; otherwise the
		/// lookup goes by name. A failed lookup yields defaultValue. With neither an index nor a
		/// name, it warns and also returns defaultValue.
		/// </summary>
		internal T1 Get<T1>(string varToGet, T1 defaultValue)
		{
			DebugAssert(StartedInstance == true, "You didnt call start first.");

			T1 arVal = defaultValue;

			if(InstanceIndex >= 0 && InstanceIndex < LgRuntimeVars.Branch_ObjectCount(BranchName)){

				if(!LgRuntimeVars.Branch_TryGetFieldByIndex(BranchName, varToGet, InstanceIndex, ref arVal)){
					arVal = defaultValue;
				}

			} else if(InstanceName != string.Empty) {

				if(!LgRuntimeVars.Branch_TryGetFieldByName(BranchName, varToGet, InstanceName, ref arVal)){
					arVal = defaultValue;
				}
					
			} else {
				DebugLogWarning("Unable to get " + varToGet + ". Most likely due to the instance not being set properly!");
			}

			return arVal;
		}

		/// <summary>
		/// Returns the cached wrapper when the same array name is asked for again. A repeated name
		/// must use the same T, because the cached object is cast. Otherwise it scans the instance
		/// node's keys; the loop does not break, so the last matching key wins. If no key matches,
		/// it builds an array of initialCapacity default values and attaches it to the node under
		/// arrayToGet.
		/// </summary>
		internal LgRuntimeArray<T> GetArray<T>(string arrayToGet, T defaultValues, int initialCapacity)
		{
			DebugAssert(StartedInstance == true, "You didnt call start first.");

			if(PrevioudArrayName == arrayToGet){
				return (LgRuntimeArray<T>)PreviousArray;
			}

			JSONObject jNode = null;

			if(InstanceIndex >= 0)
			{
				jNode = LgRuntimeVars.Branch_GetJsonNodeByIndex(BranchName, InstanceIndex);
			} 
			else if(InstanceName != string.Empty)
			{
				jNode = LgRuntimeVars.Branch_GetJsonNodeByName(BranchName, InstanceName);
			}
			DebugAssert(jNode != null, "Holy crap! Could not find ourselves inside the json tree when trying to get an array!");

			JSONObject jArray = null;
			
			for (int i = 0; i < jNode.keys.Count; i++)
			{
				if (jNode.keys[i].ToString() == arrayToGet)
				{
					jArray = (JSONObject)jNode.list[i];
				}
			}
			
			LgRuntimeArray<T> retArray = null;
			
			if(jArray != null){
				retArray = new LgRuntimeArray<T>(jArray, defaultValues);
			}
			else{
				//Create array with size of initialCapacity
				retArray = new LgRuntimeArray<T>(initialCapacity, this.InstanceName, this.BranchName, defaultValues);
				jNode.SetField(arrayToGet, retArray.Me);
			}
			
			PreviousArray = (object)retArray;
			PrevioudArrayName = arrayToGet;
			
			return retArray;
		}

		/// <summary>
		/// Unlike Get, any non-negative index is passed on without a count check. Otherwise the
		/// write goes by name, or it only warns when neither is set.
		/// </summary>
		internal void Set<T1>(string varToSet, T1 value)
		{
			DebugAssert(StartedInstance == true, "You didnt call start first.");
			
			if(InstanceIndex >= 0){
				
				LgRuntimeVars.Branch_SetFieldValueByIndex(BranchName, varToSet, InstanceIndex, value);
				
			} else if(InstanceName != string.Empty) {
				
				LgRuntimeVars.Branch_SetFieldValueByName(BranchName, varToSet, InstanceName, value);
				
			} else {
				DebugLogWarning("Unable to set " + varToSet + ". Most likely due to the instance not being set properly!");
			}
		}

		/// <summary>
		/// An existing name leaves InstanceIndex at -1, so later access goes by name. A missing
		/// name is added to the branch, and the index it returns is stored, so later access goes by
		/// index.
		/// </summary>
		internal void SetInstance(string name)
		{
			ClearCurrentInstance();

			//Verify that it exists or add it
			if(LgRuntimeVars.Branch_ContainsObjectWithName(BranchName, name)){

				this.InstanceName = name;

			} else {
			
				InstanceName = name;
				InstanceIndex = LgRuntimeVars.Branch_AddInstanceByName(BranchName, name);
					
			}
		}
		/// <summary>
		/// Only indexes below the branch count are taken. Otherwise the assert fires and the
		/// accessor is left with index -1 and an empty name, so Get and Set then only warn.
		/// </summary>
		internal void SetInstance(int index)
		{
			DebugAssert(StartedInstance, "You didnt call start first.");

			ClearCurrentInstance();

			if(index >= LgRuntimeVars.Branch_ObjectCount(BranchName)){

				DebugAssert(false, "Tried to access an index that is greater than what exists! You cannot 'set' by Index, please set by ID or Name!");

			} else {

				InstanceIndex = index;

			}
		}

		void ClearCurrentInstance()
		{
			this.InstanceName = string.Empty;
			this.PrevioudArrayName = string.Empty;
			InstanceIndex = -1;
		}

		/// <summary>
		/// Returns the stored name when the instance was chosen by name. Otherwise it reads the
		/// "Name" field, falling back to "item" plus the branch count (for example "item3" with
		/// three objects).
		/// </summary>
		public string Name{
			get{ 
				DebugAssert(StartedInstance == true, "You didnt call start first.");

				if(InstanceName != string.Empty)
					return InstanceName;

				return Get<string>("Name", "item" + LgRuntimeVars.Branch_ObjectCount(BranchName).ToString());
			}

			set{
				DebugAssert(StartedInstance == true, "You didnt call start first.");

				// Writes the field first, then makes the new value the current name, so later
				// name-based lookups use it.
				Set<string>("Name", value);
				InstanceName = value;
			}
		}

		/// <summary>
		/// Empties the whole branch node, removing every instance. The accessor's current selection
		/// and array cache are left untouched.
		/// </summary>
		public void Clear()
		{
			JSONObject arrayNode = LgRuntimeVars.GetBranchNode(BranchName);
			
			DebugAssert(arrayNode != null, "Could not find node for group: " + BranchName);
			
			arrayNode.Clear();
		}

		public int Count()
		{
			return LgRuntimeVars.Branch_ObjectCount(BranchName);
		}

		public string PrintInstanceNode()
		{
			DebugAssert(StartedInstance == true, "You must call start before PrintInstanceNode");
			// Looks the node up through the Name property, so an index-selected instance is found
			// by its "Name" field.
			return LgRuntimeVars.Branch_GetJsonNodeByName(BranchName, Name).print();
		}

		/// <summary>
		/// Uses reflection to look up a public property of the runtime type by name, such as "Name"
		/// or "MyBranch", and returns its value as text.
		/// </summary>
		public string GetValue(string valueToGet)
		{
			DebugAssert(StartedInstance == true, "You didnt call start first.");

			PropertyInfo info = base.GetType().GetProperty(valueToGet);
			DebugAssert(info != null, "BaRuntimeAccessor does not have a property by the name of: " + valueToGet);
			return info.GetGetMethod().Invoke(this, null).ToString();
		}

		/// <summary>
		/// Checks by name only and needs no Start.
		/// </summary>
		public bool Contains(string name)
		{
			JSONObject results = LgRuntimeVars.Branch_GetJsonNodeByName(BranchName, name);
			return results != null;
		}
	}
}
