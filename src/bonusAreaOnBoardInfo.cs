using System;

/// <summary>
/// ボード上のエリアボーナス１つ分の情報
/// </summary>
[Serializable]
public struct bonusAreaOnBoardInfo
{
	public int layoutID;	// ボーナスのマス（マスタでは25配列、ドールに持たせるときは49配列）
	public int typeID;		// ボーナス種別（MasterDataTable.nAreaBonus）
}
