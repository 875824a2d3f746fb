using System;

/// <summary>
/// ボードに配置されたパーツ１つ分の情報（サーバの board_info にもこの形で保存される）
/// </summary>
[Serializable]
public struct partsOnBoardInfo
{
	public int		i_PartsID;		// ユーザーパーツID
	public int		i_SetID;		// パーツ中心のマス（画面内は７×７の49配列、サーバ保存時は５×５の25配列）
	public int		i_SerialNo;		// 配置した順の通し番号
	public float	f_combo;		// リンクによる倍率
	public bool		b_Status;		// 状態フラグ
	public int		i_dollID;		// 配置先のユーザードールID
}
