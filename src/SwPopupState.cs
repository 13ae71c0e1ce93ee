/*
 * Base for popup states: entering calls ShowPopup unless the subclass allows toggling off and the
 * Popups setting is false, in which case SkipPopup runs instead and no listener is added. Exiting
 * always unregisters from the iGUI manager and disables popupContainer, which subclasses assign.
 */
using EvbeNia;
using EvbeNia.FsmManagement;
using EvbeNia.UI;
using iGUI;
using UnityEngine;

public abstract class SwPopupState : LgFsmState
{
    protected iGUIContainer popupContainer;

    /// <summary>
    /// False by default, so a popup ignores the Popups setting unless a subclass sets this before
    /// EnterState.
    /// </summary>
    protected bool canBeToggledOff = false;

	public SwPopupState(LgFsm parent) : base(parent)
	{
	}
	
    public override void EnterState()
    {
        //Makes it so this state won't initalize if the setting 
        //has turned off.
        if (canBeToggledOff && !SwGameInstance.settings.Popups)
        {
            SkipPopup();
            return;
        }

        LgiGUIManager.onlyInstance.AddListener(this);
        ShowPopup();
    }
    
    public override void ExitState()
    {
        LgiGUIManager.onlyInstance.RemoveListener(this);
        HidePopup();
    }

    protected virtual void ShowPopup()
    {
        LgBaseClass.DebugLogWarning("Must Override This in Popup Child Class");
    }

    private void HidePopup()
    {
        popupContainer.setEnabled(false);
    }

    protected virtual void SkipPopup()
    {

    }

}
