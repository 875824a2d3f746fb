/*
 * Lets the player edit filter and sort conditions for the in-game node list on a working copy, and
 * apply them to the list view only when SetConfig is called. Start waits for the NodeListView to
 * finish initializing, copies its current filters and sort type, and paints the buttons to match.
 * Each clicked button's GameObject name is parsed as the enum value it stands for. Button colour
 * carries the selection state: a gray filter button is an active filter, and a white sort button
 * is the current sort. SetConfig pushes the working copy into the view and saves it under
 * "UserSettings".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/**
 * ゲーム内のノード一覧のフィルターソート条件ダイアログ
 */
public class NodeSortDialog : GeneralDialog
{
    [SerializeField]
    [Header("フィルターを追加するノードリスト")]
    private NodeListView _nodeListView;

    [SerializeField]
    [Header("フィルターオブジェクトコンテナ")]
    private List<GameObject> _filterObjectContainer = new List<GameObject>();

    [Header("ソートオブジェクトコンテナ")]
    [SerializeField]
    private List<GameObject> _sortObjectContainer = new List<GameObject>();

    [Header("選択した項目ソート一覧表示用")]
    [SerializeField]
    private Text _selectSortObject;

    [Header("選択した項目フィルータ一覧表示用")]
    [SerializeField]
    private List<GameObject> _selectSortFilterObject = new List<GameObject>();

    /// <summary>
    /// Working filter list; clicks toggle entries here and NodeListView sees the result only
    /// through SetConfig.
    /// </summary>
    private List<Defs.NodeListFilterType> _filterSetting = new List<Defs.NodeListFilterType>();
    private Defs.NodeListSortType _sortSetting;

    /// <summary>
    /// 初期化
    /// </summary>
    protected IEnumerator Start()
    {
        //ノードリストが存在したら、フィルターの初期設定をセットする
        if (_nodeListView != null)
        {
            // Polls once per frame; if the view never reports Initialized, the dialog keeps its
            // empty defaults and the buttons are never painted.
            while (!_nodeListView.Initialized)
            {
                yield return null;
            }

            // Clicks edit the result of DeepCopy, not FilterEnumList assigned directly, so the
            // view's list is left alone until SetConfig.
            _filterSetting = (List<Defs.NodeListFilterType>)DeepCopyUtils.DeepCopy(_nodeListView.FilterEnumList);
            _sortSetting = _nodeListView.SortType;
            InitConfigContainer(_filterSetting, _sortSetting);
        }
        yield break;
    }

    /// <summary>
    /// フィルター用のクリックイベント
    /// </summary>
    /// <param name="clickedObject">クリックしたオブジェクト</param>
    public void OnClickFilter(GameObject clickedObject)
    {
        if (clickedObject == null)
        {
            return;
        }

        //ノードリストが存在したら、フィルター条件をセットして、クリックしたオブジェクトの色変更
        if (_nodeListView != null)
        {
            try
            {
                // Enum.Parse is case-sensitive and throws when the object name is not a member;
                // the catch below then logs it, leaving both the setting and the colour unchanged.
                var filterType =
                    (Defs.NodeListFilterType)Enum.Parse(typeof(Defs.NodeListFilterType), clickedObject.name);

                //すでにある場合はFilterListから削除する、なければ追加する
                if (_filterSetting.Contains(filterType))
                {
                    _filterSetting.Remove(filterType);
                }
                else
                {
                    _filterSetting.Add(filterType);
                }

                // Runs after the list update, so the gray state stays in step with whether the
                // filter is in _filterSetting.
                _changeButtonColor(clickedObject);
            }
            catch (Exception e)
            {
                Debug.LogError("対象のフィルター名がありません。" + e.Message);
            }
        }
    }

    /// <summary>
    /// ソート用のクリックイベント
    /// </summary>
    /// <param name="clickedObject">クリックしたオブジェクト</param>
    public void OnClickSort(GameObject clickedObject)
    {
        if (_nodeListView != null)
        {
            try
            {
                // A null clickedObject or an unknown name throws here and is logged by the catch,
                // so the previous sort stays selected.
                var sortType = (Defs.NodeListSortType)Enum.Parse(typeof(Defs.NodeListSortType), clickedObject.name);
                _sortSetting = sortType;
                _changeSortButtonColor(clickedObject);
            }
            catch (Exception e)
            {
                Debug.LogError("対象のソート名がありません。" + e.Message);
            }
        }
    }

    /// <summary>
    /// オブジェクトの色変更（フィルター用）
    /// </summary>
    /// <param name="target">対象のボタンオブジェクト</param>
    private void _changeButtonColor(GameObject target)
    {
        if (target == null)
        {
            return;
        }

        //ボタンオブジェクトの変更
        var buttonImg = target.gameObject.GetComponent<Image>();
        if (buttonImg != null)
        {
            //登録済の場合はグレーアウト、フィルター使用してない場合は白設定
            buttonImg.color = buttonImg.color == Color.white ? Color.gray : Color.white;

            //すでにfilterListに含まれる場合は、filterの表示設定
            foreach (var filterObject in _selectSortFilterObject)
            {
                // Only the summary object whose name matches the button is switched: shown when
                // the button turns white, hidden when it turns gray.
                if (filterObject.name.Equals(target.name))
                {
                    if (buttonImg.color == Color.white)
                    {
                        filterObject.SetActive(true);
                    }
                    else
                    {
                        filterObject.SetActive(false);
                    }
                }
            }
        }

        //テキストの色変更
        var textObj = target.transform.FindChild("Text");
        if (textObj != null)
        {
            var textObjText = textObj.gameObject.GetComponent<Text>();
            if (textObjText != null)
            {
                textObjText.color = textObjText.color == Color.white ? Color.gray : Color.white;
            }
        }
    }

