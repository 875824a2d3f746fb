/*
 * Holds one player's save state as a Unity ScriptableObject: identity, level, currencies, material
 * counts, current weather and map IDs, team setup, and owned parts, recipes, dolls, shop items and
 * repair entries. It has no methods. The limits of 50 items and five teams are only initial
 * values, and no code here checks lists against them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class SO_GamePlayData : ScriptableObject {
    
	// プレイヤーの名前：最大英字１２文字
	public int i_userID;
	public string s_name;

    // 　プレイヤーのレベル
	public int i_nowLevel;
	/// <summary>
	/// i_nowLevel has no initializer, so it starts at 0, below this default cap of 50.
	/// </summary>
	public int i_maxLevel = 50;
	 
	// 所持金
	public int i_money;

	// クリスタル
	public int i_crystal;
	 
	// 所有制限数（＝プレイヤーレベルによる増加分）
	public int i_partsMax = 50;
	public int i_recipeMax = 50;
	public int i_haveDollMax = 50;

	// 素材所持数
	public int i_sozai00;
	public int i_sozai01;
	public int i_sozai02;
	public int i_sozai03;
	public int i_sozai04;
	public int i_exToppa;
	public int i_exHealing;
	public int i_DarkTichket;

	public int i_nowExp;

	public List<int> l_exBonusList = new List<int>();

	// 現在の天気情報
	public int i_seasonID;
	public int i_weekID;
	public int i_dayID;
	public int i_weatherID;
	public int i_timeID;
	public int i_mapID;
	
	// ソート時の情報
	public int i_NowSelectDall;
	public int i_PzSelectDoll;
	
	// チーム編成情報
	public int i_nowTeamID;
	/// <summary>
	/// l_teamList starts empty, so the five-team figure is just a stored number until teams are
	/// added.
	/// </summary>
	public int i_maxTeams = 5;
	public List<raceTeamInfo> l_teamList = new List<raceTeamInfo>();
	
	// パーツ所持ボックス
	public int i_partsSortType = 2;		// パーツソートタイプ
	public List<SO_PartsBaseParam> l_PartsList = new List<SO_PartsBaseParam>();
	
	// レシピ所持ボックス
	public List<SO_RecipeBaseParam> l_RecipeList = new List<SO_RecipeBaseParam>();
	/// <summary>
	/// Kept alongside l_RecipeList with a different element type; nothing here keeps the two lists
	/// in step.
	/// </summary>
	public List<recipeData> l_RecipeSaveList = new List<recipeData>();
	
	// 人形所持ボックス
	public List<SO_DollBoardParams> l_DollList = new List<SO_DollBoardParams>();
	
	// チーム使用中情報リスト
	public List<int> l_teamInfo = new List<int>();
	
	// ショップ販売情報
	public List<SO_ShopParam> l_ShopList = new List<SO_ShopParam>();
	
	// リペア管理リスト
	public List<SO_RepairCapsuleData> l_RepairList = new List<SO_RepairCapsuleData>();
	
}
