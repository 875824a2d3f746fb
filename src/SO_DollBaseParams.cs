/*
 * Unity ScriptableObject asset holding a doll's base parameters: weight, maker, personality,
 * skills and action ratios. It has no methods, and SO_DollBoardParams extends it.
 */
using UnityEngine;
using System.Collections.Generic;

public class SO_DollBaseParams : ScriptableObject {
	
	/// <summary>
	/// These initializers run for each new instance, and values saved in an asset replace them when
	/// it loads.
	/// </summary>
	public float				f_Weight		= 10.0f;
	public float				f_PowerEfficiency = 10.0f;
	
	public int					i_MakerID;				// メーカー(人形製造会社名)
	public int					i_Psycho;				// 人形の性格
	public int					i_PsyCost;				// 性格によるＭＢ容量増減
	/// <summary>
	/// The argument 5 only reserves capacity, so both lists start with zero entries and can grow
	/// past five.
	/// </summary>
	public List<int>			i_SkillIDList = new List<int>(5);				// 保有スキルIDリスト
	public List<int>			i_SkillLvList = new List<int>(5);				// 保有スキルのレベルリスト
	public int					i_Type;					// 人形のタイプ(VA系かNF系か)
	
	public float				f_BattleRate;			// 近接攻撃に対する通常戦闘の比率
	public float				f_ShootRate;			// 射撃攻撃に対する通常攻撃の比率
	public float				f_AvoidRate;			// 回避行動比率
	public float				f_DisturbRate;			// 妨害行動比率
	public int					i_Personal;				// 人形のボード配置属性(どこに配置すると補正がかかるか) ※ONLYモード時
	public int					i_PlayStyle;			// 人形のプレイスタイル
	
}
