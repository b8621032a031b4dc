/*
 * Plays the game's audio: a background music source and a sting source found by name in the scene,
 * ten general effect sources, and a set of coin sources sized from data constants. Init creates
 * one parent object, moves every source under it, and mutes music by the saved setting. Before
 * Init runs, the play and music methods find no source and do nothing. Effects rotate through
 * their sources and use PlayOneShot, so overlapping sounds don't cut each other off. A sting fades
 * the music out and back in with iTween. Music mute is saved through GameMgr's UDM store, effect
 * mute through PlayerPrefs.
 */
using UnityEngine;
using System.Collections;

namespace LORVINEX
{
	public class AudioMgr
	{
		private const int SFX_C = 10;

		private AudioSource asBGMusic;
		private AudioSource asSting;

		private GameObject goParent;
		private GameObject goBGMusic;
		private GameObject goSting;

		/// <summary>
		/// Volumes read at Init, so music can be brought back to its scene volume after a sting
		/// fades it to zero.
		/// </summary>
		private float origVolBGMusic;
		private float origVolSting;

		/// <summary>
		/// Incremented before use, so the first effect plays on source 1 and source 0 comes last in
		/// each cycle of ten.
		/// </summary>
		private int sfxLastIdx;
		private AudioSource[] sfxSet = new AudioSource[SFX_C];

		// Audio for coin collect
		private AudioSource[] coinSet;
		private AudioClip coinClip;
		private int coinCount;
		private int coinLastIdx;
		private float coinLastPlayed;

		/// <summary>
		/// Rising coin pitch: each coin within coinMaxDeltaTime of the last one adds
		/// coinPitchDelta, up to coinPitchMax. Init replaces the delta and max with data-constant
		/// values.
		/// </summary>
		private float coinPitch = 1f;
		private float coinPitchDelta = 0.1f;
		private float coinPitchMax = 2f;
		private float coinMaxDeltaTime = 0.5f;
		/// <summary>
		/// Minimum gap of 1/30 s between coin sounds; calls that come sooner are dropped.
		/// </summary>
		private float coinMinDeltaTime = 1f/30f;

		public AudioMgr ()
		{
		}

		public void Init()
		{
			this.goParent = new GameObject ("AudioMgrObj");

			this.goBGMusic = GameObject.Find ("BGMusicSource");
			if (this.goBGMusic) {
				this.asBGMusic = this.goBGMusic.GetComponent<AudioSource> ();
				this.origVolBGMusic = this.asBGMusic.volume;
				this.goBGMusic.transform.parent = this.goParent.transform;
			}

			this.goSting = GameObject.Find ("StingSource");
			if (this.goSting) {
				this.asSting = this.goSting.GetComponent<AudioSource> ();
				this.origVolSting = this.asSting.volume;
				this.goSting.transform.parent = this.goParent.transform;
			}

			// We create a list of RecycleAudioSource with same size
			for(int i=0;i<SFX_C;i++)
			{
				GameObject go = new GameObject("SFXSource"+i);
				sfxSet[i]= go.AddComponent<AudioSource>();
				go.transform.parent = this.goParent.transform;
			}



			// BG Music
			if (this.asBGMusic != null) {
				// Muting rather than stopping lets SetEnableBGMusic switch the same flag back
				// without reassigning the clip.
				this.asBGMusic.mute = !IsBGMusicEnabled ();
			}

			DataConstants dc;
			dc = GameMgr.Instance.GetDataConstants ();
			if (dc != null) {
				coinClip = dc.coinCollect;
				coinCount = dc.coinCollectSourceCount;
				coinPitchDelta = dc.coinCollectPitchDelta;
				coinPitchMax = dc.coinCollectPitchMax;

				coinSet = new AudioSource[coinCount];
				for (int i=0;i<coinCount;i++)
				{
					GameObject go = new GameObject("coinSource"+i);
					coinSet[i]= go.AddComponent<AudioSource>();
					go.transform.parent = this.goParent.transform;
				}
			}
		}

		public void SetBGMusic(AudioClip clip, bool isLoop = true)
		{
			if (this.asBGMusic == null)
				return;

			// Passing the playing clip again neither restarts it nor restores its volume.
			if (this.asBGMusic.clip == clip)
				return;

			// Ensure BG Music not muted
			asBGMusic.volume = origVolBGMusic;
			asBGMusic.loop = isLoop;
			this.asBGMusic.clip = clip;
			if (IsBGMusicEnabled ()) {
				this.asBGMusic.Play ();
			}
		}

		public AudioClip GetBGMusic()
		{
			if (this.asBGMusic == null)
				return null;

			return this.asBGMusic.clip;
		}

		public void RestartBGMusic()
		{
			if (this.asBGMusic == null)
				return;

			asBGMusic.Stop ();
			asBGMusic.Play ();
		}

