using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// LgAudioManager
/// Premise: Channels should be a rare thing. To keep costs down between them, we pool them and don't delete them.
/// Solution: Create/pool multiple channels (FSMs) and use those to play music/sfx, queuing them up or stopping lesser clips when needed.
/// </summary>

/// <summary>
/// Utility class for LgAudioChannelFSM
/// SoundInstance is a container for the various settings for a particular sound at run-time. It allows for a sound to be customized and loaded up to be played in the near future, as opposed to immediately. SoundInstance is most useful for queuing up sounds, but is otherwise just an easy container to group a bunch of sound variables.
/// AudioSource Wrapper: LgSound wraps an AudioSource in an easier to use class. Besides making synchronized playing/stopping simple, it saves effort converting between clips and audio sources. It also allows for the hard settings on the source to be manipulated at run-time (none of the volume settings on the source are used, see SoundInstance)
/// </summary>
namespace EvbeNia
{
    /// <summary>
    /// Singleton reached through onlyInstance by every static method; constructing a second
    /// instance asserts and then overwrites the reference, so static calls would act on the newest
    /// one.
    /// </summary>
    public class LgAudioManager : LgManager
    {
        /// <summary>
        /// Also the threshold for dropping a waiting sound: once fewer than 0.25 s of clip remain
        /// past its age, it is not worth starting late.
        /// </summary>
        private const float SOUND_CLIP_LENGTH = .25f;		/// The amount a sound can be beyond its cutoff point to prevent its interruption
        public const float SOUND_FADE_IN_LENGTH = .1f;     /// The amount a sound clip will fade in after being interrupted

        public static LgAudioManager onlyInstance;

        private LgObjectPool<LgAudioChannelFsm> SfxChannelsPool;
        private List<LgAudioChannelFsm> SfxChannelsList;
        private LgObjectPool<LgAudioChannelFsm> MusicChannelsPool;
        private List<LgAudioChannelFsm> MusicChannelsList;
        private Dictionary<string, LgAudioManagerSfx> SourceSfxClips = new Dictionary<string, LgAudioManagerSfx>(); /// Available AudioSourceWrapper sound effect instances referenced by name
        /// Queue for sound effects waiting to be played
        private List<SoundInstance> SfxWaitingList = new List<SoundInstance>();
        private Dictionary<string, LgAudioManagerMusic> SourceMusicClips = new Dictionary<string, LgAudioManagerMusic>();/// Available AudioSourceWrapper music instances referenced by name

        /// <summary>
        /// CALLED BY LgAPPLICATION
        /// Constructor builds pool of channels FSMs used to play sounds.
        /// </summary>
        public LgAudioManager() : base("LgAudioManager")
        {
            // Static methods all go through onlyInstance, so it must be set before any of them is
            // called.
            DebugAssert(onlyInstance == null, "Multiple LgAudioManager instances not supported!");
            onlyInstance = this;

            SfxChannelsPool = new LgObjectPool<LgAudioChannelFsm>("LgAudioChannelsPool");
            // Two views of the same channels: the pool tracks used/free, the list keeps a fixed
            // index per channel for muting and per-channel queries.
            SfxChannelsList = new List<LgAudioChannelFsm>(LgCore.EngineParams.MAX_AUDIO_SFX_CHANNELS);
            for (int i = 0; i < LgCore.EngineParams.MAX_AUDIO_SFX_CHANNELS; i++)
            {
                LgAudioChannelFsm channel = new LgAudioChannelFsm("SfxChannel" + (i + 1));
                // Channels are started once here and reused for the life of the manager; they are
                // freed back to the pool, never destroyed.
                channel.Start();
                SfxChannelsPool.AddObject(channel);
                SfxChannelsList.Add(channel);
            }

            MusicChannelsPool = new LgObjectPool<LgAudioChannelFsm>("LgMusicChannelsPool");
            MusicChannelsList = new List<LgAudioChannelFsm>(LgCore.EngineParams.MAX_AUDIO_MUSIC_CHANNELS);
            for (int i = 0; i < LgCore.EngineParams.MAX_AUDIO_MUSIC_CHANNELS; i++)
            {
                LgAudioChannelFsm channel = new LgAudioChannelFsm("MusicChannel" + (i + 1));
                channel.Start();
                MusicChannelsPool.AddObject(channel);
                MusicChannelsList.Add(channel);
            }
        }

