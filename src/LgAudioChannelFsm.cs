/*
 * Plays one SoundInstance on a dedicated AudioSource through a small state machine. Play enters
 * PlayingState, StopSound fades out through FadeOutState, and both that path and Interrupt end in
 * TerminateState, which stops the source and drops the instance. A null current state marks the
 * channel as free, and Play asserts on that. Every channel's GameObject sits under one shared
 * parent object, and both survive scene loads. The per-step work runs in the active state's
 * DoPhysicsUpdate.
 */
using EvbeNia.FsmManagement;
using UnityEngine;

public class LgAudioChannelFsm : LgPersistentFsm
{
    /// <summary>
    /// Seconds rewound from the saved age when a non-looping sound not flagged as interrupted
    /// starts again.
    /// </summary>
    private const float INTERUPT_TRANSITION_SPEED = 0.15f;
    private GameObject sourceGameObject;
    private AudioSource source;
    /// <summary>
    /// Sound being played. It is set by Play and cleared in TerminateState.ExitState, and IsPlaying
    /// reads only this field.
    /// </summary>
    private EvbeNia.LgAudioManager.SoundInstance _instance;
    /// <summary>
    /// Shared by all channels and created by the first constructor call.
    /// </summary>
    private static GameObject parent;

    #region State Instances
    private PlayingState playingState;
    private FadeOutState fadeOutState;
    private TerminateState terminateState;
    #endregion

    public LgAudioChannelFsm(string name)
        : base(name)
    {
        sourceGameObject = new GameObject();
        sourceGameObject.name = name;
        source = sourceGameObject.AddComponent<AudioSource>();
        GameObject.DontDestroyOnLoad(sourceGameObject);
        if (parent == null)
        {
            parent = new GameObject();
            parent.name = "LgAudioManager";
            GameObject.DontDestroyOnLoad(parent);
        }
        sourceGameObject.transform.parent = parent.transform;

        playingState = new PlayingState(this);
        fadeOutState = new FadeOutState(this);
        terminateState = new TerminateState(this);
    }

    public void Mute(bool bMute)
    {
        source.mute = bMute;
    }

    public void Play(EvbeNia.LgAudioManager.SoundInstance clip)
    {
        // Logs warnings and then asserts when the channel is still in a state, since only an idle
        // channel may start a new sound.
        if (CurrentState != null)
        {
            EvbeNia.LgBaseClass.DebugLogWarning("This sound should have ended already, its on the avail list: " + GetCurrentStateName());
            if (instance != null)
            {
                EvbeNia.LgBaseClass.DebugLogWarning("instance is: " + instance.name);
            }
        }

        EvbeNia.LgBaseClass.DebugAssert(CurrentState == null, "Don't call play on a playing channel!");
        EvbeNia.LgBaseClass.DebugAssert(clip != null && clip.thisClip != null, "Invalid params");

        _instance = clip;
        SwapState(playingState);
    }

    public void Interrupt()
    {
        // Acts only on a sound in PlayingState that is not already leaving it. The instance flag
        // later sends the sound to LgAudioManager.HandleInterruptedSound in
        // TerminateState.ExitState.
        if (IsPlaying() && CurrentState == playingState && !IsExitingState())
        {
            _instance.bWasInterrupted = true;
            source.volume = source.volume / 2.0f;
            SwapState(terminateState);

        }
    }

    public void Terminate()
    {
        // Runs the terminate cleanup directly, whatever the current state, and then clears the
        // state, so a sound is also stopped mid-fade.
        terminateState.ExitState();
        SwapState(null);
        return;
    }

    public void StopSound()
    {
        //if not playing its terminated animate out.
        if (CurrentState != null && !IsStopping())
        {
            SwapState(fadeOutState);
        }
    }
    public bool IsStopping()
    {
        return (CurrentState == fadeOutState || IsExitingState() || CurrentState == terminateState);
    }

    public bool IsPlaying()
    {
        // True whenever an instance is held, including during the fade out.
        return _instance != null;
    }

    public EvbeNia.LgAudioManager.SoundInstance instance
    {
        get
        {
            return _instance;
        }
        private set { } //Setter intentionally does nothing.
    }

    public float GetPlaybackNormalizedTime()
    {
        // Fraction of the clip played, taken from sample positions; it needs a held instance.
        return source.timeSamples / (float)_instance.thisClip.samples;
    }

