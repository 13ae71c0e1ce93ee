using UnityEngine;
using EvbeNia;
using EvbeNia.FsmManagement;
using EvbeNia.UI;

/// <summary>
/// The title scene's FSM of the Dm product, created by name by the TitleScreen scene's starter: it
/// initialises the scene's GUI and starts DmTitleScreenFsm, whose Play loads the first panel and
/// whose Resume loads the panel the player last reached.
/// </summary>
public class DmGameTitleScreenFsm : LgFsm
{
	/// <summary>The first panel scene, also DmPanelMenuFsm's default.</summary>
	public const string FIRST_PANEL = "Panel0a";

	private DmTitleScreenFsm titleScreenFsm;

	public DmGameTitleScreenFsm() : base("DmGameTitleScreenFsm")
	{
		LgiGUIManager.Init(false);
		titleScreenFsm = new DmTitleScreenFsm(Play, Resume);
	}

	public override void Start()
	{
		titleScreenFsm.Start();
	}

	private void Play()
	{
		DmStaticArgs.LoadLevel(FIRST_PANEL, string.Empty, false, false, true);
	}

	private void Resume()
	{
		// DmStaticArgs.LoadLevel keeps the last panel loaded under "PanelToLoad".
		DmStaticArgs.LoadLevel(PlayerPrefs.GetString("PanelToLoad", FIRST_PANEL), string.Empty, false, false, true);
	}
}
