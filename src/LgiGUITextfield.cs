/*
 * Text field whose field and label styles come from named styles on creation and on each refresh;
 * a null or empty name leaves that style as inherited.
 */
using UnityEngine;

public class LgiGUITextfield : iGUI.iGUITextfield
{
    public string StyleName;
    public string LabelStyleName;

    public override void onCreate()
    {
        base.onCreate();

        if (StyleName != null && StyleName.Length > 0)
        {
            this.style = iGUI.iGUIElement.getCopyStyle(StyleName);
        }

        if (LabelStyleName != null && LabelStyleName.Length > 0)
        {
            this.labelStyle = iGUI.iGUIElement.getCopyStyle(LabelStyleName);
        }

    }
    /// <summary>
    /// Repeats both lookups and skips the base refresh.
    /// </summary>
    public override void refreshStyle()
    {
        if (StyleName != null && StyleName.Length > 0)
        {
            this.style = iGUI.iGUIElement.getCopyStyle(StyleName);
        }

        if (LabelStyleName != null && LabelStyleName.Length > 0)
        {
            this.labelStyle = iGUI.iGUIElement.getCopyStyle(LabelStyleName);
        }

    }
}
