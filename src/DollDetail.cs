/*
 * Drives the doll detail window by loading the doll's 3D model, 2D cut-in image and talk scenario,
 * then turning taps on the doll into a random scenario line with voice and, in 3D mode, face,
 * blush and animation changes. Every OpenDollWindow overload ends in the string overload, which
 * chains the loads and starts CheckScenario to fill the per-line tag dictionaries that
 * ClickDollTapEvent reads. The buttons act on _doll_params, which only the DollParam overload
 * sets, and CloseDollWindow saves a changed lock and destroys the window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;
using UnityEngine.UI;

public class DollDetail : MonoBehaviour
{
    [Header("ドール詳細画面")]
    public GameObject DollDetailWindow;

    public DollModelControl ModelCotroller;

    [Header("組み立てボタン")]
    public GameObject DevelopButton;

    [Header("ドール強化ボタン")]
    public GameObject StrengthButton;

    [Header("助手設定ボタン")]
    public GameObject AssistantButton;

    [Header("ロックボタン")]
    public GameObject LockButton;

    [Header("コレクションへボタン")]
    public GameObject LibraryButton;

    [Header("CV")]
    public Text CVText;

    [Header("2D画像")]
    public Image _Image2D;

    [Header("2D画像の拡縮コントローラー")]
    public Doll2DImageController _Doll2DImageController;

    [Header("ロックのアイコン")]
    public Sprite[] locks;

    [Header("全身画像prefab")]
    public GameObject _DollDetailWholeBody;
    [Header("ドール全身画像ポジション")]
    public Transform DollWholeBodyPos;

    public GameObject DollDetailCharacter;

    /// <summary>
    /// Matches a brace-delimited tag of the form {name=value}; CheckScenario strips the braces from
    /// the first match and splits it on '=' into tag name and argument.
    /// </summary>
    protected Regex ProcessTag = new Regex(@"{(\w)*=(-?#?\w*＝*\w*＝*\w*\s*:*。*：*、*\w*\^?)(\w*。*\.?\w*\.?\w*)}");

    /// <summary>
    /// The four dictionaries are keyed by the ScriptOrders index CheckScenario was scanning;
    /// ClickDollTapEvent looks them up with the index DramaSystem returns, so both must use the
    /// same numbering.
    /// </summary>
    [HideInInspector]
    public Dictionary<int, AudioClip> _Voices = new Dictionary<int, AudioClip>();

    [HideInInspector]
    public Dictionary<int, string> _Faces = new Dictionary<int, string>();

    [HideInInspector]
    public Dictionary<int, string> _Anims = new Dictionary<int, string>();

    [HideInInspector]
    public Dictionary<int, string> _Blushs = new Dictionary<int, string>();

    private UserDataModel.DollParam _doll_params;
    private UserDataModel.DollParam _doll_params_deep;
    private int _lock_flag_org;
    private int _new_flag_org;

    /// <summary>
    /// Starting at construction time means taps within ClickDeley seconds of the window's creation
    /// are ignored too.
    /// </summary>
    DateTime LastClickTime = DateTime.Now;
    float ClickDeley = 0.5f;

    private Action _open_finish;
    private Action<UserDataModel.DollParam> _close_finish;

    private bool is3DModel = false;
    private string lastface = string.Empty;
    private int lastIndex = -1;

    public AnimBase _AnimBase;
    private bool PlayTalk = false;
    private bool FaceReset = false;
    private bool PlayBlush = false;

    //ロックを変更したかどうか
    private bool LockChange = false;

    /// <summary>
    /// Debounce: true only if at least ClickDeley seconds passed since the last successful call,
    /// and rejected calls leave the timestamp alone. With 0.5, taps at 0.0, 0.3 and 0.6 s give
    /// true, false, true.
    /// </summary>
    private bool EnebleClickEvent()
    {
        DateTime time = DateTime.Now;

        if ((time - LastClickTime).TotalSeconds < ClickDeley)
        {
            return false;
        }
        LastClickTime = time;
        return true;
    }

    void Start()
    {
        InvokeRepeating("VoiceChecker", 1, 1);
    }

    void VoiceChecker()
    {
        // Resets the face only after a 3D tap set PlayTalk and voice channel 0 has gone quiet, and
        // only once per tap because ResetVoice sets FaceReset.
        if (PlayTalk && !SoundManager.IsPlayingVoice(0) && !FaceReset)
        {
            ResetVoice();
        }
    }

    //ボイスを停止、表情をデフォルトに戻す
    void ResetVoice()
    {
        if (PlayBlush)
        {
            _AnimBase.DoBlushOff();
        }

        _AnimBase.ResetFace();
        FaceReset = true;
        PlayBlush = false;
        PlayTalk = false;
    }

    public void OpenDollWindow(SO_DollBoardParams doll_params, Action finish = null)
    {
        OpenDollWindow(doll_params.s_prefabName, finish);
    }

    public void OpenDollWindow(UserDataModel.DollParam doll_params, Action finish = null, Action open_finish = null, Action<UserDataModel.DollParam> close_finish = null)
    {
        _doll_params = doll_params;
        // Taken before new_flag is cleared and before any lock toggle; this snapshot is what
        // close_finish receives.
        _doll_params_deep = DeepCopyHelper.DeepCopy<UserDataModel.DollParam>(doll_params);
        _lock_flag_org = _doll_params.lock_flag;
        SetLockIcon(_doll_params.lock_flag);

        _new_flag_org = _doll_params.new_flag;
        _doll_params.new_flag = (int)GlobalDefine.IsNew.No;

        var mstDoll = ModelManager.MasterDataModel.GetDoll(doll_params.doll_id);
        // CVText is written only when the master data has a CV, so an empty CV leaves whatever
        // text was there before.
        if(mstDoll.cv != string.Empty)
        {
            this.CVText.text = "CV:" + mstDoll.cv;
        }

        OpenDollWindow(mstDoll.doll_prefab, finish, open_finish, close_finish);
    }

    public void OpenDollWindow(int mstDollId, Action finish = null, Action open_finish = null, Action<UserDataModel.DollParam> close_finish = null)
    {
        // Unlike the DollParam overload, this one leaves _doll_params and the lock icon as they
        // were, and the buttons and OpenWholeBodyImage read _doll_params.
        var mstDoll = ModelManager.MasterDataModel.GetDoll(mstDollId);

        if (mstDoll.cv != string.Empty)
        {
            this.CVText.text = "CV:" + mstDoll.cv;
        }

        OpenDollWindow(mstDoll.doll_prefab, finish, open_finish, close_finish);
    }

    public void OpenDollWindow(string doll_prefab, Action finish = null, Action open_finish = null, Action<UserDataModel.DollParam> close_finish = null)
    {
        _close_finish = close_finish;

        //前回呼ばれたドールが残っていないか確認
        ClearChara();

        ShowButton();
        //load doll

        //ロードするキャラ名取得
        string loadName = doll_prefab;

        // Three loads are chained: the character prefab, then its PlayerDataHolder with the cut-in
        // textures, then the commu scenario text, each started from the previous one's callback.
        StartCoroutine(LoadAssetBundleManager.Instance.LoadCharaAdv(loadName, (res) =>
        {
            //ロードするキャラの名前がわかってるので、ロード前に名前変更
            res.name = loadName;
            res.transform.SetParent(DollDetailCharacter.transform);
            res.transform.localPosition = Vector3.zero;
            res.transform.localScale = new Vector3(1, 1, 1);
            SetLayer(res, LayerMask.NameToLayer("UI_HeaderFooter"));

            // The model controller gets the container, not the model; the container is reset to
            // (0, -0.8, 0) with no rotation and the model is turned 180 degrees about Y inside it.
            ModelCotroller.TargetTrans = res.transform.parent;
            res.transform.parent.localPosition = new Vector3(0, -0.8f, 0);
            res.transform.parent.localRotation = Quaternion.identity;
            res.transform.localEulerAngles = new Vector3(0, 180f, 0);

            DollDetailWindow.SetActive(true);

            _AnimBase = res.transform.GetComponent<AnimBase>();
            StartCoroutine(LoadAssetBundleManager.Instance.LoadScriptableObject("ingame/chara/" + loadName, loadName, (sobj) =>
            {
                var pdh = (PlayerDataHolder)sobj;

                var tex = (Texture2D)pdh.CutInTexture;

                // A new material on the same shader takes the cut-in as main texture and its alpha
                // as _SubTex, replacing the Image's material.
                var mat = new Material(_Image2D.material.shader);
                mat.mainTexture = pdh.CutInTexture;
                mat.SetTexture("_SubTex", pdh.CutInAlphaTexture);
                _Image2D.material = mat;

                _Image2D.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);

                _Image2D.gameObject.SetActive(true);

                StartCoroutine(LoadAssetBundleManager.Instance.LoadTextAsset("commu", "CommuScenario_" + loadName, (Scenario) =>
                {
                    DramaSystem.LoadScript(Scenario);
                    // StartCoroutine runs CheckScenario only up to its first yield, so finish and
                    // open_finish run while the tag dictionaries may still be filling over later
                    // frames.
                    StartCoroutine(CheckScenario());

                    if (finish != null)
                    {
                        finish();
                    }

                    if (open_finish != null)
                    {
                        open_finish();
                    }
                },true));

            }, true));
        }, true));
    }

    public void OpenWholeBodyImage()
    {
        // Needs _doll_params, so the window must have been opened with a DollParam; the detail
        // window stays hidden until the whole-body view's finish callback.
        var mstDoll = ModelManager.MasterDataModel.GetDoll(_doll_params.doll_id);
        DollDetailWindow.gameObject.SetActive(false);
        var wholeBody = Instantiate(_DollDetailWholeBody).GetComponent<DollDetailWholeBody>();
        wholeBody.OpenWholeBodyImage(DollWholeBodyPos, mstDoll.doll_prefab, () =>
        {
            DollDetailWindow.gameObject.SetActive(true);
        });
    }

    private void SetLockIcon(int lock_flag)
    {
        // lock_flag is used directly as the index into locks, so each flag value needs a sprite at
        // that position.
        LockButton.GetComponent<Image>().sprite = locks[lock_flag];
    }

    private void ShowButton() {
    }

    //キャラクター削除
    private void ClearChara()
    {
        // Removes any model left from a previous open; Destroy takes effect at the end of the
        // frame.
        foreach (Transform tr in DollDetailCharacter.transform)
        {
            Destroy(tr.gameObject);
        }
    }

    /// <summary>
    /// コミュインデックス取得
    /// </summary>
    public int GetCommuIndex()
    {
        int index = 0;
        int count = DramaSystem.GetScriptOrdersIndexList().Count;
        // Integer Random.Range excludes the upper bound, so the draw is 1..count. With count 3 and
        // lastIndex 2, a 2 recurses until 1 or 3 comes up; with count 1 the result is always 1.
        index = UnityEngine.Random.Range(1, count + 1);

        //前回と同じなら再抽選
        if (index == lastIndex && count > 1)
        {
            return GetCommuIndex();
        }

        return index;
    }

    public void ClickDollTapEvent()
    {
        //抜刀キャンセル対策
        if (!EventSystemUtil.CheckTapAvailable(ClickDeley))
        {
            return;
        }

        if (!EnebleClickEvent())
        {
            return;
        }

        //コミュインデックスを取得
        int CommuIndex = GetCommuIndex();
        lastIndex = CommuIndex;

        // The commu index is mapped to a category ID and then to the script index that keys the
        // tag dictionaries.
        int ScriptIndex = DramaSystem.GetScriptOrdersIndexAsIID(DramaSystem.GetScriptOrdersIndexAsICategoryID(CommuIndex));


        if (is3DModel)
        {
            // In 3D mode the previous face and blush are reset first, then this line's animation,
            // face and blush are applied if CheckScenario recorded them.
            ResetVoice();

            if (_Anims.ContainsKey(ScriptIndex))
            {
                _AnimBase.Play(_Anims[ScriptIndex]);
            }

            if (_Faces.ContainsKey(ScriptIndex))
            {
                if (lastface.Length > 0)
                {
                    // Face entries are method names on AnimBase started through Invoke, so a
                    // still-pending invoke of the previous face is cancelled first.
                    _AnimBase.CancelInvoke(lastface);
                }

                _AnimBase.StopTalk(true);
                _AnimBase.Invoke(_Faces[ScriptIndex], 0);

                lastface = _Faces[ScriptIndex];

                if (_Blushs.ContainsKey(ScriptIndex))
                {
                    _AnimBase.Invoke(_Blushs[ScriptIndex], 0);
                    PlayBlush = true;
                }

                PlayTalk = true;
                FaceReset = false;
            }
        }

        // In both modes both voice channels are stopped before this line's clip, if any, plays on
        // channel 0.
        SoundManager.VoiceStopMain();
        SoundManager.VoiceStopSub();

        if (_Voices.ContainsKey(ScriptIndex))
        {
            SoundManager.PlayVoice(0, _Voices[ScriptIndex]);
        }
    }

    /// <summary>
    /// Scans each scenario line's message for tags, keeps the first voice, face, blush and
    /// animation tag of each kind under that line's index, and yields once per line.
    /// </summary>
    IEnumerator CheckScenario()
    {
        string org_str = string.Empty;
        string check_char = string.Empty;

        int ProcessCount = 0;

        int count = DramaSystem.ScriptOrders.Length;

        for (var i = 0; i < count; i++)
        {
            org_str = DramaSystem.ScriptOrders[i].s_message;
            ProcessCount = 0;

            for (var str_i = 0; str_i < org_str.Length; str_i++)
            {
                check_char = org_str[str_i].ToString();
                // A while rather than an if: after a tag is cut out, the character now at str_i is
                // checked again, so back-to-back tags at one position are all handled.
                while (check_char == "{")
                {
                    // The pattern runs over the whole remaining message and only its first match
                    // is used; it is removed at str_i using that match's length.
                    MatchCollection matchCol = ProcessTag.Matches(org_str);

                    if (matchCol.Count > 0)
                    {
                        // For {voice=abc_01^x} the inner text splits into tags[0] "voice" and
                        // tags[1] "abc_01^x".
                        string[] tags = matchCol[0].Value.Substring(1, matchCol[0].Value.Length - 2).Split('=');

                        if (tags[0] == "voice")
                        {
                            var keys = tags[1].Split('^');

                            // Only the part before '^' names the clip, and the bundle is "voices/"
                            // plus the text before the first underscore: "abc_01" loads clip
                            // abc_01 from voices/abc. The load is awaited, so lines with voices
                            // slow the scan.
                            yield return StartCoroutine(LoadAssetBundleManager.Instance.LoadAudioClip("voices/" + keys[0].Split('_')[0], keys[0],
                             (loaded_prefab) =>
                             {
                                 if (!_Voices.ContainsKey(i))
                                 {
                                     _Voices.Add(i, loaded_prefab);
                                 }
                             }, true));
                        }
                        else if (tags[0] == "center_face")
                        {
                            // A center_face value of DoBlushOn goes to _Blushs; any other face
                            // value goes to _Faces.
                            if (tags[1] == "DoBlushOn")
                            {
                                if (!_Blushs.ContainsKey(i))
                                {
                                    _Blushs.Add(i, tags[1]);
                                }
                            }
                            else
                            {
                                if (!_Faces.ContainsKey(i))
                                {
                                    _Faces.Add(i, tags[1]);
                                }
                            }
                        }
                        else if (tags[0] == "center_anim")
                        {
                            if (!_Anims.ContainsKey(i))
                            {
                                _Anims.Add(i, tags[1]);
                            }
                        }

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

                    ProcessCount++;

                    // ProcessCount is reset for each line, so the limit of 100 covers each line,
                    // not the whole scenario.
                    if (ProcessCount > 100)
                    {
                        break;
                    }
                }
            }
            yield return null;
        }
    }

    public void CloseDollWindow()
    {
        SoundManager.VoiceStopMain();
        SoundManager.VoiceStopSub();

        ClearChara();
        DollDetailWindow.SetActive(false);

        //更新要求
        if (_doll_params != null && _doll_params.lock_flag != _lock_flag_org)
        {
            // Saved only when the lock differs from its value at open, so toggling twice sends
            // nothing, and nothing is saved without DollParam.
            ModelManager.UserDataModel.ChangeDollParam(_doll_params.id, _doll_params);
        }

        if (_close_finish != null)
        {
            // close_finish receives the snapshot from open, not _doll_params with the current lock
            // and cleared new flag.
            _close_finish(_doll_params_deep);
        }

        Destroy(gameObject);


        //ドールのロックが変更された場合
        if (LockChange)
        {
            //ドールリストで、ロックボタンが選択状態なら待機メソッドを呼ぶ
            var listView = GameObject.Find("DollListView");
            if (listView == null)
            {
                listView = GameObject.Find("ListView");
            }

            if (listView != null && listView.GetComponent<DollListView>() != null)
            {
                // LockChange is set by any lock tap, even one toggled back, so changeWaitMethod
                // runs whenever the lock button was pressed.
                listView.GetComponent<DollListView>().changeWaitMethod();
            }
        }
    }

    public void ClickDevelopButton()
    {
        //組み立て
        GlobalGameData.setNowSelectDollID(_doll_params.id);
        // Records the selected doll, starts the scene change, then closes and destroys this
        // window; strength and library buttons do the same with other scenes.
        SceneChangeManager.Instance.startChangeScene("PuzzleMenu", SceneChangeManager.LoadingType.Image);

        CloseDollWindow();
    }

    public void ClickStrengthButton()
    {
        //強化
        GlobalGameData.setNowSelectDollID(_doll_params.id);
        SceneChangeManager.Instance.startChangeScene("DollPowerupMenu", SceneChangeManager.LoadingType.Image);

        CloseDollWindow();
    }

    public void ClickAssistantButton()
    {
        if (!EventSystemUtil.CheckTapAvailable(ClickDeley))
        {
            return;
        }

        if (!EnebleClickEvent())
        {
            return;
        }

        //助手設定
        StartCoroutine(APIManager.Instance.SetAssistant(_doll_params.id, () =>
        {
            //UserSettingに登録している助手の情報を更新する
            var sets = new Dictionary<string, object>();
            // In the SetAssistant callback, the local UserSettings entry AssistantDoll becomes the
            // doll's basic_num, the shared params are flagged as assistant, and the settings are
            // saved back.
            APIManager.Instance.LoadData("UserSettings", ref sets);
            sets["AssistantDoll"] = _doll_params.basic_num;
            _doll_params.assistant_flag = (int)GlobalDefine.AssistantFlg.YES;

            APIManager.Instance.SaveData("UserSettings", ref sets);
        }));
    }

    public void ClickLibraryButton()
    {
        //ドールライブラリへ
        GlobalGameData.setNowSelectDollID(_doll_params.id);
        SceneChangeManager.Instance.startChangeScene("Encyclopedia", SceneChangeManager.LoadingType.Image);

        CloseDollWindow();
    }

    public void ClickViewChangeButton()
    {
        if (!EventSystemUtil.CheckTapAvailable(ClickDeley))
        {
            return;
        }

        if (!EnebleClickEvent())
        {
            return;
        }

        // is3DModel starts false, so the first tap switches to the 3D model; each branch shows one
        // view with its controller and hides the other.
        is3DModel = !is3DModel;

        if (is3DModel)
        {
            DollDetailCharacter.SetActive(true);
            ModelCotroller.gameObject.SetActive(true);
            _Image2D.gameObject.SetActive(false);
            _Doll2DImageController.gameObject.SetActive(false);
        }
        else
        {
            DollDetailCharacter.SetActive(false);
            ModelCotroller.gameObject.SetActive(false);
            _Image2D.gameObject.SetActive(true);
            _Doll2DImageController.gameObject.SetActive(true);
        }
    }

    public void ClickLockButton()
    {
        LockChange = true;
        //ロック
        if (_doll_params.lock_flag == (int)GlobalDefine.LockFlg.TRUE)
        {
            _doll_params.lock_flag = (int)GlobalDefine.LockFlg.FALSE;
        }
        else
        {
            _doll_params.lock_flag = (int)GlobalDefine.LockFlg.TRUE;
        }

        SetLockIcon(_doll_params.lock_flag);

        // The new lock is shown at once in two param panels, one under this window and one at
        // /Canvas/UI/DollParam; each is skipped when absent.
        var DollDetailParam = transform.FindChild("DollDetailWindow/ParamPos/DollParam(Clone)");
        if (DollDetailParam != null)
        {
            var DollDetailParamComponent = DollDetailParam.GetComponent<DollParam>();
            if (DollDetailParamComponent != null)
            {
                DollDetailParamComponent.ShowDollParam(_doll_params, null, true);
            }
        }

        var DollParam = GameObject.Find("/Canvas/UI/DollParam");
        if (DollParam != null)
        {
            var DollParamComponent = DollParam.GetComponent<DollParam>();
            if (DollParamComponent != null)
            {
                DollParamComponent.ShowDollParam(_doll_params, null, true);
            }
        }
    }

    //レイヤー変更
    public void SetLayer(GameObject gameObject, int layerNo, bool needSetChildrens = true)
    {
        if (gameObject == null)
        {
            return;
        }

        gameObject.layer = layerNo;

        if (!needSetChildrens)
        {
            return;
        }

        foreach (Transform child in gameObject.transform)
        {
            SetLayer(child.gameObject, layerNo);
        }
    }
}
