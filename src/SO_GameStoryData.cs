using UnityEngine;
using System;

[Serializable]
public class StorySectionData{
	public int	id;				// セクション番号
	public int	type;			// バトルエリア表示タイプ
								// 1:通常バトル 2:ミッションバトル 3:ＨＰ0画面 4:シーンマップ
	public int	stageID;		// セクションに対応したステージID ※0なら不明扱い
	public bool isLockData;		// ロック判定
	public bool isOnMap;		// 発見判定
	public bool isNewData;		// 新規判定
	public bool isClearData;	// クリア判定
	/// <summary>
	/// A fresh section starts at 0, which is neither 1 nor -1.
	/// </summary>
	public int missionChk1;		// ミッション条件1の判定(成:1 不成立:-1)
	public int missionChk2;		// ミッション条件2の判定
	public int missionChk3;		// ミッション条件3の判定
}

[Serializable]
public class StoryChapterData{
	public StorySectionData[]	sectionData;
	/// <summary>
	/// Kept separately from sectionData.Length, so it must be updated whenever the array changes.
	/// </summary>
	public int					nSection;
}

[Serializable]
public class SO_GameStoryData : ScriptableObject {
	// シーンマップ情報
    public StorySectionData[] sceneMapInfoData;

	//------------------
	// ストーリー情報
	// 稼動中のチャプター一覧
	public StoryChapterData[]	chapterData;	// 「章」データ
	/// <summary>
	/// Kept separately from chapterData.Length and must match it.
	/// </summary>
	public int					nChapter;		// チャプター数
}
