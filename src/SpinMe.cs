/*
 * Turns this GameObject by spinSpeed degrees about Vector3.back each frame.
 */
using UnityEngine;
using EvbeNia;

public class SpinMe : MonoBehaviour
{
    public float spinSpeed;

    void Start() { }

    void Update()
    {
        this.gameObject.transform.Rotate(Vector3.back, spinSpeed);
    }
}
