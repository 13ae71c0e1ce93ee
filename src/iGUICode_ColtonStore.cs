/*
 * Scene script holding its root, panel and image element references, with a static accessor for
 * the instance that last ran Awake; getInstance returns null before that.
 */
using UnityEngine;
using iGUI;

public class iGUICode_ColtonStore : MonoBehaviour
{
    [HideInInspector]
    public iGUI.iGUIImage image1;
    [HideInInspector]
    public LgiGUIPanel lgPanel1;
    [HideInInspector]
    public iGUI.iGUIRoot root1;
    private static iGUICode_ColtonStore instance;

    #region Mono Events

    void Awake()
    {
        instance = this;
    }

    #endregion

    #region Singleton Method

    public static iGUICode_ColtonStore getInstance()
    {
        return instance;
    }

    #endregion

    #region Regular Events



    /// <summary>
    /// Empty mouse-over handler.
    /// </summary>
    public void container6_MouseOver(iGUI.iGUIContainer caller)
    {


    }
    #endregion
}