        /// <summary>
        /// Scan the whole scene for LgAudioManager AudioSourceWrappers
        /// </summary>
        public override void DoOnApplicationLoadScene()
        {
            // Collects duplicate names separated by ';' so one warning lists them all.
            string badSfxClipList = string.Empty;
            LgAudioManagerSfx[] list = UnityEngine.Object.FindSceneObjectsOfType(typeof(LgAudioManagerSfx)) as LgAudioManagerSfx[]; // find all AudioSourceWrappers in scene
            for (int i = 0; i < list.Length; i++)
            {
                if (list[i].thisClip != null)   /// Make sure its a valid AudioSourceWrapper
                {
                    // Keys are lower-cased, so lookups are case-insensitive and two objects
                    // differing only in case count as duplicates.
                    string name = list[i].name.ToLower();
                    // First object found keeps the name; later duplicates are skipped and only
                    // reported.
                    if (SourceSfxClips.ContainsKey(name))
                    {
                        badSfxClipList += name + ";";
                    }
                    else
                    {
                        SourceSfxClips.Add(name, list[i]);
                    }
                }
            }

            if (badSfxClipList.Length > 0)
            {
                DebugLogWarning("AudioClips in scene multiple times: " + badSfxClipList); /// Rename the he offending AudioSourceWrapper children Gameobject(s)
            }

            // Reused for the music pass; music and sfx names live in separate dictionaries, so the
            // same name may appear once in each.
            badSfxClipList = string.Empty;
            LgAudioManagerMusic[] list2 = UnityEngine.Object.FindSceneObjectsOfType(typeof(LgAudioManagerMusic)) as LgAudioManagerMusic[]; // find all AudioSourceWrappers in scene
            for (int i = 0; i < list2.Length; i++)
            {
                if (list2[i].thisClip != null)   /// Make sure its a valid AudioSourceWrapper
                {
                    string name = list2[i].name.ToLower();
                    if (SourceMusicClips.ContainsKey(name))
                    {
                        badSfxClipList += name + ";";
                    }
                    else
                    {
                        SourceMusicClips.Add(name, list2[i]);
                    }
                }
            }

            if (badSfxClipList.Length > 0)
            {
                DebugLogWarning("AudioClips in scene multiple times: " + badSfxClipList); /// Rename the he offending AudioSourceWrapper children Gameobject(s)
            }
        }

        /// <summary>
        /// Terminates and frees every sfx and music channel in use
        /// </summary>
        public override void DoOnApplicationPause()
        {
            // Walks backwards because FreeObject shrinks the used set; a forward index would skip
            // the channel that slides into the freed slot.
            for (int i = onlyInstance.SfxChannelsPool.GetUsedCount() - 1; i >= 0; i--)
            {
                LgAudioChannelFsm toTerminate = onlyInstance.SfxChannelsPool.GetUsedObject(i);
                toTerminate.Terminate();
                SfxChannelsPool.FreeObject(toTerminate);
            }

            for (int i = MusicChannelsPool.GetUsedCount() - 1; i >= 0; i--)
            {
                LgAudioChannelFsm toTerminate = onlyInstance.MusicChannelsPool.GetUsedObject(i);
                toTerminate.Terminate();
                MusicChannelsPool.FreeObject(toTerminate);
            }
        }

        public override void DoOnApplicationResume()
        {
        }

        /// <summary>
        /// Rebuilds both lookup tables from the whole scene; without the Clear calls every existing
        /// name would be reported as a duplicate.
        /// </summary>
        public override void DoOnApplicationLoadAdditiveScene()
        {
            onlyInstance.SourceMusicClips.Clear();
            onlyInstance.SourceSfxClips.Clear();
            onlyInstance.DoOnApplicationLoadScene();
        }

