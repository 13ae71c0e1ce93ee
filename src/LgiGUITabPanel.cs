/*
 * Tab panel whose main style and left, center and right tab styles come from four named styles,
 * looked up on creation and again on each refresh. Every name is optional: a null or empty one
 * keeps the inherited style for that slot.
 */
using UnityEngine;

public class LgiGUITabPanel : iGUI.iGUITabPanel
{

    public string StyleName;
    public string TabLeftName; //tabLeft
    public string TabCenterName; //tabCenter
    public string TabRightName; //tabRight

    public override void onCreate()
    {
        base.onCreate();

        if (StyleName != null && StyleName.Length > 0)
        {
            this.style = iGUI.iGUIElement.getCopyStyle(StyleName);
        }


        // Tab styles are applied after the main style and independently of it.
        if (TabLeftName != null && TabLeftName.Length > 0)
        {
            this.tabLeft = iGUI.iGUIElement.getCopyStyle(TabLeftName);
        }

        if (TabCenterName != null && TabCenterName.Length > 0)
        {
            this.tabCenter = iGUI.iGUIElement.getCopyStyle(TabCenterName);
        }

        if (TabRightName != null && TabRightName.Length > 0)
        {
            this.tabRight = iGUI.iGUIElement.getCopyStyle(TabRightName);
        }
    }
    /// <summary>
    /// Reapplies the same four lookups without calling the base refresh.
    /// </summary>
    public override void refreshStyle()
    {
        if (StyleName != null && StyleName.Length > 0)
        {
            this.style = iGUI.iGUIElement.getCopyStyle(StyleName);
        }


        if (TabLeftName != null && TabLeftName.Length > 0)
        {
            this.tabLeft = iGUI.iGUIElement.getCopyStyle(TabLeftName);
        }

        if (TabCenterName != null && TabCenterName.Length > 0)
        {
            this.tabCenter = iGUI.iGUIElement.getCopyStyle(TabCenterName);
        }

        if (TabRightName != null && TabRightName.Length > 0)
        {
            this.tabRight = iGUI.iGUIElement.getCopyStyle(TabRightName);
        }
    }
}
