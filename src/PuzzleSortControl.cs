/*
 * Builds and maintains the filtered, sorted view of the parts list in the puzzle parts menu.
 * initSortList records one sort-info entry per part, plus the distinct shape ids and part types,
 * each paired with a show flag. SetFilterCondition only stores the user's choices in
 * _filterCondition, and _pickup_shape_type copies them into those flag lists. _pickup_exec then
 * rebuilds pickupIndexList, the indices of parts that pass every filter, and _func_Sort reorders
 * it. The double-underscore accessors read parts and sort info through pickupIndexList, so they
 * reflect the latest pick-up and sort.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using MasterDataTable;

public class PuzzleSortControl : MenuSortControl
{
	private List<string> m_typeStringList = new List<string>();
	/// <summary>
	/// Distinct part types in first-seen order; m_typeIsDispList holds the show flag at the same
	/// index.
	/// </summary>
	private List<int> m_typeDetailList = new List<int>();
	private List<bool> m_typeIsDispList = new List<bool>();
	/// <summary>
	/// Distinct shape ids in first-seen order, paired index by index with m_shapeIsDispList.
	/// </summary>
	private List<int> m_typeShapeList = new List<int>();
	private List<bool> m_shapeIsDispList = new List<bool>();
	private List<int> m_ListID = new List<int>();
	/// <summary>
	/// One entry per part index in the base parts list, holding its id, its created flag and its
	/// display color.
	/// </summary>
	public List<partsSortListInfo> pzPartsSortInfo = new List<partsSortListInfo>();
	/// <summary>
	/// Indices into the parts list that currently pass the filters, in display order once sorted.
	/// </summary>
	public List<int> pickupIndexList = new List<int>();


	[SerializeField]
	[Header("ソート条件表示テキスト")]
	protected Text _sortConditonText;

	[SerializeField]
	private GameObject m_PartsList_Content;

	[SerializeField]
	private GameObject SortButton;

	[SerializeField]
	private GameObject FilterButton;

	[SerializeField]
	private List<GameObject> m_SortButtons;

	[SerializeField]
	private GameObject m_ContentBack;

	[SerializeField]
	private pzSortDialog _SortDialog;

	private List<GameObject> m_ListBackup; // 並び替えを行わない状態にした一時停止用

	private int m_NowPickup = 0;	//ソートされた個数


	protected NodeFilterCondition _filterCondition;
	protected Defs.NodeListSortType _sortType;

	/// <summary>
	/// 絞り込み条件
	/// </summary>
	protected class NodeFilterCondition
	{
		/// <summary>
		/// Defaults show everything. The Gen flags start false, which applies no generation
		/// narrowing, because _pickup_exec narrows only when exactly one of them is true.
		/// </summary>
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
		public bool PartsEquipped = true;
		public bool PartsCantEquip = true;
		public bool PartsGen1 = false;
		public bool PartsGen2 = false;
	}

	public pzSortDialog SortDialog
	{
		get { return _SortDialog; }
	}

	public Defs.NodeListSortType SortType
	{
		get { return _sortType; }
	}

	private void _setSortCondition( string str )
	{
		_sortConditonText.text = str;
	}

	protected override void Awake()
	{
		// Starts from the globally stored sort type, which the parameterless _func_Sort writes
		// back.
		_sortType = GlobalGameData.SortType;
		_filterCondition = new NodeFilterCondition();
	}

	protected override void Start() { }


	public override void initSortList()
	{
		// Part index i gets a pzPartsSortInfo entry at the same position even when _getParts(i) is
		// null, in which case the id is left unset. This keeps pzPartsSortInfo aligned with part
		// indices.
		base.initSortList();
		for( int i=0; i<_getNumParts(); i++ )
		{
			partsSortListInfo _addItem = new partsSortListInfo();
			SO_PartsBaseParam sobj = _getParts( i );
			if( sobj != null ) {
				_addItem.npartsID = sobj.id;
			}
			pzPartsSortInfo.Add( _addItem );
			//全てのパーツをピックアップリストに追加
			pickupIndexList.Add(i);
		}

		//いったんクリア
		m_typeShapeList.Clear();
		m_shapeIsDispList.Clear();
		m_typeDetailList.Clear();
		m_typeIsDispList.Clear();

		// Every newly seen shape or type starts visible. For example, shapes 1, 3, 1, 2 give
		// m_typeShapeList [1, 3, 2] with flags [true, true, true].
		for( int i=0; i < _getNumParts(); i++ )
		{
			int idx = m_typeShapeList.IndexOf( _getParts(i).shape_id );
			if( idx == -1 ) {
				m_typeShapeList.Add( _getParts(i).shape_id );
				m_shapeIsDispList.Add( true );
			}
			idx = m_typeDetailList.IndexOf( _getParts(i).i_type );
			if( idx == -1 ) {
				m_typeDetailList.Add( _getParts(i).i_type );
				m_typeIsDispList.Add( true );
			}
		}
	}

	/// <summary>
	/// Only records the flag; nothing is re-filtered until _pickup_shape_type and _pickup_exec run.
	/// Filter types without a case are ignored.
	/// </summary>
	public void SetFilterCondition( Defs.NodeListFilterType _filterType, bool _isEnabled )
	{
		switch( _filterType )
		{
		case Defs.NodeListFilterType.PartsSize1:
			_filterCondition.PartsSize1 = _isEnabled;
			break;
		case Defs.NodeListFilterType.PartsSize2:
			_filterCondition.PartsSize2 = _isEnabled;
			break;
		case Defs.NodeListFilterType.PartsSize3:
			_filterCondition.PartsSize3 = _isEnabled;
			break;
		case Defs.NodeListFilterType.PartsSize4:
			_filterCondition.PartsSize4 = _isEnabled;
			break;
		case Defs.NodeListFilterType.PartsModMelee:
			_filterCondition.Melee = _isEnabled;
			break;
		case Defs.NodeListFilterType.PartsModShot:
			_filterCondition.Shot = _isEnabled;
			break;
		case Defs.NodeListFilterType.PartsModBarrier:
			_filterCondition.Defence = _isEnabled;
			break;
		case Defs.NodeListFilterType.PartsModBattery:
			_filterCondition.Battery = _isEnabled;
			break;
		case Defs.NodeListFilterType.PartsModMemory:
			_filterCondition.Memory = _isEnabled;
			break;
		case Defs.NodeListFilterType.PartsModCpu:
			_filterCondition.Cpu = _isEnabled;
			break;
		case Defs.NodeListFilterType.PartsEquipped:
			_filterCondition.PartsEquipped = _isEnabled;
			break;
		case Defs.NodeListFilterType.PartsCantEquip:
			_filterCondition.PartsCantEquip = _isEnabled;
			break;
		case Defs.NodeListFilterType.PartsGen1:
			_filterCondition.PartsGen1 = _isEnabled;
			break;
		case Defs.NodeListFilterType.PartsGen2:
			_filterCondition.PartsGen2 = _isEnabled;
			break;
		default : break;
		}
	}

	public void SetSortType( Defs.NodeListSortType sortType )
	{
		// The sort type is stored even when it has no label case, and the label text then keeps
		// its previous value.
		_sortType = sortType;
		switch( sortType )
		{
		case Defs.NodeListSortType.Name:
			_setSortCondition( "名前順" );
			break;
		case Defs.NodeListSortType.Rarity:
			_setSortCondition( "グレード順" );
			break;
		case Defs.NodeListSortType.Total:
			_setSortCondition( "総合力順" );
			break;
		case Defs.NodeListSortType.Hp:
			_setSortCondition( "HP順" );
			break;
		case Defs.NodeListSortType.Melee:
			_setSortCondition( "格闘順" );
			break;
		case Defs.NodeListSortType.Shot:
			_setSortCondition( "射撃順" );
			break;
		case Defs.NodeListSortType.Speed:
			_setSortCondition( "スピード順" );
			break;
		case Defs.NodeListSortType.Defence:
			_setSortCondition( "防御順" );
			break;
		case Defs.NodeListSortType.Ability:
			_setSortCondition( "アビリティ順" );
			break;
		case Defs.NodeListSortType.MasterId:
			_setSortCondition( "ID順" );
			break;
		case Defs.NodeListSortType.UserIdASC:
			_setSortCondition( "入手順" );
			break;
		case Defs.NodeListSortType.UserIdDESC:
			_setSortCondition( "新着順" );
			break;
		case Defs.NodeListSortType.PartsLevel:
			_setSortCondition( "レベル順" );
			break;
		default:
			break;
		}
	}

	public string GetSortTypeStringName( SO_PartsBaseParam parts )
	{
		// Name-style sorts and Total show the part name. Stat sorts show a prefix and the stat, so
		// an Hp sort with i_Hp 120 gives "ＨＰ120". Any other sort type yields an empty string.
		switch( _sortType )
		{
		case Defs.NodeListSortType.UserIdASC:	// Fall Down
		case Defs.NodeListSortType.UserIdDESC:	// Fall Down
		case Defs.NodeListSortType.MasterId:	// Fall Down
		case Defs.NodeListSortType.Name:	// Fall Down
		case Defs.NodeListSortType.Rarity:
		case Defs.NodeListSortType.PartsLevel:
			return parts.s_PartsName;
		case Defs.NodeListSortType.Total:
			return parts.s_PartsName;
		case Defs.NodeListSortType.Hp:
			return "ＨＰ" + parts.i_Hp;
		case Defs.NodeListSortType.Melee:
			return "ＡＴ" + parts.melee;
		case Defs.NodeListSortType.Shot:
			return "ＳＨ" + parts.shot;
		case Defs.NodeListSortType.Speed:
			return "ＳＰ" + parts.speed;
		case Defs.NodeListSortType.Defence:
			return "ＤＦ" + parts.defence;
		case Defs.NodeListSortType.Ability:
			return "ＡＢ" + parts.ability;
		default:
			return string.Empty;
		}
	}

	public void ResetCondition() {
		// Restores the all-visible defaults and reapplies the global sort type, which also
		// refreshes the label.
		_filterCondition = new NodeFilterCondition();
		SetSortType( GlobalGameData.SortType );
	}

//----------------ピックアップ関数群
	public void _pickup_type(int type_id,bool bset)
	{
		// type_id 0 sets every type flag.
		if(type_id == 0) {
			for( int i = 0; i<m_typeIsDispList.Count;i++ ) {
					m_typeIsDispList[i] = bset;
			}
		} else {
			for( int i=0; i<_getNumParts(); i++ )
			{
				// Otherwise only the flag paired with type_id in m_typeDetailList changes, and a
				// type id that no part has is ignored.
				int shapenum = m_typeDetailList.IndexOf( type_id );
				if(shapenum != -1)
					m_typeIsDispList[shapenum]= bset;
			}

		}
	}

	public void _pickup_shape(int shape_id,bool bset) 
	{
		// -1 addresses every shape flag. Any other value changes only the flag paired with that
		// shape id, and unknown ids are ignored.
		if(shape_id == -1) {
			for( int i=0; i<m_shapeIsDispList.Count; i++ )
			{
					m_shapeIsDispList[i]= bset;
			}
		} else {
			for( int i=0; i<_getNumParts(); i++ )
			{
				int shapenum = m_typeShapeList.IndexOf( shape_id );
				if(shapenum != -1)
					m_shapeIsDispList[shapenum]= bset;
			}
		}
	}
	public void _pickup_shape_type()
	{
		// Clears all flags first, so any shape outside 1 to 4 and any type outside 1 to 6 stays
		// hidden, then reopens each one from its condition. PartsSize2 drives shape id 3 and
		// PartsSize3 drives shape id 2. Types 1 to 6 follow Battery, Cpu, Memory, Melee, Shot and
		// Defence.
		_pickup_shape(-1,false);
		_pickup_shape(1,_filterCondition.PartsSize1);
		_pickup_shape(3,_filterCondition.PartsSize2);
		_pickup_shape(2,_filterCondition.PartsSize3);
		_pickup_shape(4,_filterCondition.PartsSize4);
		
		_pickup_type(0,false);
		_pickup_type(1,_filterCondition.Battery);
		_pickup_type(2,_filterCondition.Cpu);
		_pickup_type(3,_filterCondition.Memory);
		_pickup_type(4,_filterCondition.Melee);
		_pickup_type(5,_filterCondition.Shot);
		_pickup_type(6,_filterCondition.Defence);
	}
	// DictionaryをSortControlの変数へ配置
	public void _pickup_shape_type( Dictionary<string,bool> dict ) {
		// Same reset-then-set sequence, driven by dialog keys; here shape02 maps to shape id 2 and
		// shape03 to id 3. All ten keys must be present, because the Dictionary indexer throws
		// KeyNotFoundException for a missing key.
		_pickup_shape(-1,false);
		_pickup_shape(1,dict["shape01"]);
		_pickup_shape(2,dict["shape02"]);
		_pickup_shape(3,dict["shape03"]);
		_pickup_shape(4,dict["shape04"]);

		_pickup_type(0,false);
		_pickup_type(1,dict["type01"]);
		_pickup_type(2,dict["type02"]);
		_pickup_type(3,dict["type03"]);
		_pickup_type(4,dict["type04"]);
		_pickup_type(5,dict["type05"]);
		_pickup_type(6,dict["type06"]);
	}

	public void _pickup_exec()
	{	//ピックアップされたパーツのインデックスを作成，保管する。
		pickupIndexList.Clear();
		// Index i refers to l_PartsList of the global game data. A part is kept only if it passes
		// the shape, type, equip, equippability and generation checks in turn.
		for(int i = 0;i<GlobalGameData.gData.m_gmdata.l_PartsList.Count;i++) {
			SO_PartsBaseParam tempPartsData = GlobalGameData.gData.m_gmdata.l_PartsList[i];
			// Shapes and types are rejected only when the value is listed and flagged hidden;
			// values absent from the lists pass.
			if (!CheckShapeFilter(tempPartsData.shape_id)) continue;
			if (!CheckPartsTypeFilter(tempPartsData.i_type)) continue;
			
			//装備確認
			if(!_filterCondition.PartsEquipped && tempPartsData.i_usedID>0
				&& GlobalGameData.i_PuzzleSelectDollID != tempPartsData.i_usedID) 
				continue;

			// With PartsEquipped off, parts in use by a doll other than i_PuzzleSelectDollID were
			// skipped just before this; parts on the selected doll, or with i_usedID 0, remain.
			MasterDataModel.MstParts tempMasterParts = ModelManager.MasterDataModel.GetParts(tempPartsData.i_masterID);		//ユーザーパーツからマスタパーツ取る
			// With PartsCantEquip off, parts whose master-data limits fail
			// PartsAssembly.CheckParts are dropped.
			if (!_filterCondition.PartsCantEquip) 
			{
				if(!PartsAssembly.CheckParts(tempMasterParts.doll_limit,tempMasterParts.doll_id_limit,tempMasterParts.rarity_limit,tempMasterParts.attribute_limit))
						continue;
			}
			
			//Gen1 or Gen2
			if(_filterCondition.PartsGen1 == false && _filterCondition.PartsGen2 == true && tempMasterParts.connector_id == 0) continue;
			// The generation filter narrows only when exactly one flag is set: Gen2 alone keeps
			// connector_id other than 0, and Gen1 alone keeps connector_id 0. With both on or both
			// off, every part is kept.
			if(_filterCondition.PartsGen2 == false && _filterCondition.PartsGen1 == true && tempMasterParts.connector_id != 0) continue;
			
			pickupIndexList.Add(i);
		}
	}

	private bool CheckShapeFilter( int _partsShapeID )
	{
		for( int i=0; i<m_shapeIsDispList.Count; i++ )
		{
			if( !m_shapeIsDispList[i] && _partsShapeID == m_typeShapeList[i] )
				return false;
		}
		return true;
	}

	private bool CheckPartsTypeFilter( int _partsType )
	{
		for( int i=0; i<m_typeIsDispList.Count; i++ )
		{
			if( !m_typeIsDispList[i] && _partsType == m_typeDetailList[i] )
			{
				return false;
			}
		}
		return true;
	}

	public int __getNumParts() {
		return pickupIndexList.Count;
	}
//ピックアップリストを反映する。
	public SO_PartsBaseParam __getParts(int idx) {
		// idx is a position in the pick-up list, not a part index. With pickupIndexList [4, 0, 7],
		// idx 1 reads sort_PartsList[0].
		return this.sort_PartsList[pickupIndexList[idx]];
	}
	public partsSortListInfo __getNodeCtrl(int idx) {
		// Same indirection as __getParts, returning the sort info of the idx-th picked part.
		return pzPartsSortInfo[pickupIndexList[idx]];
		
	}
//partsIDよりnCtrlのindexを探す。
	public partsSortListInfo __searchNodeCtrl(int partsID) {
		// Linear scan by part id over all entries, picked or not; returns null when no entry has
		// that id.
		for( int i=0; i<pzPartsSortInfo.Count; i++ )
		{
			if(pzPartsSortInfo[i].npartsID == partsID) {
				return pzPartsSortInfo[i];
			}
		}
		return null;
	}
//partsID よりピックアップIndexを探す。
	public int __searchNodeIndex(int partsID) {
		// Returns the position within the current pick-up list, so a part that was filtered out
		// logs a message and yields -1.
		for( int i=0; i<pickupIndexList.Count; i++ )
		{
			if(partsID == __getParts(i).id) {
				return i;
			}
		}
		Debug.Log("IndexError partsID:" +partsID);
		return -1;
	}

	public void setNodeCreateState( int partsID, int idx, bool bset ) {
		// Marks the part's sort info as created and grays it, or turns it white when the flag is
		// cleared.
		__searchNodeCtrl(partsID).isCreated = bset;
		if(__searchNodeCtrl(partsID).isCreated) {
			__searchNodeCtrl(partsID).nColor = Color.gray;
		} else {
			__searchNodeCtrl(partsID).nColor = Color.white;
		}
	}

	//テンプレート分解で利用
	public int searchPartsIndex( int partsID ) {
		// Index in sort_PartsList itself, ignoring filters and pick-up order; -1 when the id is
		// absent.
		int idx = this.sort_PartsList.FindIndex(x => x.id == partsID);
		return idx;
	}

	//partsSortListに暗黙の値が入っているので再設定対応。
	public void _func_Sort( int sortID ) {
		// Reorders pickupIndexList in place through the base-class sorter, using the given sort
		// id.
		_functionPartsSortParam( ref pickupIndexList, sortID );
	}
	public void _func_Sort() {
		// Saves the current sort type globally before sorting; Awake reads it back from there.
		GlobalGameData.SortType = _sortType;
		_functionPartsSortParam( ref pickupIndexList, _sortType );
	}

	public void OnclickButton_PickupByType( string typeStr, bool isSet )
	{
	}
}
