/*
 * Runs the limit-break screen. It loads the base doll from the "userDoll" cache and lists only
 * other dolls that share its basic_num as materials, letting the player toggle up to ten of them.
 * Each toggle recomputes a preview of the resulting gauge, limit-over count and stats on
 * _afterDoll. Once the selection is full or the cap is reached, it greys out the remaining nodes.
 * On confirmation it caches the before state and the materials, then calls the limit-over API. It
 * caches the returned doll and switches to the DollCompositionAnim scene, whose loader reads those
 * three cache entries.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DollComposition : MonoBehaviour
{
    // ドールリストビュー
    [Header("ドールリストビュー")]
    [SerializeField]
    DollListView _dollListView;

    [Header("ドール合成のプレビュー")]
    [SerializeField]
    DollCompositionPreview _preview;

    // 合成可能なドールが居ない場合に表示する内容
    [Header("合成可能なドールが居ない場合に表示する内容")]
    [SerializeField]
    GameObject _emptyNodeContent;

    // ドール合成確認ダイアログ
    [Header("ドール合成確認ダイアログ")]
    [SerializeField]
    DollLimitOverDialog _limitOverDialog;

    // 警告ダイアログ
    [Header("警告ダイアログ")]
    [SerializeField]
    GeneralDialog _warningDialog;

    // 選択中のドール数
    [Header("選択中のドール数")]
    [SerializeField]
    Text _selectionDollCount;

    /// <summary>
    /// Master record of the base doll; its max_* stats are the basis of every stat gain in the
    /// preview.
    /// </summary>
    private MasterDataModel.MstDoll _baseMasterDoll;
    /// <summary>
    /// Base doll as read from the cache; it is left unchanged so Cancel can rebuild _afterDoll from
    /// it and it can be cached as the pre-composition state.
    /// </summary>
    private UserDataModel.DollParam _baseDoll;
    /// <summary>
    /// Preview result; its stats are adjusted by deltas each time the computed limit-over count
    /// changes, so they track its current limit_over_count relative to _baseDoll.
    /// </summary>
    private UserDataModel.DollParam _afterDoll;
    public List<Int32> CompositionDollIds { get { return this._compositionDollIds; } }

    /// <summary>
    /// True once the selection reaches Defs.LIMIT_OVER_SELECTED_MAX; together with IsLimitOverMax
    /// it decides whether unselected nodes stay selectable.
    /// </summary>
    public Boolean IsSelectedMax { get { return this._compositionDollIds.Count >= Defs.LIMIT_OVER_SELECTED_MAX; } }

    /// <summary>
    /// Set when the base or the previewed doll reaches the rarity's limit-over cap; while it is
    /// set, unselected nodes are disabled.
    /// </summary>
    public Boolean IsLimitOverMax;

    /// <summary>
    /// Selected material ids in the order they were picked; _setPreviewDollData adds gauge in this
    /// order and _afterFilter restores missing ones to the list in this order.
    /// </summary>
    private List<Int32> _compositionDollIds = new List<Int32>();

    /// <summary>
    /// Ids returned by GetTeamMembers in Start; dolls in this list are refused as materials.
    /// </summary>
    private List<Int32> _teamMebmers;

    /// <summary>
    /// Gauge table for the base doll's rarity; each entry gives how much gauge a material of a
    /// given rarity adds.
    /// </summary>
    private List<MasterDataModel.MstLimitOverGauge> _mstLimitOverGauges = new List<MasterDataModel.MstLimitOverGauge>();

    /// <summary>
    /// Multiplier read from game config in Awake; it stays 0 when the config row is missing, and
    /// then the preview adds no current stats.
    /// </summary>
    private float _limitOverCurrentBounus;

    private float _limitOverMaxBounus;

    /// <summary>
    /// Highest limit-over count for the base doll's rarity; the preview gauge is capped at this
    /// count times Defs.LIMIT_OVER_GAUGE.
    /// </summary>
    private Int32 _limitOverMaxCount;

    IEnumerator Start()
    {
        // キャッシュからデータ取得
        var cacheObject = SingletonMonoBehaviour<CacheManager>.Instance.GetGroupCache("userDoll", true);
        // Without the cached base doll there is nothing to compose, so the scene falls back to
        // DollList.
        if (cacheObject == null)
        {
            SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("DollList", SceneChangeManager.LoadingType.Image);
            yield break;
        }
        this._baseDoll = (UserDataModel.DollParam)DeepCopyUtils.DeepCopy(cacheObject);
        this._preview.SetBaseDollData(this._baseDoll);
        // _afterDoll starts equal to the base, so the preview shows no change until a material is
        // picked.
        this._afterDoll = (UserDataModel.DollParam)DeepCopyUtils.DeepCopy(this._baseDoll);
        this._preview.SetAfterDollParameter(this._afterDoll, true);

        // マスタデータからベースモデルのデータ取得
        var baseMasterDoll = ModelManager.MasterDataModel.GetDoll(this._baseDoll.doll_id);
        // A base doll with no master record cannot have its stat gains computed, so the screen
        // also returns to DollList.
        if (baseMasterDoll == null)
        {
            SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("DollList", SceneChangeManager.LoadingType.Image);
            yield break;
        }
        this._baseMasterDoll = baseMasterDoll;

        // ドールリストビュー(初期化待ち&フィルター追加)
        while (!this._dollListView.Initialized)
            yield return null;
        // The list view must be initialized before its filter hook and sort are used; this filter
        // keeps dolls with the base's basic_num, drops the base itself, and shows the empty notice
        // when nothing remains.
        this._dollListView.SetAfterFilterAction(() =>
        {
            var list = _dollListView.SortedNodeList;
            _dollListView.SortedNodeList = list.Where(w => ((UserDataModel.DollParam)w).basic_num == _baseDoll.basic_num && ((UserDataModel.DollParam)w).id != _baseDoll.id).ToList();
            _emptyNodeContent.SetActive(_dollListView.SortedNodeList.Count <= 0);
        }, false);
        // Rebuilds the sorted list with the current sort type, so the list is built with the
        // filters registered above.
        _dollListView.CreateSortedDataList(_dollListView.SortType);

        this._teamMebmers = ModelManager.UserDataModel.GetTeamMembers();
        this._mstLimitOverGauges = ModelManager.MasterDataModel.GetLimitOverGauge(this._baseDoll.rarity);
        this._limitOverMaxCount = ModelManager.MasterDataModel.GetLimitOverLimit(this._baseDoll.rarity);
        // A base already at its cap cannot gain more, so every unselected node is disabled from
        // the start.
        if (this._baseDoll.limit_over_count == this._limitOverMaxCount)
        {
            this.IsLimitOverMax = true;
            this._nodeExclusive(false);
        }
        this._preview.IsInitialized = true;
        SingletonMonoBehaviour<SceneChangeManager>.Instance.EndNowLoading();
    }

    void Update()
    {

    }

    /// <summary>
    /// Awake runs before Start, so the counter label, bonus multipliers and the selection-keeping
    /// filter are in place before Start first builds the list.
    /// </summary>
    void Awake()
    {
        if (UIManager.Instance != null)
        {
            // 共通ヘッダータイトルセット
            UIManager.Instance.commonHeader.SetSceneTitle("限界突破");
            UIManager.Instance.commonHeader.SetBackScene("DollList");
        }

        // The counter reads selected/10 and starts at "0/10".
        this._selectionDollCount.text = this._compositionDollIds.Count + "/" + 10;

        // Looked up by config id; when no row is found the field keeps its default of 0.
        var currentBounus = ModelManager.MasterDataModel.GetGameConfig(Defs.GameConfigsId.DOLL_LIMIT_OVER_CURRENT_BOUNUS);
        if (currentBounus != null)
            this._limitOverCurrentBounus = currentBounus.config_value;
        var maxBounus = ModelManager.MasterDataModel.GetGameConfig(Defs.GameConfigsId.DOLL_LIMIT_OVER_BASE_BOUNUS);
        if (maxBounus != null)
            this._limitOverMaxBounus = maxBounus.config_value;

        // This selection-preserving filter stays: Start adds its second SetAfterFilterAction
        // after it (isClear false), so both run.
        this._dollListView.SetAfterFilterAction(() => this._afterFilter(), isClear: false);
    }

    /// <summary>
    /// 合成を確認
    /// </summary>
    /// <param name="node"></param>
    public void CheckComposition(ScrollNodeDoll node)
    {
        var isCheck = false;
        // Tapping a selected node removes it; tapping an unselected node adds it only if it passes
        // the checks below.
        if (this._compositionDollIds.Contains(node.DollData.id))
        {
            this._compositionDollIds.Remove(node.DollData.id);
        }
        else
        {
            // Dolls marked unsalable, locked or assistant, or placed in a team, cannot be used as
            // material, and at most ten can be chosen; a refused tap leaves the node unchecked.
            var isDisable = node.DollData.unsalable_flag == 1
                        || node.DollData.lock_flag == 1
                        || node.DollData.assistant_flag == 1
                        || this._teamMebmers.Contains(node.DollData.id);
            if (this._compositionDollIds.Count < 10 && !isDisable)
            {
                this._compositionDollIds.Add(node.DollData.id);
                isCheck = true;
            }
        }
        node.SetCheck(isCheck);

        this._selectionDollCount.text = this._compositionDollIds.Count + "/" + 10;

        // プレビューデータをセットする
        this._setPreviewDollData();
        if (!this.IsSelectedMax && !this.IsLimitOverMax)
            this._nodeExclusive(true);
        else
            this._nodeExclusive(false);
    }

    /// <summary>
    /// プレビューのドールデータを設定
    /// </summary>
    private void _setPreviewDollData()
    {
        // 限界突破ゲージの加算を行って、各パラメータを反映させる
        var limitOverGauge = this._baseDoll.limit_over_gauge;
        // The gauge is summed from the base's own gauge on every call, so a deselection lowers it
        // again. Each material adds its rarity's gauge times (its limit_over_count + 1); for
        // example, gauge 30 with count 1 adds 60. A material with no matching rarity entry adds
        // nothing.
        foreach (var nodeId in this._compositionDollIds)
        {
            var targetDoll = ModelManager.UserDataModel.doll_params.Where(w => w.id == nodeId).FirstOrDefault();
            if (targetDoll != null)
            {
                var targetOverGauge = this._mstLimitOverGauges.Where(w => w.material_rarity == targetDoll.rarity).FirstOrDefault();
                if (targetOverGauge != null)
                {
                    limitOverGauge += targetOverGauge.gauge * (targetDoll.limit_over_count + 1);
                    // Once the gauge reaches the cap (max count times Defs.LIMIT_OVER_GAUGE), it
                    // is clamped and the remaining materials are not counted.
                    if (limitOverGauge >= this._limitOverMaxCount * Defs.LIMIT_OVER_GAUGE)
                    {
                        limitOverGauge = this._limitOverMaxCount * Defs.LIMIT_OVER_GAUGE;
                        break;
                    }
                }
            }
        }

        this._afterDoll.limit_over_gauge = limitOverGauge;
        // Integer division turns the gauge into whole limit-over steps; for example, if
        // Defs.LIMIT_OVER_GAUGE were 100, a gauge of 250 gives count 2 and 50 stays as partial
        // gauge.
        var afterLimitOverCount = this._afterDoll.limit_over_gauge / Defs.LIMIT_OVER_GAUGE;
        if (afterLimitOverCount != this._afterDoll.limit_over_count)
        {
            // Stats change by the difference from the previous preview count, which is negative
            // after a deselection, so gains are added or removed step by step instead of being
            // rebuilt from the base.
            var diffCount = afterLimitOverCount - this._afterDoll.limit_over_count;
            this._afterDoll.limit_over_count = afterLimitOverCount;
            // IsLimitOverMax is refreshed only when the count actually changes.
            this.IsLimitOverMax = afterLimitOverCount >= this._limitOverMaxCount;
            // Current stats grow by the current-bonus share of the master max values, and max
            // stats grow by the max-bonus share.
            this._afterDoll.speed += this._calcCurentPreviewParam(this._baseMasterDoll.max_speed, diffCount);
            this._afterDoll.melee += this._calcCurentPreviewParam(this._baseMasterDoll.max_melee, diffCount);
            this._afterDoll.shot += this._calcCurentPreviewParam(this._baseMasterDoll.max_shot, diffCount);
            this._afterDoll.defence += this._calcCurentPreviewParam(this._baseMasterDoll.max_defence, diffCount);
            this._afterDoll.max_speed += this._calcMaxPreviewParam(this._baseMasterDoll.max_speed, diffCount);
            this._afterDoll.max_melee += this._calcMaxPreviewParam(this._baseMasterDoll.max_melee, diffCount);
            this._afterDoll.max_shot += this._calcMaxPreviewParam(this._baseMasterDoll.max_shot, diffCount);
            this._afterDoll.max_defence += this._calcMaxPreviewParam(this._baseMasterDoll.max_defence, diffCount);
        }
        this._preview.SetAfterDollData(this._afterDoll);
    }

    private int _calcCurentPreviewParam(int param, int count)
    {
        return this._calcPreviewParam(param, count, this._limitOverCurrentBounus);
    }

    private int _calcMaxPreviewParam(int param, int count)
    {
        return this._calcPreviewParam(param, count, this._limitOverMaxBounus);
    }

    private int _calcPreviewParam(int param, int count, float bounus)
    {
        // Floors the bonus share before multiplying by the step count; for example, param 105,
        // bonus 0.1 and count 2 give FloorToInt(10.5) = 10, times 2 = 20, and a negative count
        // gives the matching loss.
        return Mathf.FloorToInt(param * bounus) * count;
    }

    private void _nodeExclusive(Boolean isActive)
    {
        // Walks every item under the list view, skipping nodes that checkUseOrLock reports and
        // nodes already selected. Only free unselected nodes are greyed and disabled, or restored
        // to white and enabled, so selected nodes can always be removed.
        var o = _dollListView.GetComponentsInChildren<DollCompositionListData>();
        foreach (var childList in o)
        {
            foreach (var child in childList.GetItemList())
            {
                var node = child.GetComponent<ScrollNodeDoll>();
                if (node != null && !node.checkUseOrLock() && !this._compositionDollIds.Contains(node.DollData.id))
                {
                    var activeColor = isActive ? Color.white : Color.gray;
                    node.ChangeSelectColor(activeColor);
                    node.ButtonInteractable(isActive);
                }
            }
        }
    }
    /// <summary>
    /// Started from the confirmation dialogs; the three cache entries it writes are read by
    /// DollCompositionAssetLoader.Awake in the next scene.
    /// </summary>
    private IEnumerator _execComposition()
    {
        // レスポンス取得まで接続アイコン表示
        UIManager.Instance.setVisibleConnectingScreen(true);

        // 合成前のベースドールと素材ドールをキャッシュに設定
        SingletonMonoBehaviour<CacheManager>.Instance.SetGroupCache("CompositionBeforeDoll", this._baseDoll);
        // Materials are cached before the API call, so the animation scene has their data from
        // before the composition.
        var copyUseDolls = new List<UserDataModel.DollParam>();
        foreach (var doll in ModelManager.UserDataModel.doll_params.Where(w => this._compositionDollIds.Contains(w.id)))
        {
            copyUseDolls.Add((UserDataModel.DollParam)DeepCopyUtils.DeepCopy(doll));
        }
        SingletonMonoBehaviour<CacheManager>.Instance.SetGroupCache("CompositionUseDoll", copyUseDolls.ToArray());

        // ドールのゲージを上げるAPIをたたく
        yield return ModelManager.SetCoroutine(APIManager.Instance.DollLimitOver(this._baseDoll.id, this._compositionDollIds,
        (UserDataModel.DollLimitOverResponse res) =>
        {
            // 合成後のベースドールをキャッシュに設定
            SingletonMonoBehaviour<CacheManager>.Instance.SetGroupCache("CompositionAfterDoll", res.data_doll);
            // シーンの切り替え
            SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("DollCompositionAnim", SceneChangeManager.LoadingType.Image);
        }));

        // レスポンス終了
        UIManager.Instance.setVisibleConnectingScreen(false);
    }

    /// <summary>
    /// Filter hook registered in Awake. After filtering, each selected doll missing from the sorted
    /// list is fetched from the user's doll data and inserted at the front in selection order, so
    /// its checked node stays reachable. index advances only on an insertion, so dolls already
    /// present keep their sorted place.
    /// </summary>
    private void _afterFilter()
    {
        if (this._compositionDollIds == null || this._compositionDollIds.Count == 0)
            return;

        var addedComDollList = this._dollListView.SortedNodeList.Where(w => this._compositionDollIds.Contains(w.UserId)).ToList();
        int index = 0;
        foreach (var id in this._compositionDollIds)
        {
            var isExist = addedComDollList.Where(w => w.UserId == id).Any();
            if (!isExist)
            {
                var dollParam = ModelManager.UserDataModel.doll_params.Where(w => w.id == id).FirstOrDefault();
                if (dollParam != null)
                {
                    this._dollListView.SortedNodeList.Insert(index++, dollParam);
                }
            }
        }
    }

    /// <summary>
    /// 決定ボタンクリック
    /// </summary>
    public void OnClickSubmit()
    {
        // With no selection the button does nothing.
        if (this._compositionDollIds.Count <= 0)
            return;

        // The material list is taken at click time; the dialog shows it and the rarity check below
        // uses the same list.
        var compositionDolls = ModelManager.UserDataModel.doll_params.Where(w => this._compositionDollIds.Contains(w.id)).ToList();
        this._limitOverDialog.Set("合成確認", "ドール合成", "限界突破", "キャンセル", () =>
        {
            // If any material has Rarity 3 or higher, the confirmation closes and a second warning
            // must be accepted before composing; cancelling or closing either dialog only closes
            // it and keeps the selection.
            if (compositionDolls.Where(w => w.Rarity >= 3).Any())
            {
                //確認ダイアログを閉じる
                this._limitOverDialog.Close();

                this._warningDialog.Set("<color=#ef0000>CAUTION!</color>", "★★★以上のドールが含まれていますが\r\nよろしいですか？", "はい", "いいえ",
                () =>
                {
                    StartCoroutine(this._execComposition());
                },
                () =>
                {
                    this._warningDialog.Close();
                },
                () =>
                {
                    this._warningDialog.Close();
                });

                this._warningDialog.Open();
            }
            else
            {
                StartCoroutine(this._execComposition());
            }
        },
        () =>
        {
            this._limitOverDialog.Close();
        },
        () =>
        {
            this._limitOverDialog.Close();
        });
        this._limitOverDialog.SetCompositionDolls(compositionDolls);
        this._limitOverDialog.Open();
    }

    /// <summary>
    /// キャンセルボタンクリック
    /// </summary>
    public void OnClickCancel()
    {
        if (this._compositionDollIds.Count <= 0)
            return;

        // Only nodes currently present under the list view are unchecked before the id list is
        // cleared.
        var o = _dollListView.GetComponentsInChildren<DollCompositionListData>();
        foreach (var childList in o)
        {
            foreach (var child in childList.GetItemList())
            {
                var node = child.GetComponent<ScrollNodeDoll>();
                if (node != null && this._compositionDollIds.Contains(node.DollData.id))
                {
                    node.SetCheck(false);
                }
            }
        }
        this._compositionDollIds.Clear();
        // With no materials the cap state depends only on the base again, so nodes are re-enabled
        // unless the base is already at its cap, and the preview is rebuilt from the base.
        this.IsLimitOverMax = this._baseDoll.limit_over_count == this._limitOverMaxCount;
        this._nodeExclusive(!this.IsLimitOverMax);

        this._afterDoll = (UserDataModel.DollParam)DeepCopyUtils.DeepCopy(this._baseDoll);
        this._preview.SetAfterDollData(this._afterDoll);
        this._selectionDollCount.text = this._compositionDollIds.Count + "/" + 10;
    }
}
