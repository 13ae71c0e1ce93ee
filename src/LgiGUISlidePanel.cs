/*
 * Slide panel that replaces its separator, selected and non-selected styles with named styles on
 * creation and on every refresh. Each name is checked on its own, so any subset can be set while
 * the rest keep their inherited styles.
 */
using UnityEngine;

public class LgiGUISlidePanel : iGUI.iGUISlidePanel
{

    public string SeparatorStyleName; //seperatorStyle;
    public string SelectedStyleName; //selectedStyle;
    public string NonSelectedStyleName; //nonSelectedStyle

    public override void onCreate()
    {
        base.onCreate();


        if (SeparatorStyleName != null && SeparatorStyleName.Length > 0)
        {
            // The base class field is spelled seperatorStyle.
            this.seperatorStyle = iGUI.iGUIElement.getCopyStyle(SeparatorStyleName);
        }

        if (SelectedStyleName != null && SelectedStyleName.Length > 0)
        {
            this.selectedStyle = iGUI.iGUIElement.getCopyStyle(SelectedStyleName);
        }

        if (NonSelectedStyleName != null && NonSelectedStyleName.Length > 0)
        {
            this.nonSelectedStyle = iGUI.iGUIElement.getCopyStyle(NonSelectedStyleName);
        }

    }
    /// <summary>
    /// Repeats the onCreate lookups and does not call the base refresh.
    /// </summary>
    public override void refreshStyle()
    {
        if (SeparatorStyleName != null && SeparatorStyleName.Length > 0)
        {
            this.seperatorStyle = iGUI.iGUIElement.getCopyStyle(SeparatorStyleName);
        }

        if (SelectedStyleName != null && SelectedStyleName.Length > 0)
        {
            this.selectedStyle = iGUI.iGUIElement.getCopyStyle(SelectedStyleName);
        }

        if (NonSelectedStyleName != null && NonSelectedStyleName.Length > 0)
        {
            this.nonSelectedStyle = iGUI.iGUIElement.getCopyStyle(NonSelectedStyleName);
        }


    }
}
