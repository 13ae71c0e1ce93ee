/*
 * Custom container that fetches a style on creation and uses it in beforeDrawItems to draw a box
 * with its rect and label; the other item hooks are empty.
 */
using UnityEngine;

public class iGUIMyContainer : iGUI.iGUICustomContainer
{
    public GUIStyle style;
    public override void onCreate()
    {
        base.onCreate();
        style = iGUI.iGUIElement.getCopyStyle("panel", "window");
    }


    protected override void beforeInitItems()
    {
    }
    protected override void afterInitItems()
    {
    }

    protected override void beforeDrawItems()
    {
        GUI.Box(rect, label, style);
    }
    protected override void afterDrawItems()
    {
    }
}
