/*
 * Holds root1 and container1 references and stores itself on Awake for getInstance, which returns
 * null before any Awake.
 */
using UnityEngine;
using iGUI;

public class iGUICode_Hud : MonoBehaviour
{
    [HideInInspector]
    public iGUI.iGUIContainer container1;
    [HideInInspector]
    public iGUI.iGUIRoot root1;
    private static iGUICode_Hud instance;

    #region Mono Events

    void Awake()
    {
        instance = this;
    }

    #endregion

    #region Singleton Method

    public static iGUICode_Hud getInstance()
    {
        return instance;
    }

    #endregion

}
