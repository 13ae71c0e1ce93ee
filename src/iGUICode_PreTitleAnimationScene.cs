/*
 * Holds only the root element reference and stores itself in a static field on Awake, so
 * getInstance can return it; null before Awake.
 */
using UnityEngine;
using iGUI;

public class iGUICode_PreTitleAnimationScene : MonoBehaviour
{
    [HideInInspector]
    public iGUI.iGUIRoot root1;
    private static iGUICode_PreTitleAnimationScene instance;

    #region Mono Events

    void Awake()
    {
        instance = this;
    }

    #endregion

    #region Singleton Method

    public static iGUICode_PreTitleAnimationScene getInstance()
    {
        return instance;
    }

    #endregion

}
