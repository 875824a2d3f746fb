/*
 * Plays a character's voice lines together with matching model animation, face and blush changes.
 * LoadSoundManager must run first: it stores the AnimBase, clears the caches, loads the scenario
 * text into DramaSystem and starts CheckScenario. CheckScenario scans each scenario order's
 * message for brace tags and fills the voice, face, animation and blush caches, keyed by order
 * index. PlayRandomSound and PlaySound look those caches up by key. VoiceChecker, polled every
 * second, resets the face and blush once the voice on channel 0 has stopped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class EncyclopediaSoundManager : MonoBehaviour
{
    // 自身のアタッチされたEncyclopediaへの参照
    [SerializeField]
    private Encyclopedia encyclopedia;

    // ボイスキャッシュ
    [HideInInspector]
    public Dictionary<int, AudioClip> _Voices = new Dictionary<int, AudioClip>();

    // 演技_前のオーダー数値
    private int lastIndex = -1;

    // 前回の表情
    private string lastface = string.Empty;

    // 表情キャッシュ
    [HideInInspector]
    public Dictionary<int, string> _Faces = new Dictionary<int, string>();

    // モデルキャッシュ
    [HideInInspector]
    public Dictionary<int, string> _Anims = new Dictionary<int, string>();

    // 頬染め
    [HideInInspector]
    public Dictionary<int, string> _Blushs = new Dictionary<int, string>();

    // 初期化済み判定
    private bool _initialized;

    /// <summary>
    /// Matches the brace-wrapped tags that CheckScenario reads.
    /// </summary>
    protected Regex ProcessTag = new Regex(@"{(\w)*=(-?#?\w*＝*\w*＝*\w*\s*:*。*：*、*\w*\^?)(\w*。*\.?\w*\.?\w*)}");

    // シリフが再生中か
    private bool PlayTalk;

    // 表情リセット済み判定
    private bool FaceReset;

    // 演技で頬染めを行ったか
    private bool PlayBlush;

    private AnimBase _AnimBase;

    private void Awake()
    {
        _initialized = false;
        // Calls VoiceChecker after 1 second and then once per second for as long as this component
        // runs.
        InvokeRepeating("VoiceChecker", 1, 1);
    }

    /// <summary> 再生チェック </summary>
    private void VoiceChecker()
    {
        // ボイスが止まっていたらリセット
        if (PlayTalk && !SoundManager.IsPlayingVoice(0) && !FaceReset)
        {
            // Runs once per played line, because ResetVoice sets FaceReset and later polls skip
            // until PlaySound starts another face.
            ResetVoice();
        }
    }

    /// <summary> リセット </summary>
    private void ResetVoice()
    {
        // Blush is turned off only if the last line turned it on. _AnimBase must already be
        // assigned by LoadSoundManager.
        if (PlayBlush)
        {
            _AnimBase.DoBlushOff();
        }
        _AnimBase.ResetFace();
        FaceReset = true;
        PlayBlush = false;
        PlayTalk = false;
    }

    public IEnumerator LoadSoundManager(string _loadName, AnimBase _animBase)
    {
        // AnimBase
        _AnimBase = _animBase;

        // データ初期化
        _Voices.Clear();
        // All caches are cleared before loading, so entries from a previously loaded character do
        // not carry over.
        _Faces.Clear();
        _Anims.Clear();
        _Blushs.Clear();

        yield return StartCoroutine(AddVoiceCache(_loadName));

        // The asset is CommuScenario_ plus the load name, taken from the commu bundle. Its
        // callback starts CheckScenario without waiting for it, so the caches may still be filling
        // when _initialized becomes true.
        yield return StartCoroutine(SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.LoadTextAsset("commu", "CommuScenario_" + _loadName, (TextAsset Scenario) =>
        {
            DramaSystem.LoadScript(Scenario);
            StartCoroutine(CheckScenario());
        }, true));

        SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.UnLoadTextAsset("commu");

        // 初期化済み
        _initialized = true;
    }

    /// <summary>
    /// 音声キャッシュに追加する
    /// </summary>
    /// <param name="_loadName"> 再生サウンド名</param>
    /// <returns></returns>
    private IEnumerator AddVoiceCache(string _loadName)
    {
        // 音声
        foreach (var id in new List<int>(_Voices.Keys))
        {
            // Iterates a copy of the keys so the dictionary can be written inside the loop. Each
            // key's clip comes from the voices/ bundle for the load name.
            yield return StartCoroutine(SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.LoadAudioClip("voices/" + _loadName, _loadName,
                (AudioClip loaded_prefab) =>
                {
                    _Voices[id] = loaded_prefab;
                }, true));

            SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.UnLoadAudioClip("voices/" + _loadName);
        }
    }
    
    /// <summary> ランダムサウンド再生 </summary>
    /// <param name="_isModel">true = モデル再生あり</param>
    public void PlayRandomSound(bool _isModel)
    {
        if (!encyclopedia.EnebleClickEvent())
        {
            return;
        }

        int rand_index = GetCommuIndex();
        // The chosen index is remembered so that GetCommuIndex can avoid picking it again next
        // time.
        lastIndex = rand_index;

        int serifID = DramaSystem.GetScriptOrdersIndexAsIID(DramaSystem.GetScriptOrdersIndexAsICategoryID(rand_index));

        PlaySound(serifID, _isModel);
    }

    /// <summary> 指定サウンド再生 </summary>
    /// <param name="_key">セリフ番号</param>
    /// <param name="_isModel">true = モデル再生あり</param>
    public void PlaySound(int _key, bool _isModel)
    {
        StopSound();

        if(_isModel)
        {
            // With a model, the previous face and blush are reset before this line's animation,
            // face and blush are applied.
            ResetVoice();

            if (_Anims.ContainsKey(_key))
            {
                _AnimBase.Play(_Anims[_key]);
            }

            if (_Faces.ContainsKey(_key))
            {
                // Face and blush values are method names run on _AnimBase through Invoke with no
                // delay. Any pending invoke of the previous face is cancelled first.
                if(lastface.Length > 0)
                {
                    _AnimBase.CancelInvoke(lastface);
                }
                _AnimBase.StopTalk(true);
                _AnimBase.Invoke(_Faces[_key], 0);
                lastface = _Faces[_key];

                // Blush is applied only when the same key also has a face entry.
                if (_Blushs.ContainsKey(_key))
                {
                    _AnimBase.Invoke(_Blushs[_key], 0);
                    PlayBlush = true;
                }

                // These flags let VoiceChecker reset the face once this voice stops.
                PlayTalk = true;
                FaceReset = false;
            }
        }

        SoundManager.VoiceStopMain();
        SoundManager.VoiceStopSub();

        // A key with no cached clip plays no voice, though any animation or face applied above
        // still takes effect.
        if (_Voices.ContainsKey(_key))
        {
            SoundManager.PlayVoice(0, _Voices[_key], 1f);
        }
    }

    /// <summary>
    /// 音停止処理
    /// </summary>
    public void StopSound()
    {
        SoundManager.VoiceStopMain();
        SoundManager.VoiceStopSub();
    }

    /// <summary>
    /// 音状態取得処理
    /// </summary>
    public bool GetIsSound()
    {
        // Returns true while no voice is playing on channel 0.
        return (SoundManager.IsPlayingVoice(0) == false);
    }

    /// <summary>再生サウンドの有無</summary>
    /// <returns>true = サウンドあり</returns>
    public bool IsVoiceList()
    {
        // This is false only when the order list is empty.
        return 0 < DramaSystem.GetScriptOrdersIndexList().Count;
    }

    /// <summary>
    /// シーケンス読み込み後に実行
    /// シリフを取得して、ボイスやアニメを振り分け
    /// </summary>
    /// <returns></returns>
    private IEnumerator CheckScenario()
    {
        // 元の文字列
        string org_str = string.Empty;

        // 判定用
        string check_char = string.Empty;

        // 判定が無限になった場合、抜けるようにする
        int ProcessCount = 0;

        int count = DramaSystem.ScriptOrders.Length;
        for (int i = 0; i < count; i++)
        {
            org_str = DramaSystem.ScriptOrders[i].s_message;
            ProcessCount = 0;

            int str_i = 0;
            for (; str_i < org_str.Length; str_i++)
            {
                check_char = org_str[str_i].ToString();

                // At each '{', the first tag match in the message is handled and cut out at str_i.
                // The character now at str_i is then checked again, so back-to-back tags are
                // consumed in one pass.
                while (check_char == "{")
                {
                    MatchCollection matchCol = ProcessTag.Matches(org_str);

                    if (matchCol.Count > 0)
                    {
                        // Strips the braces and splits on '=': tags[0] is the tag name and tags[1]
                        // is its value.
                        string[] tags = matchCol[0].Value.Substring(1, matchCol[0].Value.Length - 2).Split('=');

                        switch (tags[0])
                        {
                            case "voice":
                                // Only the part before '^' is used. It is the clip name, and its
                                // text before the first '_' picks the bundle, so 'abc_01^x' loads
                                // clip 'abc_01' from 'voices/abc'.
                                string[] keys = tags[1].Split('^');

                                // ボイスをキャッシュしていく
                                yield return StartCoroutine(SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.LoadAudioClip("voices/" + keys[0].Split('_')[0], keys[0],
                                    (AudioClip loaded_prefab) =>
                                    {
                                        // Caches are keyed by the order index i, and only the
                                        // first tag of each kind in an order is kept.
                                        if (_Voices.ContainsKey(i) == false)
                                        {
                                            _Voices.Add(i, loaded_prefab);
                                        }

                                    }, true));

                                SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.UnLoadAudioClip("voices/" + keys[0].Split('_')[0]);
                                break;
                            case "center_face":
                                // A DoBlushOn value is stored as a blush rather than a face, so
                                // one order can carry both.
                                if (tags[1] == "DoBlushOn")
                                {
                                    if (_Blushs.ContainsKey(i) == false)
                                    {
                                        _Blushs.Add(i, tags[1]);
                                    }
                                }
                                else
                                {
                                    if (_Faces.ContainsKey(i) == false)
                                    {
                                        _Faces.Add(i, tags[1]);
                                    }
                                }
                                break;
                            case "center_anim":
                                if (_Anims.ContainsKey(i) == false)
                                {
                                    _Anims.Add(i, tags[1]);
                                }
                                break;
                        }

                        // Cuts the matched tag's length out of the message, starting at str_i.
                        org_str = org_str.Substring(0, str_i) + org_str.Substring(str_i + matchCol[0].Value.Length);

                        if (str_i < org_str.Length)
                        {
                            check_char = org_str[str_i].ToString();
                        }
                        else
                        {
                            check_char = string.Empty;
                        }
                    }

                    ProcessCount += 1;

                    // Stops after 100 passes in one order, so a '{' that never matches cannot
                    // hang the loop.
                    if (ProcessCount > 100)
                    {
                        break;
                    }
                }
            }

            // Yields once per order, spreading the scan over frames.
            yield return null;
        }
    }

    /// <summary>
    /// 図鑑アイコンから飛ばすサウンドの取得
    /// </summary>
    /// <returns></returns>
    private int GetCommuIndex()
    {
        int rand_index = 0;
        // Random.Range with int bounds excludes the maximum, so with 3 orders this picks 1, 2 or
        // 3.
        rand_index = Random.Range(1, DramaSystem.GetScriptOrdersIndexList().Count + 1);

        if (rand_index == lastIndex && DramaSystem.GetScriptOrdersIndexList().Count > 1)
        {
            // Rerolls to avoid the same line twice in a row, unless there is only one order.
            return GetCommuIndex();
        }
        return rand_index;
    }
}
