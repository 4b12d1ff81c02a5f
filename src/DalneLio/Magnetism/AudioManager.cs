/*
 * Loads and plays background music and sound effects for the whole game through two AudioSources,
 * as a singleton. InitAudioManager restores the saved mute flag via ES2 and loads clips from
 * Resources one at a time. Only after that does it subscribe to the scene-transition events and
 * the enter-map signal; until then the clip fields are null and no handlers are attached. Music
 * fades out with DOTween when a transition starts, and the new scene's clip is chosen when it
 * ends; the clip is not restarted if it is unchanged. Short cues use PlayOneShot gated on
 * SoundOff. Win, lose and map-entry cues dip the music through CoFadeBGM.
 */
using System.Collections;
using DalneLio.Magnetism.Battle;
using DG.Tweening;
using UnityEngine;

namespace DalneLio.Magnetism
{
	using UnityEngine.SceneManagement;

	public class AudioManager : MonoBehaviour
    {
        public AudioSource MusicSource;
        public AudioSource SoundsSource;
        /// <summary>
        /// ES2 key under which SoundOff is persisted by ChangeAudioState and read back by
        /// InitAudioManager.
        /// </summary>
        private const string AUDIO_STATE_KEY = "AudioStateSetting";
        private const string BuyDiamondOKSoundKEY = "Audios/FX/GetDiamond";
        private const string BuyEnergyOKSoundKEY = "Audios/FX/GetEnergy";
        public static AudioManager Instance;
        /// <summary>
        /// When true, every play method returns without playing and ChangeAudioState pauses the
        /// music.
        /// </summary>
        public bool SoundOff;
        /// <summary>
        /// Eight section clips, picked in OnSceneTransed by the current map modulo the array
        /// length.
        /// </summary>
        private AudioClip[] sectionBGMs;
        private AudioClip[] mapDayBGMs;
        /// <summary>
        /// Uses MapViewController's current index if that instance exists, otherwise
        /// BattleManager's current map if it exists, otherwise clip 0. The index is used as-is, so
        /// it must fall within the eight loaded clips. The array is null until InitAudioManager
        /// runs.
        /// </summary>
        public AudioClip MapDayBGM
		{
			get
			{
				if (MapViewController.Instance != null)
				{
					return mapDayBGMs [MapViewController.Instance.CurrentIndex];
				}
				else
				{
					if (BattleManager.HasInstance)
					{
						return mapDayBGMs[BattleManager.Instance.CurrentMap];
					}
					else
					{
						return mapDayBGMs [0];
					}
				}

			}
		}
        private AudioClip endlessBGM;
        private AudioClip shopBGM;
        private AudioClip clickSound;
        private AudioClip cancelSound;
        private AudioClip dieSound;
        private AudioClip winSound;
        private AudioClip loseSound;
        private AudioClip[] starFXSounds;
        private AudioClip[] winCountFXSounds;
        public AudioClip PanelOpenSource;
        public AudioClip PanelCloseSource;
        /// <summary>
        /// Captured in Awake from the inspector volumes and used as the restore target after fades.
        /// </summary>
        private float originMusicVolume;
        private float originSoundVolume;
		/// <summary>
		/// Music volume that CoFadeBGM drops to while a win, lose or map-entry cue plays.
		/// </summary>
		public float FadeToLowVolume;
		public float NeedSetDownRate;        

        /// <summary>
        /// Every scene falls to default, so this always yields originMusicVolume. It still reads
        /// GameSceneManager.Instance, which must exist.
        /// </summary>
        private float GetCurrentMusicVolume
        {
            get
            {
                switch (GameSceneManager.Instance.CurrentScene)
                {
                    default:
                        return originMusicVolume;
                }

            }
        }
        private float GetCurrentSoundVolume
        {
            get
            {
                switch (GameSceneManager.Instance.CurrentScene)
                {
                    default:
                        return originSoundVolume;
                }
            }
        }
		/// <summary>
		/// When set, OnSceneTransing keeps the music playing unless the section is a multiple of
		/// 100. It is cleared at the start of every transition, so it affects only the next one.
		/// </summary>
		private bool shouldGoToNextSectionChangeBG = false;

		public bool GoToNextSectionChangeBattleBG
		{
			set{ shouldGoToNextSectionChangeBG = value; }
		}

		/// <summary>
		/// Seconds CoFadeBGM takes to bring the music back up.
		/// </summary>
		public float MapSlideFadeUpDuration;

