/// <summary>
/// ボイス番号（メンバー名はアセット名。値は名前の番号）
/// 起動時に読み込むボイスは無く、ボイスはクリップを直接渡して再生する
/// </summary>
public enum VoiceNo : int
{
	NONE = 0,
}
