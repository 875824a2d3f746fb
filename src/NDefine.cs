/*
 * Each read of DollFavoriteMap builds a new dictionary from the doll master data. The key is the
 * first six characters of each prefab name, and each entry gets the menu voice file list.
 */
using System.Collections.Generic;

/// <summary>
/// ドール関連の定義。ドールのボイスは Resources の PATH_VOICES/ドールのフォルダ名/ファイル名 に置かれる。
/// </summary>
public static class NDefine
{
	/// <summary>ボイスの Resources フォルダ</summary>
	public const string PATH_VOICES = "Voices";

	/// <summary>メニュー画面(強化など)で鳴らすボイスのファイル名</summary>
	private static readonly string[] MENU_VOICE_FILES = { "006" };

	/// <summary>
	/// ドールごとのデータ
	/// </summary>
	public class DollFavorite
	{
		/// <summary>フォルダ内のボイスファイル名</summary>
		public List<string> Voice_File = new List<string>();
	}

	/// <summary>
	/// ドールのフォルダ名(プレハブ名の先頭6文字)ごとのデータ。ドールマスターから作る。
	/// </summary>
	public static Dictionary<string, DollFavorite> DollFavoriteMap
	{
		get
		{
			var map = new Dictionary<string, DollFavorite>();
			foreach (var doll in ModelManager.MasterDataModel.GetDolls())
			{
				// Prefab names need at least six characters, or Substring throws.
				string folder = doll.doll_prefab.Substring(0, 6);
				// Dolls that share a folder get one entry, and the later ones are skipped.
				if (!map.ContainsKey(folder))
				{
					var favorite = new DollFavorite();
					favorite.Voice_File.AddRange(MENU_VOICE_FILES);
					map.Add(folder, favorite);
				}
			}
			return map;
		}
	}
}
