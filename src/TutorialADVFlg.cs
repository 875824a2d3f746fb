using System;

/// <summary>
/// チュートリアルADVフラグ（"tutorialProgressData" に保存するストーリーチュートリアルの既読ビット）
/// </summary>
[Flags]
public enum TutorialADVFlg : int
{
	NONE			= 0,
	Prologue		= 1 << 0,	// プロローグ（RootMenu）
	DollList		= 1 << 1,	// ドール一覧
	DollPuzzle		= 1 << 2,	// 組み立て
	DollPower		= 1 << 3,	// ドール強化
	DollTeamEdit	= 1 << 4,	// ドール編成
	PartsList		= 1 << 5,	// パーツ一覧
	Town			= 1 << 6,	// タウン
	Ingame			= 1 << 7,	// インゲーム
	DollComposition	= 1 << 8,	// 限界突破

	MAX = Prologue | DollList | DollPuzzle | DollPower | DollTeamEdit | PartsList | Town | Ingame | DollComposition
}
