/*
 * Wraps one scene AudioSource, found by GameObject name, and adds timed fade-in and fade-out on
 * top of the LgFsm base, which holds the current state. The constructor records itself in a static
 * field, applies the shared static volume and builds two nested states. When a web build runs from
 * a local file path, it also starts loading an .ogg clip. Play(float) enters PlayingState, which
 * ramps the volume up from near zero; Stop(float) enters StoppingState, which ramps it down and
 * then stops the source. Each state clears the current state once the source stops playing, and on
 * exit puts back the volume it saved on entry.
 */
using System;
using EvbeNia.FsmManagement;
using EvbeNia;
using UnityEngine;


namespace EvbeNia.Audio {
    /// <summary>
    /// LgSound
    /// </summary>
    public class LgSound : LgFsm {
        /// <summary>
        /// Every constructor call overwrites this, so it refers to the most recently created
        /// instance.
        /// </summary>
        public static LgSound onlyInstance;
		
		private AudioSource sound;			// saved so it doesn't need to be retrieved later
		private PlayingState playingState;		// sound fades up
		private StoppingState stoppingState;		// sound fades out
        /// <summary>
        /// Static, so a volume set through SetVolume on any instance is applied to every source
        /// assigned afterwards.
        /// </summary>
        private static float persistantVolume = 1f;

		private float fadeInTime, fadeOutTime;

		private float origVolume;			// volume on the sound source when first loaded
        
        
        /// <summary>
        /// Play only takes this download's clip once more than 10 bytes have arrived; until then
        /// the source keeps its existing clip.
        /// </summary>
        private WWW webAudioFile;

        /// <summary>
        /// The resource name doubles as the asset name.
        /// </summary>
        public LgSound(string resourcename) : this(resourcename, resourcename) { }

		/// <summary>
		/// FSM that only handles volume since there are no sound states really, other than playing and not playing (handled in FSMManager)
		/// </summary>
		/// <param name="resourcename"></param>
		public LgSound (string resourcename, string assetname) : base(resourcename) {
            onlyInstance = this;

			GameObject source = GameObject.Find (resourcename);
			LgBaseClass.DebugAssert (source != null, "Can't locate AudioSource: " + resourcename);		
			sound = (AudioSource)source.GetComponent ("AudioSource");
            sound.volume = persistantVolume;
			
            LgBaseClass.DebugAssert( sound != null, "Can't locate AudioSource: "+resourcename);
            
            // The path is the data path plus the asset name and ".ogg", so asset "theme" loads
            // "<dataPath>/theme.ogg".
            if (LgCore.IsWeb() && Application.dataPath.StartsWith("file"))
            {
                string path = Application.dataPath + "/" + assetname + ".ogg";
                LgBaseClass.DebugLog("Attempting to read audio file: " + assetname + ".ogg");
                webAudioFile = new WWW(path);
            }


			playingState = new PlayingState(this);
			stoppingState = new StoppingState(this);
		
			EvbeNia.FsmManagement.LgFsmManager.onlyInstance.AddListener(this);
        }

        /// <summary>
        /// Points the wrapper at another scene source and reapplies the shared volume; the existing
        /// states and the listener registration are kept.
        /// </summary>
        public void ChangeAudioSource(string resourcename, string assetname)
        {
            GameObject source = GameObject.Find(resourcename);
            LgBaseClass.DebugAssert(source != null, "Can't locate AudioSource: " + resourcename);
            sound = (AudioSource)source.GetComponent("AudioSource");
            sound.volume = persistantVolume;

            LgBaseClass.DebugAssert(sound != null, "Can't locate AudioSource: " + resourcename);

            if (LgCore.IsWeb() && Application.dataPath.StartsWith("file"))
            {
                string path = Application.dataPath + "/" + assetname + ".ogg";
                LgBaseClass.DebugLog("Attempting to read audio file: " + assetname + ".ogg");
                webAudioFile = new WWW(path);
            }
        }

		public GameObject GetGameObject() {
			return sound.gameObject;
		}

        public bool IsAudioSourceNull()
        {
            bool bIsNull = true;
            if (sound != null)
            {
                bIsNull = false;
            }

            return bIsNull;
        }

        public void Play() {

            if (webAudioFile != null && webAudioFile.bytes.Length > 10)
            {
                sound.clip = webAudioFile.audioClip;
            }
			sound.Play();
		}

