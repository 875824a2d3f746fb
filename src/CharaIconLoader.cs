/*
 * Finds a character icon by prefab name in a dictionary that the caller supplies and may share. A
 * name not yet in it is fetched once through LoadAssetBundleManager and then cached. LoadSprite is
 * a coroutine, so the caller must run it before the callback fires.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// キャラアイコン(chara_icon1)の読み込み。読み込んだアイコンは渡された辞書にプレハブ名で入り、
/// 二度目からは読み込まない
/// </summary>
public class CharaIconLoader
{
	private Dictionary<string, Sprite> _icons;

	public CharaIconLoader(Dictionary<string, Sprite> icons)
	{
		_icons = icons;
	}

	/// <summary>
	/// プレハブ名のアイコンを callback に渡す。まだ無いアイコンは reqFlag のときだけアセットバンドルから読み込む
	/// </summary>
	public IEnumerator LoadSprite(string prefabName, Action<Sprite> callback, bool reqFlag = true)
	{
		// A null or empty name ends the coroutine without calling back at all.
		if (string.IsNullOrEmpty(prefabName))
		{
			yield break;
		}
		Sprite icon;
		if (!_icons.TryGetValue(prefabName, out icon))
		{
			if (!reqFlag)
			{
				yield break;
			}
			// Whatever the loader hands back is cached, even null. A failed load is then not
			// retried, and later calls pass null to the callback.
			yield return LoadAssetBundleManager.Instance.LoadCharaIcon(prefabName, (Sprite res) =>
			{
				icon = res;
			});
			_icons[prefabName] = icon;
		}
		callback(icon);
	}
}