        /// <summary>
        /// Clean up references to prior scene. No need to Destroy() our children, the next scene loaded will overwrite our singleton instance.
        /// </summary>
        public override void DoOnApplicationUnloadScene()
        {
            // Only sfx channels are terminated here; music channels keep playing across the
            // unload, while the clip tables they were looked up from are cleared.
            for (int i = onlyInstance.SfxChannelsPool.GetUsedCount() - 1; i >= 0; i--)
            {
                LgAudioChannelFsm toTerminate = onlyInstance.SfxChannelsPool.GetUsedObject(i);
                toTerminate.Terminate();
                SfxChannelsPool.FreeObject(toTerminate);
            }
            // Queued sounds reference objects of the scene being unloaded, so they are dropped
            // rather than played later.
            SfxWaitingList.Clear();
            SourceSfxClips.Clear();
            SourceMusicClips.Clear();
        }

        public static void MuteSfx(bool bMute)
        {
            // Goes through the fixed list rather than the pool so idle channels are muted too and
            // stay muted when next used.
            for(int i = 0; i < onlyInstance.SfxChannelsList.Count; i++)
            {
              onlyInstance.SfxChannelsList[i].Mute(bMute);
            } 
        }

        public static void MuteMusic(bool bMute)
        {
            for (int i = 0; i < onlyInstance.MusicChannelsList.Count; i++)
            {
                onlyInstance.MusicChannelsList[i].Mute(bMute);
            }
        }

        /// <summary>
        /// Searches music channels first, then SFX channels.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static LgAudioChannelFsm GetChannelForSound(string name)
        {
            LgAudioChannelFsm channel = null;
            for (int i = 0; i < onlyInstance.MusicChannelsPool.GetUsedCount(); i++)
            {
                if (onlyInstance.MusicChannelsPool.GetUsedObject(i).instance != null &&
                    onlyInstance.MusicChannelsPool.GetUsedObject(i).instance.name.ToLower() == name.ToLower())
                {
                    channel = onlyInstance.MusicChannelsPool.GetUsedObject(i);
                    break;
                }
            }

            if (channel == null)
            {
                for (int i = 0; i < onlyInstance.SfxChannelsPool.GetUsedCount(); i++)
                {
                    if (onlyInstance.SfxChannelsPool.GetUsedObject(i).instance != null &&
                        onlyInstance.SfxChannelsPool.GetUsedObject(i).instance.name.ToLower() == name.ToLower())
                    {
                        channel = onlyInstance.SfxChannelsPool.GetUsedObject(i);
                        break;
                    }
                }
            }

            return channel;
        }

        /// <summary>
        /// Searches music channels first, then SFX channels.
        /// </summary>
        /// <param name="instanceId"></param>
        /// <returns></returns>
        public static LgAudioChannelFsm GetChannelForSound(int instanceId)
        {
            LgAudioChannelFsm channel = null;
            for (int i = 0; i < onlyInstance.MusicChannelsPool.GetUsedCount(); i++)
            {
                if (onlyInstance.MusicChannelsPool.GetUsedObject(i).instance != null &&
                    onlyInstance.MusicChannelsPool.GetUsedObject(i).instance.InstanceId == instanceId)
                {
                    channel = onlyInstance.MusicChannelsPool.GetUsedObject(i);
                    break;
                }
            }

            if (channel == null)
            {
                for (int i = 0; i < onlyInstance.SfxChannelsPool.GetUsedCount(); i++)
                {
                    if (onlyInstance.SfxChannelsPool.GetUsedObject(i).instance != null &&
                        onlyInstance.SfxChannelsPool.GetUsedObject(i).instance.InstanceId == instanceId)
                    {
                        channel = onlyInstance.SfxChannelsPool.GetUsedObject(i);
                        break;
                    }
                }
            }

            return channel;
        }

