using UnityEngine;
using EvbeNia;
using EvbeNia.FsmManagement;
using Ionic.Zlib;

/// <summary>
/// The loading scene only sets up the environment. Its idle state does nothing: the scene's
/// LgSilentSceneLoader moves on to the scene the caller named in LgSilentSceneLoader.SceneToLoad.
/// </summary>
public class SwLoadingSceneFsm : LgFsm
{
	IdleState idleState = null;

	string[] levelBGM = { "BattlefieldBGM1", "BattlefieldBGM2" };

	public SwLoadingSceneFsm(): base("SWLoadingSceneFsm")
	{
		idleState = new IdleState(this);
	}

	public override void Start()
	{
		base.Start();

		SwapState(idleState);

		// Hides the loading progress indicator once the scene has started.
		LgEtceteraWrapper.GetApi().ShowLoadingProgress(false);

		// Picks one of the battle music tracks at random for this level.
		LgDynamicMusicHelper.ApplySettings(LgBaseClass.RandomString(levelBGM));
	}

	public override void Stop()
	{
		base.Stop();
	}

	private class IdleState : LgFsmState
	{
		public IdleState(LgFsm Parent) : base(Parent)
		{
		}

		public override void EnterState()
		{
			base.EnterState();
		}

		public override void DoUpdate()
		{
			base.DoUpdate();
		}

		public override void ExitState()
		{
			base.ExitState();
		}
	}
}
