using UnityEngine;

/// <summary>
/// チーム情報（チュートリアル向け）
/// </summary>
public class SO_TeamSetting : ScriptableObject {
	/// <summary>
	/// チーム情報
	/// </summary>
	public SO_IngameSetting.TeamSetting Settings{ get{ return settings; } }
	/// <summary>
	/// Wraps a TeamSetting in its own asset so tutorial battles can share team data.
	/// </summary>
	[SerializeField] private SO_IngameSetting.TeamSetting settings;
}