        /// <summary>
        /// Plays the music track of the name provided from the scene list of music AudioSourceWrappers, unless it is already playing.
        /// Passes back SoundInstance's InstanceId on success, -1 on failure.
        /// </summary>
        /// <param name="musicName"></param>
        /// <returns></returns>
        public static int PlayMusic(string musicName)
        {
            int finalInstanceId = -1;

            LgAudioManagerMusic match = null;
            // Unknown names only log a warning; the method then returns -1.
            if (!onlyInstance.SourceMusicClips.ContainsKey(musicName.ToLower()))
            {
                DebugLogWarning("Can't locate music: " + musicName, "LgAudioManager");
            }
            else
            {
                match = onlyInstance.SourceMusicClips[musicName.ToLower()];
            }

            if (match != null)
            {
                SoundInstance matchingSound = null;

                // look through music first; a channel fading out does not count as playing
                for (int i = onlyInstance.MusicChannelsPool.GetUsedCount() - 1; i >= 0; i--)
                {
                    LgAudioChannelFsm channel = onlyInstance.MusicChannelsPool.GetUsedObject(i);
                    if (channel.IsPlaying() && !channel.IsStopping() && channel.instance.name.ToLower() == musicName.ToLower())
                    {
                        matchingSound = channel.instance;
                        break;
                    }
                }

                if (matchingSound != null)
                {
                    DebugLogWarning("Music clip already playing, ignoring play request: " + musicName);
                }
                else
                {
                    SoundInstance thisSound = new SoundInstance(match);
                    finalInstanceId = thisSound.InstanceId;
                    PlayMusicInstance(thisSound);
                }
            }

            return finalInstanceId;
        }

        /// <summary>
        /// Plays the Sfx of the name provided from the scene list of Sfx AudioSourceWrappers, after an optional delay.
        /// Passes back SoundInstance's InstanceId on success, -1 on failure.
        /// </summary>
        /// <param name="audioClipName"></param>
        /// <param name="delay"></param>
        /// <returns></returns>
        public static int PlaySfx(string audioClipName, float delay = 0)
        {
            int finalInstanceId = -1;

            if (onlyInstance.SourceSfxClips.ContainsKey(audioClipName.ToLower()))
            {
                LgAudioManagerSfx matchingMusic = onlyInstance.SourceSfxClips[audioClipName.ToLower()];

                if (matchingMusic != null)
                {
                    SoundInstance thisSound = new SoundInstance(matchingMusic);
                    finalInstanceId = thisSound.InstanceId;
                    // A positive delay sends the sound straight to the waiting list, where
                    // DoFixedUpdate counts it down.
                    thisSound.delay = delay;
                    PlaySoundInstance(thisSound);
                }
            }
            else
            {
                DebugLogWarning("Can't locate sound: " + audioClipName, "LgAudioManager");
            }

            return finalInstanceId;
        }

        /// <summary>
        /// Creates a SoundInstance for the Sfx of the name provided without playing it
        /// </summary>
        /// <param name="audioClipName"></param>
        /// <returns></returns>
        public static SoundInstance CreateSoundInstance(string audioClipName)
        {
            // Returns null for an unknown name; the instance is not queued or played until passed
            // to PlaySoundInstance.
            SoundInstance finalInstance = null;

            if (onlyInstance.SourceSfxClips.ContainsKey(audioClipName.ToLower()))
            {
                LgAudioManagerSfx matchingMusic = onlyInstance.SourceSfxClips[audioClipName.ToLower()];

                if (matchingMusic != null)
                {
                    finalInstance = new SoundInstance(matchingMusic);
                }
            }
            else
            {
                DebugLogWarning("Can't locate sound: " + audioClipName, "LgAudioManager");
            }

            return finalInstance;
        }

        /// <summary>
        /// Search for this sound by name. First checks playing sounds, then the waiting list
        /// </summary>
        /// <param name="soundName"></param>
        /// <returns></returns>
        public static SoundInstance GetSoundInstance(string soundName)
        {
            SoundInstance finalInstance = null;

            LgAudioChannelFsm channel = GetChannelForSound(soundName);
            if (channel != null)
            {
                finalInstance = channel.instance;
            }
            else
            {
                for (int i = 0; i < onlyInstance.SfxWaitingList.Count; i++)
                {
                    if (onlyInstance.SfxWaitingList[i].name.ToLower() == soundName.ToLower())
                    {
                        finalInstance = onlyInstance.SfxWaitingList[i];
                        break;
                    }
                }
            }
            return finalInstance;
        }

