/*
 * Builds the shop top screen: Awake points the common header's back button at "RootMenu", sets its
 * title, caches the shop button and facility-info objects under UI/RootShop, and hides both shop
 * buttons. Start then waits on GetShopList and reveals only the buttons whose shop_type appears in
 * the response, with each campaign icon following that entry's campaign_flag. GetShopList builds a
 * fixed two-entry response locally and invokes the callback before its first yield.
 * OnclickButton_InGame_ChangeScene finds a confirmation dialog by absolute hierarchy path and, on
 * Yes, writes the global game selection and loads the "inGame" scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShopTop : MonoBehaviour {

	private GameObject _shopButtons;
	private GameObject _shopInfos;
	private GameObject _buttonGacha;
	private GameObject _buttonShop;
	private GameObject _buttonGachaCampaignIcon;
	private GameObject _buttonShopCampaignIcon;
	/// <summary>
	/// Looked up again on every click by OnclickButton_InGame_ChangeScene; null there means the
	/// dialog is not in the hierarchy.
	/// </summary>
	GameObject m_Dlg_ChangeScene;

	void Awake() {
		if (UIManager.Instance != null) {
			UIManager.Instance.commonHeader.SetBackScene("RootMenu");
			UIManager.Instance.commonHeader.SetSceneTitle("ショップ");
		}

		// FindChild returns null for a missing path, so reading .gameObject here throws if the UI
		// hierarchy is renamed.
		_shopButtons = transform.FindChild("UI/RootShop/ImageShop/ShopButtons").gameObject;
		_shopInfos = transform.FindChild("UI/RootShop/FacilityInfos").gameObject;

		_buttonGacha = _shopButtons.transform.FindChild("ButtonGacha").gameObject;
		_buttonShop = _shopButtons.transform.FindChild("ButtonShop").gameObject;
		_buttonGachaCampaignIcon = _buttonGacha.transform.FindChild("CampaignIcon").gameObject;
		_buttonShopCampaignIcon = _buttonShop.transform.FindChild("CampaignIcon").gameObject;

		_shopButtons.SetActive(true);
		_shopInfos.SetActive(false);
		// Both buttons start hidden, so a shop type absent from the shop list never becomes
		// visible.
		_buttonGacha.SetActive(false);
		_buttonShop.SetActive(false);
	}

	IEnumerator Start() {
		// Yielding on the nested coroutine makes Start wait for GetShopList; the lambda runs
		// inside it, before that coroutine ends.
		yield return StartCoroutine(this.GetShopList((GetShopListResponse res)=>{
			foreach(var shop in res.shop_list) {
				// Types other than 1 and 2 fall through silently; if a type appears twice, the
				// last entry's campaign_flag decides the icon.
				switch(shop.shop_type) {
				case 1: // item shop
					_buttonShop.SetActive(true);
					_buttonShopCampaignIcon.SetActive(shop.campaign_flag);
					break;
				case 2: // gatcha shop
					_buttonGacha.SetActive(true);
					_buttonGachaCampaignIcon.SetActive(shop.campaign_flag);
					break;
				}
			}
		}));
		
		yield break;
	}

	public void ChangeScene(string scneName) {
		// ゲーム開始（スクリプトから呼び出し検証用）
		SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene(scneName, SceneChangeManager.LoadingType.Image, false, true);	
	}

	public void OnclickButton_InGame_ChangeScene()
	{
		// These two lookups only feed the debug log and do not affect the flow.
		GameObject ob = GameObject.Find("ShopTop");
		Debug.Log ("gm00:" + ob);
		GameObject ui = GameObject.Find("ShopTop/UI");
		Debug.Log ("gm00:" + ui);
		
		// 確認ダイアログを見つけて処理
		// 確認ダイアログを見つける
		m_Dlg_ChangeScene = GameObject.Find("ShopTop/UI/GeneralMenuDialog");
		
		// Without the dialog the method logs the loaded scene name and returns, so no scene change
		// happens.
		if (m_Dlg_ChangeScene == null)
		{
			Debug.Log("シーン名：" + SceneChangeManager.LoadedSceneName + " ダイアログが見つからない！？？");
		   	return;
		}
		
		// メッセージ
		string sTmpMsg;
		sTmpMsg = "Gマッチを開始しますか？";
		
		// ダイアログを表示
		GeneralDialog dialog = m_Dlg_ChangeScene.GetComponent<GeneralDialog>();
		// Set takes title, message, a Yes callback and a No callback; both callbacks close the
		// dialog before anything else.
		dialog.Set(
			"Gマッチ",
			sTmpMsg,
			() => {
				// ウインドウが消失する都合により、コールバックで処理を指定する。
				// Yes
				dialog.Close();
				{
					
					// Selection becomes chapter 1, section 1 and the NORMAL game mode value, and
					// calcDollRaceParam runs after these writes and before the scene load.
					GlobalGameData.i_nowSelChapter  = 1;
					GlobalGameData.i_nowSelSection  = 1;
					GlobalGameData.i_nowSelStory    = (int)(SoloGameManager.GameMode.NORMAL);
					GlobalUtility.calcDollRaceParam();
					// ゲーム開始
					SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("inGame", SceneChangeManager.LoadingType.Image, false, true);
				}
			},
			() => { // NO
				dialog.Close();
		});
		// Button layout is chosen before Open(false) so the dialog appears with its Yes/No pair.
		dialog.ShowYesNoButton();
		dialog.Open(false);
	}

	public void ShowShopInfo() {
	}
	
	/// <summary>
	/// For facility ids 5, 1, 2 and 3 it reads master data directly and starts a coroutine whose
	/// callback stores the user data in usrFcl; a label is written only if both are non-null at the
	/// check, which depends on that callback having run before StartCoroutine returned.
	/// </summary>
	private void SetFacilityInfo()
    {
        MasterDataModel.MstFacility mstFcl;
        UserDataModel.FacilityParam usrFcl = null;

        mstFcl = ModelManager.MasterDataModel.GetFacility(5);
        StartCoroutine(ModelManager.UserDataModel.GetFacility(5, (UserDataModel.FacilityParam res) => { usrFcl = res; }));
        if (mstFcl != null && usrFcl != null)
        {
            _shopInfos.transform.FindChild("InfoMoney/Text").GetComponent<Text>().text = GetFacilityInfoString(mstFcl.name, usrFcl.level.ToString(), usrFcl.production.ToString(), usrFcl.max_production.ToString());
        }

        mstFcl = ModelManager.MasterDataModel.GetFacility(1);
        StartCoroutine(ModelManager.UserDataModel.GetFacility(1, (UserDataModel.FacilityParam res) => { usrFcl = res; }));
        if (mstFcl != null && usrFcl != null)
        {
            _shopInfos.transform.FindChild("InfoMaterial00/Text").GetComponent<Text>().text = GetFacilityInfoString(mstFcl.name, usrFcl.level.ToString(), usrFcl.production.ToString(), usrFcl.max_production.ToString());
        }

        mstFcl = ModelManager.MasterDataModel.GetFacility(2);
        StartCoroutine(ModelManager.UserDataModel.GetFacility(2, (UserDataModel.FacilityParam res) => { usrFcl = res; }));
        if (mstFcl != null && usrFcl != null)
        {
            _shopInfos.transform.FindChild("InfoMaterial01/Text").GetComponent<Text>().text = GetFacilityInfoString(mstFcl.name, usrFcl.level.ToString(), usrFcl.production.ToString(), usrFcl.max_production.ToString());
        }

        mstFcl = ModelManager.MasterDataModel.GetFacility(3);
        StartCoroutine(ModelManager.UserDataModel.GetFacility(3, (UserDataModel.FacilityParam res) => { usrFcl = res; }));
        if (mstFcl != null && usrFcl != null)
        {
            _shopInfos.transform.FindChild("InfoMaterial02/Text").GetComponent<Text>().text = GetFacilityInfoString(mstFcl.name, usrFcl.level.ToString(), usrFcl.production.ToString(), usrFcl.max_production.ToString());
        }

		//forDebug
		StartCoroutine(ModelManager.UserDataModel.GetFacility(4, (UserDataModel.FacilityParam res) => { usrFcl = res; }));
		if (mstFcl != null && usrFcl != null)
		{
			_shopInfos.transform.FindChild("InfoMaterial03/Text").GetComponent<Text>().text = GetFacilityInfoString(mstFcl.name, usrFcl.level.ToString(), usrFcl.production.ToString(), usrFcl.max_production.ToString());
		}
    }

    private string GetFacilityInfoString(string name, string level, string product, string max_product)
    {
        // Three lines: e.g. name "A", level "3", product "10", max "500" give "A(Lv3)", then a
        // line with 10 per minute, then a line with the cap 500.
        return name + "(Lv" + level + ")\n資材回収量：" + product + "個/分\n回収上限：" + max_product;
    }

	/// <summary>
	/// shop_type 1 drives the item shop button and 2 the gacha button in Start.
	/// </summary>
	public class Shop {
		public int shop_type;
		public bool campaign_flag;
	}
	public class GetShopListResponse {
		public Shop[] shop_list;
	}
	public IEnumerator GetShopList(System.Action<GetShopListResponse> callback) { // Action<>...コールバックメソッドを任意の引数で受ける
		GetShopListResponse _responseData = new GetShopListResponse()
		{
			shop_list = new Shop[] {
				 new Shop() {shop_type = 1, campaign_flag = false},
				 new Shop() {shop_type = 2, campaign_flag = true},
			}
		};
		
		// Action<>...コールバックメソッドを渡された場合にInvokeする
		if (callback != null) { callback(_responseData); }
		
		// Ends without waiting a frame, so the caller's yield on this coroutine completes
		// immediately.
		yield break;
	}
}
