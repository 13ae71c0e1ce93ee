using UnityEngine;

/// <summary>
/// A component that only holds a reference to an SwTouchable, assigned from outside.
/// </summary>
public class SwTouchLinkerMB : MonoBehaviour
{
    public SwTouchable myTouchableObject;
}
