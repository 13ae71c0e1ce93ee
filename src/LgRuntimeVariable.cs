using System;

using EvbeNia.DataManagement;
using EvbeNia;

/// <summary>
/// Typed handle to one key in its owner's branch. Each Get and Set runs a full Start, Get or Set,
/// and Stop on the owner's single shared accessor. The no-argument overloads use the instance
/// "defaultInstance", which matches LgRuntimeBase.DEFAULT_INSTANCE; the others select the instance
/// by name or index. SetHandle must run before any access, and the LgRuntimeBase constructor does
/// this for public static fields.
/// </summary>
public class LgRuntimeVariable<varType> where varType : IConvertible{

	varType defaultValue;
	string key;
	LgRuntimeBase myRuntimeBase;
	
	public LgRuntimeVariable(string branchKey, varType defaultValue)
	{
		key = branchKey;
		this.defaultValue = defaultValue;
	}
	
	/// <summary>
	/// The handle may be set only once; a second call asserts.
	/// </summary>
	public void SetHandle(LgRuntimeBase runtimeHandle)
	{
		LgBaseClass.DebugAssert(myRuntimeBase == null, "Handle Already Set. This is done automatically by the LgRuntimeBase Class Constructor");
		this.myRuntimeBase = runtimeHandle;
	}
	
	public varType Get()
	{
		myRuntimeBase.PerformAccessConsistancyCheck(false);		
		// When the accessor is not already on "defaultInstance", Start selects it, which adds the
		// instance to the branch if missing, so the first read creates it. A Get or Set made while
		// another Start is open on the same accessor asserts.
		myRuntimeBase.GetAccessor().Start("defaultInstance");
		varType retVal = myRuntimeBase.GetAccessor().Get<varType>(key, defaultValue);
		myRuntimeBase.GetAccessor().Stop();
		return retVal;
	}

	public varType Get(string instanceName)
	{
		myRuntimeBase.PerformAccessConsistancyCheck(true);
		myRuntimeBase.GetAccessor().Start(instanceName);
		varType retVal = myRuntimeBase.GetAccessor().Get(key, defaultValue);
		myRuntimeBase.GetAccessor().Stop();
		return retVal;
	}

	public varType Get(int instanceIndex)
	{
		myRuntimeBase.PerformAccessConsistancyCheck(true);
		// An index at or beyond the branch count asserts in SetInstance; Get then warns and
		// returns the default.
		myRuntimeBase.GetAccessor().Start(instanceIndex);
		varType retVal = myRuntimeBase.GetAccessor().Get(key, defaultValue);
		myRuntimeBase.GetAccessor().Stop();
		return retVal;
	}

	public void Set(varType newValue)
	{
		myRuntimeBase.PerformAccessConsistancyCheck(false);		
		myRuntimeBase.GetAccessor().Start("defaultInstance");
		myRuntimeBase.GetAccessor().Set<varType>(key, newValue);
		myRuntimeBase.GetAccessor().Stop();
	}
	
	public void Set(string instanceName, varType newValue)
	{
		myRuntimeBase.PerformAccessConsistancyCheck(true);
		myRuntimeBase.GetAccessor().Start(instanceName);
		myRuntimeBase.GetAccessor().Set<varType>(key, newValue);
		myRuntimeBase.GetAccessor().Stop();
	}
	
	public void Set(int instanceIndex, varType newValue)
	{
		myRuntimeBase.PerformAccessConsistancyCheck(true);
		myRuntimeBase.GetAccessor().Start(instanceIndex);
		myRuntimeBase.GetAccessor().Set<varType>(key, newValue);
		myRuntimeBase.GetAccessor().Stop();
	}
	
}
