/// <summary>
/// スキルエフェクトの移動状態
/// </summary>
public enum state_staitus
{
	IN_MOVE,	// 横から入ってくる
	IN_UP,		// 上に抜けて消える
}
