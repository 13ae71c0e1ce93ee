/*
 * Abstract base for a group of runtime variables stored under one branch. The constructor creates
 * the branch accessor. It then uses reflection to call SetHandle(this) on each non-null public
 * static field of the derived type whose field type has a SetHandle method, such as
 * LgRuntimeVariable. Because those fields are static, building a second object of the same derived
 * type calls SetHandle again, which LgRuntimeVariable asserts against.
 */
using UnityEngine;

using EvbeNia.DataManagement;


using EvbeNia;

using System.Reflection;
using System;

public abstract class LgRuntimeBase{

	public const string DEFAULT_INSTANCE = "defaultInstance";

	LgRuntimeAccessor Accessor;
	string branchName;
	bool multiInstance;

	protected LgRuntimeBase(string branchName)
	{
		this.branchName = branchName;
		Accessor = new LgRuntimeAccessor(this.branchName);

		SetHandleToAllRuntimeVars();
	}

	private void SetHandleToAllRuntimeVars()
	{
		//set accessor handle in all our variables
		FieldInfo[] infos = this.GetType().GetFields(BindingFlags.Static | BindingFlags.Public);
		foreach(FieldInfo info in infos){
			MethodInfo setHandle = info.FieldType.GetMethod("SetHandle");
			object childInstance = info.GetValue(null);
			if(childInstance != null && setHandle != null){
				setHandle.Invoke(childInstance, new object[]{this});
			}                                           
		}
	}

	public LgRuntimeAccessor GetAccessor()
	{
		return Accessor;
	}

	public string Name{
		get{ return Accessor.Name; }
		set{ Accessor.Name = value; }
	}

	/// <summary>
	/// Has an empty body; LgRuntimeVariable calls it on every Get and Set.
	/// </summary>
	public void PerformAccessConsistancyCheck(bool multi)
	{
	}

	public int GetObjectCount()
	{
		return Accessor.Count();
	}

	public bool ContainsObject(string name)
	{
		return Accessor.Contains(name);
	}

	public void RemoveAll()
	{
		Accessor.Clear();
	}

	public virtual void Initialize()
	{
	}

	/// <returns>returns true if an update occured</returns>
	public virtual bool UpdateVersion(string versionUpdatedFrom, string versionUpdatedTo)
	{
		LgCore.DebugAssert(false, "Must Implement Update Inside Derived Class: " + this.branchName);
		return false;
	}
}