        private void Awake()
        {
            Instance = this;
            // MusicSource and SoundsSource must be assigned before Awake, since their volumes are
            // read here.
            originMusicVolume = MusicSource.volume;
            originSoundVolume = SoundsSource.volume;
        }

		public IEnumerator InitAudioManager()
        {
            // With no saved key, SoundOff keeps its inspector value.
            if (ES2.Exists(AUDIO_STATE_KEY))
            {
                SoundOff = ES2.Load<bool>(AUDIO_STATE_KEY);
            }
            // Each load is awaited before the next starts. A missing resource becomes null through
            // the as cast without raising an error here.
            sectionBGMs = new AudioClip[8];
            for (int i = 0; i < sectionBGMs.Length; i++)
            {
                AudioClip audio = null;
                // For example, i = 3 loads "Audios/BGMusic/section_BGM_3".
                ResourceRequest request = Resources.LoadAsync<AudioClip>(string.Format("Audios/BGMusic/section_BGM_{0}", i));
                yield return request;

                audio = request.asset as AudioClip;

                sectionBGMs[i] = audio;
            }
            mapDayBGMs = new AudioClip[8];
            for (int i = 0; i < mapDayBGMs.Length; i++)
            {
                ResourceRequest request = Resources.LoadAsync<AudioClip>(string.Format("Audios/BGMusic/MapDayBGM{0}_loop", i));
                yield return request;
                mapDayBGMs [i] = request.asset as AudioClip;
            }
            ResourceRequest endlessRequest = Resources.LoadAsync<AudioClip>("Audios/BGMusic/bgm_endless_mode");
            yield return endlessRequest;
            endlessBGM = endlessRequest.asset as AudioClip;
            ResourceRequest shopRequest = Resources.LoadAsync<AudioClip>("Audios/BGMusic/shop");
            yield return shopRequest;
            shopBGM = shopRequest.asset as AudioClip;
            ResourceRequest clickRequest = Resources.LoadAsync<AudioClip>("Audios/click");
            yield return clickRequest;
            clickSound = clickRequest.asset as AudioClip;
            ResourceRequest cancelRequest = Resources.LoadAsync<AudioClip>("Audios/cancel");
            yield return cancelRequest;
            cancelSound = cancelRequest.asset as AudioClip;
            ResourceRequest dieRequest = Resources.LoadAsync<AudioClip>("Audios/hero_die");
            yield return dieRequest;
            dieSound = dieRequest.asset as AudioClip;
            ResourceRequest winRequest = Resources.LoadAsync<AudioClip>("Audios/section_win");
            yield return winRequest;
            winSound = winRequest.asset as AudioClip;
            ResourceRequest loseRequest = Resources.LoadAsync<AudioClip>("Audios/section_lose");
            yield return loseRequest;
            loseSound = loseRequest.asset as AudioClip;
            starFXSounds = new AudioClip[3];
            for (int i = 0; i < starFXSounds.Length; i++)
            {
                ResourceRequest request = Resources.LoadAsync<AudioClip>(string.Format("Audios/FX/star_{0}", i));
                yield return request;

                starFXSounds[i] = request.asset as AudioClip;
            }
            winCountFXSounds = new AudioClip[3];
            for (int i = 0; i < winCountFXSounds.Length; i++)
            {
                ResourceRequest request = Resources.LoadAsync<AudioClip>(string.Format("Audios/FX/winCount{0}", i));
                yield return request;

                winCountFXSounds[i] = request.asset as AudioClip;
            }
            // Subscribing only after every load lets the handlers assume all clips are loaded.
            GameSceneManager.Instance.SceneTransedEvent += OnSceneTransed;
            GameSceneManager.Instance.SceneTransingEvent += OnSceneTransing;
            SignalManager.EnterMapSignal.AddListener(OnEnterMap);
        }

        private void OnSceneTransing(GameScene scene)
        {
			// The || short-circuits, so BattleManager.Instance is read only when the flag is set.
			// With the flag set and CurrentSection 205, 205 % 100 = 5 and the music keeps playing.
			// At section 300 the music fades out.
			if (!shouldGoToNextSectionChangeBG || BattleManager.Instance.CurrentSection % 100 == 0)
            {
                MusicSource.DOFade(0, GameSceneManager.Instance.FadeOutTime);
            }
            if (scene == GameScene.Battle)
            {
                // The volume is captured before fading to 0, so after the fade completes and the
                // source stops it is restored for later effects.
                float volume = SoundsSource.volume;
                SoundsSource.DOFade(0, GameSceneManager.Instance.FadeOutTime).OnComplete(() =>
                    {
                        SoundsSource.Stop();
                        SoundsSource.volume = volume;
                    });
            }
			shouldGoToNextSectionChangeBG = false;
        }

