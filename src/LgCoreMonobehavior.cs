/*
 * Relays each Unity lifecycle callback, from Awake to OnApplicationQuit, to the matching Do method
 * on LgCore.onlyInstance. Each call is skipped while no LgCore instance exists.
 */
using UnityEngine;
using iGUI;
using EvbeNia;
using EvbeNia.FsmManagement;
using EvbeNia.UI;

public class LgCoreMonobehavior : MonoBehaviour 
{
	public static MonoBehaviour onlyInstance;
	
	
#region Mono interface functions
	void Awake() 
	{
		// Set before the LgCore check, so the static reference is filled even when no LgCore is
		// present.
		onlyInstance = this;

		if (LgCore.onlyInstance != null)
		LgCore.onlyInstance.DoAwake();
	}

	void Start() 
	{
		if (LgCore.onlyInstance != null)
			LgCore.onlyInstance.DoStart();
	}
	
	void OnDisable() 
	{
		if (LgCore.onlyInstance != null)
			LgCore.onlyInstance.DoDisable();
	}

	void OnEnable() 
	{
		if (LgCore.onlyInstance != null)
			LgCore.onlyInstance.DoEnable();
	}

	void Update()
	{
		if (LgCore.onlyInstance != null)
			LgCore.onlyInstance.DoUpdate();
	}

	void LateUpdate()
	{
		if (LgCore.onlyInstance != null)
			LgCore.onlyInstance.DoLateUpdate();
	}

	void FixedUpdate()
	{
		if (LgCore.onlyInstance != null)
			LgCore.onlyInstance.DoFixedUpdate();
	}
	
	void OnGUI() 
	{
		if (LgCore.onlyInstance != null)
			LgCore.onlyInstance.DoOnGUI();
	}

	void OnApplicationPause(bool paused) 
	{
		if (LgCore.onlyInstance != null)
			LgCore.onlyInstance.DoOnApplicationPause(paused);
	}

	void OnApplicationQuit()
	{
		if (LgCore.onlyInstance != null)
			LgCore.onlyInstance.DoOnApplicationQuit();
	}

#endregion Mono interface functions
}
