/*
 * Window whose style is looked up by StyleName on creation and on each refresh, unless the name is
 * null or empty.
 */
using UnityEngine;


public class LgiGUIWindow : iGUI.iGUIWindow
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
