using UnityEngine;

/// <summary>
/// ガチャで出た1件分の表示データ。
/// PlayGachaResultData がマスタと AssetBundle から作り、GachaAnimResult が1件ずつ見せる。
/// </summary>
public class GachaResultData
{
	public string Name;				// 表示名（ドールはバリエーション名＋基本名）
	public Texture2D Texture;		// ドールの画像（色）
	public Texture2D AlphaTexture;	// ドールの画像（アルファ、マテリアルの _SubTex）
	public Sprite Sprite;			// パーツの画像
	public AudioClip Voice;			// ドールのボイス（パーツは無し）
	public int Type;				// Defs.GachaOrderType（1:ドール 2:パーツ）
	public int Rarity;				// Defs.ExchangeRarity（1～4）
}
