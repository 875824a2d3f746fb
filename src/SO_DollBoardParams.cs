/*
 * Defines a doll's full board record as a ScriptableObject that inherits the base parameters. It
 * adds HP, stamina, stats and their caps, and named shot, melee, defence and evasion types with
 * child ID arrays. It also holds the board layout and the lists of attached parts and bonus areas.
 * Every member is a public field and there are no methods, so nothing here keeps related values
 * consistent, such as current HP against its maximum.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Marked serializable so Unity can store x/y pairs inside asset fields; no field shown in this
/// class uses it.
/// </summary>
[System.Serializable]
public class ConnectorInfo
{
	public int x;
	public int y;
}

public class SO_DollBoardParams : SO_DollBaseParams
{
	/// <summary>
	/// Current and maximum HP, stamina and action points all default to 300, so a new doll starts
	/// full; nothing here stops a current value from exceeding its maximum.
	/// </summary>
	public int i_Hp					= 300;			// ＨＰ
	public int i_HpMax				= 300;			// ＨＰの最大値
	public int i_Stamina			= 300;			// スタミナ
	public int i_StaminaMax			= 300;			// スタミナの最大値
	public int i_Fatigue			= 100;			// 疲労度（最大値？）
	public int i_MasterId;

	public int i_id; // id（_seqnoの代用）
	public int i_dollTypeID; // dolltypeid 人形種別番号（類型番号）
	public int i_modelID; // model_id モデル番号
	public string s_dollName;
	public string s_typeName;
	public string s_prefabName;
	public string s_createTime;
	public int total; // total

	public int ability; // abililty
	public int melee; // melee
	public int shot; // shot
	public int speed; // speed
	public int defence; // defence

	public int max_melee; // max_melee
	public int max_shot; // max_shot
	public int max_speed; // max_speed
	public int max_defence; // max_defence

	public int i_Rarelity; // rare
	public int i_Level; // 人形のレベル
	public int i_Ap = 300;			// 戦闘行動力
	public int i_ApMax = 300;			// 戦闘行動力
	public int i_MBExInfo; // Capacity 0デフォ 外付けMBの数（１００５なら3スロG2つと3号1つ）：ExtraMagazineInfo

	public int board_id; // board_id
	public int esp_id; // esp_id
	public string esp_name;
	public string esp_description;
	public int ability_01_id; // ability_01_id
	public string ability_01_name;
	public string ability_01_description;
	public int ability_02_id; // ability_02_id
	public string ability_02_name;
	public string ability_02_description;
	public int ability_03_id; // ability_03_id
	public string ability_03_name;
	public string ability_03_description;
	public int shot_type_01; // shot_type_01
	public string shot_01_name;
	public int shot_type_02; // shot_type_02
	public string shot_02_name;
	public int shot_type_03; // shot_type_03
	public string shot_03_name;

	public int melee_type_01; // melee_type_01
	public string melee_01_name;
	public int melee_type_02; // melee_type_02
	public string melee_02_name;
	public int melee_type_03; // melee_type_03
	public string melee_03_name;

	public string defence_name; // defence_type_01_name
	public int defence_type_01; // defence_type_01
	public int defence_type_02; // defence_type_02
	public int defence_type_03; // defence_type_03

	public string evasion_name; // evasion_type_01_name
	public int evasion_type_01; // evasion_type_01
	public int evasion_type_02; // evasion_type_02
	public int evasion_type_03; // evasion_type_03

	public int limit_over_count; // limitover_count
	public int limit_over_gauge; // limitover_gauge

	/// <summary>
	/// These arrays have no initializer, unlike the lists below, so code that reads them should not
	/// assume they hold elements.
	/// </summary>
	public int[] shot_type_01_child; // shot_type_01_child
	public int[] shot_type_02_child; // shot_type_02_child
	public int[] shot_type_03_child; // shot_type_03_child

	public int[] melee_type_01_child; // melee_type_01_child
	public int[] melee_type_02_child; // melee_type_02_child
	public int[] melee_type_03_child; // melee_type_03_child

	public int[] defence_type_01_child; // defence_type_01_child

	public int[] evasion_type_01_child; // evasion_type_01_child
	public int[] evasion_type_02_child; // evasion_type_02_child
	public int[] evasion_type_03_child; // evasion_type_03_child

	public int i_country_num; // country_num 所属国家
	public int i_mixCount = 0; // MIX回数：くっつけた回数（レベル増加・スロット増加・ステータスＵＰ分なので４回くっ付けてる可能性あり）
	public int i_lock; // lock
	public int i_assistant_flag; // assistant_flag
	public int i_repair_flag; // repair_flag
	public int i_dispatch; // dispatch_state
	public int i_teamID;
	public string s_description;
	/// <summary>
	/// The default is a 7×7 grid stored as seven seven-character rows. It marks a 3×3 block of '1'
	/// cells at zero-based rows 2–4 and columns 2–4, with '0' elsewhere. Each instance builds its
	/// own copy, so editing one doll's layout leaves the others unchanged.
	/// </summary>
	public List<string> MBLayout = new List<string>() {	"0000000",
														"0000000",
														"0011100",
														"0011100",
														"0011100",
														"0000000",
														"0000000"
													};
	/// <summary>
	/// The list starts empty on every new instance, as do the two lists below, so there is no null
	/// to check for until a field is reassigned.
	/// </summary>
	public List<partsOnBoardInfo>		PartsOnBoard = new List<partsOnBoardInfo>();					// ボードに装着されたパーツデータ
	public List<bonusAreaOnBoardInfo>	MBBonusList	 = new List<bonusAreaOnBoardInfo>();				// ボードに装着されたボーナスエリアのリスト
	public List<bool>					ComboList 	 = new List<bool>();								// キャラのデフォルトコンボリスト
}