        /// <summary>
        /// Search for this sound by name. First checks playing sounds, then the waiting list
        /// </summary>
        /// <param name="musicInstance"></param>
        /// <returns></returns>
        public static SoundInstance GetMusicInstance(string musicInstance)
        {
            return GetSoundInstance(musicInstance);
        }

        /// <summary>
        /// Returns false both for a delayed sound and when no channel is free; in both cases the
        /// instance is queued, not lost.
        /// </summary>
        public static bool PlaySoundInstance(SoundInstance instance)
        {
            bool success = false;

            // Delays under 1 ms count as zero to avoid float leftovers from the countdown keeping
            // a sound queued.
            if (instance.delay < .001f)
            {
                LgAudioChannelFsm channel = onlyInstance.SfxChannelsPool.UseObject();
                if (channel != null)
                {
                    channel.Play(instance);
                    success = true;
                }
            }
            if (!success)
            {
                onlyInstance.SfxWaitingList.Add(instance);
            }

            return success;
        }

        /// <summary>
        /// Unlike sfx, music is never queued: with no free channel the request fails and returns
        /// false.
        /// </summary>
        public static bool PlayMusicInstance(SoundInstance instance)
        {
            bool success = false;

            LgAudioChannelFsm channel = onlyInstance.MusicChannelsPool.UseObject();
            DebugAssert(channel != null, "Requested to play more music tracks than were requested in Core Loader");
            if (channel != null)
            {
                channel.Play(instance);
                success = true;
            }

            return success;
        }
        /// <summary>
        /// Locates the sfx channel playing the sound instance with the id provided and stops it.
        /// </summary>
        /// <param name="instanceId"></param>
        /// <returns></returns>
        public static bool StopSfx(int instanceId)
        {
            bool success = false;

            for (int i = onlyInstance.SfxChannelsPool.GetUsedCount() - 1; i >= 0; i--)
            {
                LgAudioChannelFsm channel = onlyInstance.SfxChannelsPool.GetUsedObject(i);
                if (channel.instance != null && channel.instance.InstanceId == instanceId)
                {
                    success = true;
                    channel.StopSound();
                    break;
                }
            }

            return success;
        }

        /// <summary>
        /// Locates the music channel playing the sound instance with the id provided and stops it.
        /// </summary>
        /// <param name="instanceId"></param>
        /// <returns></returns>
        public static bool StopMusic(int instanceId)
        {
            bool success = false;

            for (int i = onlyInstance.MusicChannelsPool.GetUsedCount() - 1; i >= 0; i--)
            {
                LgAudioChannelFsm channel = onlyInstance.MusicChannelsPool.GetUsedObject(i);
                if (channel.instance != null && channel.instance.InstanceId == instanceId)
                {
                    success = true;
                    channel.StopSound();
                    break;
                }
            }

            return success;
        }

        /// <summary>
        /// Used to select which sound to play after the current one is finished.
        /// </summary>
        /// <returns></returns>
        SoundInstance GetHighestPriorityWaitingSound()
        {
            SoundInstance highest = null;
            if (SfxWaitingList.Count > 0)
            {
                for (int i = 0; i < SfxWaitingList.Count; i++)
                {
                    // The delay check is inside, so a delayed first entry leaves highest null and
                    // the next entry is accepted on any priority.
                    if (highest == null || SfxWaitingList[i].Priority > highest.Priority)
                    {
                        if (SfxWaitingList[i].delay < 0.001)
                        {
                            highest = SfxWaitingList[i];
                        }
                    }
                }
            }
            return highest;
        }

