using UnityEngine;

public class LgAudioManagerMusic : MonoBehaviour
{
    public AudioClip thisClip;
    public bool Loop;
    /// <summary>
    /// Set in the inspector; not read by the manager in this file.
    /// </summary>
    public float[] WrapPoints;
    public float Volume = 1;
    public float Pitch = 1;
    public float FadeOutLength = .1f; /// Sound to stopped by LgAudioManager will fade out for this amount of time
    // Use this for initialization
    void Awake()
    {
        // This component only holds settings; disabling stops Unity from calling Update on it.
        enabled = false; // don't want to call Update, just need to be able to access the data
    }
}
