using UnityEngine;
using EvbeNia.FsmManagement;
using EvbeNia.UI;
using iGUI;

/// <summary>
/// Base for tab state machines. tabPanel is found by name in Start, so ShowTab and HideTab need
/// Start to have run.
/// </summary>
public abstract class SwTabFsm : LgFsm
{
    protected iGUIPanel tabPanel;
    string panelName;

    public SwTabFsm(string name, string containerName) : base(name)
    {
        panelName = containerName;
    }


    public override void Start()
    {
        tabPanel = LgiGUIManager.GetElement<iGUIPanel>(panelName);

        base.Start();
    }

    /// <summary>
    /// By default no sub tabs exist, and handled is left unchanged.
    /// </summary>
    public virtual void CheckForSubTabChange(iGUIElement caller, ref bool handled)
    {

    }

    public override void Stop()
    {
        base.Stop();
    }

    /// <summary>
    /// Shows what we need to show for this tab
    /// </summary>
    public virtual void ShowTab()
    {
        tabPanel.enabled = true;
    }

    /// <summary>
    /// Hides what we need to hide for this tab
    /// </summary>
    public virtual void HideTab()
    {
        tabPanel.enabled = false;
        // Clearing the state leaves no sub-tab state active while the tab is hidden.
        SwapState(null);
    }

}
