/*
 * Progress bar whose fill and empty styles come from named styles on creation and on each refresh;
 * a null or empty name leaves that style as inherited.
 */
using UnityEngine;

public class LgiGUIProgressBar : iGUI.iGUIProgressBar
{

    public string FillStyleName; //fillStyle
    public string EmptyStyleName; //emptyStyle;

    public override void onCreate()
    {
        base.onCreate();


        if (FillStyleName != null && FillStyleName.Length > 0)
        {
            this.fillStyle = iGUI.iGUIElement.getCopyStyle(FillStyleName);
        }

        if (EmptyStyleName != null && EmptyStyleName.Length > 0)
        {
            this.emptyStyle = iGUI.iGUIElement.getCopyStyle(EmptyStyleName);
        }

    }
    /// <summary>
    /// Does not call the base refresh; only the two named styles are applied again.
    /// </summary>
    public override void refreshStyle()
    {
        if (FillStyleName != null && FillStyleName.Length > 0)
        {
            this.fillStyle = iGUI.iGUIElement.getCopyStyle(FillStyleName);
        }

        if (EmptyStyleName != null && EmptyStyleName.Length > 0)
        {
            this.emptyStyle = iGUI.iGUIElement.getCopyStyle(EmptyStyleName);
        }


    }
}
