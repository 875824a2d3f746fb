/// <summary>
/// BGM番号（メンバー名はアセット名。値は名前の番号）
/// </summary>
public enum BgmNo : int
{
	/// <summary>
	/// Zero is the default value of any unset BgmNo field.
	/// </summary>
	None = 0,
	bgm001 = 1,
	bgm002 = 2,
	bgm003 = 3,
	bgm004 = 4,
	bgm005 = 5,
	bgm006 = 6,
	bgm007 = 7,
	bgm100 = 100,
	bgm218 = 218,
}
