/*
 * Shows the player's dolls as a sortable, filterable scroll list, loads an icon sprite for each
 * doll, and tracks dolls whose lock or new flag changed. Load takes doll_params as the node list,
 * starts the icon coroutine and refreshes the possession text. Awake registers the add-space,
 * filter, filter-dialog and scene-change wait callbacks on the base list. ExecSort orders the list
 * by the chosen key, and the registered filter removes the doll types that are switched off. A
 * lock change is sent at once together with the pending new ids, while changeWaitMethod sends any
 * remaining new ids before the scene change.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using static MasterDataModel;
using Component = UnityEngine.Component;

/// Scroll初期化時にFilterによるソート条件の操作をしています。(データ設定後回し)
public class DollListView : NodeListView
{
  public DollListView(){}

  /// <summary>
  /// Runs only when the doll at listIndex now has a different lock_flag from beforeData. A
  /// lock_flag of 1 puts the id in the first array of SetDollState and any other value puts it in
  /// the second; every pending new id is sent in the same request.
  /// </summary>
  public void setLockStatus(int listIndex, UserDataModel.DollParam beforeData) {
    var doll = (UserDataModel.DollParam)SortedNodeList[listIndex];
    if (beforeData.lock_flag != doll.lock_flag) {
      // Membership is toggled rather than set, so locking and then unlocking the same doll removes
      // its id again.
      if (lockIds.Contains(doll.id)) {
        lockIds.Remove(doll.id);
      }
      else {
        lockIds.Add(doll.id);
      }

      if (doll.lock_flag == 1) {
        ModelManager.SetCoroutine(APIManager.Instance.SetDollState(new int[] {doll.id}, new int[0], newIds.ToArray(), () =>{}));
      }
      else {
        ModelManager.SetCoroutine(APIManager.Instance.SetDollState(new int[0], new int[] {doll.id}, newIds.ToArray(), () =>{}));
      }
      // Only this doll's id leaves newIds; the other ids sent in the same request stay queued.
      newIds.Remove(doll.id);
    }
  }

  /// <summary>
  /// Clears new_flag locally and queues the id once; dolls whose new_flag is not 1, or whose id is
  /// already queued, are skipped.
  /// </summary>
  public void setNewStatus(int listIndex) {
    var doll = (UserDataModel.DollParam)SortedNodeList[listIndex];
    if (!newIds.Contains(doll.id) && doll.new_flag == 1) {
      doll.new_flag = 0;
      newIds.Add(doll.id);
    }
  }

  /// <summary>
  /// Registered as the scene-change wait method at the end of Awake. With pending ids, waitBreak
  /// runs only inside the request callback, so the scene change waits for that request; with none,
  /// it is released immediately.
  /// </summary>
  public void changeWaitMethod() {
    if (0 < newIds.Count) {
      ModelManager.SetCoroutine(APIManager.Instance.SetDollState(new int[0], new int[0], newIds.ToArray(), () => {
        SingletonMonoBehaviour<SceneChangeManager>.Instance.waitBreak();
      }));
    }
    else {
      SingletonMonoBehaviour<SceneChangeManager>.Instance.waitBreak();
    }
  }

  public void OnSelect(int selectId)
  {
    // A null or empty list leaves both selection indexes unchanged.
    if (this.SortedNodeList == null || this.SortedNodeList.Count <= 0)
    {
      return;
    }

    this._prevSelectedIndex = this._currentSelectedIndex;
    this._currentSelectedIndex = selectId;
    UpdateAllDollIcon();
  }

  void Start(){ Load(); }

  public void Load()
  {
    // -1 means nothing is selected; _initialized stays false until _loadDollIcons has fetched
    // every icon.
    _currentSelectedIndex = -1;
    _initialized = false;
    _nodeList = ModelManager.UserDataModel.doll_params;
    SetUsedIconParams(ModelManager.UserDataModel.GetTeamMembers());
    StartCoroutine(_loadDollIcons());
    // SetPossession reads both user_param and doll_params, so it is skipped until both are loaded.
    if (ModelManager.UserDataModel.user_param != null && ModelManager.UserDataModel.doll_params != null) SetPossession();
  }

  public void SetPossession() {
    var user = ModelManager.UserDataModel.user_param;
    // For example, 12 dolls with doll_slot 50 and doll_slot_ex 10 show "ドール所持数: 12/60".
    _menu.transform.FindChild("Possession/Text").GetComponent<Text>().text = "ドール所持数: " + ModelManager.UserDataModel.doll_params.Length + "/" + (user.doll_slot + user.doll_slot_ex);
  }

  protected override void Awake()
  {
    // 呼び出せなかったり、鯖が落ちていたりすると大惨事になる

    _userFilterKey = "DollFilter";
    _userSortKey = "DollSortType";

    base.Awake();

    if (UIManager.Instance != null
        && UIManager.Instance.dialogPayStone != null) {
      // Registered only when the pay-stone dialog exists; after it closes, the possession text is
      // rebuilt with the new slot count.
      this.SetAddSpace(() => {
        UIManager.Instance.dialogPayStone.OpenCharaPossession(() => {
          SetPossession();
        });
      });
    }

    //Filter条件の設定
    this.SetFilter(() => {
      // Types 1, 2 and 3 follow the Heat, Pulse and Blow flags, and dolls of any other type are
      // always kept. For example, with Heat off and the other two on, only type 1 dolls are
      // removed. An empty list is left as it is.
      if (SortedNodeList.Count > 0) {
        var sortList = SortedNodeList as IEnumerable<INodeData>;

        if (!_filterCondition.Heat)
          sortList = sortList.Where(w => ((UserDataModel.DollParam)w).type != 1);

        if (!_filterCondition.Pulse)
          sortList = sortList.Where(w => ((UserDataModel.DollParam)w).type != 2);

        if (!_filterCondition.Blow)
          sortList = sortList.Where(w => ((UserDataModel.DollParam)w).type != 3);

        SortedNodeList = sortList.ToList();
      }
    });

    //Filter条件ボタンが押された時のアクションを設定
    this.SetFilterAction(() => {
      FilterDialog.Set("並び替え", string.Empty, "決定", "設定リセット",
          () => {
            FilterDialog.SetConfig();
            CreateSortedDataList(_sortType);
            FilterDialog.Close();
          },
          () => { FilterDialog.ResetConfig(Defs.NodeListSortType.Total); },
          () => {
            FilterDialog.InitConfigContainer(_filterEnumList, _sortType);
            FilterDialog.Close();
          }
      );
      FilterDialog.Open(false);
    });

    SingletonMonoBehaviour<SceneChangeManager>.Instance.setChangeWaitMethod(gameObject, "changeWaitMethod");
  }

  /// <summary>
  /// Icons are fetched one after another and keyed by doll_id; the view counts as initialised
  /// once all are in.
  /// </summary>
  IEnumerator _loadDollIcons() {
    // Each yield waits for one icon load, so the icons arrive in sequence. Master rows that share
    // a doll_id write the same key, and the last one wins; until its key is filled, GetDollIcon
    // returns null.
    foreach (var icon in _nodeList) {
      var iconDataList = ModelManager.MasterDataModel.GetDolls().Where( w => w.doll_id == ((UserDataModel.DollParam)icon).doll_id ).ToList();
      foreach (var iconData in iconDataList) {
        yield return LoadAssetBundleManager.Instance.LoadCharaIcon(iconData.doll_prefab, res => {
              _nodeIcons[iconData.doll_id] = res;
        });
      }
    }
    _initialized = true;
  }

  public override void SetUserConfig() {
    base.SetUserConfig();

    // A stored sort type of 0 falls back to Total.
    if (_sortType == 0) {
      _sortType = Defs.NodeListSortType.Total;
    }
  }

  public void CreateSortedDataList(Defs.NodeListSortType sortType) {
    SetSortType(sortType);

    CreateSortedDataList();
  }

  public Sprite GetDollIcon(int doll_id) {
    Sprite res = null;
    if (_nodeIcons.ContainsKey(doll_id)) {
      res = _nodeIcons[doll_id];
    }
    return res;
  }

  protected override void ExecSort()
  {
    switch (this._sortType) {
      case Defs.NodeListSortType.UserIdASC:
        // Each case breaks ties by Type and then MasterId. An unknown sort type leaves
        // SortedNodeList as it was, but SortAfterAction still runs.
        this.SortedNodeList = _nodeList.OrderBy(o => o.UserId).ThenBy(t1 => t1.Type).ThenBy(t2 => t2.MasterId).ToList();
        break;
      case Defs.NodeListSortType.UserIdDESC:
        this.SortedNodeList = _nodeList.OrderByDescending(o => o.UserId).ThenBy(t1 => t1.Type).ThenBy(t2 => t2.MasterId).ToList();
        break;
      case Defs.NodeListSortType.Name:
        this.SortedNodeList = _nodeList.OrderBy(o => o.Name).ThenBy(t1 => t1.Type).ThenBy(t2 => t2.MasterId).ToList();
        break;
      case Defs.NodeListSortType.Rarity:
        this.SortedNodeList = _nodeList.OrderByDescending(o => o.Rarity).ThenBy(t1 => t1.Type).ThenBy(t2 => t2.MasterId).ToList();
        break;
      case Defs.NodeListSortType.Total:
        this.SortedNodeList = _nodeList.OrderByDescending(o => o.Total).ThenBy(t1 => t1.Type).ThenBy(t2 => t2.MasterId).ToList();
        break;
      case Defs.NodeListSortType.Hp:
        this.SortedNodeList = _nodeList.OrderByDescending(o => o.Hp).ThenBy(t1 => t1.Type).ThenBy(t2 => t2.MasterId).ToList();
        break;
      case Defs.NodeListSortType.Ability:
        this.SortedNodeList = _nodeList.OrderByDescending(o => o.Ability).ThenBy(t1 => t1.Type).ThenBy(t2 => t2.MasterId).ToList();
        break;
      case Defs.NodeListSortType.Melee:
        this.SortedNodeList = _nodeList.OrderByDescending(o => o.Melee).ThenBy(t1 => t1.Type).ThenBy(t2 => t2.MasterId).ToList();
        break;
      case Defs.NodeListSortType.Shot:
        this.SortedNodeList = _nodeList.OrderByDescending(o => o.Shot).ThenBy(t1 => t1.Type).ThenBy(t2 => t2.MasterId).ToList();
        break;
      case Defs.NodeListSortType.Speed:
        this.SortedNodeList = _nodeList.OrderByDescending(o => o.Speed).ThenBy(t1 => t1.Type).ThenBy(t2 => t2.MasterId).ToList();
        break;
      case Defs.NodeListSortType.Defence:
        this.SortedNodeList = _nodeList.OrderByDescending(o => o.Defence).ThenBy(t1 => t1.Type).ThenBy(t2 => t2.MasterId).ToList();
        break;
      case Defs.NodeListSortType.DollType:
        // Groups the dolls by ascending type and shows the highest Total first within each group.
        this.SortedNodeList = _nodeList.OrderBy(o => o.Type).ThenByDescending(t1 => t1.Total).ThenBy(t2 => t2.MasterId).ToList();
        break;
      default:
        break;
    }
    SortAfterAction();
  }

  public void UpdateAllDollIcon()
  {
    // Children are looked up by their index as a string; the loop covers indexes 0 to childCount -
    // 2.
    for (int parentIndex = 0, maxparent = _scroll.transform.childCount - 1; parentIndex < maxparent; parentIndex++)
    {
      var parentTrans = _scroll.transform.FindChild(parentIndex.ToString());

      for (int childIndex = 0; childIndex < parentTrans.childCount; childIndex++)
      {
        var childTrans = parentTrans.GetChild(childIndex);

        if (childTrans != null)
        {
          childTrans.GetComponent<ScrollNodeDoll>().SetStatusIconActivate();
        }
      }
    }
  }
}
