/*
 * A static store for data that outlives a single screen. gData starts as an empty SV_GameData
 * holding a fresh SO_GamePlayData, and Initialize only fills in what is null. ConvertUserDataModel
 * rebuilds the doll and parts lists from ModelManager.UserDataModel, taking board layouts, bonus
 * areas and connector IDs from the master data, and the lookups below then search those lists.
 * During assembly, edits are written both to the list entries and to the user model.
 * reInitUserDataModelParts restores the equip state that was saved when the parts list was built.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 画面をまたいで使うゲームデータ
/// ユーザーデータモデル（サーバから取得した所持ドール・所持パーツ）から作ったドールとパーツのリスト、選択中のドール、
/// 組み立て画面の設定を持つ
/// </summary>
public static class GlobalGameData
{
	/// <summary>
	/// ゲームデータ本体（ドールとパーツのリストなど）
	/// </summary>
	public static SV_GameData gData = newGameData();

	//----------------------------
	//	画面をまたぐ選択状態
	//----------------------------
	public static int i_dollListID;				// 表示しているドールリストの種類
	public static int i_PuzzleSelectPage;		// 表示しているドールリストのページ番号（組み立て画面では-1）
	/// <summary>
	/// setPzNowSelectDoll writes this field and gData.m_gmdata.i_PzSelectDoll together, while
	/// getPzNowSelectDoll reads only this field.
	/// </summary>
	public static int i_PuzzleSelectDollID;		// 組み立て中のユーザードールID
	public static int i_developID;				// 開発画面の選択
	public static int i_DebugGachaID;			// デバッグ用ガチャID
	public static int i_nowSelChapter;			// 選択中の章
	public static int i_nowSelSection;			// 選択中の節
	public static int i_nowSelStory;			// 選択中のゲームモード

	/// <summary>
	/// Starts at Name. The property only wraps the field, so any value passed in is kept as is.
	/// </summary>
	private static Defs.NodeListSortType m_SortType = Defs.NodeListSortType.Name;
	/// <summary>
	/// 組み立て画面のパーツ一覧の並び順
	/// </summary>
	public static Defs.NodeListSortType SortType
	{
		get { return m_SortType; }
		set { m_SortType = value; }
	}

	/// <summary>
	/// おまかせ配置の方針（名前はダイアログのボタンのオブジェクト名と同じ）
	/// </summary>
	public enum NodeListAutoType : int
	{
		None	= 0,
		Melee	= 1,	// 格闘重視
		Shot	= 2,	// 射撃重視
		Defence	= 3,	// 防御重視
	}

	/// <summary>
	/// Starts at Melee, not None.
	/// </summary>
	private static NodeListAutoType m_AutoType = NodeListAutoType.Melee;
	public static NodeListAutoType AutoType
	{
		get { return m_AutoType; }
		set { m_AutoType = value; }
	}

	/// <summary>
	/// Used both by the field initialiser and by Initialize when loading gives nothing.
	/// </summary>
	private static SV_GameData newGameData()
	{
		SV_GameData data = new SV_GameData();
		data.m_gmdata = ScriptableObject.CreateInstance<SO_GamePlayData>();
		return data;
	}

	/// <summary>
	/// ゲームデータが無ければ用意する（あるものはそのまま）
	/// </summary>
	public static void Initialize()
	{
		// The field initialiser already sets gData, so this load only runs after something has set
		// gData to null.
		if (gData == null) {
			gData = GameDataManager.Load();
		}
		// If the load also gives null, a fresh empty data set takes its place.
		if (gData == null) {
			gData = newGameData();
		}
		// Also covers loaded data whose gameplay part is missing.
		if (gData.m_gmdata == null) {
			gData.m_gmdata = ScriptableObject.CreateInstance<SO_GamePlayData>();
		}
	}

	//----------------------------
	//	ユーザーデータモデルからの変換
	//----------------------------
	/// <summary>
	/// ユーザーデータモデルの所持ドールと所持パーツからリストを作り直す
	/// </summary>
	public static void ConvertUserDataModel()
	{
		// Dolls are rebuilt first, then parts. Both lists are cleared, so old entries held
		// elsewhere no longer appear in the lists.
		ConvertDollData();
		ConverPartsParam();
	}

	/// <summary>
	/// 所持ドールのリストを作り直す。盤面のレイアウトとエリアボーナスはマスタのボードから取る
	/// </summary>
	public static void ConvertDollData()
	{
		Initialize();
		List<SO_DollBoardParams> list = gData.m_gmdata.l_DollList;
		// The list is cleared before the null check, so a user model with no doll array leaves an
		// empty list rather than the old one.
		list.Clear();

		UserDataModel.DollParam[] dolls = ModelManager.UserDataModel.doll_params;
		if (dolls == null) {
			return;
		}
		// Each user doll becomes a new ScriptableObject instance.
		foreach (UserDataModel.DollParam param in dolls) {
			list.Add(makeDollParam(param));
		}
	}

	private static SO_DollBoardParams makeDollParam(UserDataModel.DollParam param)
	{
		SO_DollBoardParams doll = ScriptableObject.CreateInstance<SO_DollBoardParams>();
		// With no master entry, the prefab, description, board ID, layout and bonus list keep the
		// new instance's starting values.
		MasterDataModel.MstDoll master = ModelManager.MasterDataModel.GetDoll(param.doll_id);

		doll.i_id = param.id;
		doll.i_MasterId = param.doll_id;
		// The type ID is filled with the master doll ID, the same value as i_MasterId.
		doll.i_dollTypeID = param.doll_id;
		// Falls back to name when basic_name is null or empty.
		doll.s_dollName = string.IsNullOrEmpty(param.basic_name) ? param.name : param.basic_name;
		doll.i_Rarelity = param.rarity;
		doll.i_Type = param.type;
		doll.total = param.total;
		doll.i_Hp = param.hp;
		// The user model gives one HP number, so current and maximum HP start equal.
		doll.i_HpMax = param.hp;
		doll.ability = param.ability;
		doll.melee = param.melee;
		doll.shot = param.shot;
		doll.speed = param.speed;
		doll.defence = param.defence;
		doll.max_melee = param.max_melee;
		doll.max_shot = param.max_shot;
		doll.max_speed = param.max_speed;
		doll.max_defence = param.max_defence;

		doll.esp_id = param.esp_id;
		doll.esp_name = param.esp_name;
		doll.esp_description = param.esp_description;
		doll.i_Psycho = param.esp_id;
		doll.ability_01_id = param.ability_01_id;
		doll.ability_01_name = param.ability_01_name;
		doll.ability_01_description = param.ability_01_description;
		doll.ability_02_id = param.ability_02_id;
		doll.ability_02_name = param.ability_02_name;
		doll.ability_02_description = param.ability_02_description;
		doll.ability_03_id = param.ability_03_id;
		doll.ability_03_name = param.ability_03_name;
		doll.ability_03_description = param.ability_03_description;

		doll.shot_type_01 = param.shot_type_01;
		doll.shot_01_name = param.shot_01_name;
		doll.shot_type_01_child = param.shot_type_01_child;
		doll.shot_type_02 = param.shot_type_02;
		doll.shot_02_name = param.shot_02_name;
		doll.shot_type_02_child = param.shot_type_02_child;
		doll.shot_type_03 = param.shot_type_03;
		doll.shot_03_name = param.shot_03_name;
		doll.shot_type_03_child = param.shot_type_03_child;
		doll.melee_type_01 = param.melee_type_01;
		doll.melee_01_name = param.melee_01_name;
		doll.melee_type_01_child = param.melee_type_01_child;
		doll.melee_type_02 = param.melee_type_02;
		doll.melee_02_name = param.melee_02_name;
		doll.melee_type_02_child = param.melee_type_02_child;
		doll.melee_type_03 = param.melee_type_03;
		doll.melee_03_name = param.melee_03_name;
		doll.melee_type_03_child = param.melee_type_03_child;
		doll.defence_name = param.defence_name;
		doll.defence_type_01 = param.defence_type_01;
		doll.defence_type_02 = param.defence_type_02;
		doll.defence_type_03 = param.defence_type_03;
		doll.defence_type_01_child = param.defence_type_01_child;
		doll.evasion_name = param.evasion_name;
		doll.evasion_type_01 = param.evasion_type_01;
		doll.evasion_type_02 = param.evasion_type_02;
		doll.evasion_type_03 = param.evasion_type_03;
		doll.evasion_type_01_child = param.evasion_type_01_child;
		doll.evasion_type_02_child = param.evasion_type_02_child;

		doll.limit_over_count = param.limit_over_count;
		doll.limit_over_gauge = param.limit_over_gauge;
		doll.i_lock = param.lock_flag;
		doll.i_assistant_flag = param.assistant_flag;

		if (master != null) {
			doll.s_prefabName = master.doll_prefab;
			doll.s_description = master.description;
			doll.board_id = master.board_id;

			MasterDataModel.MstBoard board = ModelManager.MasterDataModel.GetBoard(master.board_id);
			if (board != null) {
				List<string> layout = GlobalUtility.ConvStringToMBLayout(board.board_shape);
				// An empty board_shape gives an empty list, and the doll then keeps its starting
				// layout.
				if (layout.Count > 0) {
					doll.MBLayout = layout;
				}
				// The bonus list is only cleared when the board is found.
				doll.MBBonusList.Clear();
				foreach (bonusAreaOnBoardInfo bonus in GlobalUtility.ConvStringToBonusArea(board.bonus_area)) {
					bonusAreaOnBoardInfo value;
					// Master bonus cells use 25-cell indexes and the board uses 49. For example, 6
					// gives (1+1)*7 + (1+1) = 16. An index outside 0..24 becomes -1 and is still
					// added.
					value.layoutID = GlobalUtility.ConvBoardIndex25to49(bonus.layoutID);
					value.typeID = bonus.typeID;
					doll.MBBonusList.Add(value);
				}
			}
		}
		return doll;
	}

	/// <summary>
	/// 所持パーツのリストを作り直す。元の装備状態は i_orgUsedID / i_orgEquip_flag に残す（reInitUserDataModelParts で戻す）
	/// </summary>
	public static void ConverPartsParam()
	{
		Initialize();
		List<SO_PartsBaseParam> list = gData.m_gmdata.l_PartsList;
		// Same clear-then-rebuild rule as ConvertDollData, so a missing parts array leaves an
		// empty list.
		list.Clear();

		UserDataModel.PartsParam[] parts = ModelManager.UserDataModel.parts_params;
		if (parts == null) {
			return;
		}
		foreach (UserDataModel.PartsParam param in parts) {
			list.Add(makePartsParam(param));
		}
	}

	private static SO_PartsBaseParam makePartsParam(UserDataModel.PartsParam param)
	{
		SO_PartsBaseParam so = ScriptableObject.CreateInstance<SO_PartsBaseParam>();
		MasterDataModel.MstParts master = ModelManager.MasterDataModel.GetParts(param.parts_id);

		so.id = param.id;
		so.i_masterID = param.parts_id;
		so.s_PartsName = param.name;
		so.eventIconName = param.event_icon;
		so.i_type = param.type;
		so.i_Rare = param.rarity;
		so.shape_id = param.shape_type;
		so.i_nowLevel = param.level;
		so.i_maxLevel = param.max_level;
		so.i_exp = param.exp;
		so.total = param.total;
		so.i_Hp = param.hp;
		so.i_maxHp = param.max_hp;
		so.ability = param.ability;
		so.melee = param.melee;
		so.shot = param.shot;
		so.speed = param.speed;
		so.defence = param.defence;
		so.max_ability = param.max_ability;
		so.max_melee = param.max_melee;
		so.max_shot = param.max_shot;
		so.max_speed = param.max_speed;
		so.max_defence = param.max_defence;
		so.mod_id = param.mod_id;
		so.mod_type = param.mod_type;
		so.mod_name = param.mod_name;
		so.mod_description = param.mod_description;
		// Both flags are true only for exactly 1; any other value counts as off.
		so.lockStatus = (param.lock_flag == 1);
		so.newStatus = (param.new_flag == 1);
		so.i_usedID = param.used_id;
		// The used ID and equip flag at build time are copied here so that
		// reInitUserDataModelParts can put them back.
		so.i_orgUsedID = param.used_id;
		so.i_orgEquip_flag = param.equip_flag;
		// Without a master entry, the connector ID keeps the instance's starting value.
		if (master != null) {
			so.i_ConnectID = master.connector_id;
		}

		// Every case of getShapeLayout returns five rows, so indexing 0..4 holds for any shape
		// type.
		string[] layout = getShapeLayout(param.shape_type);
		so.layout00 = layout[0];
		so.layout01 = layout[1];
		so.layout02 = layout[2];
		so.layout03 = layout[3];
		so.layout04 = layout[4];
		return so;
	}

	/// <summary>
	/// 形状の５×５レイアウト（中心が配置するマス）
	/// S:中心 M縦:中心と上 M横:中心と右 L:中心と左・上・左上
	/// </summary>
	private static string[] getShapeLayout(int shape_type)
	{
		// Each row has five characters, with '1' marking a covered cell; row 2, column 2 is the
		// centre that every shape covers. An unknown shape type gets the single-cell layout.
		switch (shape_type) {
			case 2: return new string[] { "00000", "00100", "00100", "00000", "00000" };
			case 3: return new string[] { "00000", "00000", "00110", "00000", "00000" };
			case 4: return new string[] { "00000", "01100", "01100", "00000", "00000" };
			default: return new string[] { "00000", "00000", "00100", "00000", "00000" };
		}
	}

	//----------------------------
	//	ドール
	//----------------------------
	/// <summary>
	/// 選択中のドールをユーザードールIDで設定する
	/// </summary>
	public static void setNowSelectDollID(int dollID)
	{
		Initialize();
		// Calls Initialize first, so this works even before any list is built.
		gData.m_gmdata.i_NowSelectDall = dollID;
	}

	/// <summary>
	/// 選択中のドール（リストに無ければnull）
	/// </summary>
	public static SO_DollBoardParams getNowSelectDoll()
	{
		// Unlike the setters, this skips Initialize, so gData and its gameplay data must already
		// exist.
		return SearchBaseDollParam(gData.m_gmdata.i_NowSelectDall);
	}

	/// <summary>
	/// 組み立て中のドールを設定する（組み立て画面はユーザードールIDを渡す）
	/// </summary>
	public static void setPzNowSelectDoll(int dollID)
	{
		Initialize();
		i_PuzzleSelectDollID = dollID;
		gData.m_gmdata.i_PzSelectDoll = dollID;
	}

	public static int getPzNowSelectDoll()
	{
		return i_PuzzleSelectDollID;
	}

	public static int GetBaseDollNum()
	{
		return gData.m_gmdata.l_DollList.Count;
	}

	/// <summary>
	/// リストのindex番目のドール（範囲外はnull）
	/// </summary>
	public static SO_DollBoardParams GetBaseDollParam(int index)
	{
		List<SO_DollBoardParams> list = gData.m_gmdata.l_DollList;
		if (index < 0 || index >= list.Count) {
			return null;
		}
		return list[index];
	}

	/// <summary>
	/// ユーザードールIDでドールを探す（無ければnull）
	/// </summary>
	public static SO_DollBoardParams SearchBaseDollParam(int dollID)
	{
		// A linear search; with duplicate IDs the first entry wins.
		foreach (SO_DollBoardParams doll in gData.m_gmdata.l_DollList) {
			if (doll.i_id == dollID) {
				return doll;
			}
		}
		return null;
	}

	/// <summary>
	/// チームのindex番目の走者のドールリストのインデックス。そのチームが無ければindexをそのまま返す
	/// </summary>
	public static int GetDollListIndex_ForTeamID(int teamID, int index)
	{
		// The first team with that ID and a valid slot answers. With no match, for example an
		// unknown team or index 5 in a three-runner team, 5 comes back unchanged.
		foreach (raceTeamInfo team in gData.m_gmdata.l_teamList) {
			if (team.i_teamID == teamID && index >= 0 && index < team.l_runnersID.Count) {
				return team.l_runnersID[index];
			}
		}
		return index;
	}

	/// <summary>
	/// チームのindex番目の走者を設定する（-1で外す）
	/// </summary>
	public static void SetTeamRunnersID(int teamID, int index, int dollListIndex)
	{
		// Unlike the getter, this does not stop at the first match, so every team with that ID has
		// the slot written. An out-of-range index is ignored without notice.
		foreach (raceTeamInfo team in gData.m_gmdata.l_teamList) {
			if (team.i_teamID == teamID && index >= 0 && index < team.l_runnersID.Count) {
				team.l_runnersID[index] = dollListIndex;
			}
		}
	}

	/// <summary>
	/// 修理の終わったドールの体力とスタミナを最大に戻す
	/// </summary>
	public static void RepairDollParam(int dollID)
	{
		SO_DollBoardParams doll = SearchBaseDollParam(dollID);
		if (doll == null) {
			return;
		}
		// makeDollParam does not set i_StaminaMax, so stamina is refilled to whatever that field
		// already holds.
		doll.i_Hp = doll.i_HpMax;
		doll.i_Stamina = doll.i_StaminaMax;
		doll.i_repair_flag = 0;
	}

	/// <summary>
	/// 組み立て後のドールの能力値（キー：HP, Ability, Speed, Shot, Attack, Defence, Total）を
	/// 選択中のドールとユーザーデータモデルに書き込む
	/// </summary>
	public static void setUserDataModelDoll(Dictionary<string, float> param)
	{
		SO_DollBoardParams doll = getNowSelectDoll();
		if (doll == null) {
			return;
		}
		// The user model entry is only looked up when its doll array exists; otherwise only the
		// list entry changes.
		UserDataModel.DollParam user = null;
		if (ModelManager.UserDataModel.doll_params != null) {
			user = ModelManager.UserDataModel.GetDollByUserDollId(doll.i_id);
		}
		float value;
		// Missing keys leave that stat as it was, so a partial dictionary updates only the stats
		// it names. Casting to int truncates, so 123.9 becomes 123.
		if (param.TryGetValue("HP", out value)) {
			// HP sets current and maximum together, the same way makeDollParam fills them.
			doll.i_Hp = doll.i_HpMax = (int)value;
			if (user != null) user.hp = (int)value;
		}
		if (param.TryGetValue("Ability", out value)) {
			doll.ability = (int)value;
			if (user != null) user.ability = (int)value;
		}
		if (param.TryGetValue("Speed", out value)) {
			doll.speed = (int)value;
			if (user != null) user.speed = (int)value;
		}
		if (param.TryGetValue("Shot", out value)) {
			doll.shot = (int)value;
			if (user != null) user.shot = (int)value;
		}
		// The "Attack" key feeds melee.
		if (param.TryGetValue("Attack", out value)) {
			doll.melee = (int)value;
			if (user != null) user.melee = (int)value;
		}
		if (param.TryGetValue("Defence", out value)) {
			doll.defence = (int)value;
			if (user != null) user.defence = (int)value;
		}
		if (param.TryGetValue("Total", out value)) {
			doll.total = (int)value;
			if (user != null) user.total = (int)value;
		}
	}

	/// <summary>
	/// ドールの総合力
	/// </summary>
	public static int GetDollTotalParam(SO_DollBoardParams doll)
	{
		return doll.total;
	}

	/// <summary>
	/// 超能力（ESP）の名前
	/// </summary>
	public static string GetPsychoName(int espID)
	{
		MasterDataModel.MstEsp esp = ModelManager.MasterDataModel.GetEsp(espID);
		// An unknown ESP ID gives an empty string, not null.
		return (esp != null) ? esp.name : string.Empty;
	}

	/// <summary>
	/// 超能力（ESP）の効果
	/// </summary>
	public static string GetPsychoAbout(int espID)
	{
		MasterDataModel.MstEsp esp = ModelManager.MasterDataModel.GetEsp(espID);
		return (esp != null) ? esp.description : string.Empty;
	}

	//----------------------------
	//	パーツ
	//----------------------------
	public static int GetBasePartsNum()
	{
		return gData.m_gmdata.l_PartsList.Count;
	}

	/// <summary>
	/// リストのindex番目のパーツ（範囲外はnull）
	/// </summary>
	public static SO_PartsBaseParam GetBasePartsParam(int index)
	{
		List<SO_PartsBaseParam> list = gData.m_gmdata.l_PartsList;
		if (index < 0 || index >= list.Count) {
			return null;
		}
		return list[index];
	}

	/// <summary>
	/// ユーザーパーツIDでパーツを探す（無ければnull）
	/// </summary>
	public static SO_PartsBaseParam SearchNowListParts(int partsID)
	{
		foreach (SO_PartsBaseParam parts in gData.m_gmdata.l_PartsList) {
			if (parts.id == partsID) {
				return parts;
			}
		}
		return null;
	}

	/// <summary>
	/// コンボやエリアボーナスを反映した能力値をリストのパーツに書き込む
	/// </summary>
	public static void set_soPartsDataUpdate(SO_PartsBaseParam param)
	{
		SO_PartsBaseParam parts = SearchNowListParts(param.id);
		// Returns when the passed object is itself the list entry, since there is nothing to copy.
		// Only the seven current stats are copied; maximums, level and flags are not.
		if (parts == null || parts == param) {
			return;
		}
		parts.i_Hp = param.i_Hp;
		parts.ability = param.ability;
		parts.melee = param.melee;
		parts.shot = param.shot;
		parts.speed = param.speed;
		parts.defence = param.defence;
		parts.total = param.total;
	}

	/// <summary>
	/// パーツの装備先をユーザーデータモデルに書き込む
	/// </summary>
	public static void setUserDataModelParts(SO_PartsBaseParam param)
	{
		UserDataModel.PartsParam user = getUserParts(param.id);
		if (user == null) {
			return;
		}
		user.used_id = param.i_usedID;
		// Any positive used ID counts as equipped; 0 or below clears the flag.
		user.equip_flag = (param.i_usedID > 0) ? 1 : 0;
	}

	/// <summary>
	/// パーツの装備をユーザーデータモデルから外す
	/// </summary>
	public static void clearUserDataModelParts(SO_PartsBaseParam param)
	{
		UserDataModel.PartsParam user = getUserParts(param.id);
		if (user == null) {
			return;
		}
		user.used_id = 0;
		user.equip_flag = 0;
	}

	/// <summary>
	/// 保存せずに組み立てをやめたとき、パーツの装備状態をリストを作ったときのものに戻す
	/// </summary>
	public static void reInitUserDataModelParts()
	{
		// Runs over every part in the list, not just the selected doll's. Only the used ID is
		// restored on list entries, so stats written by set_soPartsDataUpdate stay.
		foreach (SO_PartsBaseParam parts in gData.m_gmdata.l_PartsList) {
			parts.i_usedID = parts.i_orgUsedID;
			UserDataModel.PartsParam user = getUserParts(parts.id);
			if (user != null) {
				user.used_id = parts.i_orgUsedID;
				user.equip_flag = parts.i_orgEquip_flag;
			}
		}
	}

	private static UserDataModel.PartsParam getUserParts(int partsID)
	{
		// Returns null before GetPartsByUserPartsId is called when the user model has no parts
		// array.
		if (ModelManager.UserDataModel.parts_params == null) {
			return null;
		}
		return ModelManager.UserDataModel.GetPartsByUserPartsId(partsID);
	}

	/// <summary>
	/// パーツ種別の名前
	/// </summary>
	public static string GetPartsTypeName(int partsType)
	{
		// Uses the same 1..6 numbering as the part colours and icons in GlobalUtility; any other
		// value gives an empty name.
		switch (partsType) {
			case 1: return "電池";
			case 2: return "CPU";
			case 3: return "メモリ";
			case 4: return "格闘MOD";
			case 5: return "射撃MOD";
			case 6: return "防御MOD";
			default: return string.Empty;
		}
	}

	/// <summary>
	/// ボードに置くパーツのプレハブ（Resources）のパス。接続パーツ（コネクタIDあり）は別のプレハブ
	/// </summary>
	public static string GetPartsResourceName(int connectID)
	{
		// Any nonzero connector ID, including a negative one, selects the connector prefab.
		if (connectID != 0) {
			return "Prefabs/Puzzle/pzPartsConnect";
		}
		return "Prefabs/Puzzle/pzParts";
	}

	//----------------------------
	//	時間
	//----------------------------
	public static DateTime GetDateTimeNow()
	{
		// Reads the device's local clock.
		return DateTime.Now;
	}

	/// <summary>
	/// 終了時刻までの残り時間（"時:分:秒"、時は24で折り返さない。過ぎていれば"00:00:00"）
	/// </summary>
	public static string GetLeftTime(DateTime now, DateTime end)
	{
		TimeSpan left = end - now;
		// An end time in the past clamps to zero rather than showing a negative span.
		if (left < TimeSpan.Zero) {
			left = TimeSpan.Zero;
		}
		// Hours come from TotalHours, so 1 day 2 h 3 min 4 s gives "26:03:04". Minutes and seconds
		// are remainders with fractions dropped. D2 only pads, so 100 hours prints three digits.
		return string.Format("{0:D2}:{1:D2}:{2:D2}", (int)left.TotalHours, left.Minutes, left.Seconds);
	}
}
