/*
 * Runs the game's audio from one persistent object with three sources: tap and other effects,
 * background music, and a looping bicycle sound. The first time a scene whose name contains "Top"
 * is active, it awaits the admin sound list and syncs the Music folder under the persistent data
 * path. Files with numeric names that are no longer listed are deleted. Missing files are
 * downloaded after the user taps the update button. Every clip is then loaded, and isDone is
 * raised. Update consumes that flag to build a shuffled playlist from requested ids, then starts
 * the next track whenever music has stopped and isStop is false.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using static Networking.Api;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.IO;
using System.Linq;
using System;
using Random = UnityEngine.Random;

public class SoundManager : MonoBehaviour
{
    /// <summary>
    /// Fallbacks when PlayerPrefs holds no saved volume, before the per-source scaling in
    /// SetMusicVolume and SetSoundVolume.
    /// </summary>
    public const float DEFAULT_MUSIC_VOLUME = 0.1f;
    public const float DEFAULT_SOUND_VOLUME = 0.2f;
    public AudioSource EffectsSource;
    public AudioSource MusicSource;
    public AudioSource BicycleRunSource;

    /// <summary>
    /// Pitch bounds for RandomSoundEffect; each call picks a float between them.
    /// </summary>
    public float LowPitchRange = .95f;
    public float HighPitchRange = 1.05f;

    public AudioClip[] effectClips;
    public AudioClip[] musicClips;
    public AudioClip[] bicycleRunClips;
    /// <summary>
    /// Clips of the current playlist; Start seeds it with musicClips[0] and PlayRandom rebuilds or
    /// empties it.
    /// </summary>
    public List<AudioClip> curListSoundSetting = new List<AudioClip>();
    public List<int> listIDInTop = new List<int>();
    /// <summary>
    /// Play order as indices into curListSoundSetting, shuffled by CreateListIndexSound and walked
    /// by GetClip, so its length must track the playlist.
    /// </summary>
    public List<int> listSound = new List<int>();
    /// <summary>
    /// Admin ids requested for the next playlist; PlayRandom consumes and clears them.
    /// </summary>
    public List<int> listIndexSound = new List<int>();
    public UpdateSound updateSound;
    /// <summary>
    /// Keyed by admin id; Dictionary.Add throws on a duplicate id, so the admin list must have
    /// unique ids.
    /// </summary>
    public Dictionary<int, SoundAdmin> listSoundSettingAdmin = new Dictionary<int, SoundAdmin>();
    public List<SoundAdmin> soundMiss = new List<SoundAdmin>();
    /// <summary>
    /// Set before the fetch starts so later frames in a Top scene don't start a second sync.
    /// </summary>
    public bool gotSoundAdmin = false;
    /// <summary>
    /// Hand-off from the async loader to the main thread: Update clears it and calls PlayRandom
    /// once.
    /// </summary>
    public bool isDone = false;
    /// <summary>
    /// Blocks Update's auto-advance; StopBackgroundMusic sets it only in scenes named with "Live",
    /// PlayBackgroundMusic() clears it.
    /// </summary>
    public bool isStop = false;
    /// <summary>
    /// True while no admin playlist is active, which lets PlayBackgroundMusic(int) play in any
    /// scene.
    /// </summary>
    public bool isDefault = true;
    
    public static bool ENABLE_FEATURE = true;

    // Indexes into musicClips, effectClips and bicycleRunClips, in the order the inspector fills them.
    public enum Song
    {
        BGM_Top = 1
    }

    public static class BackgroundMusic
    {
        public const int Home = (int)Song.BGM_Top;
        public const int SelectCharacter = 2;
    }

    public static class Sound
    {
        public const int SELECT = 1;
    }

    public static class SoundType
    {
        public const int HEART_BEAT = 2;
        public const int BICYCLE_RUN = 0;
    }

    /// <summary>
    /// Comparator that returns -1, 0 or 1 at random, used with List.Sort to shuffle listSound.
    /// </summary>
    int RandomSort(int a, int b)
    {
        return Random.Range(-1, 2);
    }


    #region Configure for Background Music

    public static SoundManager Instance = null;

    /// <summary>
    /// Starts at 1 so the first GetClip on the one-entry list [0] wraps to 0 and plays
    /// musicClips[0].
    /// </summary>
    private int indexCurSound = 1;

    #endregion



    private void OnEnable()
    {
        StopBackgroundMusic();
    }

    /// <summary>
    /// The first instance becomes Instance and later ones destroy their own object; saved volumes
    /// are then applied.
    /// </summary>
    void Awake()
    {
        // Manage SoundManager for entire game
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }

        DontDestroyOnLoad(gameObject);
        SetMusicVolume(PlayerPrefs.GetFloat("MUSIC_VOLUME", DEFAULT_MUSIC_VOLUME));
        SetSoundVolume(PlayerPrefs.GetFloat("SOUND_VOLUME", DEFAULT_SOUND_VOLUME));
    }

    /// <summary>
    /// Effects get the full value, the bicycle source a quarter: 0.2 gives 0.05.
    /// </summary>
    public void SetSoundVolume(float value)
    {
        // Effect Sound
        EffectsSource.volume = value;

        // Bicycle run Sound

        BicycleRunSource.volume = value / 4;
    }

    /// <summary>
    /// Music plays at half the stored value: the default 0.1 becomes 0.05.
    /// </summary>
    public void SetMusicVolume(float value)
    {
        MusicSource.volume = value / 2;
    }

    private void Start()
    {
        curListSoundSetting.Add(musicClips[0]);
        listSound.Add(0);
    }

    /// <summary>
    /// Each frame starts the admin sync once, turns a finished load into a new playlist, then keeps
    /// the playlist going by starting the next clip when the source has stopped.
    /// </summary>
    void Update()
    {
        if (!ENABLE_FEATURE) return;

        if (SceneManager.GetActiveScene().name.Contains("Top") && !gotSoundAdmin)
        {
            gotSoundAdmin = true;
            GetSoundFromAdmin().Forget();
        }

        if (isDone)
        {
            isDone = false;
            PlayRandom();
        }
        // An empty playlist means nothing is auto-started; PlayRandom's default branch leaves it
        // empty.
        if (curListSoundSetting.Count <= 0) return;
        if (!MusicSource.isPlaying && !isStop)
        {
            MusicSource.clip = GetClip();
            // Looping is off so isPlaying turns false at the end of each track, which is what
            // advances the playlist.
            MusicSource.loop = false;
            MusicSource.Play();
        }
    }

    /// <summary>
    /// Rebuilds the id map from the admin list, reconciles local files against it, then either asks
    /// the user to download what is missing or loads every clip straight away.
    /// </summary>
    public async UniTask GetSoundFromAdmin()
    {
        var soundFromAdmin = await SoundAd.GetSoundAdminList();
        listSoundSettingAdmin.Clear();

        // Fill With Soundfromadmin
        foreach (var VARIABLE in soundFromAdmin)
        {
            listSoundSettingAdmin.Add(VARIABLE.id, VARIABLE);
        }

        // Get AllFile Path in Application.persistentDataPath/Music
        var path = string.Format(StringManager.MUSIC_PAR_PATH, Application.persistentDataPath);
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }

        string[] filePaths = Directory.GetFiles(path);

        // Find name of file exist
        List<string> existedFileName = new List<string>();
        foreach (string filePath in filePaths)
        {
            string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(filePath);
            existedFileName.Add(fileNameWithoutExtension);
            Debug.Log("File name: " + fileNameWithoutExtension);
        }

        // Delete the File which's NOT in SoundAdmin anymore
        for (int i = 0; i < existedFileName.Count; i++)
        {
            int id;
            SoundAdmin sound;
            // Files whose names aren't integers are left alone; only numeric names unknown to the
            // admin list are deleted, using the MUSIC_PATH form with its .mp3 extension.
            if (int.TryParse(existedFileName[i], out id))
            {
                if (!listSoundSettingAdmin.TryGetValue(id, out sound))
                {
                    Debug.Log("File " + existedFileName[i]);
                    File.Delete(string.Format(StringManager.MUSIC_PATH, Application.persistentDataPath, existedFileName[i]));
                }
            }
        }

        soundMiss.Clear();
        // Find SoundAdmin which MISSING or Haven't load yet
        foreach (var VARIABLE in listSoundSettingAdmin)
        {
            // File names were gathered without extensions, so id 12 counts as present when any
            // "12.*" exists.
            if (!existedFileName.Contains(VARIABLE.Value.id.ToString()))
            {
                soundMiss.Add(VARIABLE.Value);
            }
        }


        // With files missing, loading waits for the update button, whose handler downloads them
        // and then calls LoadAllAudio.
        if (soundMiss.Count > 0)
        {
            updateSound = FindObjectOfType<UpdateSound>();
            updateSound.ShowNeedUpdateSound();
            updateSound.btnUpdate.onClick.AddListener(DownloadSoundMiss);
        }
        else
        {
            await LoadAllAudio();
        }
    }

    /// <summary>
    /// Downloads missing files one after another, then loads all clips and closes the progress UI.
    /// </summary>
    public void DownloadSoundMiss()
    {
        UniTask.Void(async () =>
        {
            // Get Step Download
            var stepPercent = 1f / soundMiss.Count;
            var downloadPercent = 0.98f;

            // Download sound which missing
            for (int i = 0; i < soundMiss.Count; i++)
            {
                // A per-iteration copy so each progress callback reports against its own file.
                int index = i;
                await FileUtils.DownloadAndSaveFile(string.Format(StringManager.MUSIC_PATH, Application.persistentDataPath, soundMiss[i].id),
                    soundMiss[i].path, null,
                    new Progress<float>(v =>
                    {
                        updateSound.UpdateProcess((v + index) * stepPercent * downloadPercent);
                    }), CancellationToken.None);
            }


            //Load all sound
            await LoadAllAudio();

            // Update Progress Bar, and hide that
            updateSound.UpdateProcess(1);
            updateSound.Hide();
        });
    }

    /// <summary>
    /// Starts one load coroutine per admin entry and counts completions down. It resumes on the
    /// Update timing once the count reaches zero, then raises isDone. An empty map gives a count of
    /// zero, so nothing is loaded before isDone is set.
    /// </summary>
    async private UniTask LoadAllAudio()
    {
        var loadCount = listSoundSettingAdmin.Count;
        foreach (var VARIABLE in listSoundSettingAdmin)
        {
            StartCoroutine(LoadAudioClip(string.Format(StringManager.MUSIC_PATH, Application.persistentDataPath, VARIABLE.Value.id), VARIABLE.Value.id, () => { loadCount--; }));
        }

        await UniTask.WaitUntil(() => { return loadCount == 0; }, PlayerLoopTiming.Update);
        isDone = true;
    }

    /// <summary>
    /// Polls the local file read each frame, stores the clip on that id's SoundAdmin entry, and
    /// only then reports success.
    /// </summary>
    private IEnumerator LoadAudioClip(string filePath, int id, Action onSuccess)
    {
        WWW www = new WWW("file://" + filePath);

        while (!www.isDone)
        {
            yield return null;
        }

        AudioClip audioClip = www.GetAudioClip();
        listSoundSettingAdmin[id].audio = audioClip;

        onSuccess?.Invoke();
    }

    /// <summary>
    /// Turns the requested ids into a new playlist. No ids means default mode with an empty
    /// playlist. If none of the ids are known, it also falls back to default. Otherwise the known
    /// ids' clips are taken in request order, shuffled, and the music is stopped so Update starts
    /// the new list. For example, ids [3,7,9] with 7 unknown give two clips and an order that is a
    /// shuffle of [0,1].
    /// </summary>
    public void PlayRandom()
    {
        if (!ENABLE_FEATURE) return;

        curListSoundSetting.Clear();
        if (listIndexSound.Count <= 0)
        {
            isDefault = true;
            curListSoundSetting.Clear();
        }
        else
        {
            isDefault = checkListId();
            if (isDefault) return;

            foreach (int index in listIndexSound)
            {
                curListSoundSetting.Add(listSoundSettingAdmin[index].audio);
            }

            CreateListIndexSound();
            MusicSource.Stop();
        }

        listIndexSound.Clear();
    }

    /// <summary>
    /// Keeps only ids present in the admin map and reports true when none remain.
    /// </summary>
    bool checkListId()
    {
        List<int> tmpList = new List<int>();

        foreach (var item in listIndexSound)
        {
            SoundAdmin soundAdmin;
            if (listSoundSettingAdmin.TryGetValue(item, out soundAdmin))
            {
                tmpList.Add(item);
            }
        }

        listIndexSound = tmpList;

        return listIndexSound.Count <= 0;
    }

    /// <summary>
    /// Advances round-robin through listSound. With order [2,0,1] and index 2, the index becomes 3,
    /// wraps to 0, and returns the clip at position 2.
    /// </summary>
    AudioClip GetClip()
    {
        indexCurSound++;
        if (indexCurSound >= listSound.Count)
        {
            indexCurSound = 0;
        }

        return curListSoundSetting[listSound[indexCurSound]];
    }

    /// <summary>
    /// Indexes effectClips directly; only the SeClipPath overload checks the length first.
    /// </summary>
    public void Play(int index)
    {
        EffectsSource.clip = effectClips[index];
        EffectsSource.Play();
    }


    /// <summary>
    /// The tap sound of buttons and toggles.
    /// </summary>
    public void Play()
    {
        Play(SeClipPath.SE_TAP);
    }

    /// <summary>
    /// A scene without that clip plays nothing.
    /// </summary>
    public void Play(SeClipPath clip)
    {
        if ((int)clip < effectClips.Length)
            Play((int)clip);
    }

    /// <summary>
    /// Starts the next track of the current playlist now instead of on a later Update.
    /// </summary>
    public void PlayBackgroundMusic()
    {
        // Clears isStop so Update keeps advancing after this track.
        if (curListSoundSetting.Count <= 0) return;
        isStop = false;
        MusicSource.clip = GetClip();
        MusicSource.loop = false;
        MusicSource.Play();
    }

    /// <summary>
    /// Loops one fixed clip, so Update's auto-advance stays idle while it plays. With an admin
    /// playlist active, it only plays in scenes whose name contains "Title".
    /// </summary>
    public void PlayBackgroundMusic(int index)
    {
        if (!isDefault)
        {
            if (!SceneManager.GetActiveScene().name.Contains("Title"))
                return;
        }

        MusicSource.clip = musicClips[index];
        MusicSource.loop = true;
        MusicSource.Play();
    }


    private void CreateListIndexSound()
    {
        // Range starts at 1 and each entry is decremented, giving 0..n-1; 3 clips yield [0,1,2]
        // before shuffling.
        listSound = Enumerable.Range(1, curListSoundSetting.Count).ToList();

        for (int i = 0; i < listSound.Count; i++)
        {
            listSound[i] -= 1;
        }

        listSound.Sort(RandomSort);
        Debug.Log(listSound);
    }

    public void PlayBicycleRunMusic(int index)
    {
        BicycleRunSource.clip = bicycleRunClips[index];
        BicycleRunSource.loop = true;
        BicycleRunSource.Play();
    }

    public void StopBicycleRunMusic()
    {
        BicycleRunSource.Stop();
    }

    /// <summary>
    /// Stops and clears the clip in default mode or in Live scenes. isStop ends true only in Live
    /// scenes, so elsewhere Update may start the next playlist track on the following frame.
    /// </summary>
    public void StopBackgroundMusic()
    {
        if (isDefault || SceneManager.GetActiveScene().name.Contains("Live"))
        {
            MusicSource.Stop();
            MusicSource.clip = null;
        }

        isStop = SceneManager.GetActiveScene().name.Contains("Live") ? true : false;
    }

    /// <summary>
    /// The random pitch stays on EffectsSource, so later Play calls keep it.
    /// </summary>
    public void RandomSoundEffect(params AudioClip[] clips)
    {
        int randomIndex = Random.Range(0, clips.Length);
        float randomPitch = Random.Range(LowPitchRange, HighPitchRange);

        EffectsSource.pitch = randomPitch;
        EffectsSource.clip = clips[randomIndex];
        EffectsSource.Play();
    }

    /// <summary>
    /// Re-queues the Top scene's ids and rebuilds the playlist from them.
    /// </summary>
    public void BackSoundToTop()
    {
        listIndexSound.AddRange(listIDInTop);
        PlayRandom();
    }
}