    /// <summary>
    /// オブジェクトの色変更(ソート用)
    /// </summary>
    /// <param name="target">対象のボタンオブジェクト</param>
    private void _changeSortButtonColor(GameObject target)
    {
        //選択済のソートボタンを非選択にする
        var sortTargetList =
            _sortObjectContainer.Where((w) => w.GetComponent<Image>().color == Color.white).ToList();
        foreach (var t in sortTargetList)
        {
            _changeButtonColor(t);
        }

        //1つは選択状態にしないといけないので、対象のボタンオブジェクトを白設定にする
        _changeButtonColor(target);

        //選択したソート名のを表示する
        if (_selectSortObject != null)
        {
            var textObjSort = target.transform.FindChild("Text");
            if (textObjSort != null)
            {
                var textObjTextSort = textObjSort.gameObject.GetComponent<Text>();
                if (textObjTextSort != null)
                {
                    // Copies the button's label, not the enum name, into the summary text.
                    _selectSortObject.text = textObjTextSort.text;
                }
            }
        }
    }

    /// <summary>
    /// フィルターソート条件をセットする
    /// </summary>
    public void SetConfig()
    {
        //フィルター条件をリセットして追加する
        _nodeListView.ResetCondition(_sortSetting);
        foreach (var filterObj in _filterSetting)
        {
            _nodeListView.SetFilterCondition(filterObj);
        }

        //ユーザ設定を保存
        try
        {
            //ファイルの読み込み
            var tableInfo = new Dictionary<string, object>();
            // Reads the existing settings so that keys other than the two filter and sort keys are
            // kept when the file is saved back.
            APIManager.Instance.LoadData("UserSettings", ref tableInfo);

            //編集した初期設定を、タグ名に登録して更新
            if (_filterSetting.Count > 0)
            {
                // Stores enum names joined by "!", e.g. two active filters named A and B give
                // "A!B".
                tableInfo[_nodeListView.UserFilterKey] =
                    string.Join("!", _filterSetting.Select(s => Enum.GetName(typeof(Defs.NodeListFilterType), s))
                        .ToArray());
            }
            else
            {
                //フィルター条件なしの場合はキー消去
                tableInfo.Remove(_nodeListView.UserFilterKey);
            }

            // The sort is stored as the enum value itself, not as its name as the filters are.
            tableInfo[_nodeListView.UserSortKey] = _sortSetting;

            // Any exception while loading or saving is only logged; the view has already received
            // the new conditions above.
            APIManager.Instance.SaveData("UserSettings", ref tableInfo);
        }
        catch
        {
            Debug.LogError("ユーザ操作設定ファイルの保存に失敗しました。");
        }
    }

    /// <summary>
    /// フィルターソート設定をリセットする
    /// </summary>
    /// <param name="defaultSort">デフォルトのソート条件</param>
    public void ResetConfig(Defs.NodeListSortType defaultSort = Defs.NodeListSortType.Total)
    {
        //現在の登録済フィルターを変更する
        var filterTargetList = _filterObjectContainer.Where((w) => w.GetComponent<Image>().color == Color.gray).ToList();
        foreach (var target in filterTargetList)
        {
            _changeButtonColor(target);
        }

        //ソート条件をデフォルトに変更する
        var defaultSortName = Enum.GetName(typeof(Defs.NodeListSortType), defaultSort);
        // If no sort button is named after defaultSort, FirstOrDefault yields null and
        // _changeSortButtonColor receives it.
        _changeSortButtonColor(
            _sortObjectContainer.Where(w => w.name == defaultSortName).FirstOrDefault());

        _filterSetting.Clear();
        _sortSetting = defaultSort;
    }

    /// <summary>
    /// フィルターソートコンフィグの設定を初期化する
    /// </summary>
    /// <param name="filterSetting">使用しているフィルター条件</param>
    /// <param name="sortSetting">使用しているソート条件</param>
    public void InitConfigContainer(List<Defs.NodeListFilterType> filterSetting, Defs.NodeListSortType sortSetting)
    {
        //フィルター初期設定
        if (_filterObjectContainer != null)
        {
            try
            {
                //現在表示しているフィルター表示をリセットする
                var filterTargetList =
                    _filterObjectContainer.Where((w) => w.GetComponent<Image>().color == Color.gray).ToList();
                foreach (var t in filterTargetList)
                {
                    _changeButtonColor(t);
                }

                //セットするフィルター条件から、フィルターボタンを表示する
                foreach (var filterType in filterSetting)
                {
                    var enumName = Enum.GetName(typeof(Defs.NodeListFilterType), filterType);
                    var targetObject = _filterObjectContainer.Where(w => w.name == enumName).FirstOrDefault();
                    if (targetObject != null)
                    {
                        // A filter listed twice would be toggled twice and end up unselected;
                        // filters with no matching button are skipped.
                        _changeButtonColor(targetObject);
                    }
                }
            }
            catch
            {
                Debug.LogError("フィルター初期設定でエラー発生");
            }
        }

        //ソート初期設定
        if (_sortObjectContainer != null)
        {
            try
            {
                //セットするソート条件を、現在のソート条件ボタンに設定する
                var sortTypeName = Enum.GetName(typeof(Defs.NodeListSortType), sortSetting);
                // Failures here are caught and logged, so a missing sort button does not stop the
                // dialog.
                _changeSortButtonColor(
                    _sortObjectContainer.Where(w => w.name == sortTypeName).FirstOrDefault());
            }
            catch
            {
                Debug.LogError("ソート条件初期設定でエラー発生");
                return;
            }
        }
    }
}
