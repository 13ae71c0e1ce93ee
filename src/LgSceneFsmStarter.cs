using UnityEngine;
using EvbeNia;
using EvbeNia.FsmManagement;

/// <summary>
/// The scene component that starts a scene's FSM: it names the FSM class, and on Start creates it by
/// name and starts it. The FSM lives until the scene unloads.
/// </summary>
public class LgSceneFsmStarter : MonoBehaviour
{
	public string FsmName = string.Empty;

	void Start()
	{
		LgFsm sceneFsm = LgCore.CreateFsmByName(FsmName);
		if (sceneFsm != null)
		{
			sceneFsm.Start();
		}
	}
}
