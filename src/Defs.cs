/*
 * Gathers the game's shared constants, enumerations and two read-only lookup tables in one static
 * class. It has no methods, and no state beyond those tables, which are built once when the class
 * is first initialized. Most enums carry explicit numbers because several are laid out to match
 * one another. EntryDollType reuses Attribute's element numbers, FacilityType and PayType share
 * the material and money numbers, and NormalStageType borrows two QuestCategory values. Several
 * enums skip numbers, so casting an arbitrary int can give a value with no name.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Defs.
/// </summary>
public static class Defs
{
	/// <summary>
	/// The support address.
	/// </summary>
	public const string SUPPORT_ADDRESS = "support@game-support.example";

	/// <summary>
	/// The support message.
	/// </summary>
	public const string SUPPORT_MESSAGE = "・お問い合わせ頂いたメールアドレスへ返信いたします。\r\n・「support@game-support.example」からのメールを\r\n 受信できるよう、事前に設定をお願いいたします。\r\n・ゲームの仕様/攻略情報にはお答えできません。\r\n・返信にお時間を頂く場合がございます。";

	/// <summary>
	/// Frame rate in ingame.
	/// </summary>
	public const int INGAME_FRAME_RATE = 60;

	/// <summary>
	/// Frame rate in outgame.
	/// </summary>
	public const int OUTGAME_FRAME_RATE = 30;

	#region CharaPrefab
	// prefabなし表示モデルの末尾名
	public const string CHARA_PREFAB_ADV = "_adv";
	#endregion

	/// <summary>
	/// As char constants these two separators can go directly to char overloads such as
	/// string.Split or IndexOf(char).
	/// </summary>
	public const char Separator   = '^';
	public const char SeparatorEX = '.';

	public const string LOG_HEAD_TAG = "==SKD ";

	/// <summary>
	/// OFF and ON are ints, not bools, so they compare directly against int-typed flags; any value
	/// other than 0 or 1 matches neither.
	/// </summary>
	public const int OFF = 0;
	public const int ON  = 1;

	public const string NAME_MATERIAL  			= "資材";
	public const string NAME_MATERIAL01			= "ネジ";
	public const string NAME_MATERIAL02			= "コイル";
	public const string NAME_MATERIAL03			= "レアメタル";
	public const string NAME_MATERIAL04			= "水晶";
	public const string NAME_CHARA     			= "ドール";
	public const string NAME_PARTS     			= "パーツ";
	public const string NAME_STONE     			= "チップ";
	public const string NAME_STONE_SHOP			= "チップ所持数横のボタン";
	public const string NAME_ACTION_POINT 		= "AP";
	public const string NAME_EVENT_POINT		= "EP";

	public const int SEChannelMax    = 10;
	public const int VoiceChannelMax = 6;

	/// <summary>
	/// Rarity spans four steps, 1 through 4, the same four steps that appear as Rare1–Rare4 in
	/// EntryDollType and TYPE_ONE–TYPE_FOUR in ExchangeRarity.
	/// </summary>
	public const int RARITY_MIN = 1;
	public const int RARITY_MAX = 4;

	/// <summary>
	/// Team numbers are one-based: five teams, numbered 1 to 5.
	/// </summary>
	public const int TEAM_MIN	= 1;
	public const int TEAM_MAX	= 5;

	public const int LIMIT_OVER_SELECTED_MAX = 10;
	public const int LIMIT_OVER_CHECK_RARE = 3;
	public const int LIMIT_OVER_GAUGE = 1000;

	public const float SCENE_OBJECT_MOVE_SPEED = 0.5f;
	public const string soundVolFileName = "soundVolumeData";
    public const string tutorialProgressName = "tutorialProgressData";
	public const string pushSettingFileName = "pushSettingData";

	public const string UserSettings = "UserSettings";

	/// <summary>
	/// Implicit numbering gives LEFT 0, CENTER 1 and RIGHT 2, so inserting a member before RIGHT
	/// would renumber it.
	/// </summary>
	public enum AdvCharaDir : int {
		LEFT = 0,
		CENTER,
		RIGHT
	}

	public enum AdvScene : int {
		None		= 0,
		adv			= 1,
		RootMenu	= 2,
	}

	/// <summary>
	/// Heat, Pulse and Blow take 1, 2 and 3 by implicit numbering, and Max is 4, one past the last
	/// element. None at 0 lies outside the element range.
	/// </summary>
	public enum Attribute : int {
		None = 0,
		Heat,
		Pulse,
		Blow,
		Max
	}
	public enum BgType : int {
		None = 0,
		Black,
		Clear
	}

	/// <summary>
	/// Each key has its own number from 1 to 7, with None at 0; giving a new key an existing number
	/// would make the two names equal.
	/// </summary>
	public enum DeviceSaveKey : int {
		None		= 0,
		d_sign		= 1,
		d_user 		= 2,
		d_master 	= 3,
		d_purchase	= 4,
		d_news		= 5,
		d_contact	= 6, // SKDGF-1518 問い合わせ画面を試験用に変更
		d_loginnews = 7	 // SKDGF-1550 ログインブリーフィングのフォーマット
	}

	/// <summary>
	/// Numbers 1 to 3 repeat Attribute's Heat, Pulse and Blow, and rarities sit at rarity plus 3:
	/// Rare1 is 4 and Rare4 is 7. All at 0 is outside both groups.
	/// </summary>
	public enum EntryDollType : int {
		All    = 0,
		Heat   = 1,
		Pulse  = 2,
		Blow   = 3,
		Rare1  = 4,
		Rare2  = 5,
		Rare3  = 6,
		Rare4  = 7,
	}

	/// <summary>
	/// Numbers run 1 through 9 with None at 0; only the anger shape has a C/O pair here, at 8 and
	/// 9.
	/// </summary>
	public enum EyeShapeName : int {
		None		= 0,
		EyeLaugh	= 1,
		EyeAnger	= 2,
		EyeCry		= 3,
		EyeShy		= 4,
		EyeSurprise	= 5,
		EyeOriginal	= 6,
		EyeBlink	= 7,
		EyeAngerC	= 8,
		EyeAngerO	= 9,
	}
	/// <summary>
	/// Eye, Pupil, Lip and Ingame take 0 to 3 and line up by name with EyeShapeName,
	/// PupilShapeName, LipShapeName and IngameShapeName.
	/// </summary>
	public enum FaceType : int {
		Eye = 0,
		Pupil,
		Lip,
		Ingame
	}

	/// <summary>
	/// Material01–Material04 and Money use 1 to 5, the same numbers PayType gives
	/// MATERIAL01–MATERIAL04 and MONEY, so a cast from one enum to the other keeps the matching
	/// name.
	/// </summary>
	public enum FacilityType : int {
		None		= 0,
		Material01	= 1,
		Material02	= 2,
		Material03	= 3,
		Material04	= 4,
		Money		= 5,
	}

	/// <summary>
	/// Ids are grouped by range: 1–17 for slot and tutorial settings, 51–52 for limit-over bonuses,
	/// the 100s for holding limits, the 200s for sell coefficients, 300 for a polling interval and
	/// the 500s for combo rates. Numbers between groups have no member.
	/// </summary>
	public enum GameConfigsId : int {
		// 未設定
		NONE	= 0,
		// 消耗マジクリスタル変換用AP数
		USAGE_STONE_RECOVERRY_AP = 1,
		// 消耗マジクリスタル数字数字拡張所持数
		USAGE_STONE_DOLL_LIMIT = 2,
		// 消耗マジクリスタル数部品拡張所持数
		USAGE_STONE_PARTS_LIMIT = 3,
		// AP回復秒数
		RECOVERRY_AP_SECONDS = 4,
		// 数字数字拡張上限
		SLOT_DOLL_EXTENSION = 5,
		// 部品拡張上限
		SLOT_PARTS_EXTENSION = 6,

		// 最初のガチャID
		TUTORIAL_GACHA_ID = 10,

		// 最初のバトルID(+n)
		TUTORIAL_STAGE_ID_1 = 11,
		// 最初のバトルID+n(+1)
		TUTORIAL_STAGE_ID_2 = 12,
        // 最初のバトルID+n(+2)
		TUTORIAL_STAGE_ID_3 = 13,
        // 最初のバトルID+n(+3)
		TUTORIAL_STAGE_ID_4 = 14,
        // 最初のバトルID+n(+4)
		TUTORIAL_STAGE_ID_5 = 15,
        // 最初のバトルID+n(+5)
		TUTORIAL_STAGE_ID_6 = 16,
        // 最初のバトルID+n(+6)
		TUTORIAL_STAGE_ID_7 = 17,

		// リミットオーバー現在のボーナスID
		DOLL_LIMIT_OVER_CURRENT_BOUNUS = 51,
		// リミットオーバー基礎ボーナスID
		DOLL_LIMIT_OVER_BASE_BOUNUS = 52,

		// 数字数字所持数上限
		SLOT_DOLL_LINIT	= 100,
		// 部品所持上限
		SLOT_PARTS_LINIT = 101,
		// 消耗マジクリスタル所持上限
		MAGIC_STONE_LINIT = 102,
		// ガールを所持上限
		GOLD_LINIT = 103,
		// 素材所持上限
		MATERIA_LINIT = 104,
		// エンゲル係数所持上限
		ENGEL_LINIT = 105,
		// 帰還回数所持上限
		DOLL_RECOVERY_LINIT = 106,
		// ローディング画像保存上限
		MAX_NUM_LOADING_IMG = 107,
		// EX ボーナス所持上限
		EX_BONUS_LIMIT = 108,
		// 挑戦回数が無限のフリークエスト上限
		FREE_QUEST_NUM_MAX = 109,


		// 売却用係数 数字数字
		SELL_COEFFICIENT_DOLL = 200,
		// 売却用係数 部品
		SELL_COEFFICIENT_PARTS	= 201,

		// 時限ガチャで定期通信して値を取得する間隔（秒）
		TIME_AUTO_INFO_RESET = 300,

		// 二連撃の確率( %値 ) webで採用する事になったので追加
		// 三連撃の確率( %値 )
		// 低級コンボ時間延長( %値 )
		// 上級コンボ時間延長( %値 )
		// 超上級コンボ時間延長( %値 )
		// 超々上級コンボ時間延長> %値 )
		DUAL_COMBO_RATE = 501,
		TRIPLE_COMBO_RATE = 502,
		LOW_GRADE_COMBO_RATE = 503,
		HIGH_GRADE_COMBO_RATE = 504,
		SUPER_GRADE_COMBO_RATE = 505,
		HYPER_GRADE_COMBO_RATE = 506,
		SMALL_COMBO_RATE = 507,
		MIDDLE_COMBO_RATE = 508,
		LARGE_COMBO_RATE = 509,
	}


	public enum GameType : int{
		// ブリーフィングでのゲーム種類
		NONE						= 0, // ゲーム情報なし
		MAIN_STORY					= 1, // メインストーリー
		SIDE_STORY					= 2, // サイドストーリー
		FREE_QUEST					= 3, // フリークエスト
		CONSTANT_EVENT				= 4, // 常設イベント
		TIME_EVENT					= 5, // 任意表示イベント
		ARENA						= 6, // アリーナ
		TUTORIAL					= 7, // チュートリアル
		// 旧版の名前 (QuestUnlockGeneralDialog の開放一覧では行を作らない種類)
		FREE						= FREE_QUEST,
		/// <summary>
		/// FREE, EVENT_FOR and EVENT share the numbers of FREE_QUEST, CONSTANT_EVENT and
		/// TIME_EVENT. They therefore compare equal, cannot both appear as case labels in one
		/// switch, and ToString on such a value may return either name.
		/// </summary>
		EVENT_FOR					= CONSTANT_EVENT,
		EVENT						= TIME_EVENT,
		EVENT_1						= 8, // 同じ switch に MAIN_STORY と並ぶので別の値
		EVENT_2						= 9, // 同じ switch に SIDE_STORY と並ぶので別の値
	}


	public enum IngameShapeName : int {
		None					= 0,
		InGameDamage			= 1,
		InGameVictory			= 2,
		InGameDefeat			= 3,
		InGameNormal			= 4,
	}

	public enum LipShapeName : int {
		None          = 0,
		LipNormalC    = 1,
		LipNormalO    = 2,
		LipAngerC     = 3,
		LipAngerO     = 4,
		LipCryC       = 5,
		LipCryO       = 6,
		LipLaughC     = 7,
		LipLaughO     = 8,
		LipShyC       = 9,
		LipShyO       = 10,
		LipSmileC     = 11,
		LipSmileO     = 12,
		LipSurpriseC  = 13,
		LipSurpriseO  = 14,
	}


	/// <summary>
	/// None is -1, which leaves the 29 tables on the consecutive numbers 0 through 28 with no gaps.
	/// </summary>
	public enum MasterTableName : int {
		None						= -1,
		mst_doll					= 0,
		mst_parts					= 1,
		mst_parts_connector			= 2,
		mst_parts_combo_rate 		= 3,
		mst_parts_addition			= 4,
		mst_board					= 5,
		mst_teams					= 6,
		mst_story					= 7,
		mst_stage					= 8,
		mst_facility				= 9,
		mst_production				= 10,
		mst_rankup_table			= 11,
		mst_parts_exp_table			= 12,
		mst_doll_exp_table			= 13,
		mst_game_configs			= 14,
		mst_race					= 15,
		mst_enemy_doll				= 16,
		mst_victory_term			= 17,
		mst_sell_base_value 		= 18,
		mst_bonus_rate				= 19,
		mst_esp						= 20,
		mst_ability					= 21,
		mst_mod						= 22,
		mst_limit_over_limit 		= 23,
		mst_limit_over_gauge		= 24,
		mst_town					= 25,
		mst_reward					= 26,
		mst_reward_pack				= 27,
		mst_reward_num_group		= 28,
	}

	public enum MediaType : int {
		UNKNOWN = 0,
		IPHONE,
		ANDROID
	}

	/// <summary>
	/// All filters share one numbering from 0 to 16: attributes 0–2, part sizes 3–6
	/// (PartsSizeType's 1–4 plus 2), mods 7–12, equip state 13–14 and generation 15–16. The
	/// attribute filters start at 0, one below Attribute's numbers for the same elements.
	/// </summary>
	public enum NodeListFilterType : int {
		// ドール属性
		Heat		= 0,
		Pulse		= 1,
		Blow		= 2,
		// パーツ
		PartsSize1	= 3,
		PartsSize2	= 4,
		PartsSize3	= 5,
		PartsSize4	= 6,
		// パーツ属性
		PartsModMelee	 = 7,
		PartsModShot	 = 8,
		PartsModBarrier  = 9,
		PartsModBattery  = 10,
		PartsModMemory	 = 11,
		PartsModCpu		 = 12,
		// パーツ装備有無
		PartsEquipped	 = 13,
		PartsCantEquip	 = 14,
		// パーツ世代
		PartsGen1		 = 15,
		PartsGen2		 = 16,
	}
	public enum NodeListSortType : int {
		None		= 0,
		UserIdASC	= 1,
		UserIdDESC	= 2,
		MasterId	= 3,
		Name		= 4,
		Rarity		= 5,
		Total		= 6,
		Hp			= 7,
		Ability		= 8,
		Melee		= 9,
		Shot		= 10,
		Speed		= 11,
		Defence		= 12,
		// ドール
		DollType	= 13,
		// パーツ情報
		PartsType	= 14,
		PartsSize	= 15,
		PartsLevel	= 16,
		// 作成順（今は選べない。保存されていたら名前順に戻す）
		Create		= 17,
	}

	/// <summary>
	/// Value 5 has no member: Counter is 4 and Aura is 6.
	/// </summary>
	public enum PartsModType : int {
		// 自然
		None		= 0,
		// 近接 
		Melee		= 1,
		// 射撃 
		Shot		= 2,
		// 耐久
		Barrier		= 3,
		// 反撃(SKDS-830)
		Counter		= 4,
		// AURA
		Aura		= 6
	}
	public enum PartsSizeType : int {
		None = 0,
		S	 = 1,
		M1	 = 2,
		M2	 = 3,
		L	 = 4
	}
	public enum PartsType : int {
		None			= 0,
		Battery			= 1,
		Cpu				= 2,
		Memory			= 3,
		MeleeMod		= 4,
		ShotMod			= 5,
		DefenceMod		= 6,
	}

	public enum PayType : int{
		REALMONEY			= 0, // 課金(チップ)
		MATERIAL01			= 1, // 素材(ネジ)
		MATERIAL02			= 2, // 素材(コイル)
		MATERIAL03			= 3, // 素材(レアメタル)
		MATERIAL04			= 4, // 素材(水晶)
		MONEY				= 5, // ガールズ
		TICKET				= 6, // ギフト券/チケット
		STONE				= 7, // MS
	}

	/// <summary>
	/// Cool 0, Cute 1, Exuberant 2 and Sexy 3 come before Max (4), so a loop from 0 up to Max
	/// visits exactly these four.
	/// </summary>
	public enum Personality : int {
		Cool = 0,
		Cute,
		Exuberant,
		Sexy,
		Max,
		/// <summary>
		/// Pegasus takes 5, after Max, so a count bounded by Max leaves it out.
		/// </summary>
		Pegasus,	// ファンネル(召喚ドール)の既定: どの性格でもない
	}

	public enum PresentType : int {
		UNKNOWN =0,
		MONEY   =1, // お金
		MAGIC_STONE =2, // 消耗マジクリスタル
		CHARA       =3, // ドール
		ITEM        =4, // アイテム
		MATERIAL    =5, // 資材
		RECIPE      =6, // レシピ
		MAX         =7, // プレゼントの種別MAX
	};

	/// <summary>
	/// The five materials run 10 to 14, while PayType and FacilityType number four materials 1 to
	/// 4, so material values do not carry across a cast.
	/// </summary>
	public enum ProductType : int{
		NONE				= 0, // 購入予定なし
		DOLL				= 1, // ドール
		PARTS				= 2, // PARTS
		STONE_FREE			= 3, // 通常マジクリ(無料)
		STONE_CHARGED		= 4, // 通常マジクリ(有料)
		MONEY				= 5, // ガールズ
		TICKET				= 6, // ギフト券
		ITEM				= 7, // アイテム
		EXP					= 8, //DOLL経験値
		PARTS_EXP			= 9, //PARTS経験値
		MATERIAL_01			= 10,
		MATERIAL_02			= 11,
		MATERIAL_03			= 12,
		MATERIAL_04			= 13,
		MATERIAL_05			= 14,
		EP					= 15,
	}

	public enum PupilShapeName : int {
		None         = 0,
		PupilLeft    = 1,
		PupilRight   = 2,
		PupilUp      = 3,
		PupilUnder   = 4,
	}

	public enum PurchaseShopProductType : int {
		NONE		= 0,
		STONE		= 1,
		MATERIAL	= 2,
		ITEM		= 3,
	}

	public enum QueryType : int {
		api			= 0, // api.php
	}

	/// <summary>
	/// Number 8 has no member here; EventQuest is 9, and NormalStageType uses 8 for LOTTERY.
	/// </summary>
	public enum QuestCategory : int{
		UNKNOWN			= 0,		// 未知
		Buttle			= 1,		// バトル
		Adventure		= 2,		// アドベンチャー
		DailyQuest		= 3,		// 日替わりクエスト
		GuerrillaQuest	= 4,		// ゲリラクエスト
		BurstQuest		= 5,		// バーストクエスト
		AdventQuest		= 6,		// アドベントクエスト
		CategoryQuest	= 7,		// カテゴリクエスト
		EventQuest		= 9,		// イベント
	}

	/// <summary>
	/// Stage sub types as the quest dialogs name them; numbered as QuestCategory, with LOTTERY on
	/// the value QuestCategory leaves free.
	/// </summary>
	public enum NormalStageType : int{
		/// <summary>
		/// The casts keep NORMAL at 1 and ADVENT_BOSS at 6, so after a cast a stage type compares
		/// equal to QuestCategory.Buttle or AdventQuest.
		/// </summary>
		NORMAL			= (int)QuestCategory.Buttle,	// 通常バトル
		ADVENT_BOSS		= (int)QuestCategory.AdventQuest,	// アドベントボス(敵一覧なし)
		LOTTERY			= 8,							// 報酬抽選(報酬一覧は確率)
	}

	/// <summary>
	/// user_param.ingame_tutorial_flag: 0 until the in-game tutorial's flag is set.
	/// </summary>
	public enum TutorialFlag : int{
		NOT_YET			= 0,
	}

	/// <summary>
	/// SUCCESS is the only zero, so a comparison with SUCCESS separates success from every failure.
	/// General errors take 1001–1010, and the rest use larger numbers grouped in the blocks marked
	/// below.
	/// </summary>
	public enum ReplyStatus : int{
		SUCCESS      				= 0,

		UNKNOWN_ERR         		= 1001, // 不明なエラー
		INVALID_PARAM       		= 1002, // パラメータが不正です。
		INVALID_TOKEN       		= 1003, // 無効なトークンです。

		TOKEN_EXPIRATION			= 1004, // トークン失効
		NOT_SUPPORTED_VERSION		= 1005, // サーバでサポートされていないバージョン
		INVALID_VERSION				= 1006, // バージョン情報不正
		API_NOTFOUND				= 1007, // APIが見つからない
		MAINTENANCE					= 1008, // システムメンテナンス中

		INVALID_DEVICE				= 1009, // CUID/DeviceToken不正
		BAN_USER					= 1010, // BANユーザー

		// 101000 系はログイン系apiのerror
		LOGIN_INVALID_ID			= 101001, // 無効なユーザーID

		// 101100 系はセットアップ系apiのerror
		INVALID_NAME				= 101002, // 不正な名前

		// 102000 系はゲーム系apiのerror
		// 102000 ～ 102002　はPlatform限定のerror
		INHERITE_EXPIRATION			= 1020001,	// パスワード有効期限切れ
		INHERITE_ID_MISS			= 1020002,	// IDが見つからない
		INHERITE_PASS_MISS			= 1020003,	// パスワードが見つからない

		// 2020000 AP回復関係のエラー
		RECOVERY_AP_MAX				= 2020001,	// AP満タン

		// 2030000 拡張系はここから
		EXPAND_SLOT_DOLL_LIMITED		= 2030001,	// 拡張できるスロット上限に達している
		EXPAND_SLOT_PARTS_LIMITED		= 2030002,	// 拡張できるスロット上限に達している
		EXPAND_SLOT_NOT_ENOUGH_STONE	= 2030003,	// 拡張に必要な数のマジクリが足りない

		// 3020000 売却
		SELL_DOLL_NOT_FOUND			= 3020001, // 売却対象がいない
		SELL_DOLL_ASSISTANT			= 3020003, // 売却失敗サポート中のドール

		// 4010000 プレゼント取得
		GET_PRESENT_LIMIT_DOLL		  = 4010001,// ドールの所持上限
		GET_PRESENT_LIMIT_PARTS		  = 4010002,// パーツの所持上限
		GET_PRESENT_LIMIT_STONE		  = 4010003,// 消耗マジクリの所持上限
		GET_PRESENT_LIMIT_MATERIALS	  = 4010004,// 資材の所持上限
		GET_PRESENT_ALL_LIMIT		  = 4010005,// ドール、パーツ、資材のいずれかが所持上限
		GET_PRESENT_ALL_PART_LIMIT	  = 4010006,// パーツ拡張上限
		GET_PRESENT_LIMIT_NOT_EXISTS= 4010090, // 取得できるプレゼントがありません

		// 5010000 ログインボーナス関係
		GET_LOGIN_BONUS_RECEIVED	= 5010001,// すでに受け取り済みのログインボーナス
		GET_LOGIN_BONUS_NOT_FOUND	= 5010002,// 取得できるログインボーナスがありません

		// 6010000 データ書き込み
		SET_USER_DATA_NG_WORD		=6010001,// NGワードが含まれている

		// EP交換関連
		// 11010000
		CHANGE_EVENTPOINT_PERIOD_OUTSIDE		=11010001,// 期間外
		CHANGE_EVENTPOINT_POINT_IS_LACKING		=11010002,// 交換に必要なポイント不足
		CHANGE_EVENTPOINT_CHANGE_LIMIT_OVER	=11010003,// 交換回数上限値を超えた

	}

	/// <summary>
	/// ShopNames below holds entries for Doll and Yami only, so looking up None with the indexer
	/// throws KeyNotFoundException, while TryGetValue returns false. The dictionary reference is
	/// readonly, but its entries can still be changed at run time.
	/// </summary>
	public enum ShopType : int {
		None = 0,
		Doll,
		Yami,
	}
	/// <summary>
	/// Dictionary.<br />
	/// ストア名の辞書
	/// </summary>
	/// <see cref="Defs.ShopType"/>
	public static readonly Dictionary<ShopType, string> ShopNames = new Dictionary<ShopType, string>() {
		{ ShopType.Doll , "よこやま" },
		{ ShopType.Yami , "宇宙堂"},
	};

	/// <summary>
	/// None is 0, then YesNo 1 through Warning 9 by implicit numbering; adding a member in the
	/// middle renumbers every member after it.
	/// </summary>
	public enum SystemDialogType : int {
		None = 0,
		YesNo,
		Ok,
		Retry,
		AppUpdate,
		Maintenance,
		LoginInvalidId,
		UnknownError,
		BanUser,
		Warning
	}

	/// <summary>
	/// These are concrete stage numbers. GameConfigsId has members with the same names but values
	/// 11 to 17, so a cast between the two enums does not carry a stage id across.
	/// </summary>
	public enum TUTORIAL_STAGE_ID: int{
		TUTORIAL_STAGE_ID_1			= 71000001,
		TUTORIAL_STAGE_ID_2			= 71000002,
		TUTORIAL_STAGE_ID_3			= 71000003,
	}

	public enum UserItemType : int {
		NONE			= 0,
		RARE_DROP_TURBO	= 1,
	}

	/// <summary>
	/// Tables take 0 through 16 consecutively and there is no None member, so
	/// default(UserTableName) is data_doll.
	/// </summary>
	public enum UserTableName : int {
		data_doll				= 0,
		data_facility			= 1,
		data_friend				= 2,
		data_item				= 3,
		data_map				= 4,
		data_parts				= 5,
		data_present			= 6,
		data_quest_progress		= 7,
		data_ranking			= 8,
		data_recipe				= 9,
		data_repair_slot		= 10,
		data_shop				= 11,
		data_story_progress		= 12,
		data_team				= 13,
		data_daily_mission		= 14,
		data_stage_progress		= 15,
		data_user				= 16,
	}

	/// <summary>
	/// Implicit numbering gives Help 1 through ShopCampaign 7; Town is set to 9, leaving 8 without
	/// a member, and News follows at 10. WebViewURL below is built once when Defs is initialized,
	/// so later changes to MainSystem.WEBVIEW_URL do not reach its entries. It has no entry for
	/// None, so the indexer throws on that key.
	/// </summary>
	public enum WebViewType : int {
		None		= 0,
		Help		,
		TermForUse	,
		Maintenance	,
		Notation	,
		Settlement	,
		HomeNews	,
		ShopCampaign,
		Town		= 9,
		News		,
	}

	/// <summary>
	/// Dictionary.<br />
	/// WebViewの表示するURLの辞書
	/// </summary>
	/// <see cref="Defs.WebViewType"/>
	public static readonly Dictionary<WebViewType, string> WebViewURL = new Dictionary<WebViewType, string>() {
		{ WebViewType.Help			, MainSystem.WEBVIEW_URL + "help.html" },
		{ WebViewType.TermForUse    , MainSystem.WEBVIEW_URL + "kiyaku.html" },
		{ WebViewType.Maintenance   , MainSystem.WEBVIEW_URL + "maintenance.html" },
		{ WebViewType.Notation      , MainSystem.WEBVIEW_URL + "notation.html" },
		{ WebViewType.Settlement    , MainSystem.WEBVIEW_URL + "settlement.html" },
		{ WebViewType.HomeNews      , MainSystem.WEBVIEW_URL + "info.html" },
		{ WebViewType.ShopCampaign  , MainSystem.WEBVIEW_URL + "" },
		{ WebViewType.Town			, "" },
		{ WebViewType.News			, "" },
	};

	/// <summary>
	/// Four blocks of 34 members, one per personality: a Wait, then eleven motions as In, Loop and
	/// Out triples, so motion k (from 0) starts at block start + 1 + 3k; for example CoolAngryIn is
	/// 1 + 1 + 6 = 8. Blocks run Cool 1–34, Exuberant 35–68, Cute 69–102 and Sexy 103–136, with
	/// Walk at 137. Personality numbers Cute 1 and Exuberant 2, so for those two the block start is
	/// not Personality × 34 + 1.
	/// </summary>
	public enum AnimName : int {
		None						= 0,
		CoolWait					= 1,
		CoolLaughIn					= 2,
		CoolLaughLoop				= 3,
		CoolLaughOut				= 4,
		CoolGreetIn					= 5,
		CoolGreetLoop				= 6,
		CoolGreetOut				= 7,
		CoolAngryIn					= 8,
		CoolAngryLoop				= 9,
		CoolAngryOut				= 10,
		CoolThinkIn					= 11,
		CoolThinkLoop				= 12,
		CoolThinkOut				= 13,
		CoolAnxietyIn				= 14,
		CoolAnxietyLoop				= 15,
		CoolAnxietyOut				= 16,
		CoolShyIn					= 17,
		CoolShyLoop					= 18,
		CoolShyOut					= 19,
		CoolSurpriseIn				= 20,
		CoolSurpriseLoop			= 21,
		CoolSurpriseOut				= 22,
		CoolProudIn					= 23,
		CoolProudLoop				= 24,
		CoolProudOut				= 25,
		CoolOmegaStanceIn			= 26,
		CoolOmegaStanceLoop			= 27,
		CoolOmegaStanceOut			= 28,
		CoolStanceIn				= 29,
		CoolStanceLoop				= 30,
		CoolStanceOut				= 31,
		CoolWrongIn					= 32,
		CoolWrongLoop				= 33,
		CoolWrongOut				= 34,
		ExuberantWait				= 35,
		ExuberantLaughIn			= 36,
		ExuberantLaughLoop			= 37,
		ExuberantLaughOut			= 38,
		ExuberantGreetIn			= 39,
		ExuberantGreetLoop			= 40,
		ExuberantGreetOut			= 41,
		ExuberantAngryIn			= 42,
		ExuberantAngryLoop			= 43,
		ExuberantAngryOut			= 44,
		ExuberantThinkIn			= 45,
		ExuberantThinkLoop			= 46,
		ExuberantThinkOut			= 47,
		ExuberantAnxietyIn			= 48,
		ExuberantAnxietyLoop		= 49,
		ExuberantAnxietyOut			= 50,
		ExuberantShyIn				= 51,
		ExuberantShyLoop			= 52,
		ExuberantShyOut				= 53,
		ExuberantSurpriseIn			= 54,
		ExuberantSurpriseLoop		= 55,
		ExuberantSurpriseOut		= 56,
		ExuberantProudIn			= 57,
		ExuberantProudLoop			= 58,
		ExuberantProudOut			= 59,
		ExuberantOmegaStanceIn		= 60,
		ExuberantOmegaStanceLoop	= 61,
		ExuberantOmegaStanceOut		= 62,
		ExuberantStanceIn			= 63,
		ExuberantStanceLoop			= 64,
		ExuberantStanceOut			= 65,
		ExuberantWrongIn			= 66,
		ExuberantWrongLoop			= 67,
		ExuberantWrongOut			= 68,
		CuteWait					= 69,
		CuteLaughIn					= 70,
		CuteLaughLoop				= 71,
		CuteLaughOut				= 72,
		CuteGreetIn					= 73,
		CuteGreetLoop				= 74,
		CuteGreetOut				= 75,
		CuteAngryIn					= 76,
		CuteAngryLoop				= 77,
		CuteAngryOut				= 78,
		CuteThinkIn					= 79,
		CuteThinkLoop				= 80,
		CuteThinkOut				= 81,
		CuteAnxietyIn				= 82,
		CuteAnxietyLoop				= 83,
		CuteAnxietyOut				= 84,
		CuteShyIn					= 85,
		CuteShyLoop					= 86,
		CuteShyOut					= 87,
		CuteSurpriseIn				= 88,
		CuteSurpriseLoop			= 89,
		CuteSurpriseOut				= 90,
		CuteProudIn					= 91,
		CuteProudLoop				= 92,
		CuteProudOut				= 93,
		CuteOmegaStanceIn			= 94,
		CuteOmegaStanceLoop			= 95,
		CuteOmegaStanceOut			= 96,
		CuteStanceIn				= 97,
		CuteStanceLoop				= 98,
		CuteStanceOut				= 99,
		CuteWrongIn					= 100,
		CuteWrongLoop				= 101,
		CuteWrongOut				= 102,
		SexyWait					= 103,
		SexyLaughIn					= 104,
		SexyLaughLoop				= 105,
		SexyLaughOut				= 106,
		SexyGreetIn					= 107,
		SexyGreetLoop				= 108,
		SexyGreetOut				= 109,
		SexyAngryIn					= 110,
		SexyAngryLoop				= 111,
		SexyAngryOut				= 112,
		SexyThinkIn					= 113,
		SexyThinkLoop				= 114,
		SexyThinkOut				= 115,
		SexyAnxietyIn				= 116,
		SexyAnxietyLoop				= 117,
		SexyAnxietyOut				= 118,
		SexyShyIn					= 119,
		SexyShyLoop					= 120,
		SexyShyOut					= 121,
		SexySurpriseIn				= 122,
		SexySurpriseLoop			= 123,
		SexySurpriseOut				= 124,
		SexyProudIn					= 125,
		SexyProudLoop				= 126,
		SexyProudOut				= 127,
		SexyOmegaStanceIn			= 128,
		SexyOmegaStanceLoop			= 129,
		SexyOmegaStanceOut			= 130,
		SexyStanceIn				= 131,
		SexyStanceLoop				= 132,
		SexyStanceOut				= 133,
		SexyWrongIn					= 134,
		SexyWrongLoop				= 135,
		SexyWrongOut				= 136,
		Walk						= 137
	}

	/// <summary>
	/// EPAchievement and EPChange take 2 and 3 by implicit numbering after the explicit 1.
	/// </summary>
	public enum EPType : int
	{
		UNKNOWN = 0,
		EPAchievementChange = 1,	// EP達成度量 交換
		EPAchievement,				// EP達成度量 交換以外
		EPChange,					// EP交換専用
	}

	public enum ExpandType : int
	{
		None = 0,
		Chara,
		Parts,
	}

	/// <summary>
	/// ガチャ結果の種類（GachaResultData.Type）
	/// </summary>
	public enum GachaOrderType : int
	{
		DOLL	= 1,	// ドール
		PARTS	= 2,	// パーツ
	}

	/// <summary>
	/// ガチャ結果のレア度（演出の箱と星の出し分け）
	/// </summary>
	public enum ExchangeRarity : int
	{
		TYPE_ONE	= 1,
		TYPE_TWO	= 2,
		TYPE_THREE	= 3,	// 金
		TYPE_FOUR	= 4,	// 虹
	}

	/// <summary>
	/// ガチャの抽出タイプ（OrderData.discharge_type）。クレーン演出の背景は (値 - 1) * 3 から選ぶ
	/// </summary>
	public enum ExchangeType : int
	{
		/// <summary>
		/// Worked through the summary's formula, GACHA_DOLL gives 0, GACHA_PARTS gives 3 and
		/// GACHA_DOLL_PARTS gives 6.
		/// </summary>
		GACHA_DOLL			= 1,	// ドール
		GACHA_PARTS			= 2,	// パーツ
		GACHA_DOLL_PARTS	= 3,	// ドールとパーツ
	}

	/// <summary>
	/// ドール拡張で得られる増加数
	/// </summary>
	public const int DOLL_EXPANSION = 1;
}
