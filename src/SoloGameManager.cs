using UnityEngine;

/// <summary>
/// ソロゲーム（ショップから始めるGマッチ）の進行。
/// 選択中のゲームモードは GlobalGameData.i_nowSelStory に int で入れる。
/// </summary>
public class SoloGameManager : MonoBehaviour
{
	/// <summary>
	/// ゲームモード
	/// </summary>
	public enum GameMode : int
	{
		NORMAL = 0,	// 通常
	}
}
