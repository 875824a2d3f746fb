/// <summary>
/// バトル情報
/// </summary>
public class BattleInfo
{
	/// <summary>
	/// クエストの種類。EventLocaleData.event_type と (int) で比べる
	/// </summary>
	public enum Type : int {
		EVENT_1		= 1,	// メインストーリー
		EVENT_2		= 2,	// サイドストーリー
		FREE		= 3,	// フリークエスト
		EVENT_FOR	= 4,	// 常設イベント
		EVENT		= 5,	// 期間イベント
		STORY		= 7,	// チュートリアルのストーリー
	}
}
