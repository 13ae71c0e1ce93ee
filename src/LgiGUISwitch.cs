/*
 * Switch that takes its on/off, thumb and label styles from named styles when created and again on
 * each refresh; a null or empty name leaves that style unchanged.
 */
using UnityEngine;

public class LgiGUISwitch : iGUI.iGUISwitch
{

    public string OnOffStyleName; //onOffStyle
    public string ThumbStyleName; //thumbStyle
    public string LabelStyleName; //labelStyle;

    public override void onCreate()
    {
        base.onCreate();

        // Each of the three names is looked up independently of the others.
        if (OnOffStyleName != null && OnOffStyleName.Length > 0)
        {
            this.onOffStyle = iGUI.iGUIElement.getCopyStyle(OnOffStyleName);
        }

        if (ThumbStyleName != null && ThumbStyleName.Length > 0)
        {
            this.thumbStyle = iGUI.iGUIElement.getCopyStyle(ThumbStyleName);
        }

        if (LabelStyleName != null && LabelStyleName.Length > 0)
        {
            this.labelStyle = iGUI.iGUIElement.getCopyStyle(LabelStyleName);
        }

    }
    /// <summary>
    /// Repeats the three onCreate lookups; the base refresh is not called.
    /// </summary>
    public override void refreshStyle()
    {
        if (OnOffStyleName != null && OnOffStyleName.Length > 0)
        {
            this.onOffStyle = iGUI.iGUIElement.getCopyStyle(OnOffStyleName);
        }

        if (ThumbStyleName != null && ThumbStyleName.Length > 0)
        {
            this.thumbStyle = iGUI.iGUIElement.getCopyStyle(ThumbStyleName);
        }

        if (LabelStyleName != null && LabelStyleName.Length > 0)
        {
            this.labelStyle = iGUI.iGUIElement.getCopyStyle(LabelStyleName);
        }

    }
}
