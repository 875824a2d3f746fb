using System;

/// <summary>
/// パーツ一覧のノードが持つパーツの情報
/// </summary>
[Serializable]
public struct partsInfo
{
	public int		idx;			// 一覧でのインデックス
	public string	name;			// パーツ名
	public string	folderName;		// リソースのフォルダ名
	public string	rcName;			// リソース名
}
