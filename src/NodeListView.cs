/*
 * Base view for a scrollable, sortable, filterable list of INodeData, shown as rows of _rowNum
 * cells in an InfiniteScroll. Awake finds the scroll and row width, resets the filter flags and
 * loads saved filter and sort settings. CreateSortedDataList copies _nodeList into SortedNodeList,
 * runs the _filter delegate and then _afterFilterAction, and rebuilds the scroll with one item per
 * row. The class keeps the filter flags, active filter list and sort type, while the actual
 * filtering and ordering of SortedNodeList are left to the delegates and overrides that callers
 * supply.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using static MasterDataModel;

//共通
public class NodeListView : MonoBehaviour
{
	/// <summary>
	/// Every flag starts true; SetFilterCondition flips one per call and ResetCondition replaces
	/// the whole object.
	/// </summary>
	[Serializable]
	protected class NodeFilterCondition
	{
		public bool Heat = true;
		public bool Pulse = true;
		public bool Blow = true;
		public bool PartsSize1 = true;
		public bool PartsSize2 = true;
		public bool PartsSize3 = true;
		public bool PartsSize4 = true;
		public bool Melee = true;
		public bool Shot = true;
		public bool Defence = true;
		public bool Battery = true;
		public bool Memory = true;
		public bool Cpu = true;
	}

	//通常フィルタリング条件
	protected NodeFilterCondition _filterCondition;
	// 一覧用配列
	[NonSerialized]
	public List<INodeData> SortedNodeList = new List<INodeData>();
	// ロック中のID一覧
	protected List<int> lockIds = new List<int>();
	// 新規ID一覧
	protected List<int> newIds = new List<int>();
	// フィルター条件一覧
	protected List<Defs.NodeListFilterType> _filterEnumList = new List<Defs.NodeListFilterType>();
	/// <summary>
	/// Source data; ExecSort copies it rather than sorting it in place.
	/// </summary>
	protected IList<INodeData> _nodeList = new List<INodeData>();
    protected Dictionary<int, Sprite> _nodeIcons = new Dictionary<int, Sprite>();
	[Header("メニューオブジェクト")]
	[SerializeField]
	protected GameObject _menu = null;
	[Header("スクロールオブジェクト")]
	[SerializeField]
	protected GameObject _scroll = null;
	protected Color _disableColor = Color.gray;
	protected string _disableString = string.Empty;
	[Header("ソート条件表示テキスト")]
	[SerializeField]
	protected Text _sortConditonText = null;
    [SerializeField]
    [Header("フィルターダイアログ")]
    NodeSortDialog _filterDialog = null;

	protected Action _filter;
	protected Action _afterFilterAction;

	protected Defs.NodeListSortType _sortType = Defs.NodeListSortType.None;
	protected int _rowNum = 4;

	/// <summary>
	/// The setters below store the given list reference as is, without copying it.
	/// </summary>
	protected IList<int> _displayUsedIds;
	protected IList<int> _displayEventIconIds;
	protected IList<int> _disalbeIds;

    protected InfiniteScroll _infiniteScroll = null;
	[NonSerialized]
	public int _currentSelectedIndex = 0;
    [NonSerialized]
    public int _prevSelectedIndex = -1;
    protected string _userFilterKey = string.Empty;
    protected string _userSortKey = string.Empty;
    protected bool _initialized = false;

    public NodeSortDialog FilterDialog
    {
        get
        {
            Debug.Log("FilterDialog called.");
            return this._filterDialog;
        }
    }

	public List<Defs.NodeListFilterType> FilterEnumList
	{
		get
		{
			return this._filterEnumList;
		}
	}
	public Defs.NodeListSortType SortType
	{
		get
		{
			return this._sortType;
		}
	}
	public Dictionary<int, Sprite> NodeIcons
	{
		get
		{
			if (this._nodeIcons == null)
			{
				this._nodeIcons = new Dictionary<int, Sprite>();
			}
			return this._nodeIcons;
		}
	}
    public string UserFilterKey
    {
        get
        {
            return this._userFilterKey;
        }
    }

    public string UserSortKey
    {
        get
        {
            return this._userSortKey;
        }
    }
    public bool Initialized
    {
        get
        {
            return this._initialized;
        }
    }

	protected virtual void Awake()
	{
		this._infiniteScroll = this._scroll.GetComponent<InfiniteScroll>();
		// Row width comes from the first InfiniteItemMultiBase found among the children, so one
		// must exist there when Awake runs.
		this._rowNum = this.GetComponentInChildren<InfiniteItemMultiBase>().rowNum;
		this._filterCondition = new NodeFilterCondition();
        // Runs with whatever keys are set at this point; in this class both start empty, which
        // makes SetUserConfig log an error and set the sort type to None.
        this.SetUserConfig();
	}

    public void SetFilterAction(UnityAction action)
	{
        // Each call adds another listener to the Sort button; none are removed here.
        this._menu.transform.FindChild("Sort").GetComponent<Button>().onClick.AddListener(()=>{action();});
	}
	private void _setSortCondition(string str)
	{
		this._sortConditonText.text = str;
	}
	// 空間追加ボタンクリック
    public void SetAddSpace(UnityAction action)
	{
        this._menu.transform.FindChild("Possession/addSpace").GetComponent<Button>().onClick.AddListener(()=>{action();});
	}
	// 拠点ボタン
	public void SetChangeScene(UnityAction action, string displayStr="")
	{
		var chdObj = this._menu.transform.FindChild("ChangeScene");
		chdObj.gameObject.SetActive(true);
        // The current scene is reserved as the back target before the action runs, so a scene
        // change made inside the action can return here.
        chdObj.GetComponent<Button>().onClick.AddListener(()=>{
			UIManager.Instance.commonHeader.ReserveBackScene(SceneChangeManager.LoadedSceneName);
			action();
		});
		// The label text is replaced only when a non-empty string is passed.
		if(!string.IsNullOrEmpty(displayStr))
		{
			chdObj.FindChild("Text").GetComponent<Text>().text = displayStr;
		}
	}

	public Sprite GetNodeIcon(int id)
	{
        Sprite icon = null;
		// Returns null for ids that have no registered icon.
		if (this.NodeIcons.ContainsKey(id))
		{
		    icon = this.NodeIcons[id];
		}
		return icon;
	}
	public void SetUsedIconParams(IList<int> ids)
	{
		this._displayUsedIds = ids;
	}
	public void SetEventIconParams(IList<int> ids)
	{
		this._displayEventIconIds = ids;
	}
	public void SetDisableParams(IList<int> ids, string optional="")
	{
		this._disalbeIds = ids;
		this._disableString = optional;
	}
	public void SetFilterCondition(Defs.NodeListFilterType filterType)
	{
		// Flips one flag per call; types not listed here still toggle list membership below.
		switch (filterType)
		{
			case Defs.NodeListFilterType.Heat:
				this._filterCondition.Heat = !this._filterCondition.Heat;
				break;
			case Defs.NodeListFilterType.Pulse:
				this._filterCondition.Pulse = !this._filterCondition.Pulse;
				break;
			case Defs.NodeListFilterType.Blow:
				this._filterCondition.Blow = !this._filterCondition.Blow;
				break;
			case Defs.NodeListFilterType.PartsSize1:
				this._filterCondition.PartsSize1 = !this._filterCondition.PartsSize1;
				break;
			case Defs.NodeListFilterType.PartsSize2:
				this._filterCondition.PartsSize2 = !this._filterCondition.PartsSize2;
				break;
			case Defs.NodeListFilterType.PartsSize3:
				this._filterCondition.PartsSize3 = !this._filterCondition.PartsSize3;
				break;
			case Defs.NodeListFilterType.PartsSize4:
				this._filterCondition.PartsSize4 = !this._filterCondition.PartsSize4;
				break;
			case Defs.NodeListFilterType.PartsModMelee:
				this._filterCondition.Melee = !this._filterCondition.Melee;
				break;
			case Defs.NodeListFilterType.PartsModShot:
				this._filterCondition.Shot = !this._filterCondition.Shot;
				break;
			case Defs.NodeListFilterType.PartsModBarrier:
				this._filterCondition.Defence = !this._filterCondition.Defence;
				break;
			case Defs.NodeListFilterType.PartsModBattery:
				this._filterCondition.Battery = !this._filterCondition.Battery;
				break;
			case Defs.NodeListFilterType.PartsModMemory:
				this._filterCondition.Memory = !this._filterCondition.Memory;
				break;
			case Defs.NodeListFilterType.PartsModCpu:
				this._filterCondition.Cpu = !this._filterCondition.Cpu;
				break;
			default:
				break;
		}
		// List membership toggles together with the flag, so two calls with the same type restore
		// both; e.g. Heat starts true and absent, and one call makes it false and listed.
		if (this._filterEnumList.Contains(filterType))
		{
			this._filterEnumList.Remove(filterType);
		}
		else
		{
			this._filterEnumList.Add(filterType);
		}
	}

	public void SetSortType(Defs.NodeListSortType sortType)
	{
		this._sortType = sortType;
		// Also updates the label; None or any unlisted type keeps the previous label text.
		switch (sortType)
		{
			case Defs.NodeListSortType.Name:
				this._setSortCondition("名前順");
				break;
			case Defs.NodeListSortType.Rarity:
				this._setSortCondition("グレード順");
				break;
			case Defs.NodeListSortType.Total:
				this._setSortCondition("総合力順");
				break;
			case Defs.NodeListSortType.Hp:
				this._setSortCondition("HP順");
				break;
			case Defs.NodeListSortType.Melee:
				this._setSortCondition("格闘順");
				break;
			case Defs.NodeListSortType.Shot:
				this._setSortCondition("射撃順");
				break;
			case Defs.NodeListSortType.Speed:
				this._setSortCondition("スピード順");
				break;
			case Defs.NodeListSortType.Defence:
				this._setSortCondition("防御順");
				break;
			case Defs.NodeListSortType.Ability:
				this._setSortCondition("アビリティ順");
				break;
			case Defs.NodeListSortType.MasterId:
				this._setSortCondition("ID順");
				break;
			case Defs.NodeListSortType.DollType:
				this._setSortCondition("属性順");
				break;
			case Defs.NodeListSortType.UserIdASC:
				this._setSortCondition("入手順");
				break;
			case Defs.NodeListSortType.UserIdDESC:
				this._setSortCondition("新着順");
				break;
            case Defs.NodeListSortType.PartsLevel:
                this._setSortCondition("レベル順");
                break;
			default:
				break;
		}
	}

    // ユーザー設定をロード
    public virtual void SetUserConfig()
    {
        if(string.IsNullOrEmpty(this._userFilterKey) || string.IsNullOrEmpty(this._userSortKey))
        {
            Debug.LogError("キー設定に不備があります。");
            this._sortType = Defs.NodeListSortType.None;
            return;
        }
        var dict = new Dictionary<string, object>();
        APIManager.Instance.LoadData<Dictionary<string, object>>("UserSettings", ref dict);

        List<string> filterList = null;
        if(dict.ContainsKey(this._userFilterKey))
        {
            // Stored filters are names separated by '!' with empty pieces dropped, e.g.
            // "Heat!Pulse!" gives Heat and Pulse. Each name is toggled from the all-true starting
            // state, so every stored name ends up switched off.
            filterList
                = ((string)dict[this._userFilterKey]).Split('!')
                .Where((string w)=>!string.IsNullOrEmpty(w)).ToList();
        }
		if (filterList != null && filterList.Count > 0)
		{
			try
			{
	            foreach (var filter in filterList)
	            {
	                // Enum.Parse throws on an unknown name; the catch stops at that entry and
	                // keeps any toggles made before it.
	                var filterType = (Defs.NodeListFilterType)Enum.Parse(typeof(Defs.NodeListFilterType), filter);
	                this.SetFilterCondition(filterType);
	            }
			}catch
			{
				Debug.LogError("フィルター情報取得失敗");
			}
		}
        var sortType = Defs.NodeListSortType.None;
        if (dict.ContainsKey(this._userSortKey))
        {
            // The stored value is unboxed with (int), so it must be a boxed int for the cast to
            // succeed; a missing key leaves the sort type as None.
            sortType = (Defs.NodeListSortType)(int)dict[this._userSortKey];
        }
		this._sortType = sortType;
    }

    // 要素を作成する
	public virtual void CreateSortedDataList()
	{
		this.ExecSort();
		this._updateNodeList();
	}

	// リスト更新
	private void _updateNodeList()
	{
		var itemNum = 0;
		var dataCount = this.SortedNodeList.Count;
		if (dataCount != 0)
		{
			// One scroll item per row: 10 nodes with _rowNum 4 give ceil(2.5) = 3 items, and an
			// empty list gives 0.
			itemNum = Mathf.CeilToInt((float)dataCount / (float)this._rowNum);
		}
		// Old items are deleted before the new count is created.
		this._infiniteScroll.DeleteItems();
		this._infiniteScroll.InitItems(itemNum, null);
	}

	protected virtual void ExecSort()
	{
		// ToList makes a new list, so overrides and delegates can reorder or remove entries in
		// SortedNodeList without touching _nodeList.
		this.SortedNodeList = this._nodeList.ToList();
		this.SortAfterAction();
	}

	//部品フィルタ
	protected void SortAfterAction()
	{
		// The filter runs first, so the after-filter action sees whatever the filter left.
		if (this._filter != null)
		{
			this._filter();
		}
		if (this._afterFilterAction != null)
		{
			this._afterFilterAction();
		}
	}
	public Transform GetNodeItemObject(int id)
	{
		var perCell = this._rowNum;
		// Maps a flat index to a row and a cell. With _rowNum 4, id 6 gives row 1 and column 2 and
		// returns child 3 of the row object named "1"; the +1 skips the first child of each row
		// object.
		var itemid = Mathf.FloorToInt((float)id / (float)this._rowNum);
		var objnum = (id - perCell * itemid)+1;
		var parentObj = this._infiniteScroll.transform.FindChild(itemid.ToString()).gameObject;
		return parentObj.transform.GetChild(objnum);
	}
	public void SetFilter(Action action)
	{
		this._filter = action;
	}
	public void SetAfterFilterAction(Action action, bool isClear = false)
	{
		// With isClear the earlier actions are dropped; otherwise the new one joins the multicast
		// delegate, and all of them run in the order they were added.
		if (isClear)
		{
			this._afterFilterAction = null;
		}
		this._afterFilterAction += action;
	}
	public void ResetCondition(Defs.NodeListSortType defaultSort)
	{
		// Restores every flag to true and clears the active list; the sort label text is not
		// changed here.
		this._filterCondition = new NodeFilterCondition();
		this._filterEnumList.Clear();
		this._sortType = defaultSort;
	}

    public object GetSelectedNodeData()
    {
        object node = null;
		// Returns null when the index is at or past the end of the list.
		if (this.SortedNodeList.Count > this._currentSelectedIndex )
        {
            node = this.SortedNodeList[this._currentSelectedIndex];
        }

        return node;
    }

}