        /// <summary>
        /// Called by LgApplication every Update()
        /// Main logic function. Queues up sfx, prioritizes them, interrupts one with another, free the channels
        /// </summary>
        public override void DoFixedUpdate()
        {
            for (int i = onlyInstance.SfxChannelsPool.GetUsedCount() - 1; i >= 0; i--)
            {
                LgAudioChannelFsm channel = onlyInstance.SfxChannelsPool.GetUsedObject(i);
                if (!channel.IsPlaying())
                {
                    onlyInstance.SfxChannelsPool.FreeObject(channel);
                    // At most one channel is freed per update; others wait for later frames.
                    break;
                }
            }

            for (int i = 0; i < SfxWaitingList.Count; i++)
            {
                if (SfxWaitingList[i].delay > 0.001f)
                {
                    // Delay counts down on the queue; age only starts once it reaches zero.
                    SfxWaitingList[i].delay -= Time.deltaTime;
                }
                else
                {
                    SfxWaitingList[i].age += Time.deltaTime;

                    // Non-looping sounds that would start with less than SOUND_CLIP_LENGTH left,
                    // or have no clip, are dropped. Example: a 2 s clip aged 1.8 s has 0.2 s left
                    // and is removed.
                    if (SfxWaitingList[i].thisClip == null || SfxWaitingList[i].thisClip.length - SfxWaitingList[i].age < SOUND_CLIP_LENGTH)
                    {
                        if (!SfxWaitingList[i].Loop)
                        {
                            SfxWaitingList.RemoveAt(i);
                            // Only one removal per update, which also keeps the loop index valid
                            // after RemoveAt.
                            break;
                        }
                    }
                }
            }

            if (SfxWaitingList.Count > 0)
            {
                SoundInstance nextSound = GetHighestPriorityWaitingSound();
                if (nextSound != null)
                {
                    if (SfxChannelsPool.GetFreeCount() > 0)
                    {
                        // Removed before playing so PlaySoundInstance's own requeue on failure
                        // does not leave a duplicate entry.
                        SfxWaitingList.Remove(nextSound);
                        PlaySoundInstance(nextSound);
                    }
                    else
                    {
                        // No free channel: find the lowest-priority playing sound and interrupt it
                        // only if the waiting one is strictly higher. The waiting sound then
                        // starts on a later update once the channel frees.
                        LgAudioChannelFsm lowestItem = SfxChannelsPool.GetUsedObject(0);

                        for (int i = 0; i < onlyInstance.SfxChannelsPool.GetUsedCount(); i++)
                        {
                            // Priority drops to -1 once a non-looping sound passes its cutoff, so
                            // sounds near their end are interrupted first.
                            if (lowestItem.instance.Priority > SfxChannelsPool.GetUsedObject(i).instance.Priority)
                            {
                                lowestItem = SfxChannelsPool.GetUsedObject(i);
                            }
                        }

                        if (lowestItem.instance.Priority < nextSound.Priority)
                        {
                            lowestItem.Interrupt();
                        }
                    }
                }
            }

            // process music Channels
            for (int i = onlyInstance.MusicChannelsPool.GetUsedCount() - 1; i >= 0; i--)
            {
                LgAudioChannelFsm channel = onlyInstance.MusicChannelsPool.GetUsedObject(i);
                if (!channel.IsPlaying())
                {
                    onlyInstance.MusicChannelsPool.FreeObject(channel);
                    break;
                }
            }
        }

        /// <summary>
        /// Called from an AudioChannelFSM, sound is added to the que to play again for a short time.
        /// </summary>
        public static void HandleInterruptedSound(SoundInstance sound)
        {
            onlyInstance.SfxWaitingList.Add(sound);
        }

        /// <summary>
        /// Index is into the fixed channel list, 0 to MAX_AUDIO_SFX_CHANNELS-1; returns -1 when the
        /// channel holds no sound.
        /// </summary>
        public static int GetPlayingInstanceForSfxChannel(int channel)
        {
            DebugAssert(channel >= 0 && channel < onlyInstance.SfxChannelsList.Count, "Out of bounds");
            SoundInstance theSound = onlyInstance.SfxChannelsList[channel].instance;
            int id = -1;
            if (theSound != null)
            {
                id = theSound.InstanceId;
            }
            return id;
        }

        /// <summary>
        /// Returns an empty string when the channel holds no sound.
        /// </summary>
        public static string GetPlayingSfxNameForChannel(int channel)
        {
            DebugAssert(channel >= 0 && channel < onlyInstance.SfxChannelsList.Count, "Out of bounds");
            SoundInstance theSound = onlyInstance.SfxChannelsList[channel].instance;
            string name = string.Empty;
            if (theSound != null)
            {
                name = theSound.name;
            }
            return name;
        }

