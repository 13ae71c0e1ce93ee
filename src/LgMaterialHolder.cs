/*
 * Holds material and texture references and disables itself on Start, so it receives no Update
 * calls.
 */
using UnityEngine;

public class LgMaterialHolder : MonoBehaviour
{
    public Material[] materials;
    public Texture[] textures;

    void Start()
    {
        enabled = false;
    }
}
