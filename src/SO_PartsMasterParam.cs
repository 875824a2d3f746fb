/*
 * Holds one part's master values as a Unity asset: names and resource references, size, weight,
 * power supply and use, recycle values, level limits, initial and maximum stats, rarity, bonus
 * parameters, rotation, layout rows and skill data. It has no methods; fields without an
 * initializer start at zero, false or null.
 */
using UnityEngine;

public class SO_PartsMasterParam : ScriptableObject {

    public string s_PartsName;
    public string s_MakerName;
    public string s_SerialStrID;
    public string s_ResourceName;
    public string s_ImageName;
    public int i_sortID;
    public int i_partsID;// master_parts_id
    public int i_partsSize;// size
    public int i_partsDetail;// details
    /// <summary>
    /// The first four recycle values default to 10, while the fifth has no initializer and starts
    /// at 0.
    /// </summary>
    public int i_RecycleItem00 = 10;// 解体価格00
    public int i_RecycleItem01 = 10;// 解体価格01
    public int i_RecycleItem02 = 10;// 解体価格02
    public int i_RecycleItem03 = 10;// 解体価格03
    public int i_RecycleItem04;// 解体価格04
    public float f_Weight;// weight
    public int i_supplyPower; 
    public int i_usePower; 
    public int i_nowLevel; 
    public bool lockStatus; 
    public int i_LimitBreakCost = 1;
    public int i_Level_UM = 1;

    public int i_Hp = 10;// ヒットポイント
    /// <summary>
    /// Each default maximum is ten times its initial value: power 10 to 100, speed 11 to 110, tech
    /// 12 to 120, IQ 13 to 130.
    /// </summary>
    public float f_InitPower = 10f; // パワー初期値
    public float f_InitSpeed = 11f; // スピード初期値
    public float f_InitTech = 12f;   // テクニク初期値
    public float f_InitIQ = 13f;    // ＩＱ初期値
    public float f_MaxPower = 100f; // パワーＭａｘ値
    public float f_MaxSpeed = 110f; // スピ－ＤＭａｘ値
    public float f_MaxTech = 120f;   // テクニクＭａｘ値
    public float f_MaxIQ = 130f;    // ＩＱＭａｘ値
   public int i_maxLevel = 50; // 最大レベル
    public int i_type;// type
    public int i_Price;// price
    public int i_Rare = 1;// rare
    /// <summary>
    /// Two type/add pairs default to type 1 adding 1 and type 2 adding 2.
    /// </summary>
    public int i_ParamType1 = 1;// param1_type
    public int i_ParamAdd1 = 1;// param1_add
    public int i_ParamType2 = 2;// param2_type
    public int i_ParamAdd2 = 2;// param2_add
    public int i_Rotate = 1;// 回転数
    /// <summary>
    /// Five layout strings, each defaulting to five '0' characters, matching the shape00 to shape04
    /// labels.
    /// </summary>
    public string layout00 = "00000";// shape00
    public string layout01 = "00000";// shape01
    public string layout02 = "00000";// shape02
    public string layout03 = "00000";// shape03
    public string layout04 = "00000";// shape04
    public int i_skillID;
    public int i_exGuage;
    public int i_exTypeID;
    public int i_expSkill;
    /// <summary>
	/// 攻撃タイプID
	/// </summary>
	public int i_Weapon;
}
