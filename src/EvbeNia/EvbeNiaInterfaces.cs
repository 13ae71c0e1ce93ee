/*
 * Declares the callback contracts that input, UI, messaging and animation code implement, plus two
 * delegates for button handling. Input listeners receive screen positions, and iGUI listeners
 * receive the element that raised each event and return a bool for it.
 */
using UnityEngine;

public interface ILgInputListener
{
    /// <summary>
    /// DoClick is the only input callback here that returns a value; the rest return void.
    /// </summary>
    bool DoClick(Vector2 screenPos);
    void DoAllClicks(Vector2 screenPos);
    void DoDoubleClick(Vector2 screenPos);
    void DoDragBegin(Vector2 screenPos);
    /// <summary>
    /// Dragging passes both a delta and the current screen position.
    /// </summary>
    void DoDragging(Vector2 deltaPos, Vector2 screenPos);
    void DoDragEnd(Vector2 screenPos);
}

internal interface ILgObject
{
    string GetName();
    void Destroy();
}

public interface IMessageHandler
{
    void DoMessageEvent(string message);
}

public interface iGUIListener
{
    bool iGUIMouseOutEvent(iGUI.iGUIElement caller);
    bool iGUIMouseOverEvent(iGUI.iGUIElement caller);
    bool iGUIClickEvent(iGUI.iGUIElement caller);
    bool iGUIDoubleClickEvent(iGUI.iGUIElement caller);
    bool iGUIClickUpEvent(iGUI.iGUIElement caller);
    bool iGUIClickDownEvent(iGUI.iGUIElement caller);
    bool iGUIValueChangeEvent(iGUI.iGUIElement caller);
    bool iGUIFocusEvent(iGUI.iGUIElement caller);
    bool iGUIBlurEvent(iGUI.iGUIElement caller);
    bool iGUIEnterKeyEvent(iGUI.iGUIElement caller);
    bool iGUITabChangeEvent(iGUI.iGUIElement caller);
}

namespace EvbeNia
{
    public interface ILgAnimationListener
    {
        void AnimationCallback(int frame);
        void AnimationComplete(bool bWillLoop);
    }

    public interface ILgiGUIiGUIAnimationListener
    {
        void AnimationComplete(bool wiilLoop);
    }
}

namespace EvbeNia.UI
{
    /// <summary>
    /// Both delegates receive the same button info object, so one instance can serve dispatch and
    /// pressed-state queries.
    /// </summary>
    public delegate void DispatchClickHandler(LgInputButtonInfo thisBtn);

    public delegate bool GetButtonIsDown(LgInputButtonInfo thisBtn);
}
