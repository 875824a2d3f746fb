/*
 * Drives a scrolling list of the user's owned parts: it filters and sorts them, loads their icons,
 * shows the selected part's stats, and lets the user toggle each part's lock. Load stores the list
 * and starts _loadPartsIcons, which fetches icons one at a time and then sorts; after that the
 * filter lambda set in Awake trims SortedNodeList by the chosen shape and type flags. StartRoutine
 * and OnSelect pick an entry by index in SortedNodeList and wire the lock button to that part.
 * Lock toggles and seen "new" parts are gathered in lockIds and newIds, then sent together by
 * changeWaitMethod before the scene changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.Events;

public class PartsListView : NodeListView
{
    [SerializeField]
    private DollPartsParam _dollPartsParam;

    [SerializeField]
    private Sprite[] LockImage;

    private Button _lockButton;

    private Image _lockImage;

    /// <summary>
    /// Kept so the previous selection's listener can be removed before a new one is added.
    /// </summary>
    private UnityAction lockAction;

    private ScrollNodeParts[] _scrollNodePartsList;

    protected override void Awake()
    {
        // Both keys are assigned before base.Awake, so they already hold these values during that
        // call.
        _userFilterKey = "PartsFilter";

        _userSortKey = "PartsSortType";

        base.Awake();

        SetFilter(() =>
        {
            // Each flag that is off removes one shape_type or type value; for example, with only
            // Battery off, every entry whose type is 1 is dropped and all others stay.
            if(SortedNodeList.Count > 0)
            {
                IEnumerable<INodeData> filteredSortedNodeList = SortedNodeList;

                if(!_filterCondition.PartsSize1)
                {
                    filteredSortedNodeList = filteredSortedNodeList.Where(w => ((UserDataModel.PartsParam)w).shape_type != 1);
                }

                if(!_filterCondition.PartsSize2)
                {
                    filteredSortedNodeList = filteredSortedNodeList.Where(w => ((UserDataModel.PartsParam)w).shape_type != 3);
                }

                if(!_filterCondition.PartsSize3)
                {
                    filteredSortedNodeList = filteredSortedNodeList.Where(w => ((UserDataModel.PartsParam)w).shape_type != 2);
                }

                if(!_filterCondition.PartsSize4)
                {
                    filteredSortedNodeList = filteredSortedNodeList.Where(w => ((UserDataModel.PartsParam)w).shape_type != 4);
                }

                if(!_filterCondition.Battery)
                {
                    filteredSortedNodeList = filteredSortedNodeList.Where(w => ((UserDataModel.PartsParam)w).type != 1);
                }

                if(!_filterCondition.Cpu)
                {
                    filteredSortedNodeList = filteredSortedNodeList.Where(w => ((UserDataModel.PartsParam)w).type != 2);
                }

                if(!_filterCondition.Defence)
                {
                    filteredSortedNodeList = filteredSortedNodeList.Where(w => ((UserDataModel.PartsParam)w).type != 6);
                }

                if(!_filterCondition.Melee)
                {
                    filteredSortedNodeList = filteredSortedNodeList.Where(w => ((UserDataModel.PartsParam)w).type != 4);
                }

                if(!_filterCondition.Shot)
                {
                    filteredSortedNodeList = filteredSortedNodeList.Where(w => ((UserDataModel.PartsParam)w).type != 5);
                }

                if(!_filterCondition.Memory)
                {
                    filteredSortedNodeList = filteredSortedNodeList.Where(w => ((UserDataModel.PartsParam)w).type != 3);
                }

                // The Where calls are deferred, so every cleared flag is applied in this one pass.
                SortedNodeList = filteredSortedNodeList.ToList();
            }
        });

        SetFilterAction(() =>
        {
            // The first callback applies the dialog config, re-sorts with _sortType and closes;
            // the second resets to Name order; the third restores the container from
            // _filterEnumList and _sortType and closes.
            FilterDialog.Set("並び替え",
                             string.Empty,
                             "決定",
                             "設定リセット",
                             () =>
                             {
                                 FilterDialog.SetConfig();

                                 CreateSortedDataList(_sortType);

                                 FilterDialog.Close();
                             },
                             () =>
                             {
                                 FilterDialog.ResetConfig(Defs.NodeListSortType.Name);
                             },
                             () =>
                             {
                                 FilterDialog.InitConfigContainer(_filterEnumList, _sortType);
                                 FilterDialog.Close();
                             }
            );

            FilterDialog.Open(false);
        });

        // The add-space action is registered only when the pay dialog exists; after a purchase it
        // refreshes the possession count.
        if(UIManager.Instance != null && UIManager.Instance.dialogPayStone != null)
        {
            SetAddSpace(() =>
            {
                UIManager.Instance.dialogPayStone.OpenPartsPossession(delegate
                {
                    SetPossession();
                });
            });
        }

        //SceneChangeManagerでシーン切り替えするかどうかの制御処理を追加
        SingletonMonoBehaviour<SceneChangeManager>.Instance.setChangeWaitMethod(base.gameObject, "changeWaitMethod");
    }

    void Start()
    {
        // Skipped until user data is present, because SetPossession reads both objects.
        if(ModelManager.UserDataModel.user_param != null && ModelManager.UserDataModel.parts_params != null)
        {
            SetPossession();
        }
    }

    public void StartRoutine()
    {
        _currentSelectedIndex = 0;
        // _lockButton and _lockImage are set only here, so setLockStatus does nothing until this
        // finds a LockButton next to the list.
        Transform lockSwitchTransform = this.transform.parent.FindChild("LockButton");
        if(lockSwitchTransform != null && SortedNodeList != null && SortedNodeList.Count > 0)
        {
            _lockButton = lockSwitchTransform.GetComponent<Button>();
            _lockImage = lockSwitchTransform.GetComponent<Image>();

            // The first sorted entry is shown by default, matching _currentSelectedIndex 0.
            var userParts = (UserDataModel.PartsParam)SortedNodeList[_currentSelectedIndex];
            _dollPartsParam.ShowDollPartsParam(userParts);
            setLockStatus(_currentSelectedIndex);
        }
        _scrollNodePartsList = GetComponentsInChildren<ScrollNodeParts>();
        if(SortedNodeList != null && SortedNodeList.Count > 0)
        {
            transform.parent.FindChild("LockButton").gameObject.SetActive(true);
        }


    }

    public void SetPossession()
    {
        var userParam = ModelManager.UserDataModel.user_param;

        // Shows owned count over total slots; for example 40 parts with parts_slot 50 and
        // parts_slot_ex 10 gives 40/60.
        _menu.transform.FindChild("Possession/Text").GetComponent<Text>().text = "パーツ所持数: " + ModelManager.UserDataModel.parts_params.Length + "/" + (userParam.parts_slot + userParam.parts_slot_ex);
    }

    //SceneChangeManagerで遷移前に呼ばれる
    public void changeWaitMethod()
    {
        // With nothing toggled or seen, the change goes on at once; otherwise waitBreak runs only
        // in the ChangePartsState callback.
        if(lockIds.Count <= 0 && newIds.Count <= 0)
        {
            SingletonMonoBehaviour<SceneChangeManager>.Instance.waitBreak();
        }
        else
        {
            ModelManager.SetCoroutine(APIManager.Instance.ChangePartsState(lockIds.ToArray(),
                                                                           newIds.ToArray(),
                                                                           () =>
                                                                           {
                SingletonMonoBehaviour<SceneChangeManager>.Instance.waitBreak();
            }));
        }
    }

    /// <summary>
    /// selectId is an index into SortedNodeList, not a part id.
    /// </summary>
    public void OnSelect(int selectId)
    {
        if(SortedNodeList == null || SortedNodeList.Count <= 0)
        {
            return;
        }

        _prevSelectedIndex = _currentSelectedIndex;

        _currentSelectedIndex = selectId;

        if(_dollPartsParam != null)
        {
            // Uses selectId directly; it is not checked against the list length.
            var userParts = (UserDataModel.PartsParam)SortedNodeList[selectId];
            _dollPartsParam.ShowDollPartsParam(userParts);
        }

        // Lock and new states are updated before UpdateAllIcon so the icons reflect both.
        setLockStatus(selectId);

        setNewStatus(selectId);

        UpdateAllIcon();
    }

    private void setLockStatus(int selectId)
    {
        if(_lockButton == null)
        {
            return;
        }

        // Without this removal each selection would add another listener, and one click would
        // toggle several parts.
        if(lockAction != null)
        {
            _lockButton.onClick.RemoveListener(lockAction);
        }

        // Captured by the closure, so the listener always acts on the part that was selected when
        // it was built.
        UserDataModel.PartsParam targetData = (UserDataModel.PartsParam)SortedNodeList[selectId];

        lockAction = () =>
        {
            SoundManager.PlaySE(SeNo.se001);

            // Toggling twice removes the id again, so only parts whose lock changed an odd number
            // of times are sent.
            if(lockIds.Contains(targetData.id))
            {
                lockIds.Remove(targetData.id);
            }
            else
            {
                lockIds.Add(targetData.id);
            }

            // The current sprite decides the new state: the unlocked sprite turns into locked with
            // lock_flag 1, and the other way round.
            if(_lockImage.sprite == LockImage[1])
            {
                targetData.lock_flag = 1;
                _lockImage.sprite = LockImage[0];
            }
            else
            {
                targetData.lock_flag = 0;
                _lockImage.sprite = LockImage[1];
            }

            _dollPartsParam.SetDollPartsParam(targetData);

            UpdateAllIcon();
        };

        _lockButton.onClick.AddListener(lockAction);

        // Sets the button image from the stored flag so it matches the newly selected part.
        if(targetData.lock_flag == 1)
        {
            _lockImage.sprite = LockImage[0];
        }
        else
        {
            _lockImage.sprite = LockImage[1];
        }
    }

    private void setNewStatus(int selectId)
    {
        UserDataModel.PartsParam targetData = (UserDataModel.PartsParam)SortedNodeList[selectId];
        // Each part is recorded once, and only while its new_flag is 1; clearing the flag locally
        // hides the marker before the server is told.
        if(!newIds.Contains(targetData.id) && targetData.new_flag == 1)
        {
            targetData.new_flag = 0;
            newIds.Add(targetData.id);
        }
    }

    public void UpdateAllIcon()
    {
        // Child nodes are fetched again on every call instead of reusing the array from
        // StartRoutine.
        _scrollNodePartsList = GetComponentsInChildren<ScrollNodeParts>();
        foreach(var scrollNodePartse in _scrollNodePartsList)
        {
            scrollNodePartse.SetStatusIconActivate();
        }
    }

    public void CreateSortedDataList(Defs.NodeListSortType sortType)
    {
        // Stores the sort type first, because the base rebuild reads _sortType through ExecSort.
        SetSortType(sortType);
        base.CreateSortedDataList();
    }

    protected override void ExecSort()
    {
        Debug.Log("パーツソート実行");
        // Every listed order ends with MasterId as the last tie-break. A type that matches no
        // case, such as None, leaves SortedNodeList unchanged before SortAfterAction.
        switch(_sortType)
        {
        case Defs.NodeListSortType.UserIdASC:
            SortedNodeList = _nodeList.OrderBy(o => o.UserId)
                .ThenByDescending(t1 => t1.Rarity)
                        .ThenBy(t2 => t2.MasterId)
                        .ToList();
            break;
        case Defs.NodeListSortType.UserIdDESC:
            SortedNodeList = _nodeList.OrderByDescending(o => o.UserId)
                .ThenByDescending(t1 => t1.Rarity)
                          .ThenBy(t2 => t2.MasterId)
                          .ToList();
            break;
        case Defs.NodeListSortType.Name:
            // Name order groups by Type, then by NameSortSpecilaSize, before the name text.
            SortedNodeList = _nodeList.OrderBy(o => o.Type)
                .ThenBy(t1 => t1.NameSortSpecilaSize)
                                .ThenBy(t2 => t2.Name)
                                .ThenBy(t3 => t3.MasterId)
                                .ToList();
            break;
        case Defs.NodeListSortType.Rarity:
            SortedNodeList = _nodeList.OrderByDescending(o => o.Rarity)
                .ThenBy(t1 => t1.Type)
                          .ThenBy(t2 => t2.Size)
                          .ThenBy(t3 => t3.MasterId)
                          .ToList();
            break;
        case Defs.NodeListSortType.PartsLevel:
            SortedNodeList = _nodeList.OrderByDescending(o => o.Level)
                .ThenByDescending(t1 => t1.Rarity)
                               .ThenBy(t2 => t2.MasterId)
                               .ToList();
            break;
        case Defs.NodeListSortType.Hp:
            SortedNodeList = _nodeList.OrderByDescending(o => o.Hp)
                .ThenBy(t1 => t1.Rarity)
                        .ThenBy(t2 => t2.MasterId)
                        .ToList();
            break;
        case Defs.NodeListSortType.Ability:
            SortedNodeList = _nodeList.OrderByDescending(o => o.Ability)
                .ThenByDescending(t1 => t1.Rarity)
                             .ThenBy(t2 => t2.MasterId)
                             .ToList();
            break;
        case Defs.NodeListSortType.Melee:
            SortedNodeList = _nodeList.OrderByDescending(o => o.Melee)
                .ThenByDescending(t1 => t1.Rarity)
                            .ThenBy(t2 => t2.MasterId)
                            .ToList();
            break;
        case Defs.NodeListSortType.Shot:
            SortedNodeList = _nodeList.OrderByDescending(o => o.Shot)
                .ThenByDescending(t1 => t1.Rarity)
                           .ThenBy(t2 => t2.MasterId)
                           .ToList();
            break;
        case Defs.NodeListSortType.Speed:
            SortedNodeList = _nodeList.OrderByDescending(o => o.Speed)
                .ThenByDescending(t1 => t1.Rarity)
                            .ThenBy(t2 => t2.MasterId)
                            .ToList();
            break;
        case Defs.NodeListSortType.Defence:
            SortedNodeList = _nodeList.OrderByDescending(o => o.Defence)
                .ThenByDescending(t1 => t1.Rarity)
                              .ThenBy(t2 => t2.MasterId)
                              .ToList();
            break;
        }
        SortAfterAction();
    }

    private IEnumerator _loadPartsIcons()
    {
        // Marks the list as not ready until every icon is loaded and the sort has run.
        _initialized = false;

        int requestCount = 0;

        int loadedCount = 0;

        foreach(var node in _nodeList)
        {
            var partsParam = (UserDataModel.PartsParam)node;

            // GetParts yields one record or null; the list and Where make this loop run zero or
            // one time, so unknown parts_ids are skipped.
            var mstParts = new List<MasterDataModel.MstParts> { ModelManager.MasterDataModel.GetParts(partsParam.parts_id) }
                .Where(w => w != null)
                .ToList();

            foreach(var _mstParts in mstParts)
            {
                requestCount++;

                ModelManager.SetCoroutine(LoadAssetBundleManager.Instance.LoadPartsIcon(_mstParts, (Defs.PartsType)_mstParts.type, (Defs.PartsSizeType)_mstParts.shape_type, res =>
                {
                    // Set by key, so a second owned part with the same parts_id, or a parts_id
                    // already in _nodeIcons from an earlier Load, replaces the icon.
                    _nodeIcons[_mstParts.parts_id] = res;
                    loadedCount++;
                }));

                // Waits for each load callback before the next request, so icons load one after
                // another.
                while(loadedCount < requestCount)
                {
                    yield return null;
                }
            }
        }

        // Sorting runs only after all icons are in, so nodes built from it can find their sprite.
        CreateSortedDataList(_sortType);

        _initialized = true;
    }

    public override void SetUserConfig()
    {
        base.SetUserConfig();
        // A saved None falls back to Name order, the same order the dialog reset uses.
        if(_sortType == Defs.NodeListSortType.None)
        {
            _sortType = Defs.NodeListSortType.Name;
        }
    }

    /// <summary>
    /// Returns null for a parts_id whose icon has not been loaded.
    /// </summary>
    public Sprite GetPartsIcon(int parts_id)
    {
        Sprite nodeIcon = null;
        if(_nodeIcons.ContainsKey(parts_id))
        {
            nodeIcon = _nodeIcons [parts_id];
        }
        return nodeIcon;
    }

    public void Load(IList<INodeData> parts)
    {
        _initialized = false;

        _currentSelectedIndex = 0;

        // The given list is stored as is; the sorted copy is built later by the coroutine.
        _nodeList = parts;

        SetPossession();

        StartCoroutine(_loadPartsIcons());
    }

    public void changeDollPartsParam(UserDataModel.PartsParam partsParam)
    {
        // True when a part is given; the lock button and stats panel are shown only then.
        bool isNull = partsParam != null;

        if(_lockButton != null)
        {
            _lockButton.gameObject.SetActive(isNull);
        }

        _dollPartsParam.gameObject.SetActive(isNull);

        if(partsParam != null)
        {
            _dollPartsParam.ShowDollPartsParam(partsParam);
        }
    }
}
