/*
 * Pools UnityEngine AudioSource objects under one persistent manager so that sound effects, loops
 * and background music can be played and stopped from anywhere. The Instance getter loads the
 * manager prefab from Resources, instantiates it and runs Init, which creates the empty pool and
 * sets the starting music volume. Play, PlayOneShot and PlayLoop reuse the first idle source in
 * the pool or create a new one. Music gets its own sources, named "AS_Music", and
 * ChangeMusicProcess crossfades between them. Volumes are read from DatabaseManager settings and
 * pushed to the pooled sources and to the registered AudioSourcePlayer objects. AudioClipPlayer
 * and AudioSourcePlayer wrap a clip or an AudioSource and send their playback through the manager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Bindings;
using UnityEngine.Events;

public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Divisor for the lowered (ducked) music level that ChangeVolumeMusic uses when high is false.
    /// </summary>
    private const int DeviderVolumeMusic = 4;
    private const int DeviderVolumeSFX = 5;

	private const string PrefabAddress = "Managers/AudioManager";
	static AudioManager m_instance;
	static AudioManager m_instanceEditor;

	/// <summary>
	/// Created on first access: the prefab is instantiated, Init runs and the object is kept across
	/// scene loads. Later accesses return the same object until it is destroyed.
	/// </summary>
	public static AudioManager Instance {
        get {
            if (m_instance == null)
            {
                m_instance = Instantiate (Resources.Load<GameObject> (PrefabAddress)).GetComponent<AudioManager> ();
                m_instance.Init ();
            }
            return m_instance;
        }
    }

	/// <summary>
	/// Returns the AudioManager component on the loaded prefab asset itself, without instantiating
	/// it or calling Init, so its pool and its players list are not set up.
	/// </summary>
	public static AudioManager InstanceEditor {
		get {
			if (m_instanceEditor == null)
			{
				m_instanceEditor = Resources.Load<GameObject> (PrefabAddress).GetComponent<AudioManager> ();
			}
			return m_instanceEditor;
		}
	}

	public AudioMixer audioMixer;
	/// <summary>
	/// Players registered through AudioSourcePlayer.Init; SyncVolume and MuteAll reach their
	/// sources through this list.
	/// </summary>
	[HideInInspector]
	public List<AudioSourcePlayer> IndependentPlayers;
	/// <summary>
	/// Clip sets for sound effects, grouped by use and filled in the inspector.
	/// </summary>
	public SFXDataClass SFX;
	[Serializable]
	public class SFXDataClass{
		[SerializeField]
		public AudioClipPlayer[] defaultAudios;

        [Separator("Default SFX")]
        public AudioClipPlayer[] click;

        [Space(5)]
        public AudioClipPlayer[] nextButton;
        public AudioClipPlayer[] BackButton;

        [Space(5)]
        public AudioClipPlayer[] SelectPerkButton;
        public AudioClipPlayer[] RemovePerkButton;

        [Space(5)]
        public AudioClipPlayer[] pageTransition;

        public AudioClipPlayer[] AddValue;
        public AudioClipPlayer[] FullItem;
        public AudioClipPlayer[] StartGame;

        [Space(5)]
        public AudioClipPlayer[] notif;

        public AudioClipPlayer buyItem;
        public AudioClipPlayer selectItem;
        public AudioClipPlayer lockItem;
        public AudioClipPlayer changeItem;

        [Space(5)]
        public AudioClipPlayer powerItemHealth;
        public AudioClipPlayer powerGrenade;
        public AudioClipPlayer powerArtillary;

        [Space(5)]
        public AudioClipPlayer AlarmEndTime;
        public AudioClipPlayer EndTime;

        [Space(5)]
        public PopUpClass PopUp;
        [Serializable]

        public class PopUpClass
        {
            public AudioClipPlayer show;
            public AudioClipPlayer hide;

            public AudioClipPlayer accept;
            public AudioClipPlayer reject;
        }

        public CheeringClass Cheer;
        [Serializable]
        public class CheeringClass
        {
            public AudioClipPlayer[] exelentRank;
            public AudioClipPlayer[] topRank;
            public AudioClipPlayer[] goodRank;

            /// <summary>
            /// UnityEngine.Random.Range with int arguments excludes the upper bound, so for 3 clips
            /// the index is 0, 1 or 2; the array needs at least one entry.
            /// </summary>
            public AudioClipPlayer getExelentRank
            {
                get
                {
                    return exelentRank[UnityEngine.Random.Range(0, exelentRank.Length)];
                }
            }

            public AudioClipPlayer getTopRank
            {
                get
                {
                    return topRank[UnityEngine.Random.Range(0, topRank.Length)];
                }
            }

            public AudioClipPlayer getGoodRank
            {
                get
                {
                    return goodRank[UnityEngine.Random.Range(0, goodRank.Length)];
                }
            }
        }

        public StatisticClass Statistic;
        [Serializable]
        public class StatisticClass
        {
            public AudioClipPlayer missionSuccess;
            public AudioClipPlayer missionFailed;
            public AudioClipPlayer starSuccess;
            public AudioClipPlayer starFailed;
            public AudioClipPlayer counter;
            public AudioClipPlayer[] records;
            public AudioClipPlayer prizeUnlock;
            public AudioClipPlayer rewardCoin;
        }

        public WheelOfFortuneClass WheelOfFortune;
        [Serializable]
        public class WheelOfFortuneClass
        {
            public AudioClipPlayer rotating;
            public AudioClipPlayer end;
            public AudioClipPlayer rewardGood;
            public AudioClipPlayer rewardExcelent;
        }

        #region functions

        /// <summary>
        /// Plays one click clip picked at random, so repeated presses can sound different.
        /// </summary>
        public void PlayClick()
        {           
            click[UnityEngine.Random.Range(0, click.Length)].Play();
        }

        public void PlayTransition()
        {
            pageTransition[UnityEngine.Random.Range(0, pageTransition.Length)].Play();
        }

        /// <summary>
        /// The only picker here that returns quietly when its array is null or empty.
        /// </summary>
        public void PlayNotif()
        {
            if (notif == null || notif.Length == 0)
                return;
            notif[UnityEngine.Random.Range(0, notif.Length)].Play();
        }

        public void PlayChangeItemButtom()
        {
            nextButton[UnityEngine.Random.Range(0, nextButton.Length)].Play();
        }

        public void PlayBackButtom()
        {
            BackButton[UnityEngine.Random.Range(0, BackButton.Length)].Play();
        }

        public void PlaySelectItemButtom()
        {
            selectItem.Play();
        }

        public void PlayLockItem()
        {
            lockItem.Play();
        }

        public void PlaySelectPerkButtom()
        {
            SelectPerkButton[UnityEngine.Random.Range(0, SelectPerkButton.Length)].Play();
        }

        public void PlayRemovePerkButtom()
        {
            RemovePerkButton[UnityEngine.Random.Range(0, RemovePerkButton.Length)].Play();
        }

        public void PlayAddValueButtom()
        {
            AddValue[UnityEngine.Random.Range(0, AddValue.Length)].Play();
        }

        public void PlayFullItemButtom()
        {
            FullItem[UnityEngine.Random.Range(0, FullItem.Length)].Play();
        }

        public void PlayStartGameButtom()
        {
            StartGame[UnityEngine.Random.Range(0, StartGame.Length)].Play();
        }

        public void PlayStatisticItemShow()
        {
            Statistic.records[UnityEngine.Random.Range(0, Statistic.records.Length)].Play();
        }

        public void PlayRewardShow()
        {
            Statistic.rewardCoin.Play();
        }

        public void PlayStatisticsSuccsStar()
        {
            Statistic.starSuccess.Play();
        }

        public void PlayStatisticsFaileStar()
        {
            Statistic.starFailed.Play();
        }

        public void PlayBuyItem()
        {
            buyItem.Play();
        }

        public void PlayPopUpShow()
        {
            PopUp.show.Play();
        }

        public void PlayPopUpHide()
        {
            PopUp.hide.Play();
        }

        public void PlayPopUpAccept()
        {
            PopUp.accept.Play();
        }

        public void PlayPopUpReject()
        {
            PopUp.reject.Play();
        }

        /// <summary>
        /// True only while the alarm's last pooled source is still playing.
        /// </summary>
        public bool AlarmEndTimeIsPlaying
        {
            get
            {
                return AlarmEndTime.isPLaying;
            }
        }

        public void PlayAlarmEndTime()
        {
            AlarmEndTime.PlayLoop();
        }

        /// <summary>
        /// The looping alarm is stopped before the final end-of-time sound is played once.
        /// </summary>
        public void PlayEndTime()
        {
            AlarmEndTime.Stop();
            EndTime.PlayOneShot();
        }
        #endregion
    }

	public MusicDataClass Music;
	[Serializable]
	public class MusicDataClass{
		public AudioClip Blank;
		public AudioClip[] mainMenu;
		public AudioClip[] MissionGeneal;
		public AudioClip[] Zombie;
		public AudioClip[] Endless;
        public AudioClip[] WinState;
        public AudioClip[] FailState;
		
		/// <summary>
		/// Each getter returns a random clip from its array; the array must not be empty.
		/// </summary>
		public AudioClip MainMenu {
			get{ return mainMenu [UnityEngine.Random.Range (0, mainMenu.Length)]; }			
		}

		public AudioClip GetMissionGeneral {
			get{ return MissionGeneal [UnityEngine.Random.Range (0, MissionGeneal.Length)]; }	
		}

		public AudioClip GetZombie {
			get{ return Zombie [UnityEngine.Random.Range (0, Zombie.Length)]; }				
		}

		public AudioClip TimeTrial {
			get{ return Endless [UnityEngine.Random.Range (0, Endless.Length)]; }				
		}

        public AudioClip winState
        {
            get { return WinState[UnityEngine.Random.Range(0, WinState.Length)]; }
        }

        public AudioClip failState
        {
            get { return FailState[UnityEngine.Random.Range(0, FailState.Length)]; }
        }
	}

    /// <summary>
    /// Music volume currently in force: the full VolumeMusic setting, or that setting divided by
    /// DeviderVolumeMusic while music is ducked.
    /// </summary>
    float volumeMusicNow;
    /// <summary>
    /// Multiplier on the crossfade speed in ChangeMusicProcess, set by the lerpSpeed argument of
    /// ChangeVolumeMusic.
    /// </summary>
    private int multiplyTransitionChangeMusicSpeed = 1;

    /// <summary>
    /// Whether music is at full level (true) or ducked (false); VolumeMusic's setter keeps this
    /// state when it recomputes the level.
    /// </summary>
    private bool highMusic;

    #region propirties

    /// <summary>
    /// Kept in DatabaseManager settings; setting it also pushes the new level to every pooled and
    /// registered source.
    /// </summary>
    public float VolumeSFX {
        get {
			return DatabaseManager.Instance.settings.FXSoundVolume;
        }
        set {
			DatabaseManager.Instance.settings.FXSoundVolume = value;
			SyncVolume ();
        }
    }

    /// <summary>
    /// Setting it first recomputes volumeMusicNow with the current high or ducked state, then calls
    /// SyncVolume so the music source picks it up.
    /// </summary>
    public float VolumeMusic {
        get {
			return DatabaseManager.Instance.settings.MusicVolume;
        }
        set {
			DatabaseManager.Instance.settings.MusicVolume = value;
			ChangeVolumeMusic (highMusic, 1);
			SyncVolume ();
        }
    }

	/// <summary>
	/// Pool of sources, all children of this object unless a 3D sound has moved one onto a parent.
	/// A source counts as free when it is not playing.
	/// </summary>
	List<AudioSource> ASs;
		
	/// <summary>
	/// Returns the first idle pooled source, or null when all are busy; unlike Play it never grows
	/// the pool.
	/// </summary>
	public AudioSource GetAS {
        get {
			for(int a = 0 ; a < ASs.Count ; a++){
				if (!ASs [a].isPlaying) {
					return ASs [a];
				}
			}

			return null;
        }
    }

	/// <summary>
	/// Adds a 2D, non-looping source to the pool and routes it to the mixer's Fx or Music group.
	/// The caller still has to set the clip and play it.
	/// </summary>
	AudioSource AddNew(bool isSFX){
		AudioSource newAs = new GameObject ("AS_" + ASs.Count).AddComponent<AudioSource> ();
		newAs.loop = false;
		newAs.playOnAwake = false;
		newAs.spatialBlend = 0f;
		newAs.transform.SetParent (transform);
		ASs.Add (newAs);
		if (isSFX) {
			// FindMatchingGroups returns the groups whose path matches; the first match is used,
			// so the mixer must contain such a group.
			newAs.outputAudioMixerGroup = audioMixer.FindMatchingGroups ("Fx") [0];
		} else {
			newAs.outputAudioMixerGroup = audioMixer.FindMatchingGroups ("Music") [0];
		}
		return newAs;
	}

    #endregion

    AudioSource m_Music;

	/// <summary>
	/// Pool index of the source now playing music, or -1 before any music has started.
	/// </summary>
	int musicIndex = -1;

    #region callin

    /// <summary>
    /// Runs from the Instance getter before Start. It must come before any Play call, because that
    /// is where the pool is created.
    /// </summary>
    void Init(){
		DontDestroyOnLoad (m_instance.gameObject);
		ASs = new List<AudioSource> ();
        IndependentPlayers = new List<AudioSourcePlayer>();
        ChangeVolumeMusic(true);
    }

	/// <summary>
	/// Applies the stored volumes to the mixer's exposed parameters once the object is live.
	/// </summary>
	void Start () {
		SyncAuidoMixer ();
    }

    /// <summary>
    /// Set by SetMajorPlaying and cleared by Update 0.25 seconds later, so that only one "major"
    /// effect is claimed in that window.
    /// </summary>
    bool majorSFXisPlaying;
	float majorSFXLastTime;

	/// <summary>
	/// Example: a claim at Time.time 10.0 is released on the first frame after 10.25.
	/// </summary>
	void Update() {
		if (majorSFXisPlaying && majorSFXLastTime + 0.25f < Time.time) {
			majorSFXisPlaying = false;
		}
	}

    #endregion

	/// <summary>
	/// Reuses the first idle source or grows the pool. With a parent, the source is moved onto it
	/// as a fully 3D sound; without one, it stays a 2D child of the manager.
	/// </summary>
	public AudioSource Play(AudioClip clip, Transform parent = null)
	{
		for (int a = 0 ; a < ASs.Count ; a++) {
			if (!ASs [a].isPlaying) {
				ASs [a].name = "AS_" + a;
				ASs [a].loop = false;
				// A Unity object used as a bool is true only when it is assigned and not
				// destroyed.
				ASs [a].spatialBlend = parent ? 1f : 0f;
				ASs [a].transform.SetParent (parent ?? transform);
				ASs [a].transform.localPosition = Vector3.zero;
				ASs [a].clip = clip;
				ASs [a].volume = VolumeSFX;
				ASs[a].Play ();
				return ASs [a];
			}
		}
		AudioSource newAs = AddNew (true);
		newAs.spatialBlend = parent ? 1f : 0f;
		newAs.transform.SetParent (parent ?? transform);
		newAs.transform.localPosition = Vector3.zero;
		newAs.clip = clip;
		newAs.Play ();
		return newAs;
	}

    /// <summary>
    /// A volume of 0 means "use VolumeSFX as it is"; any other value is clamped to 0..1 and scaled
    /// by it. For example, 0.5 with VolumeSFX 0.8 plays at 0.4. Setting unMute clears a mute left
    /// by MuteAll or MuteSound.
    /// </summary>
    public AudioSource PlayOneShot(AudioClip clip, float volume = 0, Transform parent = null, bool musivVolDown = false, bool unMute = false)
    {
		volume = Mathf.Clamp (volume, 0, 1);
		for (int a = 0; a < ASs.Count; a++) {			
			if (!ASs [a].isPlaying) {
				ASs [a].loop = false;
				ASs [a].spatialBlend = parent ? 1f : 0f;
				ASs [a].transform.SetParent (parent ?? transform);
				ASs [a].transform.localPosition = Vector3.zero;
				ASs [a].clip = clip;
				ASs [a].volume = 1;
				// The source volume is reset to 1, so the one-shot scale alone sets the loudness.
				ASs[a].PlayOneShot (clip, volume == 0 ?  VolumeSFX : volume * VolumeSFX);
				// Ducks the music for the length of the clip; the flag stops a second ducking from
				// starting while one is running.
				if (musivVolDown && !checkingMusicVolDown)
					StartCoroutine (ChangeMusicVolDownTemporary (clip.length));
				if(unMute)
					ASs [a].mute = false;
				if (parent)
					return ASs [a];
				else
					return null;
			}
		}
		AudioSource newAs = AddNew (true);
		newAs.spatialBlend = parent ? 1f : 0f;
		newAs.transform.SetParent (parent ?? transform);
		newAs.transform.localPosition = Vector3.zero;
		newAs.volume = volume == 0 ? VolumeSFX : volume * VolumeSFX;
		newAs.clip = clip;
		newAs.PlayOneShot (clip);
		if (unMute)
			newAs.mute = false;
		return newAs;
    }

	/// <summary>
	/// The optional name lets StopLoop(string) find this loop later. Volume works as in
	/// PlayOneShot.
	/// </summary>
	public AudioSource PlayLoop(AudioClip clip, float volume = 0, Transform parent = null, string name = null)
	{    
		volume = Mathf.Clamp (volume, 0, 1);
		for (int a = 0 ; a < ASs.Count ; a++) {
			if (!ASs [a].isPlaying) {
				ASs [a].name = name ?? "AS_" + a;
				ASs[a].spatialBlend = parent ? 1f : 0f;
				ASs [a].transform.SetParent (parent ?? transform);
				ASs [a].transform.localPosition = Vector3.zero;
				ASs[a].volume = volume == 0 ?  VolumeSFX : volume * VolumeSFX;
				ASs [a].clip = clip;
				ASs [a].loop = true;
				ASs [a].Play ();
				return ASs [a];
			}
		}
		// The new source is idle, so the recursive call finds it and returns it.
		AddNew (true);
		return PlayLoop (clip, volume, parent, name);
	}

	/// <summary>
	/// Stops every playing pooled source that holds this clip, not only the first.
	/// </summary>
	public void Stop(AudioClip clip){    
		for (int a = 0 ; a < ASs.Count ; a++) {
			if (ASs [a].isPlaying && ASs [a].clip == clip) {
				ASs [a].Stop ();
			}
		}
	}

    /// <summary>
    /// A null clip falls back to Music.Blank; if that is also unset, the current music keeps
    /// playing. The speed argument scales the crossfade rate.
    /// </summary>
    public void ChangeMusic(AudioClip clip, float speed = 1f)
	{
        if(clip == null)
        {
            clip = Music.Blank;
        }

        if (clip == null)
            return;

        StartCoroutine(ChangeMusicProcess(clip, speed));
	}

    /// <summary>
    /// Picks an idle music source other than the one now playing, or creates one, then starts the
    /// new clip while the old one fades out.
    /// </summary>
    IEnumerator ChangeMusicProcess(AudioClip clip, float speed = 1f)
    {
        int previusIndex = musicIndex; 
        musicIndex = -1;
		for (int a = 0 ; a < ASs.Count ; a++) {                       
			// Only sources named "AS_Music" are reused, which keeps music off the effect sources
			// and on the Music mixer group.
			if (!ASs [a].isPlaying && a != previusIndex && (string.Equals(ASs[a].name,"AS_Music"))) {
				ASs [a].spatialBlend = 0f;
                ASs [a].transform.SetParent (transform);
				ASs [a].transform.localPosition = Vector3.zero;
				ASs [a].clip = clip;
				ASs[a].loop = true;
				ASs[a].volume = 0;
				ASs [a].Play ();
                currentMusicLength = ASs[a].clip.length;
                musicIndex = a;
                break;
			}
		}
        if (musicIndex == -1) {   
			AudioSource newAs = AddNew (false);         
			newAs.name = ("AS_Music");
			newAs.spatialBlend = 0f;
            newAs.transform.SetParent (transform);
			newAs.transform.localPosition = Vector3.zero;
            newAs.clip = clip;
            newAs.loop = true;
			newAs.volume = volumeMusicNow;
            newAs.Play();            
			currentMusicLength = newAs.clip.length;
            musicIndex = ASs.Count - 1;
        }       
        // Fades both sources together. Time.unscaledDeltaTime keeps the fade running while
        // Time.timeScale is 0.
        if(previusIndex > -1)
        {
            while (ASs[previusIndex].volume > 0.05f)
            {
                // Each frame the old volume drops by the fraction dt*multiplier*speed. At 60 fps
                // with both set to 1 that is about 1.6%, so going from 1 down to 0.05 takes about
                // 186 frames, roughly 3 s. The new source rises at twice that rate.
                ASs[previusIndex].volume = Mathf.Lerp(ASs[previusIndex].volume, 0, Time.unscaledDeltaTime * multiplyTransitionChangeMusicSpeed * speed);
                ASs[musicIndex].volume = Mathf.Lerp(ASs[musicIndex].volume, volumeMusicNow, Time.unscaledDeltaTime * multiplyTransitionChangeMusicSpeed * speed * 2);
                yield return new WaitForEndOfFrame();
            }
            // Once the loop ends, both volumes are set to their exact targets and the old source
            // is stopped so the pool can reuse it.
            ASs[previusIndex].volume = 0;
            ASs[musicIndex].volume = volumeMusicNow;
            ASs[previusIndex].loop = false;
            ASs[previusIndex].Stop();
        }
    }
    /// <summary>
    /// Sets the music level right away. lerpSpeed only changes how fast later crossfades run.
    /// </summary>
    public void ChangeVolumeMusic(bool high, int lerpSpeed = 1)
    {
        highMusic = high;
        multiplyTransitionChangeMusicSpeed = lerpSpeed;
        // Example: with VolumeMusic 0.8, high gives 0.8 and low gives 0.8 / 4 = 0.2.
        volumeMusicNow = highMusic ? VolumeMusic : VolumeMusic / DeviderVolumeMusic;
        if (musicIndex != -1)
            ASs[musicIndex].volume = volumeMusicNow;
    }

    /// <summary>
    /// True while ChangeMusicVolDownTemporary is running.
    /// </summary>
    bool checkingMusicVolDown;
    
    /// <summary>
    /// Ducks the music with a crossfade multiplier of 10, waits for the clip length in scaled time,
    /// then restores full level with a multiplier of 4.
    /// </summary>
    private IEnumerator ChangeMusicVolDownTemporary(float audioLenght)
    {
        checkingMusicVolDown = true;
        ChangeVolumeMusic(false, 10);
        yield return new WaitForSeconds(audioLenght);
        ChangeVolumeMusic(true, 4);
        checkingMusicVolDown = false;
    }

    /// <summary>
    /// Length of the clip most recently started by ChangeMusicProcess; MusicLength exposes it.
    /// </summary>
    private float currentMusicLength;
    public float MusicLength {
        get {
            return currentMusicLength;
        }
    }

	/// <summary>
	/// Moves the source back under the manager before stopping it, so a pooled source left on a 3D
	/// parent is not destroyed along with that object.
	/// </summary>
	public void StopLoop(AudioSource audioSource)
	{
		audioSource.transform.SetParent (transform);
		audioSource.Stop ();
	}

	/// <summary>
	/// Stops only the first looping, playing source with this name. A null or empty name does
	/// nothing.
	/// </summary>
	public void StopLoop (string name)
	{
        if (String.IsNullOrEmpty(name))
        {
            return;
        }
		for (int a = 0 ; a < ASs.Count ; a++) {
			if (ASs [a].loop && ASs [a].isPlaying && ASs [a].name == name) {
				ASs [a].transform.SetParent (transform);
				ASs [a].Stop ();
				return;
			}
		}
	}

	/// <summary>
	/// With exceptMusic true, the music source is left running; every other playing loop is stopped
	/// and moved back under the manager.
	/// </summary>
	public void StopAllLoop(bool exceptMusic = false)
	{
		for (int a = 0 ; a < ASs.Count ; a++) {
			if (ASs [a].loop && ASs [a].isPlaying && (!(a == musicIndex && exceptMusic))) {
				ASs [a].transform.SetParent (transform);
				ASs [a].Stop ();
			}
		}
	}

	/// <summary>
	/// Stops every pooled source, looping or not, and moves it back under the manager; exceptMusic
	/// spares the music source.
	/// </summary>
	public void StopAllSound(bool exceptMusic = false){
		for (int a = 0 ; a < ASs.Count ; a++) {			
			if ((!(a == musicIndex && exceptMusic))) {
				ASs [a].transform.SetParent (transform);
				ASs[a].Stop ();
			}
		}
	}

	/// <summary>
	/// Stops all pooled sources, renames each back to "AS_" plus its index, clears looping and
	/// moves it back under the manager. The null check allows a call before Init.
	/// </summary>
	public void Reset(){
		if(ASs != null){
			for (int a = 0 ; a < ASs.Count ; a++) {		 
				ASs [a].name = "AS_" + a;
				ASs [a].Stop ();
				ASs [a].transform.SetParent (transform);
				ASs [a].loop = false;
            }
        }
	}

	/// <summary>
	/// The music source gets volumeMusicNow; every other pooled source gets the raw effects
	/// setting, and registered players rescale their own volume.
	/// </summary>
	public void SyncVolume(){

		for (int a = 0 ; a < ASs.Count ; a++) {	
			ASs [a].volume = a == musicIndex ? volumeMusicNow : DatabaseManager.Instance.settings.FXSoundVolume;
		}

        for(int a = 0; a < IndependentPlayers.Count; a++)
        {
            if(IndependentPlayers[a] != null)
                IndependentPlayers[a].SyncVolume();
            else
            {
                // Entries that are null are removed in place, and the index steps back so the next
                // entry, which shifts down into this slot, is not skipped.
                IndependentPlayers.RemoveAt(a);
                a--;
            }
        }
	}

	/// <summary>
	/// Maps settings in 0..1 to mixer decibels as (1 - v)^3 * -80. Example: v = 0.5 gives 0.125 *
	/// -80 = -10 dB, v = 1 gives 0 dB and v = 0 gives -80 dB. FXHuman then adds 10 dB and MusicVol
	/// subtracts 5 dB.
	/// </summary>
	public void SyncAuidoMixer(){
        audioMixer.SetFloat("FXSounds", Mathf.Pow(1 - VolumeSFX, 3) * -80);
        audioMixer.SetFloat("FXHuman", Mathf.Pow(1 - VolumeSFX, 3) * -80 + 10);
        audioMixer.SetFloat("MusicVol", Mathf.Pow(1 - VolumeMusic, 3) * -80 - 5);
    }

    /// <summary>
    /// Mutes or unmutes every pooled source and every registered player, removing null entries as
    /// SyncVolume does.
    /// </summary>
    public void MuteAll(bool value)
    {
        for (int a = 0; a < ASs.Count; a++)
        {
            ASs[a].mute = value;
        }

        for (int a = 0; a < IndependentPlayers.Count; a++)
        {
            if (IndependentPlayers[a] != null)
                IndependentPlayers[a].audioSource.mute = value;
            else
            {
                IndependentPlayers.RemoveAt(a);
                a--;
            }
        }
    }

    /// <summary>
    /// Affects only the current music source; does nothing before music has started.
    /// </summary>
    public void MuteMusic(bool value)
    {
        if (musicIndex != -1)
        {
            ASs[musicIndex].mute = value;
        }
    }

    /// <summary>
    /// Every pooled source except the current music source.
    /// </summary>
    public void MuteSound(bool value)
    {
        for (int a = 0; a < ASs.Count; a++)
        {
            if(a != musicIndex)
                ASs[a].mute = value;
        }
    }

    /// <summary>
    /// Gives a source outside the pool the raw music setting, with no ducking applied.
    /// </summary>
    public void SyncIndependentMusicAS(AudioSource _audioSource)
    {
        _audioSource.volume = DatabaseManager.Instance.settings.MusicVolume;
    }

    public void SyncIndependentSFXAS(AudioSource _audioSource)
    {
        _audioSource.volume = DatabaseManager.Instance.settings.FXSoundVolume;
    }


    /// <summary>
    /// Returns true and claims the slot if no major effect has been claimed in the last 0.25
    /// seconds; otherwise returns false and leaves the existing claim as it is.
    /// </summary>
    public bool SetMajorPlaying()
	{
		if (majorSFXisPlaying) {
			return false;
		}

		majorSFXLastTime = Time.time;
		majorSFXisPlaying = true;

		return true;
	}
}

	/// <summary>
	/// Inspector-assigned clip that plays through the manager's pool and remembers the pooled
	/// source it last got, so it can be stopped or faded later.
	/// </summary>
	[Serializable]
	public class AudioClipPlayer
	{
		public AudioClip audioClip;
		AudioSource childAS;

		public bool isPLaying{
			get{ return childAS && childAS.isPlaying; }
		}	

		public void Play(){
			// The remembered source may since have been reused for another clip, so it is stopped
			// only if it still holds this clip.
			if (childAS && childAS.clip == audioClip) {
				childAS.Stop ();
			}
			childAS = AudioManager.Instance.Play (audioClip);
		}

		public void PlayOneShot(){			
			childAS = AudioManager.Instance.PlayOneShot (audioClip);
		}

		/// <summary>
		/// With fadeIn, the volume starts at 0 and is tweened up to 1.
		/// </summary>
		public void PlayLoop(bool fadeIn = false){			
			childAS = AudioManager.Instance.PlayLoop (audioClip);
			if (fadeIn)
				FadeIn (true);
		}
		
		/// <summary>
		/// Does nothing if no source has been remembered yet. Without fadeOut the source is stopped
		/// at once and returned to the manager.
		/// </summary>
		public void Stop(bool fadeOut = false){
			if(!childAS)
				return;
			
			if (fadeOut) {
				FadeIn (false);
			} else {
				childAS.Stop ();
				AudioManager.Instance.StopLoop (childAS);
			}
		}

		/// <summary>
		/// Volume changes go through Tween.LerpVolume. When fading out, the stop and the return to
		/// the manager run in its completion callback, after the volume has reached 0.
		/// </summary>
		void FadeIn(bool VoloumeUp){
			if (VoloumeUp) {
				childAS.volume = 0;
				Tween.LerpVolume (childAS, 1, 8, true, null, null);
			} else {
				Tween.LerpVolume (childAS, 0, 8, true, () => {
				childAS.Stop ();
				AudioManager.Instance.StopLoop (childAS);
				}, null);
			}
		}
	}

/// <summary>
/// Wraps a source that lives outside the pool. It registers with the manager the first time it is
/// used, so effects-volume changes and MuteAll reach it.
/// </summary>
[Serializable]
public class AudioSourcePlayer
{
    public AudioSource audioSource;
    bool init;

    /// <summary>
    /// Runs its body once. A volume of 0 is taken as unset and replaced by the source's current
    /// volume.
    /// </summary>
    public virtual void Init()
    {
        if (init)
            return;

        AudioManager.Instance.IndependentPlayers.Add(this);
        if (volume == 0)
            volume = audioSource.volume;
        init = true;
    }

    /// <summary>
    /// Unregisters from the manager so SyncVolume and MuteAll stop reaching this source.
    /// </summary>
    public virtual void Close()
    {
        AudioManager.Instance.IndependentPlayers.Remove(this);
    }

    public AudioClip Clip
    {
        get
        {
            return audioSource.clip;
        }
        set
        {
            audioSource.clip = value;
        }
    }

    /// <summary>
    /// Per-player factor applied on top of VolumeSFX.
    /// </summary>
    public float volume = 1f;

    public void Play()
    {
        if (!init)
            Init();

        // Example: volume 0.5 with VolumeSFX 0.6 plays at 0.3.
        audioSource.volume = volume * AudioManager.Instance.VolumeSFX;
        audioSource.Play();
    }

    /// <summary>
    /// A given Clip or customVolume overrides the source's clip or this player's volume for this
    /// one shot only.
    /// </summary>
    public void PlayOneShot(AudioClip Clip = null, float? customVolume = null)
    {
        if (!init)
            Init();

        audioSource.PlayOneShot(Clip ?? audioSource.clip, (customVolume ?? volume) * AudioManager.Instance.VolumeSFX);
    }

    public void Stop()
    {
        if (!init)
            Init();

        audioSource.Stop();
    }

    /// <summary>
    /// Skips the update when the source is unassigned or destroyed.
    /// </summary>
    public void SyncVolume()
    {
        if(audioSource)
         audioSource.volume = volume * AudioManager.Instance.VolumeSFX;
    }
}
