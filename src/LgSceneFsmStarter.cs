using UnityEngine;
using EvbeNia;
using EvbeNia.FsmManagement;

/// <summary>
/// The scene component that starts a scene's FSM: it names the FSM class, and creates it by name and
/// starts it on its first update once the persistent FSM is initialised. That comes after the core's
/// first update in the new scene, which refreshes the scene's assets (materials, textures, sounds)
/// that FSMs look up when they start, and after the persistent FSM has loaded the game's data.
/// </summary>
public class LgSceneFsmStarter : MonoBehaviour
{
	public string FsmName = string.Empty;

	private bool bStarted = false;

	void Update()
	{
		if (bStarted || LgCore.CorePersistentFsm == null || !LgCore.CorePersistentFsm.IsInitialized())
		{
			return;
		}
		bStarted = true;

		LgFsm sceneFsm = LgCore.CreateFsmByName(FsmName);
		if (sceneFsm != null)
		{
			sceneFsm.Start();
		}
	}
}
