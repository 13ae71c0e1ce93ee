using UnityEngine;

public class LgAudioManagerSfx : MonoBehaviour
{
    public AudioClip thisClip;
    public int Priority;
    public bool Loop;
    public float AudioCutoff;
    public float Volume = 1;
    public float VolumeRandom = 0.1f;
    public float Pitch = 1;
    public float PitchRandom = 0.1f;
    public float FadeOutLength = .1f; /// Sound to stopped by LgAudioManager will fade out for this amount of time

    // Use this for initialization
    void Awake()
    {
        // This component only holds settings; disabling stops Unity from calling Update on it.
        enabled = false; // don't want to call Update, just need to be able to access the data
    }
}
