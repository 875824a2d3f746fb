using System;

/// <summary>
/// get-board-info で受け取るドールの元のステータス（パーツを含まない値）
/// </summary>
[Serializable]
public struct DollOriginalParam
{
	public int doll_hp;				// 体力
	public int doll_ability;		// アビリティ
	public int doll_melee;			// 格闘基礎ステ
	public int doll_shot;			// 射撃基礎ステ
	public int doll_speed;			// 速度基礎ステ
	public int doll_defence;		// 防御基礎ステ
	public int base_doll_melee;		// 格闘種別ステ
	public int base_doll_shot;		// 射撃種別ステ
	public int base_doll_speed;		// 速度種別ステ
	public int base_doll_defence;	// 防御種別ステ
}