    /// <summary>
    /// Base class for audio fsm
    /// </summary>
    public class AudioFsmState : LgFsmState
    {
        protected LgAudioChannelFsm mainFsm;

        public AudioFsmState(LgAudioChannelFsm parent)
            : base(parent)
        {
            mainFsm = parent;
        }
    }

    public class PlayingState : AudioFsmState
    {
        float interpValue;

        public PlayingState(LgAudioChannelFsm parent)
            : base(parent)
        {

        }

        public override void DoPhysicsUpdate()
        {
            // Terminates once the source stops on its own or loses its clip. Otherwise age grows
            // with time, and volume closes 30% of the remaining gap each step, e.g. from 0 toward
            // a final 1: 0.3, 0.51, 0.657, until within 0.001.
            if (mainFsm.source.clip == null || mainFsm.source.isPlaying == false)
            {
                SwapState(mainFsm.terminateState);
                return;
            }

            mainFsm._instance.age += Time.deltaTime;
            if (Mathf.Abs(mainFsm.source.volume - mainFsm._instance.finalVolume) >= 0.001f)
            {
                mainFsm.source.volume += (mainFsm._instance.finalVolume - mainFsm.source.volume) * 0.3f;
            }
        }

        public override void EnterState()
        {
            mainFsm.source.clip = mainFsm._instance.thisClip;
            mainFsm.source.pitch = mainFsm._instance.finalPitch;

            if (!mainFsm._instance.Loop && !mainFsm._instance.bWasInterrupted)
            {
                // Rewinds age by INTERUPT_TRANSITION_SPEED, never below 0; age 1.0 resumes at
                // 0.85.
                mainFsm._instance.age = Mathf.Clamp(mainFsm._instance.age - INTERUPT_TRANSITION_SPEED, 0, mainFsm._instance.age);
            }
            mainFsm.source.time = mainFsm._instance.age;

            mainFsm.source.loop = mainFsm._instance.Loop;
            mainFsm.source.Play();

            mainFsm._instance.bWasInterrupted = false;

            // A sound resuming past 0.1 s, or a looping one, starts silent and fades in through
            // DoPhysicsUpdate; a fresh one-shot starts at its final volume.
            if (mainFsm._instance.age > 0.1f || mainFsm._instance.Loop == true)
            {
                mainFsm.source.volume = 0;
            }
            else
            {
                mainFsm.source.volume = mainFsm._instance.finalVolume;
            }
        }
    }

    /// <summary>
    /// Fades the volume out, then terminates the sound
    /// </summary>
    public class FadeOutState : AudioFsmState
    {
        float interpValue;
        float deltaTime;
        float startVolume;
        public FadeOutState(LgAudioChannelFsm parent)
            : base(parent)
        {

        }

        public override void DoPhysicsUpdate()
        {
            // Interpolates from the volume at entry toward 0 by elapsed / FadeOutLength and hands
            // over to TerminateState once the volume is below 0.01.
            deltaTime += GetDeltaTime();
            float last = mainFsm.source.volume;
            mainFsm.source.volume = Mathfx.Lerp(startVolume, 0, deltaTime / mainFsm._instance.FadeOutLength);
            if (mainFsm.source.volume < 0.01f)
            {
                SwapState(mainFsm.terminateState);
            }
        }

        public override void EnterState()
        {
            deltaTime = 0;
            startVolume = mainFsm.source.volume;
        }
    }

    public class TerminateState : AudioFsmState
    {
        public bool bWasInterrupted;
        public TerminateState(LgAudioChannelFsm parent)
            : base(parent)
        {

        }

        public override void DoPhysicsUpdate()
        {

            mainFsm.source.volume /= 2;

        }

        public override void EnterState()
        {
            // Halves the volume and clears the state right away, so the channel is free again on
            // entry.
            mainFsm.source.volume /= 2;
            SwapState(null);
        }
        public override void ExitState()
        {
            // An interrupted sound is handed back to LgAudioManager before its reference is
            // dropped; the source is stopped and its clip cleared in every case.
            if (mainFsm._instance != null)
            {
                if (mainFsm._instance.bWasInterrupted)
                {
                    EvbeNia.LgAudioManager.HandleInterruptedSound(mainFsm._instance);
                }
                mainFsm._instance = null;
            }

            mainFsm.source.Stop();
            mainFsm.source.clip = null;
            
        }
    }
}
