/*
 * Panel whose style is looked up by StyleName on creation and on each style refresh; a null or
 * empty name keeps the inherited style.
 */
using UnityEngine;

public class LgiGUIPanel : iGUI.iGUIPanel
{
    public string StyleName;

    public override void onCreate()
    {
        base.onCreate();

        if (StyleName != null && StyleName.Length > 0)
        {
            this.style = iGUI.iGUIElement.getCopyStyle(StyleName);
        }

    }
    public override void refreshStyle()
    {
        if (StyleName != null && StyleName.Length > 0)
        {
            this.style = iGUI.iGUIElement.getCopyStyle(StyleName);
        }


    }
}
