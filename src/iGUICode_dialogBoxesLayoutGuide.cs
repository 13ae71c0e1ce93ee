/*
 * Holds image, container and root element references and stores itself on Awake for getInstance. A
 * later instance's Awake replaces the earlier one, and null is returned before any Awake.
 */
using UnityEngine;
using iGUI;

public class iGUICode_dialogBoxesLayoutGuide : MonoBehaviour
{
    [HideInInspector]
    public iGUI.iGUIImage image1;
    [HideInInspector]
    public iGUI.iGUIContainer container1;
    [HideInInspector]
    public iGUI.iGUIRoot root1;
    private static iGUICode_dialogBoxesLayoutGuide instance;

    #region Mono Events

    void Awake()
    {
        instance = this;
    }

    #endregion

    #region Singleton Method

    public static iGUICode_dialogBoxesLayoutGuide getInstance()
    {
        return instance;
    }

    #endregion

}