        public static int GetPlayingInstanceForMusicChannel(int channel)
        {
            DebugAssert(channel >= 0 && channel < onlyInstance.MusicChannelsList.Count, "Out of bounds");
            SoundInstance theSound = onlyInstance.MusicChannelsList[channel].instance;
            int id = -1;
            if (theSound != null)
            {
                id = theSound.InstanceId;
            }
            return id;
        }

        public static string GetPlayingMusicNameForChannel(int channel)
        {
            DebugAssert(channel >= 0 && channel < onlyInstance.MusicChannelsList.Count, "Out of bounds");
            SoundInstance theSound = onlyInstance.MusicChannelsList[channel].instance;
            string name = string.Empty;
            if (theSound != null)
            {
                name = theSound.name;
            }
            return name;
        }


        /// <summary>
        /// Container class used to pass a customized AudioSource around in a container
        /// </summary>
        public class SoundInstance
        {
            public string name;                 /// Name of the AudioSourceWrapper object this sound was created from
            public AudioClip thisClip;          /// A straight reference to the AudioClip being played
            public float FadeOutLength = SOUND_FADE_IN_LENGTH; /// Sound to stopped by LgAudioManager will fade out for this amount of time
            int _priority;
            public bool Loop;                   /// Flag if continually looped 
            public float AudioCutoff;           /// Used to determine priority - if sound is going to end soon, give it a high priority
            /// <summary>
            /// Shared counter; each new instance takes the next id, so ids grow and are not reused
            /// while the program runs.
            /// </summary>
            private static int SoundInstanceId; /// Static instance ids used as a reference
            public int InstanceId;              /// Instance ID of this sound
            public float age = 0;               /// Age counter for when AudioCutoff is checked. This allows reuse of the same instance data to play the sound overlapping itself
            public float finalVolume;           /// After variation is added, this one is used
            public float finalPitch;            /// After variation is added, this one is used
            public bool bWasInterrupted = false;/// Set when interrupted by a higher priority sound
            public float delay;                 /// How long to wait, in seconds, before playing the sound.

            public SoundInstance(LgAudioManagerSfx clip)
            {
                name = clip.name;
                thisClip = clip.thisClip;
                Priority = clip.Priority;
                Loop = clip.Loop;
                FadeOutLength = clip.FadeOutLength;

                AudioCutoff = clip.AudioCutoff;
                // A cutoff of 0 means "use 90% of the clip". Example: a 4 s clip gets a cutoff of
                // 3.6 s.
                if (AudioCutoff == 0)
                {
                    if (thisClip != null)
                    {
                        AudioCutoff = thisClip.length * 0.9f;		// don't let sound clips get any closer than 90% of their length :D
                    }
                }

                // Volume is clamped to 0..1 after variation; pitch is not clamped. Example: Volume
                // 1, VolumeRandom 0.1 picks 0.9..1.1, then 1.0 is the top.
                float volume = LgBaseClass.RandomFloat(clip.Volume - clip.VolumeRandom, clip.Volume + clip.VolumeRandom);
                finalVolume = Mathf.Clamp(volume, 0f, 1f);
                finalPitch = LgBaseClass.RandomFloat(clip.Pitch - clip.PitchRandom, clip.Pitch + clip.PitchRandom);

                InstanceId = SoundInstanceId++;
                age = 0;
            }

            /// <summary>
            /// Music gets no priority or cutoff, so _priority and AudioCutoff stay 0 and the
            /// Priority getter returns -1 for any age above 0 when not looping.
            /// </summary>
            public SoundInstance(LgAudioManagerMusic music)
            {
                name = music.name;
                thisClip = music.thisClip;
                Loop = music.Loop;
                finalVolume = music.Volume;
                finalPitch = music.Pitch;

                InstanceId = SoundInstanceId++;
                FadeOutLength = music.FadeOutLength;

                age = 0;
            }

            public int Priority
            {
                get
                {
                    // Past its cutoff a non-looping sound reports -1, ranking below any priority
                    // of 0 or more.
                    if (!Loop && age > AudioCutoff)
                    {
                        return -1;
                    }
                    return _priority;
                }
                set
                {
                    _priority = value;
                }
            }
        }

    }
}