        private void OnSceneTransed(GameScene scene)
        {
            bool transedIsEnded = false;
            switch (scene)
            {
                case GameScene.Menu:
                    PlayMode playMode = BattleManager.Instance.CurrentPlayMode;

					// If the clip is unchanged, the flag skips Play below so the track continues
					// instead of restarting.
					if (MusicSource.clip == MapDayBGM)
					{
						transedIsEnded = true;
					}
					MusicSource.clip = MapDayBGM;
                    break;
                case GameScene.Battle:
                    // C# remainder keeps the sign, so map 10 gives 2, but map -3 gives -3. The
                    // next check replaces that with 0.
                    int sectionBgmIndex = BattleManager.Instance.CurrentMap % sectionBGMs.Length;
                    if (sectionBgmIndex >= sectionBGMs.Length || sectionBgmIndex < 0)
                    {
                        sectionBgmIndex = 0;
                    }

					if (MusicSource.clip == sectionBGMs [sectionBgmIndex])
					{
						transedIsEnded = true;
					}

                    MusicSource.clip = sectionBGMs[sectionBgmIndex];
                    break;
                // Story and EndlessBattle have no same-clip check, so endlessBGM restarts from the
                // beginning. Scenes without a case, such as Transation, keep the current clip.
                case GameScene.Story:
                    MusicSource.clip = endlessBGM;
                    break;
                case GameScene.EndlessBattle:
                    MusicSource.clip = endlessBGM;
                    break;
            }

            // Menu is not faded up here, so its music volume stays where the outgoing fade left it
            // until something else raises it, such as CoFadeBGM after a map entry.
            if (!SoundOff && scene != GameScene.Transation)
            {
                if (scene != GameScene.Menu)
                {
                    MusicSource.DOFade(GetCurrentMusicVolume, GameSceneManager.Instance.FadeInTime);
                }
                // The return comes after the fade-up, so an unchanged clip still regains volume
                // without being restarted.
                if (transedIsEnded) {
					return;
				}
                MusicSource.Play();
            }
        }

		/// <summary>
		/// Uses the same same-clip rule as the Menu case. It has no SoundOff check of its own;
		/// OnEnterMap checks before calling it.
		/// </summary>
		private void OnMapTransed()
		{
			bool transedIsEnded = false;

			if (MusicSource.clip == MapDayBGM)
			{
				transedIsEnded = true;
			}
			MusicSource.clip = MapDayBGM;

			if (transedIsEnded) {
				return;
			}

			MusicSource.Play();

		}

		/// <summary>
		/// Muting pauses, so the playback position is kept and unmuting resumes it. A volume left
		/// at 0 by a fade is restored first. The state is saved on every call.
		/// </summary>
		public void ChangeAudioState(bool off)
        {
            SoundOff = off;
            if (off)
            {
                MusicSource.Pause();
            }
            else
            {
                if(MusicSource.volume == 0) {
                    MusicSource.volume = GetCurrentMusicVolume;
                }
                MusicSource.Play();
            }
            ES2.Save(SoundOff, AUDIO_STATE_KEY);
        }

        /// <summary>
        /// The playMode argument is not used. The map clip is always assigned and Play restarts it
        /// even if it was already playing.
        /// </summary>
        public void ChangePlayModeBGM(PlayMode playMode)
        {
			MusicSource.clip = MapDayBGM;
            if (!SoundOff)
            {
                MusicSource.Play();      
            }
        }

        public void PlayShopMusic()
        {
        }

        public void StopShopMusic()
        {
        }

        public void PlayClickSound()
        {
            if(!SoundOff)
                SoundsSource.PlayOneShot(clickSound);
        }

        public void PlayCancelSound()
        {
            if (!SoundOff)
                SoundsSource.PlayOneShot(cancelSound);
        }

        public void PlayDieSound()
        {
            if (!SoundOff)
                SoundsSource.PlayOneShot(dieSound);
        }

        /// <summary>
        /// Reads winSound.length, so InitAudioManager must have loaded the clip. For the clip's
        /// duration, music drops through CoFadeBGM and effects drop to 0.3.
        /// </summary>
        public void PlayWinSound()
        {
            if (!SoundOff)
            {
                float duration = winSound.length;
                StartCoroutine(CoFadeBGM(duration));
                StartCoroutine(SetWinAndLoseSoundVolume(duration));
                SoundsSource.PlayOneShot(winSound);
            }
        }

