using UnityEngine;

/// <summary>
/// Per-owned-part state. It holds current stats next to their max_ counterparts, plus level,
/// experience and equip slots. Each current value is expected to stay at or below its max_ value.
/// </summary>
public class SO_PartsBaseParam : ScriptableObject {

    /// <summary>
    /// パーツ名
    /// </summary>
    public string s_PartsName;

    /// <summary>
    /// Has no summary. The name suggests an icon resource name, but nothing shown reads it.
    /// </summary>
    public string eventIconName;
    
    /// <summary>
    /// パーツID
    /// </summary>
    public int id;

    /// <summary>
    /// パーツのマスタID
    /// </summary>
    public int i_masterID;

    /// <summary>
    /// 総合能力値
    /// </summary>
    public int ability;

    /// <summary>
    /// 格闘能力
    /// </summary>
    public int melee;

    /// <summary>
    /// 射撃能力
    /// </summary>
    public int shot;

    /// <summary>
    /// 速度能力
    /// </summary>
    public int speed;

    /// <summary>
    /// 耐久能力
    /// </summary>
    public int defence;

    /// <summary>
    /// 総合能力値
    /// </summary>
    public int max_ability;

    /// <summary>
    /// 格闘能力
    /// </summary>
    public int max_melee;

    /// <summary>
    /// 射撃能力
    /// </summary>
    public int max_shot;

    /// <summary>
    /// 速度能力
    /// </summary>
    public int max_speed;

    /// <summary>
    /// 耐久能力
    /// </summary>
    public int max_defence;

    /// <summary>
    /// 総合値
    /// </summary>
    public int total;

    /// <summary>
    /// 経験値
    /// </summary>
    public int i_exp;

    /// <summary>
    /// レベル
    /// </summary>
    public int i_nowLevel;

    /// <summary>
    /// ロックステータスフラグ
    /// </summary>
    public bool lockStatus;

    /// <summary>
    /// Ｈｐ
    /// </summary>
	public int i_Hp = 10;

    /// <summary>
    /// Ｍａｘｈｐ
    /// </summary>
	public int i_maxHp = 10;

    /// <summary>
    /// 次の値に必要な経験値
    /// </summary>
    public int i_nextExp = 100;

    /// <summary>
    /// 最大レベル
    /// </summary>
	public int i_maxLevel = 50;

    /// <summary>
    /// 使用中のＩＤ
    /// </summary>
    public int i_usedID;

    /// <summary>
    /// 現在装備中のモジュールのしょかいちID
    /// -1＝モジュール装着出来るＩＤ
    /// </summary>
    public int i_orgUsedID;
    /// <summary>
    /// Companion to i_orgUsedID. Its meaning is not stated anywhere in the shown code.
    /// </summary>
    public int i_orgEquip_flag;

    /// <summary>
    /// 新規フラグ
    /// </summary>
    public bool newStatus = true;

    /// <summary>
    /// タイプ：パワー、スピード、テクなど
    /// </summary>
    public int i_type;

    /// <summary>
    /// i_type の値（Defs.PartsType と同じ番号）
    /// </summary>
    public enum PartsType
    {
        PARTS_TYPE_CORE = 1,        // 電池
        PARTS_TYPE_EXTENSION = 2,   // CPU
        PARTS_TYPE_WRESTLE = 4,     // 格闘MOD
        PARTS_TYPE_SHOOT = 5,       // 射撃MOD
        PARTS_TYPE_DEFENCE = 6,     // 防御MOD
    }

    /// <summary>
    /// 売却値段
    /// </summary>
    public int i_Price;

    /// <summary>
    /// レアリティ
    /// </summary>
    public int i_Rare;

    /// <summary>
    /// 回転数
    /// </summary>
    public int i_Rotate = 1;

    /// <summary>
    /// パーツの形状ＩＤ
    /// </summary>
    public int shape_id;

    /// <summary>
    /// 装備しているスロットのレイアウト情報１
    /// </summary>
    public string layout00 = "00000";
    
    /// <summary>
    /// 装備しているスロットのレイアウト情報２
    /// </summary>
    public string layout01 = "00000";
    
    /// <summary>
    /// 装備しているスロットのレイアウト情報３
    /// </summary>
    public string layout02 = "00000";
   
    /// <summary>
    /// 装備しているスロットのレイアウト情報４
    /// </summary>
    public string layout03 = "00000";
   
    /// <summary>
    /// 装備しているスロットのレイアウト情報５
    /// </summary>
    public string layout04 = "00000";

    /// <summary>
    /// ＣＰＵスキルＩＤ
    /// </summary>
    public int i_skillID;

    /// <summary>
    /// ＣＰＵスキル用溜まりメーター量
    /// </summary>
    public int i_exGuage;

    /// <summary>
    /// ＣＰＵスキル用溜まりメーター量タイプ
    /// 一回ごと、レベルアップで、などの判定
    /// </summary>
    public int i_exTypeID;

    /// <summary>
    /// ＣＰＡ使用情報　使用されている場合の他パーツのidx番号
    /// </summary>
    public int i_ConnectID;

    /// <summary>
    /// The mod_ fields describe an attached module. Nothing shown links them to i_orgUsedID.
    /// </summary>
    public int mod_id;
    public string mod_name;
    public string mod_description;
    public int mod_type;
}