		/// <summary>
		/// Does not start the source directly; PlayingState.EnterState calls Play after silencing
		/// it.
		/// </summary>
		public void Play(float fadeInTime) {

            if (webAudioFile != null && webAudioFile.bytes.Length > 10)
            {
                sound.clip = webAudioFile.audioClip;
            }
			this.fadeInTime = fadeInTime;
			SwapState(playingState);
		}

		/// <summary>
		/// Returns true while a fade state is active, even a fade-out, or while the source itself
		/// reports playing.
		/// </summary>
		public bool IsPlaying(){
			bool bPlaying = false;
			if (sound == null)
			{
				bPlaying = false;
			}
			else if(CurrentState != null || sound.isPlaying)
			{
				bPlaying = true;
			}
			return bPlaying;
		}

		public override void Stop() {
			Stop(0f);
		}

		/// <summary>
		/// Ignored while already stopping, so repeated calls don't restart the fade from the
		/// already lowered volume.
		/// </summary>
		public void Stop(float fadeOutTime) {
			if (CurrentState != stoppingState) {
				this.fadeOutTime = fadeOutTime;
				SwapState(stoppingState, true);
			}
		}

		public void SetPitch(float pitch) {
			sound.pitch = pitch;
		}

		/// <summary>
		/// Also stores the value in the static, so later sources start at this volume.
		/// </summary>
		public void SetVolume(float volume) {
			sound.volume = persistantVolume = volume;
		}

		public float GetVolume() {
			LgBaseClass.DebugAssert (sound != null, "Sound cannot be equal to null");
			return sound.volume;
		}

		/// <summary>
		/// PlayingState fades up a source on enter by fadeInTime selected when play was called (becuase this class is owned by FsmManager)
		/// </summary>
		public class PlayingState : LgFsmState {
			protected LgSound mainFsm;
			private float delayCounter;
			private float volume;

			public PlayingState(LgSound parent) :base(parent){
				mainFsm = parent;
			}
			
			public override void DoUpdate()
			{
				delayCounter+=GetDeltaTime();
			
				// Example: fadeInTime 2 and saved volume 0.8; at 0.5 s the volume is Lerp(0, 0.8,
				// 0.25) = 0.2. With fadeInTime 0, the first nonzero delta jumps straight to full
				// volume.
				if(delayCounter > mainFsm.fadeInTime) {
					mainFsm.sound.volume = volume;
				} else {
					mainFsm.sound.volume = Mathf.Lerp(0, volume, delayCounter/mainFsm.fadeInTime);
				}
				
				if(!mainFsm.sound.isPlaying) {
					// Once the clip has ended, clearing the state runs ExitState and leaves
					// IsPlaying to the source alone.
					mainFsm.SwapState(null);
				}
			}
			
			public override void EnterState()
			{
				delayCounter = 0;
				// The current source volume becomes the fade target, so SetVolume before Play
				// decides how loud the fade ends.
				volume = mainFsm.sound.volume;
				mainFsm.sound.volume = 0.0001f;
				mainFsm.sound.Play();
			}
			
			public override void ExitState()
			{
				// Restores the target even if the fade is cut short, so the source is never left
				// partly faded.
				mainFsm.sound.volume = volume;
			}	
		}


		/// <summary>
		/// StoppingState fades down a source on enter by fadeOutTime selected when stop was called (becuase this class is owned by FsmManager)
		/// </summary>
		public class StoppingState : LgFsmState {
			protected LgSound mainFsm;
			private float delayCounter;
			private float volume;
		
			public StoppingState(LgSound parent) :base(parent){
				mainFsm = parent;
			}
			
			public override void DoUpdate()
			{
				delayCounter+=GetDeltaTime();
			
				if(delayCounter > mainFsm.fadeOutTime) {			
					mainFsm.sound.Stop();;
				} else {
					// Ramps from the volume captured on entry down to zero.
					mainFsm.sound.volume = Mathf.Lerp(volume, 0, delayCounter/mainFsm.fadeOutTime);
				}
				
				if(!mainFsm.sound.isPlaying) {
					mainFsm.SwapState(null);
				}
			}
			
			public override void EnterState()
			{
				delayCounter = 0;
				volume = mainFsm.sound.volume;
			}
			
			public override void ExitState()
			{
				// Restores the pre-fade volume after stopping, so the next Play fades up to it
				// rather than to zero.
				mainFsm.sound.volume = volume;
			}	
		}
		
	}
}
