using UnityEngine;

/// <summary>
/// ショップマスターデータ
/// </summary>
public class SO_ShopParam : ScriptableObject {

    /// <summary>
    /// 工場・プラントレベル
    /// </summary>
    public int i_plantLevel;

    /// <summary>
    /// 製造能力（１時間あたりの部品作成数）
    /// </summary>
    public int i_productValue; // [個/h]

    /// <summary>
    /// 部品在庫最大量
    /// </summary>
    public int i_stockVolume; // [個]

    /// <summary>
    /// １日最大挑戦回数
    /// </summary>
    public int i_maxVolumeTime; // [回]

    /// <summary>
    /// 増設費用
    /// </summary>
    public int i_upgradeMoney; // [円]

    /// <summary>
    /// 増設に必要な出金時間
    /// </summary>
    public int i_upgradeTime; // [ｓ]

    /// <summary>
    /// 研究機関要求レベル
    /// </summary>
    public int i_developLevel; // [Lv]
}
