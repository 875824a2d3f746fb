/*
 * Keeps the game's master tables in memory as dictionaries keyed by each row's ID column, and
 * answers lookups on them. Load is a coroutine. It reads the table version saved on the device and
 * passes it to the server request. For each table it either checks the received JSON against its
 * MD5 hash and saves it, or, when only a hash arrives, reloads the saved copy and checks that copy
 * against the hash. Each table that passes replaces its dictionary as a whole. Tables that fail
 * are requested once more at the latest version, and if any still fail the saved version is set to
 * 0. The Get methods read those dictionaries and return null, -1, 0 or an empty value when a key
 * is absent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// マスターデータモデル
/// </summary>
public class MasterDataModel : APIBase
{
    #region 内部パラメータ
    /// <summary>
    /// Used to deserialize a table: the JSON text is read as an object whose data field holds the
    /// row array. Only that array reaches the table builders in createMasterData.
    /// </summary>
    public class MasterData<T>
    {
        public T[] data;
    }

    /// <summary>
    /// One table as exchanged with the server and as saved on the device under the table's name.
    /// md5Check accepts the pair only when hash is the lowercase hex MD5 of json's UTF-8 bytes. A
    /// null json tells tryParseMasterData to use the saved copy instead, checked against this hash.
    /// </summary>
    public class MasterJson
    {
        public string json;
        public string hash;
    }
    #endregion

    #region レスポンスパラメータ
    /// <summary>
    /// Response to the GetMaster request. latest_version becomes Version at the end of Load. A
    /// table field left null is skipped by createMasterData, so its dictionary keeps what it held
    /// before and the table is not counted as corrupted.
    /// </summary>
    public class MasterResponse
    {
        public int latest_version;
        public MasterJson mst_doll;
        public MasterJson mst_parts;
        public MasterJson mst_parts_connector;
        public MasterJson mst_parts_combo_rate;
        public MasterJson mst_parts_addition;
        public MasterJson mst_board;
        public MasterJson mst_story;
        public MasterJson mst_stage;
        public MasterJson mst_facility;
        public MasterJson mst_production;
        public MasterJson mst_parts_exp_table;
        public MasterJson mst_doll_exp_table;
        public MasterJson mst_towninfo;
        public MasterJson mst_game_configs;
        public MasterJson mst_race;
        public MasterJson mst_enemy_doll;
        public MasterJson mst_rankup_table;
        public MasterJson mst_victory_term;
        public MasterJson mst_sell_base_value;
        public MasterJson mst_bonus_rate;
        public MasterJson mst_esp;
        public MasterJson mst_ability;
        public MasterJson mst_mod;
        public MasterJson mst_bonus_area;
        public MasterJson mst_town;
        public MasterJson mst_reward;
        public MasterJson mst_reward_pack;
        public MasterJson mst_reward_num_group;
        public MasterJson mst_limit_over_limit;
        public MasterJson mst_limit_over_gauge;
    }

	public class GetGachaListResponse
	{
		public MstGachaData[]	gacha_list;
	}
    #endregion

    #region マスターデータ定義
    /// <summary>
    /// Rows go into mst_doll keyed by doll_id, not id, so GetDoll expects a doll_id. Rows that
    /// share a doll_id overwrite one another, and the last row read is kept.
    /// </summary>
    public class MstDoll
    {
        public int    id;
        public int    doll_id;
        public int    basic_num;
        public string basic_name;
        public string variation_name;
        public string doll_prefab;
        public int    rarity;
        public int    type;
        public int    personality;
        public int    board_id;
        public int    hp;
        public int    ability;
        public int    endurance;
        public int    base_melee;
        public int    base_shot;
        public int    base_speed;
        public int    base_defence;
        public int    max_melee;
        public int    max_shot;
        public int    max_speed;
        public int    max_defence;
        public int    esp;
        public int    ability01;
        public int    ability02;
        public int    ability03;
        public string description;
        public string cv;
        public int    bonus_type;
        public int    bonus_value;
        public int    expansion_flag;
    }
    /// <summary>
    /// Rows go into mst_parts keyed by parts_id. When several rows share a parts_id, the last one
    /// read is kept.
    /// </summary>
    public class MstParts
    {
        public int    parts_id;
        public string name;
        public int    type;
        public int    shape_type;
        public int    connector_id;
        public int    rarity;
        public int    max_level;
        public int    hp;
        public int    ability;
        public int    melee;
        public int    shot;
        public int    speed;
        public int    defence;
        public int    max_hp;
        public int    max_ability;
        public int    max_melee;
        public int    max_shot;
        public int    max_speed;
        public int    max_defence;
        public int    mod_id;
        public int    addition_id;
        public int    attribute_limit;
        public int    doll_limit;
        public int    doll_id_limit;
        public int    rarity_limit;
        public int    limit_group;
        public int    bonus_type;
        public int    bonus_value;
        public int    levelup_flag;
        public string icon;
        public string event_icon;
        public string description;
    }
    /// <summary>
    /// Rows go into mst_parts_connector keyed by connector_id, so GetConnector takes that value.
    /// </summary>
    public class MstConnector
    {
        public int    connector_id;
        public string connector;
        public string icon;
    }
    /// <summary>
    /// Rows are keyed by combo_num, so GetPartsComboRate looks up by that count itself and not by a
    /// row index. It returns null for a count with no row.
    /// </summary>
    public class MstPartsComboRate
    {
        public int combo_num;
        public int base_value;
        public int rate_value;
    }
    /// <summary>
    /// Rows go into mst_parts_addition keyed by addition_id.
    /// </summary>
    public class MstPartsAddition
    {
        public int    addition_id;
        public string name;
        public string description;
        public string connect_text;
    }
    /// <summary>
    /// Rows are keyed by board_id. board_shape and bonus_area are kept as the raw strings from the
    /// JSON, and nothing in this class parses them.
    /// </summary>
    public class MstBoard
    {
        public int    board_id;
        public string board_shape;
        public string bonus_area;
    }
    public class MstTeam
    {
        public int      user_id;
        public int      team_no;
        public int      doll_id01;
        public int      doll_id02;
        public int      doll_id03;
        public int      doll_id04;
        public int      doll_id05;
        public DateTime created_at;
        public DateTime updated_at;
    }

    /// <summary>
    /// Rows go into mst_town keyed by town_id. GetTown hands out the whole dictionary, and
    /// GetTownByID returns one row or null.
    /// </summary>
    public class MstTown
    {
        public int town_id;
        public string name;
        public string file;
    }

    /// <summary>
    /// Rows are grouped by reward_id into lists in mst_reward, so one reward_id can hold many rows,
    /// kept in table order. The id field is not used as a key.
    /// </summary>
    public class MstReward
    {
        public int id;
        public int reward_id;
        public int order_no;
        public bool first_flag;
        public int goods_type;
        public int goods_id;
        public int num_group_id;
        public int rate;
        public int max_num;
    }

    /// <summary>
    /// Rows are grouped by reward_pack_id into lists in mst_reward_pack, in table order.
    /// GetRewardPack returns the whole group.
    /// </summary>
    public class MstRewardPack
    {
        public int id;
        public int reward_pack_id;
        public int goods_type;
        public int goods_id;
        public int goods_num;
        public int weight;
    }

    /// <summary>
    /// Rows are grouped by num_group_id into lists in mst_reward_num_group, in table order.
    /// GetRewardNumGroup returns the whole group.
    /// </summary>
    public class MstRewardNumGroup
    {
        public int id;
        public int num_group_id;
        public int goods_num;
        public int weight;
        public int num;
    }

/// <summary>
/// 拡張ストーリー用マスターデータ
/// </summary>
public class MstTownInfo
{
    public string name;                // 市街地イベント名前
    public int map_type;             // 市街地マップ番号（こちら初期は０）
    public string map_img;            // 市街地ーマップの画像のパス
    public TownEventData[] EventData; // 市街地の各イベントデータ
}

/// <summary>
/// 拡張ストーリー用マスターデータ
/// </summary>
public class TownEventData
{
    public int event_type;         // イベント種類（タイプ：0のみ）
    public int sub_type;           // サブタイプ（背景）
    public int local;              // 座標（x1000でマップの左下原点）
    public int difficulty;         // 難易度（０：ベテラン、１：エキスパート）
    public string icon_img;         // マップ上のアイコンの画像のパス
    public bool new_flag;              // 新登場クエストかどうか
    public bool lock_flag;             // 開放判定(未開放の場合lock_flag : true)
    public bool comp_flag;             // クリア判定（true if クリア済み）
    public DateTime end_date;            // イベント終了日
    public int chapter;            // 章番号
    public int episode;            // 話数
    public int no;                 // イベント番号
    public string title;            // ストーリー前後編の句も含めたイベント題名
    public int story_progress;     // クリア判定
    public string dialog_img;        // ストーリー時に表示するキャラクター画像
    public int stage_id;           // ステージ番号

    // 敵データ
    public OpponentData[] opponent_list; // 敵リスト
    // 市街地クエストのクリア条件
    public RequestData[] request_list;
    // 表示文章
    public string description;
    // クエストクリア時報酬のリスト
    public RewardData[] reward_list;
}

public class OpponentData
{
    // 敵ID
    public int id;          // 敵ID
    public int doll_id;     // ドールID
    public int power;       // 攻撃力
}

public class RequestData
{
    // コンプリートリクエスト
    public int id;                  // リクエストID
    public string request;          // リクエスト内容
    public int request_progress;    // リクエスト達成量
    public int request_goal;        // リクエストゴールライン
    public bool goal_flag;             // リクエストゴール判定
    public string transition;      // アイコン遷移テキスト
}

public class RewardData
{
    // 報酬リスト
    public int id;            // 報酬ID
    public int reward_type;       // 報酬アイテム
    public int reward_num;        // リワード個数
    public bool first_flag;       // 初回フラグ
}

/// <summary>
/// ストーリー用マスターデータ
/// </summary>
public class MstStory
{
    /// <summary>
    /// Rows go into mst_story keyed by story_id, not town_id, so several stories can share one
    /// town_id.
    /// </summary>
    public int town_id;     // タウンID（市街地一覧）
    public int story_id;    // ストーリーID
    public int type;        // ストーリー種別（0：ストーリー、9：タイム）
    public int season;      // 季節（1,2,3,4）
    public int rank;        // ランク
    public int doll_id;     // ドールID (for dollicon)
    public int weather;     // Weather
    public int episode;     // 話数
    public string title;      // Title
    public string overview;   // 概要
    public int icon_locale; // アイコン位置
    public string icon;       // アイコン
    public string doll_img;   // ドール画像
    public int doll_locale; // Dollローカル
    public string tag;        // Tag
}

/// <summary>
/// ステージマスターデータ
/// </summary>
public class MstStage
{
    /// <summary>
    /// Rows go into mst_stage keyed by stage_id. GetStage returns one row, and GetStageInfo returns
    /// the whole dictionary.
    /// </summary>
    public int stage_id;      // ステージID
    public string name;         // ステージ名
    public int type;          // ステージタイプ（1:ストーリー、2:タイム）
    public int sub_type;      // ステージタイプ（2:通常、3：高難度、　9：非表示）
    public int story_id;      // ストーリーID（市街地マップ画面上の各イベント項目）
    public int stage_num;     // ステージ番号（章-話数-ステージ番号）
    public int condition_id;  // 達成条件ID
    public string play_scene;   // プレイシーン
    public int race_id;       // レースID
    public int ap;            // AP
    public int user_exp;      // 戦闘終了時にもらえる司令官経験値
    public int parts_exp;     // バトル終了時にもらえるパーツ１つ分の報酬経験値
    public int reward_id;     // reward_pack_id
    public int doll_id;       // ドールID
    public int icon_locale; // アイコン位置
    public string description;  // 説明
}

/// <summary>
/// レースマスターデータ
/// </summary>
public class MstRace
{
    /// <summary>
    /// Rows go into mst_race keyed by race_id.
    /// </summary>
    public int race_id;         // レースID
    public string race_name;      // レース名
    public string course_id;      // コースのPrefab名
    public string team_name;      // チーム名
    public string user_name;      // ユーザー名
    public int enemy_doll_1;    // 敵ID1
    public int enemy_doll_2;    // 敵ID2
    public int enemy_doll_3;    // 敵ID3
    public int victory_terms_1; // 人形１勝利条件(クエストインフォ用)
    public int victory_terms_2; // 人形２勝利条件(クエストインフォ用)
    public int attribute1_flag; // 属性１ステージ判定フラグ（クエストインフォ用）
    public int attribute2_flag; // 属性２ステージ判定フラグ（クエストインフォ用）
    public int attribute3_flag; // 属性３ステージ判定フラグ（クエストインフォ用）
    public int rarity1_flag;    // レア度１ステージ判定フラグ（クエストインフォ用）
    public int rarity2_flag;    // レア度２ステージ判定フラグ（クエストインフォ用）
    public int rarity3_flag;    // レア度３ステージ判定フラグ（クエストインフォ用）
    public int rarity4_flag;    // レア度４ステージ判定フラグ（クエストインフォ用）
    public string bgm;            // BGM
    public int time_limit;      // 制限時間
    public int loop_flag;       // ループ進行フラグ
}

/// <summary>
/// 敵人形マスターデータ
/// </summary>
public class MstEnemyDoll
{
    /// <summary>
    /// Rows go into mst_enemy_doll keyed by enemy_id. GetEnemyDoll returns null for enemy_id 0
    /// without looking it up.
    /// </summary>
    public int enemy_id;        // 敵ID
    public string name;           // Dollの名前
    public string doll_prefab;    // 敵Doll_prefab名
    public int rarity;          // Rarity
    public int type;            // タイプ
    public int personality;     // 性格
    public int hp;              // HP（ヘルスポイント）
    public int ability;         // アビリティ
    public int endurance;       // 粘り
    public int melee;           // 格闘
    public int shot;            // 射撃
    public int speed;           // 敏捷性
    public int defence;         // 防御
    public int ability01;       // アビリティ１
    public int ability02;       // アビリティ２
    public int ability03;       // アビリティ３
    public int esp;             // esp
    public int melee_type_1;    // 格闘補正１種別
    public int melee_type_2;    // 格闘補正２種別
    public int melee_type_3;    // 格闘補正３種別
    public int shot_type_1;     // 射撃補正１種別
    public int shot_type_2;     // 射撃補正２種別
    public int shot_type_3;     // 射撃補正３種別
    public int defence_type_1;  // 防御補正１種別
    public int defence_type_2;  // 防御補正２種別
    public int defence_type_3;  // 防御補正３種別
    public int evasion_type_1;  // 回避補正１種別
    public int evasion_type_2;  // 回避補正２種別
    public int evasion_type_3;  // 回避補正３種別
    public int ai_move_type;    // 移動AI配分
    public int ai_esp_frequency;// 技使用頻度
    public int ai_change_type;  // 格闘射撃移行割合
    public int ai_change_frequency; // 格闘射撃移行閾値
    public int ai_attack_level; // 攻撃AIレベル
    public int expansion_flag;  // 拡張パラメータ用フラグ

    /// <summary>
    /// Sums six stats and leaves out endurance, esp and the other fields. Example: hp 100, ability
    /// 20, speed 30, melee 40, shot 50 and defence 60 give 300.
    /// </summary>
    public int total
    {
        get { return hp + ability + speed + melee + shot + defence;}
    }
}

/// <summary>
/// 施設マスターデータ
/// </summary>
public class MstFacility
{
    /// <summary>
    /// Rows go into mst_facility keyed by facility_id.
    /// </summary>
    public int facility_id;
    public string name;
    public int resource_type;
    public int production_id;
}

public class MstProduction
{
    /// <summary>
    /// Rows are keyed by production_id alone, so level is not part of the key. When several rows
    /// share a production_id, the last one read replaces the earlier ones.
    /// </summary>
    public int production_id;
    public int level;
    public int production;
    public int max_production;
    public int upgrade_money;
    public int upgrade_material00;
    public int upgrade_material01;
    public int upgrade_material02;
    public int upgrade_material03;
    public int upgrade_material04;
    public int upgrade_sec;
}

/// <summary>
/// 司令官ランクアップテーブルマスターデータ
/// </summary>
public class MstRank
{
    /// <summary>
    /// Rows go into mst_rankup_table keyed by rank. GetRankExp returns exp, or -1 when the rank has
    /// no row, and GetRank returns the whole row or null.
    /// </summary>
    public int rank;    // 司令官ランク
    public int exp;     // 次ランクまでに必要な経験値
    public int ap;      // 自然回復するAP上限値
    public int total_exp; // 累計経験値
    public int parts_slot_ex;
}

/// <summary>
/// パーツレベルアップテーブルマスターデータ
/// </summary>
public class MstPartsExpTable
{
    /// <summary>
    /// Rows go into mst_parts_exp_table keyed by level. GetPartsLevelExp returns exp, or -1 when
    /// the level has no row.
    /// </summary>
    public int level;           // レベル
    public int exp;             // 次レベルまでに必要な経験値
    public int total_exp;       // 累計経験値
}

public class MstDollExpTable
{
    /// <summary>
    /// Rows are keyed by param. GetDollParamExp treats each param as a threshold and returns the
    /// ex_bonus of the last row whose param the value has reached.
    /// </summary>
    public int param;           // パラメータ値(以下)
    public int ex_bonus;        // EXボーナス値
}

public class MstGameConfigs
{
    /// <summary>
    /// Rows are keyed by config_id. GetGameConfig converts a Defs.GameConfigsId to int to find the
    /// row, and config_value is kept as a float.
    /// </summary>
    public int  config_id;      // ID
    public float config_value;  // 値
}

/// <summary>
/// 売却想定値マスタデータ
/// </summary>
public class MstSellBaseValue
{
    /// <summary>
    /// Rows are keyed by parts_shape_type. GetSellBaseValueByRarity picks one of the four columns
    /// by rarity.
    /// </summary>
    public int parts_shape_type;    // パーツタイプ
    public int base_value_rarity_01;// レアリティ１の売却値
    public int base_value_rarity_02;// レアリティ２の売却値
    public int base_value_rarity_03;// レアリティ３の売却値
    public int base_value_rarity_04;// レアリティ４の売却値
}

/// <summary>
/// ドールパラメータボーナスマスタデータ
/// </summary>
public class MstBonusRate
{
    /// <summary>
    /// Rows are keyed by parts_type. GetBonusRate converts a Defs.PartsType to int to find the row.
    /// </summary>
    public int	parts_type;			// パーツタイプ
    public int	melee_rate;			// 格闘
    public int	shot_rate;			// 射撃
    public int	speed_rate;			// 敏捷
    public int	defence_rate;		// 防御
}

/// <summary>
/// 勝利条件テキスト
/// </summary>
public class MstVictoryTerm
{
    /// <summary>
    /// Rows are keyed by victory_term_id. GetVictoryTermSentence returns an empty string for an ID
    /// with no row.
    /// </summary>
    public int	victory_term_id;		// 勝利条件ID
    public string sentence;				// 文章
}

/// <summary>
/// ガチャオーダーデータ
/// </summary>
[Serializable]
public class MstGachaData
{
    /// <summary>
    /// gacha_list_param holds an array of these. GetGachaListId searches it by gacha_id.
    /// </summary>
    public int gacha_id;               // DBのID番号。
    public string name;                   // ガチャ名
    public string banner;                // ガチャのバナー画像のファイル名。
    public Nullable<DateTime> end_date;  // ガチャの終了日
    public bool date_flag;            // 超過判定(期日が存在する意味)
    public string file;
    public int campaign_type;             // ガチャキャンペーン種別（0：なし、1：確率UP、2：限定）
    public GachaCategory[] category;     // ガチャ抽出カテゴリ
}

[Serializable]
public class GachaCategory
{
    public int today_count;             // 本日抽出回数
    public int category_id;             // カテゴリID
    public OrderData[] order;            // オーダーリスト
}

/// <summary>
/// ガチャオーダーデータ
/// </summary>
[Serializable]
public class MstDictionaryGachaData
{
    public int gacha_id;               // DBのID番号。
    public string name;                   // ガチャ名
    public string banner;                // ガチャのバナー画像のファイル名。
    public Nullable<DateTime> end_date; // ガチャの終了日
    public bool date_flag;            // 超過判定(期日が存在する意味)
    public string file;
    public int campaign_type;             // ガチャキャンペーン種別（0：なし、1：確率UP、2：限定）
    public int[] doll_ids;              // 対象ドールID群
}

[Serializable]
public class OrderData
{
    // オーダーデータ
    public int order;                 // 抽出優先order
    public bool loop_flag;            // 最終order以降のループフラグ
    public int price_type;            // 課金金種別（0：無料（Tutorial限定）、1：無料（配布）、2：石、3：現金）
    public int price;                 // 価格
    public int discharge_type;        // 抽出タイプ　（0：基本抽出、1：エスコート抽出ガチャ）
    public string word;                  // ガチャ抽出Text
    public string word_color;            // 抽出Text色（0：白、1：赤）
    public int count;                 // 無料抽出回数
}

/// <summary>
/// 販売所 基礎データ群
/// </summary>
public class MstPaymentShopInfo
{
    /// <summary>
    /// GetShopInfo scans this array and returns the first entry whose type matches the requested
    /// Defs.PurchaseShopProductType.
    /// </summary>
    public ShopInfo[] shop_info;
}

public class ShopInfo
{
    public int shop_id;
    public int type;
    public string name;
    public bool campaign_flag;
    public string image;
}

/// <summary>
/// 販売所マスタデータ
/// </summary>
public class MstPaymentList
{
    public PayItem[] pay_items;
    public PayLimit[] pay_limits;
    public int monthly_charge;
    public string banner_img;
    public string campaign_url;
}

/// <summary>
/// 販売アイテムマスターデータ
/// </summary>
public class PayItem
{
	public int		id;
	public int		lineup_id;
	public int		lineup_order;
	public string	name;
	public int		resource_type;			// IDの種別
	public int		price;					// 課金アイテムの値段
	public Goods[]	goods;
    public string	product_id;
	public string	image;
	public bool		goods_name_flag;
	public bool		campaign_flag;
	public Nullable<DateTime>	end_date;
	public int		buy_limit;
}

public class PayLimit
{
	public int	id;
	public int	age;
	public int	monthly_limit;
}

public class Goods
{
	public int	goods_no;
	public int	goods_type;				// アイテムの種類
	public int	goods_id;
	public int	goods_num;
}


/// <summary>
/// イベントバナー
/// </summary>
public class MstEventBanner
{
	public EventBanner[]	event_banner_list;
}

public class EventBanner
{
	public string	banner_img;
	public string	news_url;
	public int		locale;
	public int		event_type;
	public string	start_date;
	public string	end_date;
	public int		next_ep;
	public int		event_id;
	public int		ep_id;
    public int		event_script;
}

/// <summary>
/// ESPマスターデータ
/// </summary>
public class MstEsp
{
	/// <summary>
	/// Rows go into mst_esp keyed by esp_id, and GetEsp returns null for an unknown ID.
	/// </summary>
	public int		esp_id;						// 技ID
	public string	name;						// 技名前
	public string	description;				// 技補正内容
}

/// <summary>
/// パーツ拡張マスターデータ
/// </summary>
public class MstMod
{
	/// <summary>
	/// Rows go into mst_mod keyed by mod_id, and GetMod returns null for an unknown ID.
	/// </summary>
	public int		mod_id;						// ID
	public int		mod_type;					// タイプ
	public string	name;						// 名前
	public string	description;				// 説明文
}

/// <summary>
/// スキルマスターデータ
/// </summary>
public class MstAbility
{
	/// <summary>
	/// Rows go into mst_ability keyed by ability_id, and GetAbility returns null for an unknown ID.
	/// </summary>
	public int		ability_id;					// ID
	public string	name;						// 名前
	public string	description;				// 説明
}

/// <summary>
/// リミットオーバー上限マスタデータ
/// </summary>
public class MstLimitOverLimit
{
	/// <summary>
	/// Only limit is kept from each row: mst_limit_over_limit maps rarity directly to limit, and
	/// the row objects are discarded after parsing.
	/// </summary>
	public int	rarity;							// レア度
	public int	limit;							// リミットオーバー上限値
}

/// <summary>
/// リミットオーバーゲージマスタデータ
/// </summary>
public class MstLimitOverGauge
{
	/// <summary>
	/// Rows are grouped by rarity into lists in mst_limit_over_gauge, so each rarity can have one
	/// entry per material rarity, in table order.
	/// </summary>
	public int	rarity;							// レア度
	public int	material_rarity;				// 材料人形のレア度
	public int	gauge;							// ゲージ量
}

public class VersionInfoParam
{
	public int		status;
}

public class DictionaryResponse
{
	public int[]					dictionary_doll_list;
	public MstDictionaryGachaData[]	gacha_list;
}
#endregion


    #region プロパティ
    /// <summary>
    /// Set by loadMasterDataInfo at the start of Load from the saved value, or 0 when nothing is
    /// saved. It is then sent with the first GetMaster request, replaced by the server's
    /// latest_version, or by 0 after a fatal table error, and saved again.
    /// </summary>
    public int Version { get; private set; }
    #endregion

    #region メンバ変数
    // マスタデータ
    private Dictionary<int, MstDoll>                                     mst_doll            = new Dictionary<int, MstDoll>();
    /// <summary>
    /// Each table dictionary starts empty. When its table parses, it is replaced by a new instance
    /// rather than cleared. References handed out earlier by GetDollsMaster, GetStoryInfo,
    /// GetStageInfo, GetTown or GetGameConfigs therefore keep the old contents after a later Load.
    /// </summary>
    private Dictionary<int, MstParts>                                    mst_parts           = new Dictionary<int, MstParts>();
    private Dictionary<int, MstConnector>                                mst_parts_connector = new Dictionary<int, MstConnector>();
    private Dictionary<int, MstPartsComboRate>                           mst_parts_combo_rate= new Dictionary<int, MstPartsComboRate>();
    private Dictionary<int, MstPartsAddition>                            mst_parts_addition  = new Dictionary<int, MstPartsAddition>();
    private Dictionary<int, MstBoard>                                    mst_board           = new Dictionary<int, MstBoard>();
    private Dictionary<int, MstStory>                                    mst_story           = new Dictionary<int, MstStory>();
    private Dictionary<int, MstStage>                                    mst_stage           = new Dictionary<int, MstStage>();
    private Dictionary<int, MstFacility>                                 mst_facility        = new Dictionary<int, MstFacility>();
    private Dictionary<int, MstProduction>                               mst_production      = new Dictionary<int, MstProduction>();
    private Dictionary<int, MstTown>                                     mst_town            = new Dictionary<int, MstTown>();
    private Dictionary<int, MstTownInfo>                                 mst_towninfo		 = new Dictionary<int, MstTownInfo>();
    private Dictionary<int, MstRank>                                     mst_rankup_table	 = new Dictionary<int, MstRank>();
    private Dictionary<int, MstPartsExpTable>                            mst_parts_exp_table = new Dictionary<int, MstPartsExpTable>();
    private Dictionary<int, MstDollExpTable>                             mst_doll_exp_table  = new Dictionary<int, MstDollExpTable>();
    private Dictionary<int, MstGameConfigs>                              mst_game_configs    = new Dictionary<int, MstGameConfigs>();
    private Dictionary<int, MstRace>                                     mst_race            = new Dictionary<int, MstRace>();
    private Dictionary<int, MstEnemyDoll>                                mst_enemy_doll      = new Dictionary<int, MstEnemyDoll>();
    private Dictionary<int, MstVictoryTerm>                              mst_victory_term	 = new Dictionary<int, MstVictoryTerm>();
    private Dictionary<int, MstSellBaseValue>                            mst_sell_base_value = new Dictionary<int, MstSellBaseValue>();
    private Dictionary<int, MstBonusRate>                                mst_bonus_rate      = new Dictionary<int, MstBonusRate>();
    private Dictionary<int, MstEsp>                                      mst_esp             = new Dictionary<int, MstEsp>();
    private Dictionary<int, MstAbility>                                  mst_ability         = new Dictionary<int, MstAbility>();
    private Dictionary<int, MstMod>                                      mst_mod             = new Dictionary<int, MstMod>();
    /// <summary>
    /// Maps rarity straight to the limit-over cap, with no row object in between.
    /// </summary>
    private Dictionary<int, int>                                         mst_limit_over_limit= new Dictionary<int, int>();
    /// <summary>
    /// This and the three reward dictionaries below map a key to a list of every row that shares
    /// it. The single-row dictionaries above keep only the last row per key.
    /// </summary>
    private Dictionary<int, List<MstLimitOverGauge>>                     mst_limit_over_gauge= new Dictionary<int, List<MstLimitOverGauge>>();
    private Dictionary<int, List<MstReward>>                             mst_reward          = new Dictionary<int, List<MstReward>>();
    private Dictionary<int, List<MstRewardPack>>                         mst_reward_pack     = new Dictionary<int, List<MstRewardPack>>();
    private Dictionary<int, List<MstRewardNumGroup>>                     mst_reward_num_group= new Dictionary<int, List<MstRewardNumGroup>>();
    // 非マスタデータ
    public MstGachaData[] gacha_list_param;
	/// <summary>
	/// ClearCache replaces this with an empty instance. GetShopInfo reads its shop_info array.
	/// </summary>
	public MstPaymentShopInfo	payment_shop_info_param;
    public MstPaymentList payment_list_param = new MstPaymentList();
    /// <summary>
    /// Set to true when Load starts and back to false after the version has been saved.
    /// </summary>
    public bool                 isLoading;
    #endregion

    #region コンストラクタ
    public MasterDataModel()
    {
        // デバッグ用販売所のデータの初期化を行う。
        InitDebugPaymentShopInfoParam();
    }

    private void InitDebugPaymentShopInfoParam( )
    {
    }
    #endregion

    #region 初期化
    /// <summary>
    /// ゲーム時データクリア
    /// </summary>
    public void ClearCache()
    {
        // Resets only the gacha and payment data. The master table dictionaries and Version stay
        // as loaded.
        gacha_list_param       = null;
		payment_shop_info_param    = new MstPaymentShopInfo ();
		payment_list_param = new MstPaymentList();
	}
    #endregion

    #region Get関数
    // ドール情報取得
    public MstDoll GetDoll(int doll_id)
    {
        // On a miss, TryGetValue sets the out value to null, so the result is null either way. The
        // same pattern runs through the single-row getters below.
        MstDoll mstDoll = null;
        if (!mst_doll.TryGetValue(doll_id, out mstDoll))
        {
            return null;
        }
        return mstDoll;
    }

    public MstDoll GetDollByPrefabName( string doll_prefab )
    {
        // Linear scan over every doll, comparing prefab names with exact, case-sensitive string
        // equality. It returns the first match in the dictionary's enumeration order, or null when
        // nothing matches or the table is empty.
        MstDoll doll = null;
        foreach( KeyValuePair<int, MstDoll> value in mst_doll )
        {
            if( value.Value.doll_prefab == doll_prefab )
            {
                doll = value.Value;
                break;
            }
        }
        return doll;
    }

    // パーツ情報取得
    public MstParts GetParts(int parts_id)
    {
        MstParts mstParts = null;
        if (!mst_parts.TryGetValue(parts_id, out mstParts))
        {
            return null;
        }
        return mstParts;
    }

    // コネクター情報取得
    public MstConnector GetConnector(int connector_id)
    {
        MstConnector mstConnector = null;
        if (!mst_parts_connector.TryGetValue(connector_id, out mstConnector))
        {
            return null;
        }
        return mstConnector;
    }

    // パーツ合成値補正情報取得
    public MstPartsComboRate GetPartsComboRate(int combo_num)
    {
        MstPartsComboRate mstPartsComboRate = null;
        if (!mst_parts_combo_rate.TryGetValue(combo_num, out mstPartsComboRate))
        {
            return null;
        }
        return mstPartsComboRate;
    }

    // 追加効果情報取得
    public MstPartsAddition GetPartsAddition(int addition_id)
    {
        MstPartsAddition mstPartsAddition = null;
        if (!mst_parts_addition.TryGetValue(addition_id, out mstPartsAddition))
        {
            return null;
        }
        return mstPartsAddition;
    }

    // ボード情報取得
    public MstBoard GetBoard(int board_id)
    {
        MstBoard mstBoard = null;
        if (!mst_board.TryGetValue(board_id, out mstBoard))
        {
            return null;
        }
        return mstBoard;
    }
    // パーツ拡張情報取得
    public MstMod GetMod(int mod_id)
    {
        MstMod mstMod = null;
        if (!mst_mod.TryGetValue(mod_id, out mstMod))
        {
            return null;
        }
        return mstMod;
    }
    // ストーリー情報取得
    public MstStory GetStory(int story_id)
    {
        MstStory mstStory = null;
        if (!mst_story.TryGetValue(story_id, out mstStory))
        {
            return null;
        }
        return mstStory;
    }

    // ステージ情報取得
    public MstStage GetStage(int stage_id)
    {
        MstStage mstStage = null;
        if (!mst_stage.TryGetValue(stage_id, out mstStage))
        {
            return null;
        }
        return mstStage;
    }

    // レース情報取得
    public MstRace GetRace(int race_id)
    {
        MstRace mstRace = null;
        if (!mst_race.TryGetValue(race_id, out mstRace))
        {
            return null;
        }
        return mstRace;
    }

    // 敵人形情報取得
    public MstEnemyDoll GetEnemyDoll(int enemy_id)
    {
        // ID 0 returns null before the dictionary is consulted, even if a row keyed 0 exists.
        if (enemy_id == 0)
        {
            return null;
        }
        MstEnemyDoll mstEnemyDoll = null;
        if (mst_enemy_doll.TryGetValue(enemy_id, out mstEnemyDoll))
        {
            return mstEnemyDoll;
        }
        // Reached only on a miss, where TryGetValue has set mstEnemyDoll to null, so the result is
        // null.
        return mstEnemyDoll;
    }

    // 施設データ取得
    public MstFacility GetFacility(int facility_id)
    {
        MstFacility mstFacility = null;
        if (!mst_facility.TryGetValue(facility_id, out mstFacility))
        {
            return null;
        }
        return mstFacility;
    }

    // 生産機データ取得
    public MstProduction GetProduction(int production_id)
    {
        MstProduction mstProduction = null;
        if (!mst_production.TryGetValue(production_id, out mstProduction))
        {
            return null;
        }
        return mstProduction;
    }

    // ランクアップ必要経験値取得
    public int GetRankExp(int rank)
    {
        MstRank mstRank = null;
        if (!mst_rankup_table.TryGetValue(rank, out mstRank))
        {
            // -1 marks a rank with no row. Callers must check for it before using the value as an
            // experience amount.
            return -1;  // マスターデータ破損エラー
        }
        return mstRank.exp;
    }
    // ランクアップ必要経験値取得
    public MstRank GetRank(int rank)
    {
        MstRank mstRank = null;
        if (!mst_rankup_table.TryGetValue(rank, out mstRank))
        {
            // Unlike GetRankExp, a missing rank gives null here.
            return null;  // マスターデータ破損エラー
        }
        return mstRank;
    }
    // パーツレベルアップ必要経験値取得
    public int GetPartsLevelExp(int level)
    {
        MstPartsExpTable mstPartsExpTable = null;
        if (!mst_parts_exp_table.TryGetValue(level, out mstPartsExpTable))
        {
            // -1 marks a level with no row, the same convention as GetRankExp.
            return -1;  // マスターデータ破損エラー
        }
        return mstPartsExpTable.exp;
    }
    // ドールパラメータ技ボーナス値取得
    public int GetDollParamExp(int param)
    {
        // Walks the rows in enumeration order and keeps the ex_bonus of each row whose param the
        // value has reached, stopping at the first row whose param is larger. It assumes the rows
        // enumerate in ascending param order. Example with rows 10→1, 20→2, 30→3: param 25 passes
        // 10 and 20 and stops at 30, returning 2. Param 5 returns 0, and param 40 returns 3.
        int ret = 0;
        foreach (var mstDollExp in mst_doll_exp_table)
        {
            if (param < mstDollExp.Value.param)
            {
                return ret;
            }
            ret = mstDollExp.Value.ex_bonus;
        }
        return ret;
    }

    // 市街地マップイベント情報取得
    public MstTownInfo GetTownInfo(int event_no)
    {
        MstTownInfo mst_Townifno = null;
        if (!mst_towninfo.TryGetValue(event_no, out mst_Townifno))
        {
            return null;
        }
        return mst_Townifno;
    }

	// ガチャリストマスターのID取得
	public int GetGachaListId(int gacha_id)
	{
		// Returns gacha_id itself when an entry with that ID exists, otherwise -1, so the result
		// only signals presence. The search runs over the instance held by
		// ModelManager.MasterDataModel, not necessarily this one.
		int ret = -1;
		for (int i = 0; i < ModelManager.MasterDataModel.gacha_list_param.Length; i++)
		{
			if (ModelManager.MasterDataModel.gacha_list_param[i].gacha_id == gacha_id)
			{
				ret = gacha_id;
				break;
			}
		}
		return ret;
	}

    // ゲーム定数情報取得
    public MstGameConfigs GetGameConfig(Defs.GameConfigsId id)
    {
        MstGameConfigs mstGameConfigs = null;
        // The enum value is converted to int because mst_game_configs is keyed by the row's
        // integer config_id.
        if (!mst_game_configs.TryGetValue((int)id, out mstGameConfigs))
        {
            return null;
        }
        return mstGameConfigs;
    }

    // ゲーム定数情報取得
    public Dictionary<int, MstGameConfigs> GetGameConfigs()
    {
        // Returns the live dictionary, not a copy. Changes made through it alter the loaded table
        // until the next Load replaces the dictionary.
        return mst_game_configs;
    }

    // 売却想定値取得
    public MstSellBaseValue GetSellBaseValue(Defs.PartsSizeType id)
    {
        MstSellBaseValue sellBaseValue = null;
        if (!mst_sell_base_value.TryGetValue((int)id, out sellBaseValue))
        {
            return null;
        }
        return sellBaseValue;
    }

    // 売却想定値取得
    public int GetSellBaseValueByRarity(Defs.PartsSizeType id, int rarity)
    {
        // 0 is returned when the shape type has no row, before any rarity handling.
        MstSellBaseValue sellBaseValue = null;
        if (!mst_sell_base_value.TryGetValue((int)id, out sellBaseValue))
        {
            return 0;
        }
        int baseValue = 0;
        // Out-of-range rarities are clamped: below 1 uses the rarity-1 column and above 4 uses the
        // rarity-4 column. The switch below falls to default for them, so the clamped value
        // stands. Example: rarity 0 gives base_value_rarity_01, rarity 7 gives
        // base_value_rarity_04, and rarity 3 gives base_value_rarity_03 from the switch.
        if (rarity < 1)
        {
            baseValue = sellBaseValue.base_value_rarity_01;
        }
        else if (rarity > 4)
        {
            baseValue = sellBaseValue.base_value_rarity_04;
        }

        switch (rarity)
        {
            case 1: baseValue = sellBaseValue.base_value_rarity_01; break;
            case 2: baseValue = sellBaseValue.base_value_rarity_02; break;
            case 3: baseValue = sellBaseValue.base_value_rarity_03; break;
            case 4: baseValue = sellBaseValue.base_value_rarity_04; break;
            default: break;
        }
        return baseValue;
    }

    // ドールボーナス値取得
    public MstBonusRate GetBonusRate(Defs.PartsType id)
    {
        MstBonusRate bonusRate = null;
        // The Defs.PartsType value is converted to int to match the parts_type key used when the
        // table was built.
        if (!mst_bonus_rate.TryGetValue((int)id, out bonusRate))
        {
            return null;
        }
        return bonusRate;
    }

    /// <summary>
    /// ドールのプレハブファイル名を取得します.
    /// </summary>
    /// <param name="doll_id"></param>
    /// <returns></returns>
    public string GetDollPrefab( int doll_id )
    {
        // doll_id must exist in the doll table. Otherwise GetDoll returns null and reading
        // doll_prefab throws a NullReferenceException. The lookup goes through
        // ModelManager.MasterDataModel rather than this instance.
        return ModelManager.MasterDataModel.GetDoll( doll_id ).doll_prefab;
    }

    /// <summary>
    /// ショップの情報を取得します.
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public ShopInfo GetShopInfo( Defs.PurchaseShopProductType type )
	{
		ShopInfo info = null;
		// Returns the first entry whose type equals the enum's int value, or null when none
		// matches. Reading shop_info requires payment_shop_info_param and its array to be set.
		foreach ( ShopInfo data in payment_shop_info_param.shop_info )
		{
            if( data.type == (int)type )
            {
                info = data;
                break;
            }
		}
		return info;
	}

    /// <summary>
    /// 市街地イベントの情報を取得します.
    /// </summary>
    /// <returns></returns>
    public Dictionary<int,MstTown> GetTown()
    {
        // Returns the live dictionary that a later reload of the town table replaces, not a copy.
        return mst_town;
    }

    /// <summary>
    /// 市街地情報を返します
    /// </summary>
    /// <param name="town_id"></param>
    /// <returns></returns>
    public MstTown GetTownByID(int town_id)
    {
        MstTown town;

        if (mst_town.TryGetValue(town_id, out town))
        {
            return town;
        }

        return null;
    }

    /// <summary>
    /// ドールマスター情報を取得する
    /// </summary>
    /// <returns>ドールマスターデータ</returns>
    public Dictionary<int, MstDoll> GetDollsMaster()
    {
        return mst_doll;
    }

    /// <summary>
    /// ドールマスター情報を一覧で取得する
    /// </summary>
    public List<MstDoll> GetDolls()
    {
        // Builds a new list from the current values. Callers may change the list without touching
        // the table, but the MstDoll objects inside are the shared ones.
        return new List<MstDoll>(mst_doll.Values);
    }

    /// <summary>
    /// ストーリー情報を返します
    /// </summary>
    /// <returns></returns>
    public Dictionary<int, MstStory> GetStoryInfo()
    {
        // Returns the live story dictionary, which a later reload of the table replaces.
        return mst_story;
    }

    /// <summary>
    /// ステージ情報を返します
    /// </summary>
    /// <returns>ステージ情報</returns>
    public Dictionary<int, MstStage> GetStageInfo()
    {
        // Returns the live stage dictionary, which a later reload of the table replaces.
        return mst_stage;
    }

    public List<MstReward> GetReward( int reward_id )
    {
        // Returns the stored list itself, with every row for that reward_id in table order, or
        // null when there is no group. GetLimitOverGauge differs by returning an empty list on a
        // miss.
        List<MstReward> data = null;
        if( !mst_reward.TryGetValue( reward_id, out data ) )
        {
            return null;
        }
        return data;
    }

    public List<MstRewardPack> GetRewardPack( int reward_pack_id )
    {
        List<MstRewardPack> data = null;
        if( !mst_reward_pack.TryGetValue( reward_pack_id, out data ) )
        {
            return null;
        }
        return data;
    }

    public List<MstRewardNumGroup> GetRewardNumGroup( int num_group_id )
    {
        List<MstRewardNumGroup> data = null;
        if( !mst_reward_num_group.TryGetValue( num_group_id, out data ) )
        {
            return null;
        }
        return data;
    }

	/// <summary>
	/// 勝利条件テキストの取得
	/// </summary>
	/// <param name="id">勝利条件ID</param>
	public string GetVictoryTermSentence(int id)
	{
		// Falls back to an empty string rather than null, so the result can be shown directly for
		// an unknown ID.
		string sentence = string.Empty;
		if (mst_victory_term.ContainsKey(id))
		{
			sentence = mst_victory_term[id].sentence;
		}

		return sentence;
	}

	// ESP情報取得
	public MstEsp GetEsp(int id)
	{
		MstEsp mstEsp;
		if (mst_esp.TryGetValue(id, out mstEsp))
		{
			return mstEsp;
		}
		return null;
	}

	// Ability情報取得
	public MstAbility GetAbility(int id)
	{
		MstAbility mstAbility;
		if (mst_ability.TryGetValue(id, out mstAbility))
		{
			return mstAbility;
		}
		return null;
	}

	public int GetLimitOverLimit(int rarity)
	{
		// Returns 0 for a rarity with no row.
		int lared = 0;
		if (mst_limit_over_limit.ContainsKey(rarity))
		{
			lared = mst_limit_over_limit[rarity];
		}
		return lared;
	}
	public List<MstLimitOverGauge>	GetLimitOverGauge(int rarity)
	{
		// On a miss the fresh empty list is returned, so callers can iterate without a null check.
		// On a hit the stored list is returned, and changes to it alter the loaded table.
		List<MstLimitOverGauge>	lovgList = new List<MstLimitOverGauge>();
		if (mst_limit_over_gauge.ContainsKey(rarity))
		{
			lovgList = mst_limit_over_gauge[rarity];
		}
		return lovgList;
	}
    #endregion


    #region マスタデータ読み込み処理
    /// <summary>
    /// マスタデータを読み込む
    /// </summary>
    public IEnumerator Load(Action<int> callback, int _totalPercent)
    {
        // Splits the caller's progress budget into three shares, putting the remainder of the
        // division in the last one. Example: 100 gives shares of 33, 33 and 34, and 10 gives 3, 3
        // and 4. Each share is passed to callback as a separate amount as its stage finishes.
        int eachPercent  = _totalPercent / 3;
        int finalPercent = _totalPercent - (eachPercent * 2);

        // Reset to false only after the version is saved further down.
        this.isLoading = true;
        bool fatal_error = false;

        // 保存されているデータを読み込み
        this.loadMasterDataInfo();

        // Filled by the lambda handed to GetMaster. Load reads res_param.latest_version directly
        // after the yield, so it relies on the request having delivered a response by then.
        MasterResponse res_param = null;

        // サーバーから最新のバージョンを取得
        yield return ModelManager.SetCoroutine(ModelManager.APIManager.GetMaster(this.Version, null, (tmp) => res_param = tmp));
        // First share, reported once the version request has returned.
        if (callback != null) { callback(eachPercent); }
        yield return null;

        // Kept in a local because the fatal-error path below overwrites it with 0 before it is
        // stored in Version.
        int latest_version = res_param.latest_version;

        // The first pass tries every name in Defs.MasterTableName. A table that fails its hash
        // check, or has no usable saved copy, is added to this list and its old dictionary is left
        // in place.
        List<string> corrupted_tables = new List<string>();
        this.createMasterData(res_param, corrupted_tables);   // 読めなかったものは読み込まない

        // 読み取れなかったマスタデータを最新版からもう一度取得し、可能な限りローカルの読めない状態を回避する
        if (0 < corrupted_tables.Count)
        {
            // Failed tables are requested again at the server's latest version, naming only those
            // tables, and are then rebuilt one at a time.
            yield return null;

            yield return ModelManager.SetCoroutine(ModelManager.APIManager.GetMaster(latest_version, corrupted_tables.ToArray(), (tmp) => res_param = tmp));
            yield return null;

            // それでも読めないものが残ったらエラーとする
            List<string> error_tables = new List<string>();
            // The names came from the enum's ToString in the first pass, so Enum.Parse inside
            // createMasterData accepts them. Failures from this second attempt go into
            // error_tables.
            foreach (string name in corrupted_tables)
            {
                Debug.Log("MasterDatamodel::Load name=" + name);
                this.createMasterData(res_param, name, error_tables);
                yield return null;
            }

            // Any table that still fails makes the load fatal. The version saved below becomes 0,
            // so the next Load passes version 0 to GetMaster.
            if (0 < error_tables.Count)
            {
                Debug.LogError("マスタデータの取得に失敗しました。");
                latest_version = 0;
                fatal_error    = true;
            }
        }
        // Second share, reported even when the load has turned fatal.
        if (callback != null) { callback(eachPercent); }
        yield return null;

        // 保存
        this.Version = latest_version;
        // Stores whatever Version now holds, which is latest_version on success and 0 after a
        // fatal error.
        this.saveMasterDataInfo();

        this.isLoading = false;

        // Forces a collection after parsing, once the large JSON strings and row arrays created
        // during parsing are no longer referenced.
        GC.Collect();

        // On a fatal error the final share is never reported. The caller's progress stops at twice
        // eachPercent, for example 66 of a 100 budget.
        if (fatal_error)
        {
            yield break;
        }

        if (callback != null) { callback(finalPercent); }
    }

    /// <summary>
    /// マスタデータバージョン情報をロード
    /// </summary>
    private void loadMasterDataInfo()
    {
        // When LoadData finds no saved entry, Version falls back to 0.
        MasterDataInfo data = null;

        if (this.LoadData<MasterDataInfo>(Defs.DeviceSaveKey.d_master.ToString(), ref data))
        {
            this.Version = data.version;
        }
        else
        {
            this.Version = 0;
        }
    }

    /// <summary>
    /// バージョン情報を保存
    /// </summary>
    private void saveMasterDataInfo()
    {
        // Saved under the same key that loadMasterDataInfo reads, so the next Load starts from
        // this version.
        MasterDataInfo data = new MasterDataInfo
        {
            version = this.Version
        };

        // 保存
        this.SaveData<MasterDataInfo>(Defs.DeviceSaveKey.d_master.ToString(), ref data);
    }

    private void createMasterData(MasterResponse param, List<string> corrupted_tables)
    {
        // Runs every table in the enum's declared order through the single-table overload, adding
        // each failure to corrupted_tables.
        foreach (Defs.MasterTableName name in Enum.GetValues(typeof(Defs.MasterTableName)))
        {
            this.createMasterData(param, name.ToString(), corrupted_tables);
        }
    }

    private void createMasterData(MasterResponse param, string table_name, List<string> corrupted_tables)
    {
        // Enum.Parse throws for a name that is not in Defs.MasterTableName. A name that parses but
        // has no case below falls through the switch and loads nothing.
        Defs.MasterTableName name = (Defs.MasterTableName)Enum.Parse(typeof(Defs.MasterTableName), table_name);
        switch (name)
        {
            // Pattern for every case: a null field in the response means the table is skipped.
            // Otherwise the lambda runs only after the JSON is verified and deserialized. It
            // replaces the field with a new dictionary and fills it, and a failed parse leaves the
            // previous dictionary untouched.
            case Defs.MasterTableName.mst_doll:
                if (param.mst_doll != null) { this.parseMasterData<MstDoll>(param.mst_doll, name.ToString(), corrupted_tables, (table) =>
                {
                    mst_doll = new Dictionary<int, MstDoll>();
                    foreach (MstDoll data in table)
                    {
                        // Indexer assignment rather than Add, so a repeated doll_id overwrites the
                        // earlier row instead of throwing.
                        mst_doll[data.doll_id] = data;
                    }
                }); }
                break;

            case Defs.MasterTableName.mst_parts:
                if (param.mst_parts != null) { this.parseMasterData<MstParts>(param.mst_parts, name.ToString(), corrupted_tables, (table) =>
                {
                    mst_parts = new Dictionary<int, MstParts>();
                    foreach (MstParts data in table)
                    {
                        mst_parts[data.parts_id] = data;
                    }
                }); }
                break;

            case Defs.MasterTableName.mst_parts_connector:
                if (param.mst_parts_connector != null) { this.parseMasterData<MstConnector>(param.mst_parts_connector, name.ToString(), corrupted_tables, (table) =>
                {
                    mst_parts_connector = new Dictionary<int, MstConnector>();
                    foreach (MstConnector data in table)
                    {
                        mst_parts_connector[data.connector_id] = data;
                    }
                }); }
                break;

            case Defs.MasterTableName.mst_parts_combo_rate:
                if (param.mst_parts_combo_rate != null) { this.parseMasterData<MstPartsComboRate>(param.mst_parts_combo_rate, name.ToString(), corrupted_tables, (table) =>
                {
                    mst_parts_combo_rate = new Dictionary<int, MstPartsComboRate>();
                    foreach (MstPartsComboRate data in table)
                    {
                        mst_parts_combo_rate[data.combo_num] = data;
                    }
                }); }
                break;

            case Defs.MasterTableName.mst_parts_addition:
                if (param.mst_parts_addition != null) { this.parseMasterData<MstPartsAddition>(param.mst_parts_addition, name.ToString(), corrupted_tables, (table) =>
                {
                    mst_parts_addition = new Dictionary<int, MstPartsAddition>();
                    foreach (MstPartsAddition data in table)
                    {
                        mst_parts_addition[data.addition_id] = data;
                    }
                }); }
                break;

            case Defs.MasterTableName.mst_board:
                if (param.mst_board != null) { this.parseMasterData<MstBoard>(param.mst_board, name.ToString(), corrupted_tables, (table) =>
                {
                    mst_board = new Dictionary<int, MstBoard>();
                    foreach (MstBoard data in table)
                    {
                        mst_board[data.board_id] = data;
                    }
                }); }
                break;

            case Defs.MasterTableName.mst_story:
                if (param.mst_story != null) { this.parseMasterData<MstStory>(param.mst_story, name.ToString(), corrupted_tables, (table) =>
                {
                    mst_story = new Dictionary<int, MstStory>();
                    foreach (MstStory data in table)
                    {
                        mst_story[data.story_id] = data;
                    }
                }); }
                break;

            case Defs.MasterTableName.mst_stage:
                if (param.mst_stage != null) { this.parseMasterData<MstStage>(param.mst_stage, name.ToString(), corrupted_tables, (table) =>
                {
                    mst_stage = new Dictionary<int, MstStage>();
                    foreach (MstStage data in table)
                    {
                        mst_stage[data.stage_id] = data;
                    }
                }); }
                break;

            case Defs.MasterTableName.mst_race:
                if (param.mst_race != null) { this.parseMasterData<MstRace>(param.mst_race, name.ToString(), corrupted_tables, (table) =>
                {
                    mst_race = new Dictionary<int, MstRace>();
                    foreach (MstRace data in table)
                    {
                        mst_race[data.race_id] = data;
                    }
                }); }
                break;

            case Defs.MasterTableName.mst_enemy_doll:
                if (param.mst_enemy_doll != null) { this.parseMasterData<MstEnemyDoll>(param.mst_enemy_doll, name.ToString(), corrupted_tables, (table) =>
                {
                    mst_enemy_doll = new Dictionary<int, MstEnemyDoll>();
                    foreach (MstEnemyDoll data in table)
                    {
                        mst_enemy_doll[data.enemy_id] = data;
                    }
                }); }
                break;

            case Defs.MasterTableName.mst_facility:
                if (param.mst_facility != null) { this.parseMasterData<MstFacility>(param.mst_facility, name.ToString(), corrupted_tables, (table) =>
                {
                    mst_facility = new Dictionary<int, MstFacility>();
                    foreach (MstFacility data in table)
                    {
                        mst_facility[data.facility_id] = data;
                    }
                }); }
                break;

            case Defs.MasterTableName.mst_production:
                if (param.mst_production != null) { this.parseMasterData<MstProduction>(param.mst_production, name.ToString(), corrupted_tables, (table) =>
                {
                    mst_production = new Dictionary<int, MstProduction>();
                    foreach (MstProduction data in table)
                    {
                        mst_production[data.production_id] = data;
                    }
                }); }
                break;

            case Defs.MasterTableName.mst_rankup_table:
                if (param.mst_rankup_table != null) { this.parseMasterData<MstRank>(param.mst_rankup_table, name.ToString(), corrupted_tables, (table) =>
                {
                    mst_rankup_table = new Dictionary<int, MstRank>();
                    foreach (MstRank data in table)
                    {
                        // Keyed by rank so GetRankExp and GetRank can look up a rank directly. A
                        // repeated rank keeps the last row.
                        mst_rankup_table[data.rank] = data;
                    }
                }); }
                break;

            case Defs.MasterTableName.mst_parts_exp_table:
                if (param.mst_parts_exp_table != null) { this.parseMasterData<MstPartsExpTable>(param.mst_parts_exp_table, name.ToString(), corrupted_tables, (table) =>
                {
                    mst_parts_exp_table = new Dictionary<int, MstPartsExpTable>();
                    foreach (MstPartsExpTable data in table)
                    {
                        mst_parts_exp_table[data.level] = data;
                    }
                }); }
                break;

            case Defs.MasterTableName.mst_doll_exp_table:
                if (param.mst_doll_exp_table != null) { this.parseMasterData<MstDollExpTable>(param.mst_doll_exp_table, name.ToString(), corrupted_tables, (table) =>
                {
                    mst_doll_exp_table = new Dictionary<int, MstDollExpTable>();
                    foreach (MstDollExpTable data in table)
                    {
                        // Keyed by param; GetDollParamExp later walks these entries as ascending
                        // thresholds.
                        mst_doll_exp_table[data.param] = data;
                    }
                }); }
                break;

            case Defs.MasterTableName.mst_game_configs:
                if (param.mst_game_configs != null) { this.parseMasterData<MstGameConfigs>(param.mst_game_configs, name.ToString(), corrupted_tables, (table) =>
                {
                    mst_game_configs = new Dictionary<int, MstGameConfigs>();
                    foreach (MstGameConfigs data in table)
                    {
                        mst_game_configs[data.config_id] = data;
                    }
                }); }
                break;

            case Defs.MasterTableName.mst_victory_term:
                if (param.mst_victory_term != null) { this.parseMasterData<MstVictoryTerm>(param.mst_victory_term, name.ToString(), corrupted_tables, (table) =>
                {
                    mst_victory_term = new Dictionary<int, MstVictoryTerm>();
                    foreach (MstVictoryTerm data in table)
                    {
                        mst_victory_term[data.victory_term_id] = data;
                    }
                }); }
                break;

            case Defs.MasterTableName.mst_sell_base_value:
                if (param.mst_sell_base_value != null) { this.parseMasterData<MstSellBaseValue>(param.mst_sell_base_value, name.ToString(), corrupted_tables, (table) =>
                {
                    mst_sell_base_value = new Dictionary<int, MstSellBaseValue>();
                    foreach (MstSellBaseValue data in table)
                    {
                        // Keyed by parts_shape_type, so GetSellBaseValue and
                        // GetSellBaseValueByRarity look up by converting a Defs.PartsSizeType to
                        // int.
                        mst_sell_base_value[data.parts_shape_type] = data;
                    }
                }); }
                break;

            case Defs.MasterTableName.mst_bonus_rate:
                if (param.mst_bonus_rate != null) { this.parseMasterData<MstBonusRate>(param.mst_bonus_rate, name.ToString(), corrupted_tables, (table) =>
                {
                    mst_bonus_rate = new Dictionary<int, MstBonusRate>();
                    foreach (MstBonusRate data in table)
                    {
                        mst_bonus_rate[data.parts_type] = data;
                    }
                }); }
                break;

            case Defs.MasterTableName.mst_esp:
                if (param.mst_esp != null) { this.parseMasterData<MstEsp>(param.mst_esp, name.ToString(), corrupted_tables, (table) =>
                {
                    mst_esp = new Dictionary<int, MstEsp>();
                    foreach (MstEsp data in table)
                    {
                        mst_esp[data.esp_id] = data;
                    }
                }); }
                break;

            case Defs.MasterTableName.mst_ability:
                if (param.mst_ability != null) { this.parseMasterData<MstAbility>(param.mst_ability, name.ToString(), corrupted_tables, (table) =>
                {
                    mst_ability = new Dictionary<int, MstAbility>();
                    foreach (MstAbility data in table)
                    {
                        mst_ability[data.ability_id] = data;
                    }
                }); }
				break;

			case Defs.MasterTableName.mst_mod:
				if (param.mst_mod != null) { this.parseMasterData<MstMod>(param.mst_mod, name.ToString(), corrupted_tables, (table) =>
				{
					mst_mod = new Dictionary<int, MstMod>();
					foreach (MstMod data in table)
					{
						mst_mod[data.mod_id] = data;
					}
				}); }
				break;

			case Defs.MasterTableName.mst_limit_over_limit:
				if (param.mst_limit_over_limit != null) { this.parseMasterData<MstLimitOverLimit>(param.mst_limit_over_limit, name.ToString(), corrupted_tables, (table) =>
				{
					// Only the limit value is stored, so GetLimitOverLimit returns an int without
					// a row object.
					mst_limit_over_limit = new Dictionary<int, int>();
					foreach (MstLimitOverLimit data in table)
					{
						mst_limit_over_limit[data.rarity] = data.limit;
					}
				}); }
				break;
			case Defs.MasterTableName.mst_limit_over_gauge:
				if (param.mst_limit_over_gauge != null) { this.parseMasterData<MstLimitOverGauge>(param.mst_limit_over_gauge, name.ToString(), corrupted_tables, (table) =>
				{
					mst_limit_over_gauge = new Dictionary<int, List<MstLimitOverGauge>>();
					foreach (MstLimitOverGauge data in table)
					{
						// The list for a rarity is created the first time that rarity appears.
						// Later rows append in table order, so all gauge rows for one rarity stay
						// together.
						if (!mst_limit_over_gauge.ContainsKey(data.rarity))
						{
							mst_limit_over_gauge.Add(data.rarity, new List<MstLimitOverGauge>());
						}
						mst_limit_over_gauge[data.rarity].Add(data);
					}
				}); }
				break;
            case Defs.MasterTableName.mst_town:
				if (param.mst_town != null) { this.parseMasterData<MstTown>(param.mst_town, name.ToString(), corrupted_tables, (table) =>
				{
					mst_town = new Dictionary<int, MstTown>();
					foreach (MstTown data in table)
					{
						mst_town[data.town_id] = data;
					}
				}); }
				break;
			case Defs.MasterTableName.mst_reward:
				if (param.mst_reward != null) { this.parseMasterData<MstReward>(param.mst_reward, name.ToString(), corrupted_tables, (table) =>
				{
					mst_reward = new Dictionary<int, List<MstReward>>();
					foreach (MstReward data in table)
					{
                        // Groups rows by reward_id instead of overwriting, so one reward can list
                        // several goods; row order within a group follows the table.
                        if( !mst_reward.ContainsKey( data.reward_id ) )
                        {
                            mst_reward.Add( data.reward_id, new List<MstReward>() );
                        }
                        mst_reward[data.reward_id].Add( data );
					}
				}); }
				break;
            case Defs.MasterTableName.mst_reward_pack:
                if( param.mst_reward_pack != null )
                {
                    this.parseMasterData<MstRewardPack>( param.mst_reward_pack, name.ToString(), corrupted_tables, ( table ) =>
                    {
                        mst_reward_pack = new Dictionary<int, List<MstRewardPack>>();
                        foreach( MstRewardPack data in table )
                        {
                            // Groups rows by reward_pack_id, creating each list on first sight, so
                            // a pack keeps all its goods and weights in table order.
                            if( !mst_reward_pack.ContainsKey( data.reward_pack_id ) )
                            {
                                mst_reward_pack.Add( data.reward_pack_id, new List<MstRewardPack>() );
                            }
                            mst_reward_pack[data.reward_pack_id].Add( data );
                        }
                    } );
                }
                break;
            case Defs.MasterTableName.mst_reward_num_group:
                if( param.mst_reward_num_group != null )
                {
                    this.parseMasterData<MstRewardNumGroup>( param.mst_reward_num_group, name.ToString(), corrupted_tables, ( table ) =>
                    {
                        mst_reward_num_group = new Dictionary<int, List<MstRewardNumGroup>>();
                        foreach( MstRewardNumGroup data in table )
                        {
                            // Groups rows by num_group_id, creating each list on first sight, so
                            // every count and weight entry of a group is kept in table order.
                            if( !mst_reward_num_group.ContainsKey( data.num_group_id ) )
                            {
                                mst_reward_num_group.Add( data.num_group_id, new List<MstRewardNumGroup>() );
                            }
                            mst_reward_num_group[data.num_group_id].Add( data );
                        }
                    } );
                }
                break;
        }
    }

    /// <summary>
    /// Connects verification to the table builders. On success the deserialized row array is passed
    /// to callback. On failure the table name is recorded, callback is not run, and the existing
    /// dictionary keeps its contents.
    /// </summary>
    private void parseMasterData<T>(MasterJson param, string table_name, List<string> corrupted_tables, Action<T[]> callback)
    {
        T[] result;
        if (this.tryParseMasterData<T>(param, table_name, out result))
        {
            if (callback != null) { callback(result); }
        }
        else
        {
            corrupted_tables.Add(table_name);
        }
    }

    private bool tryParseMasterData<T>(MasterJson param, string table_name, out T[] result)
    {
        bool ret = true;
        // A non-null json means the server sent the table body. A null json means only a hash
        // came, and the copy saved on the device under table_name must be used.
        if( param.json != null )
        {
            // The received body is accepted only when its MD5 matches the hash sent with it.
            if( md5Check( param.json, param.hash ) )
            {
                // After the rows are deserialized, the verified MasterJson is saved under
                // table_name, so a later response that carries only the hash can be served from
                // the device.
                result = APIBase.ToObject<MasterData<T>>( param.json ).data;

                // 整合性が確認できたらローカルに保存
                this.SaveData<MasterJson>(table_name, ref param);
            }
            else
            {
                Debug.LogWarning("受け取ったマスタデータ " + table_name + " が破損しています。");
                result = null;
                ret = false;
            }
        }
        else
        {
            // LoadData reports through its return value whether a saved copy exists under this
            // table name.
            MasterJson load_data = null;
            if (this.LoadData<MasterJson>(table_name, ref load_data))
            {
                // The saved copy must carry the same hash string as the response, and its json
                // must really hash to that value. A stale copy therefore fails the first test, and
                // a damaged one fails the second.
                if( ( load_data.hash == param.hash ) && md5Check( load_data.json, param.hash ) )
                {
                    result = APIBase.ToObject<MasterData<T>>( load_data.json ).data;
                }
                else
                {
                    Debug.LogWarning("保存されているマスタデータ " + table_name + " が破損しています。");
                    result = null;
                    ret = false;
                }
            }
            else
            {
                // With no saved copy and no body from the server, the table counts as corrupted,
                // so Load will request it again by name.
                Debug.LogWarning("保存されているマスタデータ " + table_name + " が破損しています。");
                result = null;
                ret = false;
            }
        }
        return ret;
    }

    private static bool md5Check(string s, string md5)
    {
        // A null string passes only when the expected hash is also null. No hash is computed in
        // that case.
        if ( s == null )
        {
            return md5 == null;
        }

        using( MD5 md5_calculater = MD5.Create() )
        {
            // The hash is taken over the UTF-8 bytes of the text, so both sides must hash the same
            // encoding for the strings to match.
            byte[] hash = md5_calculater.ComputeHash( Encoding.UTF8.GetBytes( s ) );

            StringBuilder sb = new StringBuilder();
            // Each byte becomes two lowercase hex digits, giving 32 characters for MD5. Example:
            // bytes 0x0A and 0xFF become "0aff".
            foreach ( var b in hash )
            {
                sb.Append( b.ToString( "x2" ) );
            }

            // Plain string equality, so it is case-sensitive: an expected hash written in
            // uppercase hex never matches.
            return sb.ToString() == md5;
        }
    }
    #endregion


    #region ユーティリティ
    private static string toKey(int value1, int value2)
    {
        // Joins the two numbers with a hyphen. Example: 3 and 12 give "3-12", and -1 and 5 give
        // "-1-5".
        return value1 + "-" + value2;
    }
    #endregion
}
