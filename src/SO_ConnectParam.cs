/*
 * Describes one set of combination values, keyed by additionId. It holds a list of PartsParameter
 * entries, each pairing part or type IDs with per-rarity RarityParameter entries, and each of
 * those holds a list of EffectParameter records. An EffectParameter names a boost kind (damage,
 * cool time or technique replacement), attack and cool-time values that are each added or
 * multiplied, and five replacement technique IDs. Every type here is a passive container with
 * get-only properties over serialized fields, and SO_ConnectParamList indexes these assets by
 * additionId.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 選出ページで設定した結合値を格納したクラス
/// </summary>
public class SO_ConnectParam : ScriptableObject
{

    #region 入力項目
    //id
    [SerializeField]
    private int _additionId;

    [SerializeField]
    [Tooltip("種類分ある")]
    private List<PartsParameter> _PartsList;
    #endregion

    #region プロパティ
    /// <summary>
    /// SO_ConnectParamList uses this as its lookup key. Its Get rejects ids of zero or below, so an
    /// asset with such an additionId is stored by Prepare but can never be returned.
    /// </summary>
    public int additionId
    {
        get
        {
            return _additionId;
        }
    }

    public List<PartsParameter> PartsList
    {
        get
        {
            return _PartsList;
        }
    }

    #endregion

}

[System.Serializable]
public class PartsParameter
{
    [SerializeField]
    [Tooltip("ﾊﾟｰﾂIDかタイプIDが入る ﾊﾟｰﾂIDの場合はレアリティは１個　タイプIDの場合はレアリティはその分ある")]
    private List<int> _PartsIdList;

    [SerializeField]
    [Tooltip("パーツID入力部分にタイプが入力されたらレアリティ分ある")]
    private List<RarityParameter> _RarityList;

    /// <summary>
    /// Nothing here checks that RarityList's length matches what the tooltips describe for part IDs
    /// versus type IDs, so code indexing RarityList by rarity needs its own bounds check.
    /// </summary>
    public List<int> PartsIdList
    {
        get
        {
            return _PartsIdList;
        }
    }

    public List<RarityParameter> RarityList
    {
        get
        {
            return _RarityList;
        }
    }
}

[System.Serializable]
public class RarityParameter
{
    [SerializeField]
    private List<EffectParameter> _EffectList; 

    public List<EffectParameter> EffectList
    {
        get
        {
            return _EffectList;
        }
    }
}

[System.Serializable]
public class EffectParameter
{
    public enum BoostTypes
    {
        DmageBoost,  //技の攻撃力を増減
        CoolTimeBoost, //クールタイムを増減
        Rewrite //技を置き換える
    }

    /// <summary>
    /// AttackEffectType and CoolTimeEffectType each pick ADD or Multiplier independently, so one
    /// record can add to attack while multiplying cool time.
    /// </summary>
    public enum BoostVal
    {
        ADD,  
        Multiplier
    }

    [SerializeField]
    private BoostTypes _BoostType;

    [SerializeField]
	private float _AttackEffect;   //増減する値

    [SerializeField]
    private BoostVal _AttackEffectType;   //増減する値のタイプ

    [SerializeField]
	private float _CoolTimeEffect;   //増減する値

    [SerializeField]
    private BoostVal _CoolTimeEffectType;   //増減する値のタイプ

    /// <summary>
    /// Five separate replacement IDs are stored, and this class does not choose between them.
    /// </summary>
    [SerializeField]
    private int _x1ReplaceModId;			//うってかわってほしい技id

    [SerializeField]
    private int _x2ReplaceModId;			//うってかわってほしい技id

    [SerializeField]
    private int _x3ReplaceModId;			//うってかわってほしい技id

    [SerializeField]
    private int _x4ReplaceModId;			//うってかわってほしい技id

    [SerializeField]
    private int _over5ReplaceModId;	//うってかわってほしい技id

    public BoostTypes BoostType
    {
        get
        {
            return _BoostType;
        }
    }

    public float AttackEffect
    {
        get
        {
            return _AttackEffect;
        }
    }

    public BoostVal AttackEffectType
    {
        get
        {
            return _AttackEffectType;
        }
    }

    public float CoolTimeEffect
    {
        get
        {
            return _CoolTimeEffect;
        }
    }

    public BoostVal CoolTimeEffectType
    {
        get
        {
            return _CoolTimeEffectType;
        }
    }

    public int x1ReplaceModId
    {
        get
        {
            return _x1ReplaceModId;
        }
    }

    public int x2ReplaceModId
    {
        get
        {
            return _x2ReplaceModId;
        }
    }

    public int x3ReplaceModId
    {
        get
        {
            return _x3ReplaceModId;
        }
    }

    public int x4ReplaceModId
    {
        get
        {
            return _x4ReplaceModId;
        }
    }

    public int over5ReplaceModId
    {
        get
        {
            return _over5ReplaceModId;
        }
    }
}
