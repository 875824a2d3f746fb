/*
 * Static helpers for the part assembly board. Cell indexes are converted between the full board
 * and the inner grid that master data uses, and master strings are parsed into layouts, bonus
 * areas and combo rates. Part stats are recomputed from the user part, the master level range, a
 * bonus level and a link rate. Combo rates live in a shared static table that starts at zero until
 * setComboOffset or setComboOffsetFromGameConfig fills it. Icon helpers turn shape and type into
 * sprite indexes, sizes and offsets, and the feature switches return fixed values.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

/// <summary>
/// パーツ組み立ての決まりごと（盤面のインデックス、レイアウト、エリアボーナス、コンボ、アイコン）と機能の切り替え
/// 盤面は７×７（49配列）で、外周１マスは使わない。サーバとマスタは内側の５×５（25配列）で持つ
/// </summary>
public static class GlobalUtility
{
	private const int BoardSize = 7;		// 盤面の一辺
	private const int InnerSize = 5;		// 盤面の使える部分（外周を除く）の一辺
	/// <summary>
	/// Bonus types 1..24 form six groups of four, one group per part type.
	/// </summary>
	private const int AreaBonusGroup = 4;	// エリアボーナスは４種ずつで１つのパーツ種別
	private const int PartsTypeMax = 6;		// パーツ種別（電池,CPU,メモリ,格闘MOD,射撃MOD,防御MOD）
	private const int ShapeMax = 4;			// 形状（S, M縦, M横, L）
	/// <summary>
	/// Part image sizes and offsets are whole or half multiples of this value.
	/// </summary>
	private const float CellSize = 64f;		// １マスの大きさ

	//----------------------------
	//	機能の切り替え
	//----------------------------
	/// <summary>パーツ一覧からドラッグしてボードに置く（一覧のスクロールも自前で行う）</summary>
	public static bool isDragChallenge() { return true; }
	/// <summary>おまかせ配置を使う</summary>
	public static bool isOmakase() { return true; }
	/// <summary>おまかせ配置でエリアボーナスを先に埋める</summary>
	public static bool isAreaBonusOmakase() { return true; }
	/// <summary>おまかせ配置のデバッグ（エリアボーナスだけを埋めてログを出す）</summary>
	public static bool isAreaBonusOmkDebug() { return false; }
	/// <summary>パーツを形状ごとの画像で表示する（オフならレイアウトのマス目で表示）</summary>
	public static bool isIconPartsSpecial() { return true; }
	/// <summary>他のドールが使っているパーツも置けるようにする</summary>
	public static bool isForcePartsSet() { return false; }
	/// <summary>パーツを持っている間ボードを傾ける</summary>
	public static bool isMovingMotherBoard() { return false; }
	/// <summary>発電施設まわりの色分け（旧仕様の電力チェック）を行う</summary>
	public static bool isCheckEcBoxInfo() { return false; }
	/// <summary>エリアボーナスを使う</summary>
	public static bool useBonusArea() { return true; }
	/// <summary>パワーアップ画面でドールの画像を表示する</summary>
	public static bool isDollPowerupDisp() { return true; }
	/// <summary>パワーアップをサーバに送る（オフなら演出のみ）</summary>
	public static bool isPowerupConnect() { return true; }

	//----------------------------
	//	盤面のインデックス
	//----------------------------
	/// <summary>
	/// 25配列（内側５×５）のインデックスを49配列（７×７）のインデックスにする。範囲外は-1
	/// 例：0 → 8、12 → 24、24 → 40
	/// </summary>
	public static int ConvBoardIndex25to49(int idx)
	{
		// Only inner indexes 0..24 are accepted.
		if (idx < 0 || idx >= InnerSize * InnerSize) {
			return -1;
		}
		// Row and column each shift by one to skip the border ring. For example, 12 is row 2,
		// column 2, which gives 3*7 + 3 = 24.
		return (idx / InnerSize + 1) * BoardSize + (idx % InnerSize + 1);
	}

	/// <summary>
	/// 49配列（７×７）のインデックスを25配列（内側５×５）のインデックスにする。外周と範囲外は-1
	/// </summary>
	public static int ConvBoardIndex49to25(int idx)
	{
		if (idx < 0 || idx >= BoardSize * BoardSize) {
			return -1;
		}
		// Subtracting one undoes the border, so border cells come out as -1 or 5 and are rejected
		// below. For example, 8 gives (0,0), so 0, while 7 gives x = -1, so -1.
		int y = idx / BoardSize - 1;
		int x = idx % BoardSize - 1;
		if (x < 0 || x >= InnerSize || y < 0 || y >= InnerSize) {
			return -1;
		}
		return y * InnerSize + x;
	}

	/// <summary>
	/// 25配列のインデックスを横(x)・縦(y)にする
	/// </summary>
	public static void convID2xyID(int id, ref int x, ref int y)
	{
		// There is no range check, so negative or large IDs give values outside 0..4.
		x = id % InnerSize;
		y = id / InnerSize;
	}

	//----------------------------
	//	文字列の変換
	//----------------------------
	/// <summary>
	/// マスタの board_shape（７文字の行をカンマで区切ったもの）を７行のレイアウトにする。空なら空のリスト
	/// </summary>
	public static List<string> ConvStringToMBLayout(string board_shape)
	{
		List<string> ret = new List<string>();
		if (string.IsNullOrEmpty(board_shape)) {
			return ret;
		}
		// Pieces are neither trimmed nor length-checked; each one becomes a row as is, including
		// an empty piece.
		ret.AddRange(board_shape.Split(','));
		return ret;
	}

	/// <summary>
	/// マスタの bonus_area（「マス:種別」の組を並べたもの。マスは25配列）をエリアボーナスのリストにする
	/// 例："6:13,18:2" → (6,13), (18,2)。空なら空のリスト
	/// </summary>
	public static List<bonusAreaOnBoardInfo> ConvStringToBonusArea(string bonus_area)
	{
		List<bonusAreaOnBoardInfo> ret = new List<bonusAreaOnBoardInfo>();
		if (string.IsNullOrEmpty(bonus_area)) {
			return ret;
		}

		// Only the numbers are read, so any separators work. Numbers pair up in order and an odd
		// last one is dropped, so "6:13,18" gives only (6,13).
		MatchCollection nums = Regex.Matches(bonus_area, "-?[0-9]+");
		for (int i = 0; i + 1 < nums.Count; i += 2) {
			bonusAreaOnBoardInfo info;
			// A digit run too long for int makes int.Parse throw.
			info.layoutID = int.Parse(nums[i].Value);
			info.typeID = int.Parse(nums[i + 1].Value);
			ret.Add(info);
		}
		return ret;
	}

	/// <summary>
	/// コンボの上昇率のテキスト（１行に「キー,値」）を辞書にする
	/// </summary>
	public static Dictionary<string, float> ConvStringToComboDict(string text)
	{
		Dictionary<string, float> ret = new Dictionary<string, float>();
		if (string.IsNullOrEmpty(text)) {
			return ret;
		}

		foreach (string line in text.Split('\n')) {
			// Lines are trimmed, so CR-LF text works. A line without exactly one comma, or whose
			// value is not a number, is skipped, and a repeated key keeps its last value.
			string[] kv = line.Trim().Split(',');
			float value;
			// The invariant culture makes "1.5" parse the same whatever the device locale.
			if (kv.Length == 2 && float.TryParse(kv[1], NumberStyles.Float, CultureInfo.InvariantCulture, out value)) {
				ret[kv[0]] = value;
			}
		}
		return ret;
	}

	//----------------------------
	//	エリアボーナス
	//----------------------------
	/// <summary>
	/// エリアボーナス種別から対象のパーツ種別（種別アイコンの番号、1始まり）を返す。種別でなければ-1
	/// 例：1〜4 → 1(電池)、13〜16 → 4(格闘MOD)
	/// </summary>
	public static int ConvBonusTypeIDtoIconIndexID(int typeID)
	{
		if (typeID < 1 || typeID > AreaBonusGroup * PartsTypeMax) {
			return -1;
		}
		// For example, 7 gives 6/4 + 1 = 2 (CPU).
		return (typeID - 1) / AreaBonusGroup + 1;
	}

	/// <summary>
	/// エリアボーナス種別から付与レベル（＋アイコンの番号、1始まり）を返す。種別でなければ-1
	/// グループの１つ目が2（+LV02）、４つ目が5（+LV05）。＋アイコンの1番目（番号1）は「配置無し」
	/// </summary>
	public static int ConvBonusPlusIDtoIconIndexID(int typeID)
	{
		if (typeID < 1 || typeID > AreaBonusGroup * PartsTypeMax) {
			return -1;
		}
		// The result cycles every four types: 1 gives 2, 4 gives 5 and 5 gives 2 again.
		return (typeID - 1) % AreaBonusGroup + 2;
	}

	/// <summary>
	/// マスの値（1:空き、2〜9:置かれたパーツ種別のコード）がエリアボーナスの対象パーツかどうか
	/// </summary>
	public static bool isAreaBonus(int layoutParam, int bonusType)
	{
		int partsType = ConvBonusTypeIDtoIconIndexID(bonusType);
		if (partsType == -1) {
			return false;
		}
		// Matches the cell code of the target part type, so bonus type 1 (battery) matches a cell
		// value of 4.
		return layoutParam == getLayoutPlaceCode(partsType);
	}

	/// <summary>
	/// パーツ種別をボードのマスに書く値にする（PuzzleMenu と同じ決まり）
	/// </summary>
	private static int getLayoutPlaceCode(int partsType)
	{
		// The codes are not in type order: battery writes 4 and CPU writes 2, and any other type
		// gives 3.
		switch (partsType) {
			case 1: return 4;
			case 2: return 2;
			case 3: return 6;
			case 4: return 7;
			case 5: return 8;
			case 6: return 9;
			default: return 3;
		}
	}

	/// <summary>
	/// エリアボーナスの付与レベルをパーツの能力値に反映する。-1ならボーナスを外す
	/// リンクの倍率は掛けない（ボード上のパーツには updateComboBonusParts で掛け直される）
	/// </summary>
	public static void updateAreaBonusParts(ref SO_PartsBaseParam param, int bonusType)
	{
		if (param == null) {
			return;
		}
		// No bonus means level 0, which leaves the user's current stats before the rate.
		int addLv = 0;
		if (bonusType != -1) {
			// Max with 0 turns the -1 of an invalid bonus type into level 0.
			addLv = Mathf.Max(0, ConvBonusPlusIDtoIconIndexID(bonusType));
		}
		// Uses a rate of 1, so a link multiplier applied earlier is replaced rather than kept.
		calcPartsParam(param, 1.0f, addLv);
	}

	/// <summary>
	/// リンクの倍率と付与レベルをパーツの能力値に反映する（倍率1、レベル0で元の値に戻る）
	/// </summary>
	public static void updateComboBonusParts(ref SO_PartsBaseParam param, float linkRate, int addLv)
	{
		if (param == null) {
			return;
		}
		calcPartsParam(param, linkRate, addLv);
	}

	/// <summary>
	/// ユーザーパーツの値（今のレベル）に、付与レベル分の成長（マスタのレベル1と最大レベルの差から１レベル分を出す）を足し、
	/// リンクの倍率を掛ける。端数は切り捨て。ユーザーパーツが見つからなければ何もしない
	/// 例：格闘 100、マスタ 80〜170（最大レベル10）、付与2、倍率1.1 → (100 + 90 / 9 * 2) * 1.1 = 132
	/// </summary>
	private static void calcPartsParam(SO_PartsBaseParam param, float linkRate, int addLv)
	{
		UserDataModel.PartsParam user = null;
		// Without the user model or a matching user part, param keeps its current values.
		if (ModelManager.Instance != null && ModelManager.UserDataModel != null && ModelManager.UserDataModel.parts_params != null) {
			user = ModelManager.UserDataModel.GetPartsByUserPartsId(param.id);
		}
		if (user == null) {
			return;
		}
		MasterDataModel.MstParts master = null;
		if (ModelManager.MasterDataModel != null) {
			master = ModelManager.MasterDataModel.GetParts(param.i_masterID);
		}
		float lvRate = 0f;
		// Growth per level needs at least two levels; with max_level 1 or no master, the bonus
		// level adds nothing.
		if (master != null && master.max_level > 1) {
			// The bonus level becomes a fraction of the full level 1 to max span; addLv 2 with
			// max_level 10 gives 2/9.
			lvRate = (float)addLv / (float)(master.max_level - 1);
		}

		float hp		= user.hp		+ (master != null ? (master.max_hp		- master.hp)		* lvRate : 0f);
		float ability	= user.ability	+ (master != null ? (master.max_ability	- master.ability)	* lvRate : 0f);
		float melee		= user.melee	+ (master != null ? (master.max_melee	- master.melee)		* lvRate : 0f);
		float shot		= user.shot		+ (master != null ? (master.max_shot	- master.shot)		* lvRate : 0f);
		float speed		= user.speed	+ (master != null ? (master.max_speed	- master.speed)		* lvRate : 0f);
		float defence	= user.defence	+ (master != null ? (master.max_defence	- master.defence)	* lvRate : 0f);
		// Total moves by the same amounts the six stats gained, so it stays in step without a
		// master total.
		float total		= user.total + (hp - user.hp) + (ability - user.ability) + (melee - user.melee)
						+ (shot - user.shot) + (speed - user.speed) + (defence - user.defence);

		// Each value is floored after the multiply, so growth fractions and the rate combine
		// before truncation.
		param.i_Hp		= Mathf.FloorToInt(hp * linkRate);
		param.ability	= Mathf.FloorToInt(ability * linkRate);
		param.melee		= Mathf.FloorToInt(melee * linkRate);
		param.shot		= Mathf.FloorToInt(shot * linkRate);
		param.speed		= Mathf.FloorToInt(speed * linkRate);
		param.defence	= Mathf.FloorToInt(defence * linkRate);
		// Total is floored on its own, so it can differ by a few points from the sum of the six
		// floored stats.
		param.total		= Mathf.FloorToInt(total * linkRate);
	}

	//----------------------------
	//	コンボ
	//----------------------------
	/// <summary>
	/// コンボごとの能力値の上昇率（%）
	/// 0〜11:デュアル 12〜17:トリプル 18:ローグレード 19:ハイグレード 20:スーパーグレード 21:ハイパーグレード
	/// 22:スモール 23:ミドル 24:ラージ
	/// </summary>
	public static float[] skillcombo_up_tbl = new float[25];

	/// <summary>
	/// コンボ種別ごとの skillcombo_up_tbl の範囲（ゲーム設定のIDの順）
	/// </summary>
	private static readonly Defs.GameConfigsId[] comboConfigIds = {
		Defs.GameConfigsId.DUAL_COMBO_RATE,
		Defs.GameConfigsId.TRIPLE_COMBO_RATE,
		Defs.GameConfigsId.LOW_GRADE_COMBO_RATE,
		Defs.GameConfigsId.HIGH_GRADE_COMBO_RATE,
		Defs.GameConfigsId.SUPER_GRADE_COMBO_RATE,
		Defs.GameConfigsId.HYPER_GRADE_COMBO_RATE,
		Defs.GameConfigsId.SMALL_COMBO_RATE,
		Defs.GameConfigsId.MIDDLE_COMBO_RATE,
		Defs.GameConfigsId.LARGE_COMBO_RATE,
	};
	/// <summary>
	/// Start slot and slot count for each combo kind, in comboConfigIds order. Together they cover
	/// slots 0..24 with no gap, so comboConfigIds, these two arrays and comboNames must keep the
	/// same length and order.
	/// </summary>
	private static readonly int[] comboTblStart	= { 0, 12, 18, 19, 20, 21, 22, 23, 24 };
	private static readonly int[] comboTblCount	= { 12, 6, 1, 1, 1, 1, 1, 1, 1 };

	/// <summary>
	/// Indexed by combo kind, in the same order as comboConfigIds.
	/// </summary>
	private static readonly string[] comboNames = {
		"デュアルコンボ",
		"トリプルコンボ",
		"ローグレードコンボ",
		"ハイグレードコンボ",
		"スーパーグレードコンボ",
		"ハイパーグレードコンボ",
		"スモールコンボ",
		"ミドルコンボ",
		"ラージコンボ",
	};

	private static void setComboValue(int comboKind, float value)
	{
		// Writes one rate into every slot of the kind; kind 1 (triple) fills slots 12..17.
		for (int i = 0; i < comboTblCount[comboKind]; i++) {
			skillcombo_up_tbl[comboTblStart[comboKind] + i] = value;
		}
	}

	private static int getComboKind(int comboID)
	{
		// Searches from the last start down, so the first start not above comboID picks the kind.
		// For example, 15 gives kind 1 and 20 gives kind 4.
		for (int i = comboTblStart.Length - 1; i >= 0; i--) {
			if (comboID >= comboTblStart[i]) {
				return i;
			}
		}
		// Only reached for a negative ID.
		return -1;
	}

	/// <summary>
	/// コンボの上昇率を設定する。キーはゲーム設定のID名（DUAL_COMBO_RATE など）か skillcombo_up_tbl の番号
	/// </summary>
	public static void setComboOffset(Dictionary<string, float> dict)
	{
		if (dict == null) {
			return;
		}
		foreach (KeyValuePair<string, float> kv in dict) {
			int idx;
			// A numeric key sets a single slot, and numbers outside 0..24 are ignored.
			if (int.TryParse(kv.Key, out idx)) {
				if (idx >= 0 && idx < skillcombo_up_tbl.Length) {
					skillcombo_up_tbl[idx] = kv.Value;
				}
				continue;
			}
			for (int i = 0; i < comboConfigIds.Length; i++) {
				// A name key must match the enum member name exactly and fills every slot of that
				// kind.
				if (comboConfigIds[i].ToString() == kv.Key) {
					setComboValue(i, kv.Value);
				}
			}
		}
	}

	/// <summary>
	/// コンボの上昇率をゲーム設定のマスタ（DUAL_COMBO_RATE〜LARGE_COMBO_RATE）から設定する。無い設定はそのまま
	/// </summary>
	public static void setComboOffsetFromGameConfig()
	{
		if (ModelManager.Instance == null || ModelManager.MasterDataModel == null) {
			return;
		}
		// A config missing from the master keeps the table's previous values, which start at 0.
		for (int i = 0; i < comboConfigIds.Length; i++) {
			MasterDataModel.MstGameConfigs config = ModelManager.MasterDataModel.GetGameConfig(comboConfigIds[i]);
			if (config != null) {
				setComboValue(i, config.config_value);
			}
		}
	}

	/// <summary>
	/// コンボIDの名前。範囲外は空文字
	/// </summary>
	public static string getSkillString(int id)
	{
		if (id < 0 || id >= skillcombo_up_tbl.Length) {
			return string.Empty;
		}
		// id is at least 0 here, so getComboKind does not return -1.
		return comboNames[getComboKind(id)];
	}

	//----------------------------
	//	アイコン
	//----------------------------
	/// <summary>
	/// 形状ID（1:S 2:M縦 3:M横 4:L）を形状アイコンの番号（0始まり）にする。範囲外は0
	/// </summary>
	public static int _getShapeIndex(int shapeID)
	{
		// An out-of-range shape shares index 0 with S.
		if (shapeID < 1 || shapeID > ShapeMax) {
			return 0;
		}
		return shapeID - 1;
	}

	private static int getTypeIndex(int partsType)
	{
		// Types outside 1..6 clamp to the nearest end: 0 counts as battery and 9 as defence MOD.
		return Mathf.Clamp(partsType, 1, PartsTypeMax) - 1;
	}

	/// <summary>
	/// 種別と形状からパーツ画像の番号（種別ごとに形状４つ、0〜23）を返す。例：種別2の形状3 → 6
	/// </summary>
	public static int _getPartsDetailType(int shapeID, int partsType)
	{
		// Four shapes per type, so type 2 with shape 3 gives 1*4 + 2 = 6.
		return getTypeIndex(partsType) * ShapeMax + _getShapeIndex(shapeID);
	}

	/// <summary>
	/// 接続パーツ（第２世代）の画像の番号。[0]が本体、[1]がレアリティの枠
	/// 画像は24番から形状ごとに９つ（本体:コア,(空き),防御,射撃,格闘、レア1〜4）。Lの本体はコアだけ
	/// </summary>
	public static List<int> _getParts2DetailType(int shapeID, int partsType, int rare)
	{
		// Connector images come after the 24 plain ones, nine per shape, so shape 2 starts at 24 +
		// 9 = 33.
		int top = ShapeMax * PartsTypeMax + _getShapeIndex(shapeID) * 9;
		int body = 0;
		// The L shape uses the core body whatever the part type.
		if (shapeID != 4) {
			switch (partsType) {
				case 4: body = 4; break;	// 格闘
				case 5: body = 3; break;	// 射撃
				case 6: body = 2; break;	// 防御
				default: body = 0; break;	// コア
			}
		}
		List<int> ret = new List<int>();
		ret.Add(top + body);
		// Rarity clamps to 1..4, so the frame is one of the last four of the nine images. Rarity 3
		// with shape 1 gives 24 + 4 + 3 = 31.
		ret.Add(top + 4 + Mathf.Clamp(rare, 1, 4));
		return ret;
	}

	/// <summary>
	/// パーツ一覧のアイコンの番号（一覧のアイコンは種別と形状の24種なので、接続パーツも同じ番号）
	/// </summary>
	public static int _getParts2DetailListType(int shapeID, int partsType, int rare)
	{
		// rare is not used, so connector parts share the plain list icons.
		return _getPartsDetailType(shapeID, partsType);
	}

	/// <summary>
	/// パーツ画像の大きさ（S:１マス、M縦:１×２、M横:２×１、L:２×２）
	/// </summary>
	public static Vector2 _getPartsRectSize(int shapeID, int partsType)
	{
		// partsType does not change the size, and an unknown shape gets one cell.
		switch (shapeID) {
			case 2: return new Vector2(CellSize, CellSize * 2);
			case 3: return new Vector2(CellSize * 2, CellSize);
			case 4: return new Vector2(CellSize * 2, CellSize * 2);
			default: return new Vector2(CellSize, CellSize);
		}
	}

	/// <summary>
	/// パーツ画像の中心マスからのずれ（_getPartsDetailType の番号ごと）
	/// M縦は上のマス、M横は右のマス、Lは左上の３マスに広がる
	/// </summary>
	public static Vector3[] v_PartsLayoutOffset = makePartsLayoutOffset();

	private static Vector3[] makePartsLayoutOffset()
	{
		// A half-cell shift moves the image centre between the centre cell and the extra cells; M
		// horizontal moves 32 to the right.
		Vector3[] shapeOffset = {
			new Vector3(0f, 0f, 0f),
			new Vector3(0f, CellSize * 0.5f, 0f),
			new Vector3(CellSize * 0.5f, 0f, 0f),
			new Vector3(-CellSize * 0.5f, CellSize * 0.5f, 0f),
		};
		Vector3[] ret = new Vector3[ShapeMax * PartsTypeMax];
		for (int i = 0; i < ret.Length; i++) {
			// The same four offsets repeat for each of the six types, in the index order of
			// _getPartsDetailType.
			ret[i] = shapeOffset[i % ShapeMax];
		}
		return ret;
	}

	/// <summary>
	/// パーツのレイアウトの上４行の左４マスを、１行４文字＋改行で並べた文字列（20文字）
	/// </summary>
	public static string getPartsTypeString(SO_PartsBaseParam param)
	{
		string[] rows = { param.layout00, param.layout01, param.layout02, param.layout03 };
		string ret = string.Empty;
		foreach (string row in rows) {
			// A null row counts as empty, a short row is padded with '0' and a long one is cut, so
			// "00110" gives "0011". layout04 is not included.
			ret += (row ?? string.Empty).PadRight(4, '0').Substring(0, 4) + "\n";
		}
		return ret;
	}

	/// <summary>
	/// パーツ種別の色
	/// </summary>
	public static Color getPartsTypeColor(SO_PartsBaseParam param)
	{
		switch (param.i_type) {
			case 1: return new Color32(255, 216, 0, 255);	// 電池
			case 2: return new Color32(255, 0, 237, 255);	// CPU
			case 3: return new Color32(0, 200, 80, 255);	// メモリ
			case 4: return new Color32(255, 79, 0, 255);	// 格闘MOD
			case 5: return new Color32(0, 244, 255, 255);	// 射撃MOD
			case 6: return new Color32(0, 56, 255, 255);	// 防御MOD
			// Unknown types are white.
			default: return Color.white;
		}
	}

	//----------------------------
	//	レース
	//----------------------------
	/// <summary>
	/// 所持ドールの行動比率を能力値から決める
	/// 格闘と射撃の比で近接・射撃の比率、速度と防御の比で回避・妨害の比率（どちらも0なら半々）
	/// </summary>
	public static void calcDollRaceParam()
	{
		// Only makes sure gData exists; the doll list must already be built by ConvertDollData for
		// there to be anything to update.
		GlobalGameData.Initialize();
		foreach (SO_DollBoardParams doll in GlobalGameData.gData.m_gmdata.l_DollList) {
			// The sum is a float, so the divisions below are not integer ones. Melee 30 and shot
			// 10 give 0.75 and 0.25.
			float attack = doll.melee + doll.shot;
			doll.f_BattleRate = (attack > 0) ? doll.melee / attack : 0.5f;
			doll.f_ShootRate = (attack > 0) ? doll.shot / attack : 0.5f;
			float move = doll.speed + doll.defence;
			// When both stats are 0, or their sum is not positive, each rate falls back to 0.5.
			doll.f_AvoidRate = (move > 0) ? doll.speed / move : 0.5f;
			doll.f_DisturbRate = (move > 0) ? doll.defence / move : 0.5f;
		}
	}
}