		public void SetEnableBGMusic(bool e)
		{
			if (this.asBGMusic == null)
				return;

			this.asBGMusic.mute = !e;
			if (e) {
				this.asBGMusic.Play ();
			}

			// Stored as 0 for enabled and 1 for muted; IsBGMusicEnabled reads a missing key as 0,
			// so music is on by default.
			int iVal = (e) ? 0 : 1;
			GameMgr.GetUDM().SetInt("BGMusicMute", iVal);
		}

		public bool IsBGMusicEnabled()
		{
			return GameMgr.GetUDM().GetInt ("BGMusicMute",0)==0;
		}

		public void SetEnableSfx(bool e)
		{
			int iVal = (e) ? 0 : 1;
			PlayerPrefs.SetInt ("SFXMute", iVal);

			if (e)
				NGUITools.soundVolume = 1;
			else
				NGUITools.soundVolume = 0;
		}

		public bool IsSfxEnabled()
		{
			return PlayerPrefs.GetInt("SFXMute",0)==0;
		}

		public void PlaySting(AudioClip clip)
		{
			if (this.asSting == null)
				return;

			// Replaying the same clip while it plays is ignored, so a sting cannot restart itself
			// or queue a second fade pair.
			if (this.asSting.clip == clip && this.asSting.isPlaying)
				return;

			// Play sting
			this.asSting.loop = false;
			this.asSting.clip = clip;
			this.asSting.Play ();

			// Fade out the current music
			// Fade in the current music after the clip
			Fade(this.goBGMusic, origVolBGMusic, true, 0.75f,0f); // Fade Out Bgmusic in 0.75f
			// The delay makes the 0.75 s fade-in end with the clip. For example, with a 3 s sting
			// the music fades out from 0 to 0.75 s and fades in from 2.25 s to 3 s.
			Fade(this.goBGMusic, origVolBGMusic, false, 0.75f, clip.length - 0.75f);  // Fade In Bgmusic
		}

		private void Fade(GameObject go, float origVolume, bool isFadeOut=true, float duration = 1f, float delay = 0f, string OnDoneFunc="")
		{
			if (go == null)
				return;

			Hashtable args = new Hashtable();
			// iTween animates the object's AudioSource volume to 0 or to origVolume over duration
			// seconds, after delay seconds.
			args.Add("volume",(isFadeOut)? 0f:origVolume);
			args.Add("time", duration);
			args.Add("delay", delay);

			iTween.AudioTo (go, args);
		}

		public void PlayLevelBarSFX()
		{
			if (coinClip == null)
				return;

			if (!IsSfxEnabled ())
				return;
			
			//distance between two coins has to min 33ms
			float deltaTime = Time.time - coinLastPlayed;
			if (deltaTime < coinMinDeltaTime) {
				return;
			}

			// Shares the coin timestamp and sources with PlayCoinCollect, so each throttles the
			// other. It plays at a fixed pitch of 0.9 and leaves coinPitch unchanged.
			coinLastPlayed = Time.time;

			// Get next source no.
			coinLastIdx = (coinLastIdx + 1) % coinCount;
			AudioSource asrc = this.coinSet [coinLastIdx];
			if (asrc == null)
				return; // Error!

			asrc.pitch = 0.9f;
			asrc.PlayOneShot (coinClip, 1f);

		}

		public void PlayCoinCollect()
		{
			if (coinClip == null)
				return;

			if (!IsSfxEnabled ())
				return;

			//distance between two coins has to min 33ms
			float deltaTime = Time.time - coinLastPlayed;
			if (deltaTime < coinMinDeltaTime) {
				return;
			}

			// Compute coin collect pitch
			if (deltaTime > coinMaxDeltaTime) {
				coinPitch = 1f;
			} else {
				coinPitch += coinPitchDelta;
				if (coinPitch > coinPitchMax) {
					coinPitch = coinPitchMax;
				}
			}

			coinLastPlayed = Time.time;

			// Get next source no.
			coinLastIdx = (coinLastIdx+1)%coinCount;
			AudioSource asrc = this.coinSet[coinLastIdx];
			if(asrc == null)
				return; // Error!

			asrc.pitch = coinPitch;
			asrc.PlayOneShot(coinClip, 1.0f);
		}

		public void PlaySFX(AudioClip clip)
		{
			PlaySFX (clip, 1.0f); // Default volume is 1
		}

		public void PlaySFX(InfoClip infoClip)
		{
			if (infoClip == null || infoClip.clip == null)
				return;
			PlaySFX (infoClip.clip, infoClip.volume);
		}

		public void PlaySFX(AudioClip clip, float volume)
		{
			if (!IsSfxEnabled ())
				return;

			// Get next source no.
			sfxLastIdx = (sfxLastIdx+1)%SFX_C;
			AudioSource asrc = this.sfxSet[sfxLastIdx];
			if(asrc == null)
				return; // Error!

			// Volume is clamped to the range 0 to 1 before playing.
			if (volume < 0)
				volume = 0f;
			else if (volume > 1f)
				volume = 1f;

			asrc.PlayOneShot(clip, volume);
		}
	}
}