        public void PlayLoseSound()
        {
            if (!SoundOff)
            {
                float duration = loseSound.length;
                StartCoroutine(CoFadeBGM(duration));
                StartCoroutine(SetWinAndLoseSoundVolume(duration));
                SoundsSource.PlayOneShot(loseSound);
            }
        }

        /// <summary>
        /// Restores to GetCurrentSoundVolume after the wait, not to the volume that was in place
        /// before the call.
        /// </summary>
        IEnumerator SetWinAndLoseSoundVolume(float duration)
        {
            SoundsSource.volume = 0.3f;
            yield return new WaitForSeconds(duration);
            SoundsSource.volume = GetCurrentSoundVolume;
        }

        /// <summary>
        /// The index must be 0 to 2, since three star clips are loaded.
        /// </summary>
        public void PlayStarFXSound(int index)
        {
            if (!SoundOff)
                SoundsSource.PlayOneShot(starFXSounds[index]);
        }
        /// <summary>
        /// Loads the clip synchronously from Resources on each call instead of caching it.
        /// </summary>
        public void PlayBuyDiamondOKSound()
        {
            PlaySound(Resources.Load<AudioClip>(BuyDiamondOKSoundKEY));
        }
        public void PlayBuyEnergyOKSound()
        {
            PlaySound(Resources.Load<AudioClip>(BuyEnergyOKSoundKEY));
        }
        public void PlaySound(AudioClip clip)
        {
            if (!SoundOff)
            {
                SoundsSource.PlayOneShot(clip);
            }
        }

        /// <summary>
        /// The index must be 0 to 2, matching the three winCount clips.
        /// </summary>
        public void PlayWinCountSound(int index)
        {
            if (!SoundOff)
                SoundsSource.PlayOneShot(winCountFXSounds[index]);
        }

        public void PlayPanelSound(bool isOpen)
        {
            if (SoundOff) return;
            var clip = isOpen ? PanelOpenSource : PanelCloseSource;
            SoundsSource.PlayOneShot(clip);
        }

		/// <summary>
		/// Drops instantly to FadeToLowVolume, waits, then tweens up. For example, a 2-second cue
		/// with FadeToLowVolume 0.2 holds the music at 0.2 for 2 seconds, then raises it over
		/// MapSlideFadeUpDuration.
		/// </summary>
		IEnumerator CoFadeBGM(float time)
		{
			MusicSource.volume = FadeToLowVolume;
			yield return new WaitForSeconds(time);
			MusicSource.DOFade(GetCurrentMusicVolume, MapSlideFadeUpDuration);
		}

		void OnEnterMap(int mapIndex)
		{
			if (SoundOff)
			{
				return;
			}

			OnMapTransed();

			// For example, mapIndex 2 loads "Audios/MapIn/MapIn2".
			StartCoroutine (CoPlayEnterMapAudio ("Audios/MapIn/MapIn" + mapIndex.ToString()));
		}

		IEnumerator CoPlayEnterMapAudio(string audioPath)
		{
			if (SoundOff)
			{
				yield break;
			}

			ResourceRequest request = Resources.LoadAsync<AudioClip>(audioPath);
			yield return request;

			var clip = request.asset as AudioClip;

			// The dip lasts exactly the clip length, so the music returns when the map-entry audio
			// ends.
			StartCoroutine(CoFadeBGM(clip.length));

			// 播放逻辑
			if (SoundsSource.isPlaying)
			{
				SoundsSource.Stop();
			}

			// The clip is assigned and played with Play rather than PlayOneShot, so the next map
			// entry can stop it. With loop off it plays once, and the volume is reset in case a
			// win or lose cue left it lowered.
			SoundsSource.clip = clip;
			SoundsSource.loop = false;
			SoundsSource.volume = GetCurrentSoundVolume;
			SoundsSource.Play();

		}

        /// <summary>
        /// Unsubscribes everything that InitAudioManager attached and clears the singleton
        /// reference.
        /// </summary>
        private void OnDestroy()
        {
            GameSceneManager.Instance.SceneTransingEvent -= OnSceneTransing;
            GameSceneManager.Instance.SceneTransedEvent -= OnSceneTransed;
            SignalManager.EnterMapSignal.RemoveListener (OnEnterMap);
            Instance = null;
        }
    }
}
