/*
 * Holds one gacha play's master data and response across scene loads, and turns each result into a
 * GachaResultData with name, type, rarity and loaded assets. SaveData must run before
 * DownloadAssets, whose coroutine handles results one at a time and waits for every asset load;
 * those loads run on the ModelManager instance. isDownloading stays true until the end, and
 * results is assigned only after every entry is built.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayGachaResultData : MonoBehaviour
{
	public MasterDataModel.MstGachaData mstGachaData { get; private set; }
	public MasterDataModel.GachaCategory gachaCategory { get; private set; }
	public MasterDataModel.OrderData orderData { get; private set; }
	public UserDataModel.PlayGachaResponse playGachaReponse { get; private set; }
	public bool isDownloading { get; private set; }
	public GachaResultData[] results { get; private set; }

	void Awake()
	{
		// Keeps the object alive through scene changes; Destory is how it is removed.
		DontDestroyOnLoad(this);
	}

	public void SaveData(
		MasterDataModel.MstGachaData mstGachaData, 
		MasterDataModel.GachaCategory gachaCategory, 
		MasterDataModel.OrderData orderData, 
		UserDataModel.PlayGachaResponse playGachaReponse
		)
	{
		this.mstGachaData = mstGachaData;
		this.gachaCategory = gachaCategory;
		this.orderData = orderData;
		this.playGachaReponse = playGachaReponse;
	}

	public void DownloadAssets()
	{
		StartCoroutine(downloadAssets());
	}

	private IEnumerator downloadAssets()
	{
		this.isDownloading = true;

		// A missing response or results array yields an empty array instead of an error.
		int count = this.playGachaReponse != null && this.playGachaReponse.results != null ? this.playGachaReponse.results.Length : 0;
		var gotGoodsInfo = new GachaResultData[count];

		for (int i = 0; i < count; i++)
		{
			// These defaults remain for null results, unlisted goods types or ids missing from
			// master data.
			var gotGoodsData = new GachaResultData()
			{
				Name = string.Empty, 
				Voice = null, 
				Type = 2, 
				Rarity = 1
			};

			var result = this.playGachaReponse.results[i];
			if (result != null)
			{
				switch (result.goods_type)
				{
					case (int)Defs.ProductType.DOLL:
						var mst = ModelManager.MasterDataModel.GetDoll(result.goods_id);
						if (mst != null)
						{
							// Variation first: variation "X" and basic "Y" give "X Y".
							gotGoodsData.Name = !string.IsNullOrEmpty(mst.variation_name) ? mst.variation_name + " " + mst.basic_name : mst.basic_name;
							gotGoodsData.Type = 1;
							gotGoodsData.Rarity = mst.rarity;

							// Image and then voice load in sequence, each finishing before the
							// next starts.
							yield return StartCoroutine(downloadDollImage(gotGoodsData, mst.doll_prefab));
							yield return StartCoroutine(downloadDollVoice(gotGoodsData, mst.doll_prefab));
						}
						break;
					case (int)Defs.ProductType.PARTS:
						var p = ModelManager.MasterDataModel.GetParts(result.goods_id);
						if (p != null)
						{
							gotGoodsData.Name = p.name;
							gotGoodsData.Type = 2;
							gotGoodsData.Rarity = p.rarity;

							yield return StartCoroutine(downloadPartsImage(p, gotGoodsData, p.type, p.shape_type));
						}
						break;
				}
			}

			gotGoodsInfo[i] = gotGoodsData;
		}

		// Assigned only here, so readers see either null or the complete array.
		this.results = gotGoodsInfo;
		this.isDownloading = false;
	}

	private static IEnumerator downloadDollImage(GachaResultData data, string name)
	{
		var assetName = name;
		var assetBundleName = "gacharesult/" + name;
	
		data.Texture = null;
		yield return ModelManager.Instance.StartCoroutine(SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.LoadTexture(
			assetBundleName,
			assetName,
			(Texture loaded_texture) =>
			{
				data.Texture = (Texture2D)loaded_texture;
			},
			isAuto:true
			));

		// 失敗したら豆腐画像表示のままにする
		if (data.Texture != null)
		{
			yield return ModelManager.Instance.StartCoroutine(SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.LoadTexture(
				assetBundleName,
				assetName + "_a",
				(Texture loaded_a_texture) =>
				{
					data.AlphaTexture = (Texture2D)loaded_a_texture;
				},
				isAuto: true
				));
		}
	}

	private static IEnumerator downloadDollVoice(GachaResultData data, string prefab)
	{
		// Prefab "ch12_body" loses "ch" and splits to "12", giving bundle "voices/ch0012" and
		// asset "ch0012_007". The text before the first underscore must be numeric once "ch" is
		// removed, or Convert.ToInt32 throws.
		int type = Convert.ToInt32(prefab.Replace("ch", string.Empty).Split('_')[0]);
		
		var assetName = string.Format("ch{0:D4}_007", type);
		var assetBundleName = string.Format("voices/ch{0:D4}", type);
		
		yield return ModelManager.Instance.StartCoroutine(SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.LoadAudioClip(
			assetBundleName,
			assetName,
			(AudioClip clip) =>
			{
				data.Voice = clip;
			},
			isAuto: true
			));
	}

	private static IEnumerator downloadPartsImage(MasterDataModel.MstParts mst, GachaResultData data, int type, int shape_type)
	{
		// The thumbnail name serves as both the asset name and the bundle suffix.
		var assetName = SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.LoadPartsAssetName(
			mst,
			(Defs.PartsType)type,
			(Defs.PartsSizeType)shape_type,
			isThumb: true
			);

		var assetBundleName = "gacharesult/" + assetName;
		yield return ModelManager.Instance.StartCoroutine(SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.LoadSprite(
			assetBundleName,
			assetName,
			(Sprite sprite) =>
			{
				data.Sprite = sprite;
			},
			isAuto: true
			));
	}

	public void Destory()
	{
		// Destroys the whole GameObject, which DontDestroyOnLoad otherwise keeps across scenes.
		Destroy(gameObject);
	}
}
