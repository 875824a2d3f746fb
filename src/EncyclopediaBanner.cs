/*
 * One gacha banner in the encyclopedia main screen. SetGachaData stores its index, the main script
 * and the gacha data, and loads the banner image. Clicks move the main screen's banner carousel
 * one step toward this banner, mark the dolls in the listed gacha, or open the Gacha scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class EncyclopediaBanner : MonoBehaviour {
	[Header("バナーアイコン")]
	[SerializeField] Image BannerImage;

	//図鑑メインの依存関係スクリプト
	EncyclopediaMain encyclopediaMain;
	IList<EncyclopediaListDoll> listDoll;

	/// <summary>
	/// ガチャデータ
	/// </summary>
	private MasterDataModel.MstDictionaryGachaData _GachaData;
	/// <summary>
	/// イベントインデックス
	/// </summary>
	private int _Index;
	/// <summary>
	/// ガチャデータ
	/// </summary>
	public MasterDataModel.MstDictionaryGachaData GachaData { get { return _GachaData; } }
	/// <summary>
	/// イベントインデックス
	/// </summary>
	public int Index {get{ return _Index; }}

	public IEnumerator SetGachaData(int _index, EncyclopediaMain _scr, MasterDataModel.MstDictionaryGachaData _gachaData)
	{
		_Index = _index;
		encyclopediaMain = _scr;
		listDoll = _scr.EncyclopediaListDoll;
		_GachaData = _gachaData;

		BannerImage.sprite = null;

		yield return APIBase.LoadBannerTexture( _GachaData.banner , (texture) => 
		{
			// An empty banner name leaves the sprite null.
			if (_GachaData.banner != string.Empty) 
			{
				BannerImage.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);

				BannerImage.SetNativeSize();
			}
		});
	}

	public void OnClickEventBanner() 
	{
		int moveValue = 0;
		// Wrap-around: with eventIndexMax 3 and eventIndex 2, clicking banner 0 gives +1; banner 2
		// clicked while at 0 gives -1.
		if (_Index == 0 && encyclopediaMain.eventIndex == encyclopediaMain.eventIndexMax - 1) {
			moveValue = 1;
		} else if (_Index == encyclopediaMain.eventIndexMax - 1 && encyclopediaMain.eventIndex == 0) {
			moveValue = -1;
		} else {
			if (encyclopediaMain.eventIndex > _Index) {
				moveValue = -1;
			}
			if (encyclopediaMain.eventIndex < _Index) {
				moveValue = 1;
			}
		}

		encyclopediaMain.SetEventBannerIndex(moveValue);
	}

	public void SetBannerList()
	{
		foreach (var _list in listDoll) {
			// Each listed doll is flagged by whether this gacha's doll_ids include it.
			bool isEventDoll = _GachaData.doll_ids.Contains( _list.DollData.doll_id );
			_list.SetEventView(isEventDoll);
		}
	}

	public void OnClickGotoGacha()
	{
		SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("Gacha",SceneChangeManager.LoadingType.Image,false,true);
	}
}
