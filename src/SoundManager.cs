/*
 * Keeps one persistent sound object that maps BGM, SE and voice enum numbers to loaded clips and
 * plays them through four child channel components. Static dictionaries keyed by the enum value
 * cast to int are filled in three ways: from inspector clips in Awake, from asset bundles by
 * LoadAssetBundleManager coroutines, or by SetSE. Most static methods route through the single
 * _instance, so Awake must have run before they are called. PlayBGM and PlaySE consult the tables
 * and on/off flags before forwarding to a channel. Master volumes and on/off state are static and
 * are stored through PlayerPrefs or APIManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    /// <summary>
    /// InitLoad registers one of these clips only when its name exactly matches an enum name, for
    /// example a clip named "bgm002" is stored under (int)BgmNo.bgm002; a clip whose name matches
    /// no enum value is ignored.
    /// </summary>
    [SerializeField] private AudioClip[] InitLoadBGM;
    [SerializeField] private AudioClip[] InitLoadSE;
    [SerializeField] private AudioClip[] InitLoadVoice;

    private BgmNo[] DebugLoadBGM =
        {
    };

    private SeNo[] DebugLoadSE =
        {
    };

    private VoiceNo[] DebugLoadVoice =
        {
    };

    // 通常起動で読み込むBGM
    private List<BgmNo> BootAssetBundleBGMList = new List<BgmNo>()
        {
            BgmNo.bgm002,
            BgmNo.bgm003,
            BgmNo.bgm004,
            BgmNo.bgm005,
            BgmNo.bgm006,
            BgmNo.bgm007,
            BgmNo.bgm218,
        };

    // 通常起動で読み込むSE
    private List<SeNo> BootAssetBundleSEList = new List<SeNo>()
        {
            SeNo.se003,
            SeNo.se004,
            SeNo.se005,
            SeNo.se006,
            SeNo.se007,
            SeNo.se008,
            SeNo.se009,
            SeNo.se010,
            SeNo.se011,
            SeNo.se012,
            SeNo.se013,
            SeNo.se014,
            SeNo.se015,
            SeNo.se016,
            SeNo.se017,
            SeNo.se018,
            SeNo.se019,
            SeNo.se022,
            SeNo.se023,
            SeNo.se024,
            SeNo.se025,
            SeNo.se026,
            SeNo.se027,
            SeNo.se028,
            SeNo.se029,
            SeNo.se030,
            SeNo.SKD_Gacha_SE01,
            SeNo.SKD_Gacha_SE02,
            SeNo.SKD_Gacha_SE03,
            SeNo.SKD_Gacha_SE04,
            SeNo.SKD_Gacha_SE05,
            SeNo.SKD_Gacha_SE05b,
            SeNo.SKD_Gacha_SE06a,
            SeNo.SKD_Gacha_SE06b,
            SeNo.SKD_Gacha_SE06c,
            SeNo.SKD_Gacha_SE07,
            SeNo.SKD_Gacha_SE08,
        };

    // 通常起動で読み込むvoice
    private List<VoiceNo> BootAssetBundleVoiceList = new List<VoiceNo>()
        {
        };

    /// <summary>
    /// One table entry per sound; the constructors leave audioClip null, and every loader in this
    /// class assigns it right after creating the entry.
    /// </summary>
    private class SoundData
    {
        public AudioClip audioClip;
        public string Name;
        public float Volume;
        public bool isLoop;

        public SoundData(string _name, float _volume, bool _isLoop)
        {
            audioClip = null;
            Name = _name;
            Volume = _volume;
            isLoop = _isLoop;
        }

        /// <summary>
        /// Same as the three-argument form with isLoop fixed to false.
        /// </summary>
        public SoundData(string _name, float _volume)
        {
            audioClip = null;
            Name = _name;
            Volume = _volume;
            isLoop = false;
        }
    }

    /// <summary>
    /// Keys are enum values cast to int; the Load methods treat a present key as already loaded and
    /// skip it. Being static, the tables outlive any one instance.
    /// </summary>
    private static Dictionary<int, SoundData> bgmDataTables = new Dictionary<int, SoundData>();
    private static Dictionary<int, SoundData> seDataTables = new Dictionary<int, SoundData>();
    private static Dictionary<int, SoundData> voiceDataTables = new Dictionary<int, SoundData>();

    /// <summary>
    /// Set by the first Awake only; several static methods dereference it without a null check.
    /// </summary>
    private static SoundManager _instance = null;

    /// <summary>
    /// PlayBGM and PlayBGMWithClip return at once while this is false; BGMOnOff flips it.
    /// </summary>
    [System.NonSerialized]
    public static bool isBGMOn = true;
    [System.NonSerialized]
    public static bool isSEOn = true;

    /// <summary>
    /// Set to 1 or 0 by SetBGMVolume, or restored by loadVolumeData, and written out by
    /// saveVolumeData.
    /// </summary>
    [System.NonSerialized]
    public static float MasterBGMVolume = 1;
    [System.NonSerialized]
    public static float MasterSEVolume = 1;
    [System.NonSerialized]
    public static float MasterVoiceVolume = 1;
    [System.NonSerialized]
    public static float BGMFadeVolume = 1f;

    /// <summary>
    /// SE numbers requested this frame. PlaySE(int) ignores a number already listed and LateUpdate
    /// empties the list, so through that overload one SE starts at most once per frame: two
    /// PlaySE(SeNo.se003) calls in the same Update start it once.
    /// </summary>
    static List<int> queuedSounds = new List<int>();

    /// <summary>
    /// Last number given to PlayBGM, even when that number had no loaded entry. StopBGM and
    /// FadeOutStopBGM reset it to None so the same track can be requested again.
    /// </summary>
    private static BgmNo lastbgmNo = BgmNo.None;
    public static SoundManager Instance
    {
        get
        {
            return _instance;
        }
    }

    /// <summary>
    /// Key passed to APIManager for the saved volume data.
    /// </summary>
    private const string SND_FILENAME = "soundVolumeData";

    /// <summary>
    /// Name of the clip last sent to the primary channel; PlayBGMWithClip compares against it, and
    /// the stop methods set it to null.
    /// </summary>
    private static string _BGMName;

    /// <summary>
    /// Looked up in Awake; of these two, only StopBGM touches the secondary channel in this class.
    /// </summary>
    private BGMChannel _BGMChannelPrimary;
    private BGMChannel _BGMChannelSecondary;
    private SEChannel _SEChannel;
    private VOICEChannel _VOICEChannel;

    /// <summary>
    /// The first instance claims the singleton and survives scene loads; any later instance
    /// destroys its whole GameObject. Four children named exactly BGMChannelPrimary,
    /// BGMChannelSecondary, SEChannel and VOICEChannel must exist, or GetComponent is called on a
    /// null Transform and throws.
    /// </summary>
    private void Awake()
    {
        if (_instance != null)
        {
            Destroy(this.gameObject);
        }
        else
        {
            _instance = this;
            DontDestroyOnLoad(this.gameObject);
            lastbgmNo = BgmNo.None;
            _BGMName = string.Empty;

            Transform tf = transform;
            _BGMChannelPrimary = tf.FindChild("BGMChannelPrimary").GetComponent<BGMChannel>();
            _BGMChannelSecondary = tf.FindChild("BGMChannelSecondary").GetComponent<BGMChannel>();
            _SEChannel = tf.FindChild("SEChannel").GetComponent<SEChannel>();
            _VOICEChannel = tf.FindChild("VOICEChannel").GetComponent<VOICEChannel>();
            // Runs after _instance is assigned because InitLoad reads the inspector arrays through
            // Instance.
            InitLoad();

        }
    }

	/// <summary>
	/// Runs after every Update of the frame, so all PlaySE calls made in one frame are checked
	/// against the same list before it is emptied.
	/// </summary>
	private void LateUpdate ()
    {
        if (queuedSounds.Count > 0)
            queuedSounds.Clear();
    }



    private void OnDestroy()
    {
    }

    /// <summary>
    /// 指定のBGMが初期起動時にロードするリストに含まれていた場合はtrueを返す
    /// </summary>
    /// <param name="soundNo"></param>
    public bool ContainsBootLoadBgm(BgmNo soundNo)
    {
        // Reads the singleton's list, so the answer does not depend on which component the method
        // is called on.
        return Instance.BootAssetBundleBGMList.Contains(soundNo);
    }

    /// <summary>
    /// Does nothing when the number is already in the table; otherwise waits for the bundle load
    /// named by the enum's text and stores the clip with volume 1 and looping on.
    /// </summary>
    public IEnumerator LoadBGM(BgmNo soundNo)
    {
        if (bgmDataTables.ContainsKey((int)soundNo) == false)
        {
            yield return SetCoroutine(
                SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.LoadBGM(soundNo.ToString(),
                        (AudioClip loaded) =>
                        {
                            bgmDataTables[(int)soundNo] = new SoundData(soundNo.ToString(), 1, true);
                            bgmDataTables[(int)soundNo].audioClip = loaded;
                        }, true)
                );
        }
    }

    /// <summary>
    /// After removal, LoadBGM treats the number as unloaded and fetches it again.
    /// </summary>
    public void UnloadBGM(BgmNo soundNo)
    {
        if (bgmDataTables.ContainsKey((int)soundNo))
        {
            bgmDataTables[(int)soundNo].audioClip = null;
            bgmDataTables.Remove((int)soundNo);
        }
    }

    /// <summary>
    /// 指定のSEが初期起動時にロードするリストに含まれていた場合はtrueを返す
    /// </summary>
    /// <param name="soundNo"></param>
    public bool ContainsBootLoadSE(SeNo soundNo)
    {
        return Instance.BootAssetBundleSEList.Contains(soundNo);
    }

    public IEnumerator LoadSE(SeNo soundNo)
    {
        if (seDataTables.ContainsKey((int)soundNo) == false)
        {
            yield return SetCoroutine(
                SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.LoadSE(soundNo.ToString(),
                        (AudioClip loaded) =>
                        {
                            seDataTables[(int)soundNo] = new SoundData(soundNo.ToString(), 1, false);
                            seDataTables[(int)soundNo].audioClip = loaded;
                        }, true)
                );
        }
    }

    /// <summary>
    /// Registers a clip supplied by the caller without a bundle load; an existing entry for the
    /// number is kept and the new clip is discarded.
    /// </summary>
    public void SetSE(SeNo soundNo, AudioClip clip)
    {
        if (seDataTables.ContainsKey((int)soundNo) == false)
        {
            seDataTables[(int)soundNo] = new SoundData(soundNo.ToString(), 1, false);
            seDataTables[(int)soundNo].audioClip = clip;
        }
    }

    public void UnloadSE(SeNo soundNo)
    {
        if (seDataTables.ContainsKey((int)soundNo))
        {
            seDataTables[(int)soundNo].audioClip = null;
            seDataTables.Remove((int)soundNo);
        }
    }

    /// <summary>
    /// Same flow as LoadBGM against the voice table, storing entries with looping on.
    /// </summary>
    public IEnumerator LoadVoice(VoiceNo soundNo)
    {
        if (voiceDataTables.ContainsKey((int)soundNo) == false)
        {
            yield return SetCoroutine(
                SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.LoadVoice(soundNo.ToString(),
                        (AudioClip loaded) =>
                        {
                            voiceDataTables[(int)soundNo] = new SoundData(soundNo.ToString(), 1, true);
                            voiceDataTables[(int)soundNo].audioClip = loaded;
                        }, true)
                );
        }
    }


    /// <summary>
    /// For each inspector clip, compares its name with every value of the matching enum by
    /// ToString, which is exact and case-sensitive. If two clips share a name, the later one
    /// overwrites the earlier entry.
    /// </summary>
    private void InitLoad()
    {
        foreach (AudioClip clip in Instance.InitLoadBGM)
        {
            foreach (BgmNo bgmno in System.Enum.GetValues(typeof(BgmNo)))
            {
                if (bgmno.ToString() == clip.name)
                {
                    bgmDataTables[(int)bgmno] = new SoundData(bgmno.ToString(), 1, true);
                    bgmDataTables[(int)bgmno].audioClip = clip;
                }
            }
        }
        foreach (AudioClip clip in Instance.InitLoadSE)
        {
            foreach (SeNo seno in System.Enum.GetValues(typeof(SeNo)))
            {
                if (seno.ToString() == clip.name)
                {
                    seDataTables[(int)seno] = new SoundData(seno.ToString(), 1, false);
                    seDataTables[(int)seno].audioClip = clip;
                }
            }
        }
        foreach (AudioClip clip in Instance.InitLoadVoice)
        {
            foreach (VoiceNo voiceno in System.Enum.GetValues(typeof(VoiceNo)))
            {
                if (voiceno.ToString() == clip.name)
                {
                    voiceDataTables[(int)voiceno] = new SoundData(voiceno.ToString(), 1, false);
                    voiceDataTables[(int)voiceno].audioClip = clip;
                }
            }
        }
    }

    /// <summary>
    /// アセットバンドルからプリロード指定したオーディオを読み込む
    /// 全てロードが完了したらコールバックを呼び出す
    /// </summary>
    public Coroutine BootLoad(System.Action<int> callback = null, int _totalPercent = 0)
    {
        // Runs on the singleton and returns the Coroutine so a caller can yield until all boot SE,
        // voice and BGM loads have finished.
        return SetCoroutine(LoadBootAssetBundles(callback, _totalPercent));
    }


    /// <summary>
    /// Loads the boot BGM list one bundle at a time, each request waiting for the previous one;
    /// numbers already in the table are skipped.
    /// </summary>
    IEnumerator LoadBootBGM()
    {
        foreach (BgmNo bgmno in BootAssetBundleBGMList)
        {
            if (bgmDataTables.ContainsKey((int)bgmno) == false)
            {
                yield return SetCoroutine(
                    SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.LoadBGM(bgmno.ToString(),
                        (AudioClip loaded) =>
                        {
                            bgmDataTables[(int)bgmno] = new SoundData(bgmno.ToString(), 1, true);
                            bgmDataTables[(int)bgmno].audioClip = loaded;
                        })
                );
            }
        }
    }

    /// <summary>
    /// Visits list indexes start, start + interval, and so on. With 37 boot SE entries and interval
    /// 10, start 0 visits 0, 10, 20, 30, and start 9 visits 9, 19, 29, after which the next
    /// MoveNext returns false and the loop ends.
    /// </summary>
    IEnumerator LoadBootSE(int start, int interval)
    {
        // Counts only clips actually loaded in this pass; the total goes to UnLoadSE after the
        // pass.
        int unloadCnt = 0;
        var iter = BootAssetBundleSEList.GetEnumerator();

        // Advances start times, so the first MoveNext in the while loop lands on index start.
        for (int i = 0; i < start; i++)
        {
            iter.MoveNext();
        }

        while (iter.MoveNext())
        {
            // Entries already present, for example from InitLoad or SetSE, are skipped and are not
            // counted.
            if (seDataTables.ContainsKey((int)iter.Current) == false)
            {
                yield return SetCoroutine(
                    SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.LoadSE(iter.Current.ToString(),
                           (AudioClip loaded) =>
                           {
                               seDataTables[(int)iter.Current] = new SoundData(iter.Current.ToString(), 1, false);
                               seDataTables[(int)iter.Current].audioClip = loaded;
                               unloadCnt += 1;
                           }, false)
                   );
            }
            // Together with the MoveNext in the while condition, this moves the enumerator
            // interval steps per iteration.
            for (int i = 0; i < interval - 1; i++)
            {
                iter.MoveNext();
            }
        }

        SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.UnLoadSE(unloadCnt);

    }
    /// <summary>
    /// Ten passes with start 0 to 9 and interval 10 together cover every index of the SE list. The
    /// callback receives _totalPercent * 0.5 three times, for example 40 when _totalPercent is 80.
    /// A null callback is not called.
    /// </summary>
    IEnumerator LoadBootAssetBundles(System.Action<int> callback, int _totalPercent)
    {
        // Each progress callback in this method receives _totalPercent times this factor, cast to
        // int.
        float divSE = 0.5f;
        int _SEinterval = 10;
        
        //SE
        yield return SetCoroutine(LoadBootSE(0, _SEinterval));
        // Each pass waits for the previous one, so the SE bundle loads run strictly one after
        // another.
        yield return SetCoroutine(LoadBootSE(1, _SEinterval));

        if (callback != null) callback((int)((float)_totalPercent * divSE));

        yield return SetCoroutine(LoadBootSE(2, _SEinterval));
        yield return SetCoroutine(LoadBootSE(3, _SEinterval));
        yield return SetCoroutine(LoadBootSE(4, _SEinterval));
        yield return SetCoroutine(LoadBootSE(5, _SEinterval));
        yield return SetCoroutine(LoadBootSE(6, _SEinterval));
        yield return SetCoroutine(LoadBootSE(7, _SEinterval));
        yield return SetCoroutine(LoadBootSE(8, _SEinterval));
        yield return SetCoroutine(LoadBootSE(9, _SEinterval));

        if (callback != null) callback((int)((float)_totalPercent * divSE));

        // 再生リストにbgm005が残ってるぽい。
        LoadAssetBundleManager.Instance.UnLoadSE(bgmDataTables.Count + seDataTables.Count - 1);

        //Voice
        foreach (VoiceNo voiceno in BootAssetBundleVoiceList)
        {
            // With the voice boot list empty as declared, this loop makes no requests.
            if (voiceDataTables.ContainsKey((int)voiceno) == false)
            {
                yield return SetCoroutine(
                    SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.LoadVoice(voiceno.ToString(),
                        (AudioClip loaded) =>
                        {
                            Debug.Log("BootAssetBundleVoiceList=>" + voiceno.ToString());
                            voiceDataTables[(int)voiceno] = new SoundData(voiceno.ToString(), 1, false);
                            voiceDataTables[(int)voiceno].audioClip = loaded;
                        })
                );
            }
        }
        //BGM
        yield return SetCoroutine(LoadBootBGM());
        // The last callback runs only after the BGM loads have completed.
        if (callback != null) callback((int)((float)_totalPercent * divSE));
    }


    /// <summary>
    /// Coroutines run on the singleton, so they survive scene changes and StopCoroutineAll stops
    /// them; this throws if _instance is null.
    /// </summary>
    public static Coroutine SetCoroutine(IEnumerator _routine)
    {
        return _instance.StartCoroutine(_routine);
    }

    public static void StopCoroutineWithName(string _name)
    {
        _instance.StopCoroutine(_name);
    }


    /// <summary>
    /// This also stops boot loading and the fades started through SetCoroutine.
    /// </summary>
    public static void StopCoroutineAll()
    {
        _instance.StopAllCoroutines();
    }

    /// <summary>
    /// Returns early when BGM is off or when the number equals lastbgmNo, while lastbgm_check is
    /// true. The start and final volumes are scaled by the entry volume, which is 1 for every entry
    /// created in this class. A number with no entry plays nothing but still becomes lastbgmNo.
    /// </summary>
    public static void PlayBGM(BgmNo bgmNo, int _loopStartPoint = 0, float _fadeTime = 0, float _fadeStartVol = 1, float _fadeFinalVol = 1, float _pan = 0, float _pitch = 1, float _startPosition = 0, bool lastbgm_check = true)
    {
        if (isBGMOn == false)
        {
            return;
        }
        if (lastbgm_check == true)
        {
            if (bgmNo == lastbgmNo)
            {
                return;
            }
        }

        SoundData cData;
        if (bgmDataTables.TryGetValue((int)bgmNo, out cData))
        {
            PlayBGMWithClip(cData.audioClip, _loopStartPoint, _fadeTime, _fadeStartVol * cData.Volume, _fadeFinalVol * cData.Volume, _pan, _pitch, _startPosition, true);
        }

        lastbgmNo = bgmNo;

    }

    /// <summary>
    /// Returns when the clip name equals _BGMName, so PlayBGM(bgm002) followed by a direct call
    /// with the same clip does not restart it. Only the primary channel is started.
    /// </summary>
    public static void PlayBGMWithClip(AudioClip _clip, int _loopStartPoint = 0, float _fadeTime = 0, float _fadeStartVol = 1, float _fadeFinalVol = 1, float _pan = 0, float _pitch = 1, float _startPosition = 0, bool lastbgm_check = true)
    {
        if (isBGMOn == false)
        {
            return;
        }
        if (!_instance)
        {
            return;
        }
        if (lastbgm_check == true)
        {
            if (_BGMName == _clip.name)
            {
                return;
            }
        }

        _BGMName = _clip.name;

        _instance._BGMChannelPrimary.FadePlayBGM(_clip, _loopStartPoint, _fadeTime, _fadeStartVol, _fadeFinalVol, _pan, _pitch, _startPosition);


    }

    /// <summary>
    /// Clears _BGMName even without an instance; lastbgmNo is reset only when the instance exists.
    /// </summary>
    public static void StopBGM()
    {
        _BGMName = null;
        if (_instance)
        {
            _instance._BGMChannelPrimary.StopBGM();
            _instance._BGMChannelSecondary.StopBGM();
            lastbgmNo = BgmNo.None;
        }
    }

    /// <summary>
    /// Only the primary channel is paused or resumed.
    /// </summary>
    public static void PauseBGM(bool sw)
    {
        if (_instance)
        {
            _instance._BGMChannelPrimary.PauseBGM(sw);
        }
    }

    /// <summary>
    /// Clears _BGMName and the number right away, before the fade ends, so the same clip can be
    /// started again during the fade-out.
    /// </summary>
    public static void FadeOutStopBGM(float _fadeTime)
    {
        _BGMName = null;
        lastbgmNo = BgmNo.None;
        SetCoroutine(_instance._BGMChannelPrimary.FadeOutBGMVolumeAndStop(_fadeTime));
    }

    public static void FadeBGM(float _fadeTime, float _targetVolume)
    {
        _instance._BGMChannelPrimary.FadeBGMVolume(_fadeTime, _targetVolume);
    }


    public static void BGMLoop(int _start, int _end)
    {
        _instance._BGMChannelPrimary.BGMLoop(_start, _end);
    }

    /// <summary>
    /// Example: a _Pan of -25 becomes -0.25 and 100 becomes 1.0.
    /// </summary>
    public static void BGMPan(int _fadeTime, int _Pan)
    {

        // [-100.0 - 100.0]を-1.0〜1.0の範囲に変換
        float parsePan = (float)_Pan / 100.0f;

        _instance._BGMChannelPrimary.BGMPan(_fadeTime, parsePan);
    }

    public static void BGMRestart()
    {
        _instance._BGMChannelPrimary.BGMRestart();
    }

    /// <summary>
    /// Returns the Coroutine so a caller can yield on the wait.
    /// </summary>
    public static Coroutine BGMWait(float _waitTime, bool _relativeFlag)
    {
        return SetCoroutine(_instance._BGMChannelPrimary.WaitBGM(_waitTime, _relativeFlag));
    }
    
	/// <summary>
	/// Must itself be started as a coroutine; WaitForSeconds uses scaled time, and count is fixed
	/// to 1.
	/// </summary>
	public static IEnumerator PlaySE_Delay(SeNo seNo, float _waitDelay = 0, float _pan = 0, float _pitch = 1, bool _LoopFlag = false, bool _duplicationFlag = false)
	
	{
		yield return new WaitForSeconds(_waitDelay);
		PlaySE(seNo, _pan, _pitch, _LoopFlag, _duplicationFlag, 1);
	}
	
    public static void PlaySE(SeNo seNo, float _pan = 0, float _pitch = 1, bool _LoopFlag = false, bool _duplicationFlag = false, int count = 1)
    {
        PlaySE((int)seNo, _pan, _pitch, _LoopFlag, _duplicationFlag, count);
    }

    /// <summary>
    /// The form with a named isLoop: the flag before it is the duplication flag.
    /// </summary>
    public static void PlaySE(SeNo seNo, float _pan, float _pitch, bool _duplicationFlag, bool isLoop)
    {
        // Passes isLoop into the loop position and the preceding flag into the duplication
        // position of the int overload.
        PlaySE((int)seNo, _pan, _pitch, isLoop, _duplicationFlag, 1);
    }

    /// <summary>
    /// The number is added to queuedSounds before the table check, so a number with no loaded entry
    /// still blocks that number for the rest of the frame. Volume comes from the table entry.
    /// </summary>
    public static void PlaySE(int seNo, float _pan = 0, float _pitch = 1, bool _LoopFlag = false, bool _duplicationFlag = false, int count = 1)
    {
        if (isSEOn == false)
        {
            return;
        }

        if (!_instance)
        {
            return;
        }
        foreach (int q in queuedSounds)
        {
            if (seNo == q)
                return;
        }
        queuedSounds.Add(seNo);

        if (seDataTables.ContainsKey(seNo))
        {
            SoundData cData = seDataTables[(int)seNo];
            _instance._SEChannel.PlaySE(cData.audioClip, cData.Volume, _pan, _pitch, _LoopFlag, _duplicationFlag, count) ;
        }
    }

    /// <summary>
    /// Bypasses both the per-frame queue and the tables; only the SE switch is checked.
    /// </summary>
    public static void PlaySE(AudioClip _clip, float _volume = 1, float _pan = 0, float _pitch = 1, bool _LoopFlag = false, bool _duplicationFlag = false, int count = 1)
    {
        if (isSEOn == false)
        {
            return;
        }

        _instance._SEChannel.PlaySE(_clip, _volume, _pan, _pitch, _LoopFlag, _duplicationFlag, count);
    }


    public static void FadePlaySE(int _channelNum, AudioClip _clip, float _fadeTime, float _fadeStartVolume, float _fadeFinalVolume, float _pan = 0, float _pitch = 1, bool _LoopFlag = false, bool _duplicationFlag = false)
    {
        _instance._SEChannel.FadePlaySE(_channelNum, _clip, _fadeTime, _fadeStartVolume, _fadeFinalVolume, _pan, _pitch, _LoopFlag, _duplicationFlag);
    }

    public static void SEFadeOut(int _channelNum, float _fadeTime)
    {
        SetCoroutine(_instance._SEChannel.SEFadeOut(_channelNum, _fadeTime));
    }

    public static void SEFade(int _channelNum, float _fadeTime, float _fadeVolume)
    {
        SetCoroutine(_instance._SEChannel.SEFade(_channelNum, _fadeTime, _fadeVolume));
    }

    public static void SEPan(int _channelNum, float _fadeTime, float _Pan)
    {
        _instance._SEChannel.SEPan(_channelNum, _fadeTime, _Pan);
    }

    /// <summary>
    /// Passes -1 as the channel number to the SE channel's stop.
    /// </summary>
    public static void SEStopAll()
    {
        _instance._SEChannel.SEStop(-1);
    }

    public static void SEStop(int _channelNum)
    {
        _instance._SEChannel.SEStop(_channelNum);
    }

    public static void StopSEByName(string seName)
    {
        _instance._SEChannel.StopSEByName(seName);
    }
    
    public static void waitSE(int _channelNum)
    {
        SetCoroutine(_instance._SEChannel.waitSE(_channelNum));
    }

    public static bool IsExistSE(int _channelNum)
    {
        return _instance._SEChannel.IsExistSE(_channelNum);
    }

    /// <summary>
    /// Returns null for any number that is not in the SE table.
    /// </summary>
    public static AudioClip GetSEAudioClip(SeNo _seNo)
    {

        if (seDataTables.ContainsKey((int)_seNo))
        {
            SoundData cData = seDataTables[(int)_seNo];
            return cData.audioClip;
        }


        return null;
    }

    /// <summary>
    /// Must be started as a coroutine; the wait uses scaled time.
    /// </summary>
    public static IEnumerator PlayVoice_Delay(VoiceNo voiceName, float waitDelay, float _pan = 0, float _pitch = 1, bool _LoopFlag = false, int count = 1)
    {
        yield return new WaitForSeconds(waitDelay);
        PlayVoice(voiceName, _pan, _pitch, _LoopFlag, count);
    }

    /// <summary>
    /// Voice playback is gated by the SE switch isSEOn; no per-frame duplicate check applies.
    /// </summary>
    public static void PlayVoice(VoiceNo voiceName, float _pan = 0, float _pitch = 1, bool _LoopFlag = false, int count = 1)
    {
        if (isSEOn == false)
        {
            return;
        }

        if (_instance == null)
        {
            return;
        }

        SoundData cData;
        if (voiceDataTables.TryGetValue((int)voiceName, out cData))
        {
            _instance._VOICEChannel.VoicePlay(cData.audioClip, cData.Volume, _pan, _pitch, _LoopFlag, count);
        }
    }

    public static void PlayVoice(int _channel, AudioClip _clip, float _volume = 1)
    {
        if (isSEOn == false)
        {
            return;
        }

        if (_instance == null)
        {
            return;
        }

        _instance._VOICEChannel.VoicePlay(_channel, _clip, _volume);
    }

    /// <summary>
    /// Returns false instead of throwing when no instance exists yet.
    /// </summary>
    public static bool IsPlayingVoice(int _channel)
    {
        if (_instance == null)
        {
            return false;
        }

        return _instance._VOICEChannel.IsPlaying(_channel);
    }

    public static void VoiceStopMain()
    {
        _instance._VOICEChannel.VoiceStopMain();
    }

    public static void VoiceStopSub()
    {
        _instance._VOICEChannel.VoiceStopSub();
    }

    public static void VoiceStop()
    {
        _instance._VOICEChannel.VoiceStop();
    }
    public static void VoiceStop(int _channel)
    {
        _instance._VOICEChannel.VoiceStop(_channel);
    }

    /// <summary>
    /// Enum.Parse is case-sensitive, so "BGM002" fails; a failed parse, including empty or null
    /// input, is logged and None is returned. A numeric string parses to that value.
    /// </summary>
    public static BgmNo GetBGMNoAsFilename(string filename)
    {
        BgmNo bgmno = BgmNo.None;
        try
        {
            bgmno = (BgmNo)System.Enum.Parse(typeof(BgmNo), filename);
        }
        catch (System.ArgumentException)
        {
            Debug.LogError("BGM:" + filename + " is Not Exist!!!");
        }
        return bgmno;
    }

	/// <summary>
	/// Searches only the boot SE list, not the whole enum: "se003" returns SeNo.se003, while a name
	/// absent from the list, such as "se021", returns SeNo.None.
	/// </summary>
	public static SeNo GetSENoAsFilename(string filename)
	{
		for(int i = 0;i<_instance.BootAssetBundleSEList.Count;i++)
		{
			if(filename == _instance.BootAssetBundleSEList[i].ToString())
			{
				return _instance.BootAssetBundleSEList[i];
			}
		
		}
		return SeNo.None;
	}
    /// <summary>
    /// The voice boot list is declared empty and nothing in this class adds to it, so every name
    /// currently yields VoiceNo.NONE.
    /// </summary>
    public static VoiceNo GetVoiceNoAsFilename(string filename)
    {
        for (int i = 0; i < _instance.BootAssetBundleVoiceList.Count; i++)
        {
            if (filename == _instance.BootAssetBundleVoiceList[i].ToString())
            {
                return _instance.BootAssetBundleVoiceList[i];
            }

        }
        return VoiceNo.NONE;
    }

    /// <summary>
    /// Turning off stops both BGM channels; turning on starts nothing, but since StopBGM reset
    /// lastbgmNo, the next PlayBGM will play.
    /// </summary>
    public static void BGMOnOff(string BGMOnName = "")
    {
        isBGMOn = !isBGMOn;
        if (isBGMOn)
        {
        }
        else
        {
            StopBGM();
        }
    }

    
    /// <summary>
    /// Shape written and read by APIManager; the parameterless constructor gives loadVolumeData an
    /// object to fill through ref.
    /// </summary>
    private class SoundVolData
    {
        public float bgmVol;
        public float seVol;
        public float voiceVol;

        public SoundVolData()
        {

        }

        public SoundVolData(float _bgmVol, float _seVol, float _voiceVol)
        {
            bgmVol = _bgmVol;
            seVol = _seVol;
            voiceVol = _voiceVol;
        }
    }

    /// <summary>
    /// Stops all SE on every toggle, whether turning on or off; voice playback is left running.
    /// </summary>
    public static void SEOnOff()
    {
        isSEOn = !isSEOn;
        SEStopAll();
    }

    /// <summary>
    /// BGMボリュームの値取得
    /// </summary>
    /// <returns></returns>
    public static bool IsBGMOn()
    {
        // PlayerPrefs.GetInt returns 0 for a missing key, so no saved value means on; any nonzero
        // value, such as 1, means off.
        int soundOnOff = PlayerPrefs.GetInt("BGMVolume");
        return (soundOnOff == 0);

    }

    /// <summary>
    /// SEボリュームの値取得
    /// </summary>
    /// <returns></returns>
    public static bool IsSEOn()
    {
        int soundOnOff = PlayerPrefs.GetInt("SEVolume");
        return (soundOnOff == 0);
    }

    /// <summary>
    /// Maps the PlayerPrefs switches to master volumes of 1 or 0; the voice volume and the isBGMOn
    /// and isSEOn flags are not changed.
    /// </summary>
    public void SetVolumes()
    {
        SetBGMVolume();
        SetSEVolume();
    }


    public void SetBGMVolume()
    {
        if (IsBGMOn())
        {
            MasterBGMVolume = 1;
        }
        else
        {
            MasterBGMVolume = 0;
        }
    }

    public void SetSEVolume()
    {
        if (IsSEOn())
        {
            MasterSEVolume = 1;
        }
        else
        {
            MasterSEVolume = 0;
        }
    }

    public static void saveVolumeData()
    {
        SoundVolData volData = new SoundVolData(MasterBGMVolume, MasterSEVolume, MasterVoiceVolume);
        APIManager.Instance.SaveData<SoundVolData>(SND_FILENAME, ref volData);
    }

    /// <summary>
    /// Without a saved file, all three master volumes fall back to 1.
    /// </summary>
    public static void loadVolumeData()
    {
        if (APIManager.Instance.ExistFile(SND_FILENAME))
        {
            SoundVolData volData = new SoundVolData();
            APIManager.Instance.LoadData<SoundVolData>(SND_FILENAME, ref volData);

            MasterBGMVolume = volData.bgmVol;
            MasterSEVolume = volData.seVol;
            MasterVoiceVolume = volData.voiceVol;
        }
        else
        {
            MasterBGMVolume = 1;
            MasterSEVolume = 1;
            MasterVoiceVolume = 1;
        }
    }
}
