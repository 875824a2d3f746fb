using UnityEngine;
using System;

//-----------------------------------------------------------------------------
/**
 *  修理カプセルデータクラス
 */

public class SO_RepairCapsuleData : ScriptableObject {

    // 使用中ステータス（０＝未使用、１＝修理中）
    public int i_Status;

    // 修理前ステータス
    public int i_RepairStatus;

    /// <summary>
    /// 修理開始時間
    /// </summary>
    public DateTime tmRepair;
    
    /// <summary>
    /// 修理に必要な時間（ｍｉｎ
    /// </summary>
	public int i_RepairTime;
	
    /// <summary>
    /// 修理中のドールＩＤ（－1＝対象なし）
    /// </summary>
	public int i_DollID;
    /// <summary>
    /// ドールステータス０＝ゴール状態
    /// </summary>
	public int i_DollStatus; 
}
