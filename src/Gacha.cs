/*
 * Runs the shop screen that lists gacha offers and starts a draw. Start loads the doll and parts
 * lists when the user model lacks them and counts them for the possession checks. It then requests
 * the gacha list; the request's callback loads each banner once into _banners and waits on
 * _waitForBackground before it fills the infinite scroll and slides the items in. A gacha button
 * calls OnClickGachaButton, which checks possession limits and resources before it opens the
 * confirm dialog. ExecuteGacha then plays the draw and deducts the price locally, and nextScene
 * stores the result in a PlayGachaResultData object, waits for its downloads and moves to the
 * GachaAnim scene.
 */
using UnityEngine;
using System;
using System.Collections;
using LitJson;
using UnityEngine.UI;
using System.Collections.Generic;

public class Gacha : MonoBehaviour
{
    [SerializeField]
    private GameObject playGachaResultDataPrefab;
    [SerializeField]
    public GameObject _gachaList;
    [SerializeField]
    public GachaConfirmDialog _gachaConfirmDialog;
    [SerializeField]
    public GachaLackOfResourceDialog _gachaLackOfResourceDialog;
    [SerializeField]
    public InfiniteScroll _infiniteScroll;
    [SerializeField]
    public GameObject _scrollBar;
    [SerializeField]
    private Sprite[] _resourceIcons;
    /// <summary>
    /// Doll and parts counts are taken once in Start. OnClickGachaButton adds the order's count to
    /// them for the possession checks, and nothing here updates them after a draw.
    /// </summary>
    protected int _numberOfDolls;
    protected int _numberOfParts;

    /// <summary>
    /// Number of list items still sliding in. The list stays non-interactive until
    /// OnItemTweenComplete brings this back to zero.
    /// </summary>
    private int _animationItems;
    private CanvasGroup _gachaListCanvasGroup;
    private CanvasGroup _scrollbarCanvasGroup;

    /// <summary>
    /// Held true while Start is still requesting the gacha list and showing the header.
    /// slideInGachaList polls it every 0.1 s, so the list appears only after Start clears it.
    /// </summary>
    private bool _waitForBackground = true;
    /// <summary>
    /// Banner sprites keyed by banner name. A failed load is stored as null, so that banner is not
    /// requested again and GetBanner returns null for it.
    /// </summary>
    private Dictionary<string, Sprite> _banners = new Dictionary<string, Sprite>();

    private void OnApplicationPause(bool pauseStatus)
    {
		if (pauseStatus == true)
		{
        }
        else
        {
            // Coming back from a pause reloads the whole Gacha scene, so Start runs again and
            // requests the gacha list again.
            SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("Gacha", SceneChangeManager.LoadingType.Image, isSameChangeScene: false, isCanSkipDispSceneLoadView: true);
        }
    }
    void Awake()
    {
        if (UIManager.Instance != null)
        {
            UIManager.Instance.commonHeader.SetSceneTitle("ショップ");
            UIManager.Instance.commonHeader.SetBackScene("RootMenu");
            // The header stays hidden until the end of Start, after the gacha list request has
            // returned.
            UIManager.Instance.commonHeader.Hide(0f);
        }

        // Removes an object named PlayGachaResultData, such as a result carrier left from an
        // earlier draw, before nextScene can make a new one.
        GameObject obj = GameObject.Find("PlayGachaResultData");
        if (obj != null)
        {
            Destroy(obj);
        }
        if (_scrollBar)
        {
            // The scrollbar stays hidden until slideInGachaList has loaded the banners and filled
            // the list.
            _scrollBar.SetActive(false);
        }
    }

    /// <summary>
    /// Lazily fetches the CanvasGroup on _gachaList and caches it. Unity's overloaded bool test
    /// also refetches it if the cached component was destroyed.
    /// </summary>
    private CanvasGroup gachaListCanvasGroup
    {
        get
        {
            if (!_gachaListCanvasGroup)
            {
                _gachaListCanvasGroup = _gachaList.GetComponent<CanvasGroup>();
            }
            return _gachaListCanvasGroup;
        }
    }

    private CanvasGroup scrollbarCanvasGroup
    {
        get
        {
            if (!_scrollbarCanvasGroup)
            {
                _scrollbarCanvasGroup = _scrollBar.GetComponent<CanvasGroup>();
            }
            return _scrollbarCanvasGroup;
        }
    }

    /// <summary>
    /// Each of the two list requests runs only when the user model has no data yet. If the array is
    /// still null afterwards, it counts as zero.
    /// </summary>
    IEnumerator Start()
    {
        // ドール情報の取得
        if (ModelManager.UserDataModel.doll_params == null)
        {
            yield return ModelManager.SetCoroutine(
                APIManager.Instance.GetDollList((UserDataModel.GetDollListResponse res) => { })
            );
        }
        _numberOfDolls = (ModelManager.UserDataModel.doll_params != null) ? ModelManager.UserDataModel.doll_params.Length : 0;

        // パーツ情報の取得
        if (ModelManager.UserDataModel.parts_params == null)
        {
            yield return ModelManager.SetCoroutine(
                APIManager.Instance.GetPartsList((UserDataModel.GetPartsListResponse res) => { })
            );
        }
        _numberOfParts = (ModelManager.UserDataModel.parts_params != null) ? ModelManager.UserDataModel.parts_params.Length : 0;

        _waitForBackground = true;

        // ガチャのリストを取得
        yield return ModelManager.SetCoroutine(APIManager.Instance.GetGachaList(delegate(MasterDataModel.GetGachaListResponse res) {
            // The callback can run after the scene has changed. Unity's destroyed-object test
            // makes it return instead of touching a dead component.
            if (!this)
            {
                return;
            }

            if (res.gacha_list != null && res.gacha_list.Length > 0)
            {
                // Started as a separate coroutine, so banner loading runs while Start goes on. An
                // empty or missing list only hides the scrollbar and leaves the list unfilled.
                ModelManager.SetCoroutine(slideInGachaList(res.gacha_list));
            }
            else
            {
                if (_scrollBar)
                {
                    _scrollBar.SetActive(false);
                }
            }
        }
        ));

        // Releases the wait in slideInGachaList.
        _waitForBackground = false;

        UIManager.Instance.commonHeader.Show(UIManager.Instance.headerShowTime);
        // GachaResult is a loading-wait scene, so the list on it ends the loading screen.
        if (SceneChangeManager.LoadedSceneName == "GachaResult")
        {
            SingletonMonoBehaviour<SceneChangeManager>.Instance.EndNowLoading();
        }
    }

    /// <summary>
    /// Loads each distinct, non-empty banner once, skipping null entries and names already in
    /// _banners. unload_cnt counts the textures whose load callback ran, and that count is passed
    /// to UnLoadGachaBanner after the loop. InitItems still gets the full list length, including
    /// entries with no banner.
    /// </summary>
    private IEnumerator slideInGachaList(MasterDataModel.MstGachaData[] gacha_list)
    {
        int unload_cnt = 0;
        foreach (var data in gacha_list)
        {
            if (data == null)
            {
                continue;
            }

            if (string.IsNullOrEmpty(data.banner))
            {
                continue;
            }

            string key = data.banner;
            if (!_banners.ContainsKey(key))
            {
                Sprite sp = null;
                // The callback turns the texture into a full-size sprite with its pivot at the
                // lower left. If the callback never runs, sp stays null.
                yield return APIBase.LoadBannerTexture(data.banner, delegate (Texture2D texture) {
                    sp = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
                    unload_cnt++;
                });
                if (sp)
                {
                    _banners[key] = sp;
                }
                else
                {
                    _banners[key] = null;
                }
            }
        }
        SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.UnLoadGachaBanner(unload_cnt);

        while (_waitForBackground)
        {
            yield return new WaitForSeconds(0.1f);
        }

        // ScrollBar 表示
        if (_scrollBar)
        {
            _scrollBar.SetActive(true);
        }

        // The items are created before the parameterless slideInGachaList runs, because it
        // animates the ItemGachaInfo children it finds under _infiniteScroll.
        _infiniteScroll.InitItems(gacha_list.Length);
        slideInGachaList();
    }

    /// <summary>
    /// Shows the connecting screen and sends the draw. The screen is hidden only in nextScene,
    /// after the result assets finish downloading.
    /// </summary>
    public void ExecuteGacha(MasterDataModel.MstGachaData gachaData, MasterDataModel.GachaCategory gachaCategory, MasterDataModel.OrderData orderData)
    {
        UIManager.Instance.setVisibleConnectingScreen(true);

        int gachaId = gachaData.gacha_id;
        int categoryId = gachaCategory.category_id;

        ModelManager.SetCoroutine(APIManager.Instance.PlayGacha(gachaId, categoryId, delegate(UserDataModel.PlayGachaResponse res) {
            updateParameter(orderData);
            // Runs on ModelManager's coroutine host rather than on this component, and only after
            // the local deduction, so the user model already shows the spent price when the scene
            // changes.
            ModelManager.Instance.StartCoroutine(nextScene(gachaData, gachaCategory, orderData, res));
        }));
    }

    /// <summary>
    /// Creates the object that carries the draw into the next scenes. SaveData stores the inputs
    /// and the server response, DownloadAssets starts fetching, and the loop polls isDownloading
    /// every 0.1 s. The loop also ends if the object is destroyed, and the change to GachaAnim
    /// follows either way.
    /// </summary>
    private IEnumerator nextScene(MasterDataModel.MstGachaData gachaData, MasterDataModel.GachaCategory gachaCategory, MasterDataModel.OrderData orderData, UserDataModel.PlayGachaResponse response)
    {
        GameObject dataObj = Instantiate(playGachaResultDataPrefab) as GameObject;
        dataObj.name = playGachaResultDataPrefab.name;
        PlayGachaResultData playGachaResultData = dataObj.GetComponent<PlayGachaResultData>();
        playGachaResultData.SaveData(gachaData, gachaCategory, orderData, response);
        playGachaResultData.DownloadAssets();

        while (playGachaResultData && playGachaResultData.isDownloading)
        {
            yield return new WaitForSeconds(0.1f);
        }

        UIManager.Instance.setVisibleConnectingScreen(false);
        // シーン切り替え
        SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("GachaAnim", SceneChangeManager.LoadingType.Image, isSameChangeScene: false, isCanSkipDispSceneLoadView: true);
    }

    /// <summary>
    /// Returns null both for a banner that was never loaded and for one whose load failed.
    /// </summary>
    public Sprite GetBanner(string name)
    {
        Sprite sp = null;
        if (_banners.TryGetValue(name, out sp))
        {
            return sp;
        }
        return null;
    }

    /// <summary>
    /// Icons are stored by pay type minus one. Pay type 1 reads _resourceIcons[0], and pay type 3
    /// with three icons reads [2]. Zero, negative values and values past the array length give
    /// null.
    /// </summary>
    public Sprite GetResourceIcon(Defs.PayType type)
    {
        if ((int)type <= 0 || (int)type > _resourceIcons.Length)
        {
            return null;
        }
        return _resourceIcons[(int)type - 1];
    }

    /// <summary>
    /// Display name of a pay type for the confirm and lack-of-resource dialogs.
    /// </summary>
    public static string GetResourceName(Defs.PayType type)
    {
        // REALMONEY falls through to the stone name, and any unlisted pay type gets the generic
        // material name.
        switch(type)
        {
            case Defs.PayType.MATERIAL01: return Defs.NAME_MATERIAL01;
            case Defs.PayType.MATERIAL02: return Defs.NAME_MATERIAL02;
            case Defs.PayType.MATERIAL03: return Defs.NAME_MATERIAL03;
            case Defs.PayType.MATERIAL04: return Defs.NAME_MATERIAL04;
            case Defs.PayType.REALMONEY:
            case Defs.PayType.STONE: return Defs.NAME_STONE;
        }
        return Defs.NAME_MATERIAL;
    }

    /// <summary>
    /// Reads the user's holding for a pay type from the user model. MONEY and TICKET return 0, as
    /// does any type not listed, such as REALMONEY. So an order priced in those types with a price
    /// above zero always fails the check in OnClickGachaButton.
    /// </summary>
    public int GetNumberOfResources(Defs.PayType type)
    {
        switch(type)
        {
            case Defs.PayType.MATERIAL01: return ModelManager.UserDataModel.user_param.material01;
            case Defs.PayType.MATERIAL02: return ModelManager.UserDataModel.user_param.material02;
            case Defs.PayType.MATERIAL03: return ModelManager.UserDataModel.user_param.material03;
            case Defs.PayType.MATERIAL04: return ModelManager.UserDataModel.user_param.material04;
            case Defs.PayType.MONEY: return 0;
            case Defs.PayType.TICKET: return 0;
            case Defs.PayType.STONE: return ModelManager.UserDataModel.user_param.magic_stone;
        }
        return 0;
    }

    /// <summary>
    /// Mirrors the spent price in the local user model once PlayGacha answers. Pay types other than
    /// stone and the four materials change nothing.
    /// </summary>
    private void updateParameter(MasterDataModel.OrderData orderData)
    {
        switch((Defs.PayType)orderData.price_type)
        {
            case Defs.PayType.STONE: ModelManager.UserDataModel.user_param.magic_stone -= orderData.price; break;
            case Defs.PayType.MATERIAL01: ModelManager.UserDataModel.user_param.material01 -= orderData.price; break;
            case Defs.PayType.MATERIAL02: ModelManager.UserDataModel.user_param.material02 -= orderData.price; break;
            case Defs.PayType.MATERIAL03: ModelManager.UserDataModel.user_param.material03 -= orderData.price; break;
            case Defs.PayType.MATERIAL04: ModelManager.UserDataModel.user_param.material04 -= orderData.price; break;
        }
    }

    public void OnClickBanner(MasterDataModel.MstGachaData gachaData)
    {
        // Opens the campaign page in the shared web view, at MainSystem.WEBVIEW_URL followed by
        // the gacha's file name.
        UIManager.Instance.commonWebView.WebViewOpen(Defs.WebViewType.ShopCampaign, String.Empty, String.Empty, MainSystem.WEBVIEW_URL + gachaData.file, Defs.BgType.Black);
    }

    /// <summary>
    /// Runs before a draw is confirmed. The three choices go into the group cache first, then doll
    /// and parts possession are checked, then resources. Any failing check returns, so the confirm
    /// dialog opens only when all of them pass.
    /// </summary>
    public void OnClickGachaButton(MasterDataModel.MstGachaData gachaData, MasterDataModel.GachaCategory gachaCategory, MasterDataModel.OrderData orderData)
    {
        SingletonMonoBehaviour<CacheManager>.Instance.SetGroupCache("GachaData", gachaData);
        SingletonMonoBehaviour<CacheManager>.Instance.SetGroupCache("GachaCategory", gachaCategory);
        SingletonMonoBehaviour<CacheManager>.Instance.SetGroupCache("OrderData", orderData);

        int count = orderData.count;

        // 最大所持数のチェック
        if (orderData.discharge_type == (int)Defs.ExchangeType.GACHA_DOLL || orderData.discharge_type == (int)Defs.ExchangeType.GACHA_DOLL_PARTS)
        {
            int n = this._numberOfDolls;
            // Checks the holding as it would be after the draw: with 95 dolls and a 10-count
            // order, 105 is tested. A true result stops the draw here. GACHA_DOLL_PARTS runs both
            // this check and the parts check below.
            if (UIManager.Instance.dialogPossesionOver.CheckPossesion(PossesionOverDialog.CheckType.Chara, n + count))
            {
                return;
            }
        }
        
        // 最大所持数のチェック
        if (orderData.discharge_type == (int)Defs.ExchangeType.GACHA_PARTS || orderData.discharge_type == (int)Defs.ExchangeType.GACHA_DOLL_PARTS)
        {
        	int n = this._numberOfParts;
            if (UIManager.Instance.dialogPossesionOver.CheckPossesion(PossesionOverDialog.CheckType.Parts, n + count))
            {
                return;
            }
        }
        
		// リソース不足チェック
        int price = orderData.price;
        int numberOfResources = GetNumberOfResources((Defs.PayType)orderData.price_type);
        // Example: a price of 300 against 250 held opens the lack-of-resource dialog for that pay
        // type and returns. With no dialog assigned, it just returns.
        if (numberOfResources < price)
        {
            // リソース不足通知
            if (_gachaLackOfResourceDialog)
            {
                _gachaLackOfResourceDialog.Open((Defs.PayType)orderData.price_type);
            }
            return;
        }

        // 確認通知
        _gachaConfirmDialog.Open(gachaData, gachaCategory, orderData);
    }

    /// <summary>
    /// Makes the list visible but blocks input, starts each ItemGachaInfo's slide and counts it in
    /// _animationItems. If the scrollbar is shown, its alpha is tweened from 0 to 1 over 1.2 times
    /// the header show time. iTween calls onTweenUpdate and onTweenComplete by name, so renaming
    /// them stops the fade.
    /// </summary>
    private void slideInGachaList()
    {
        gachaListCanvasGroup.alpha = 1;
        gachaListCanvasGroup.interactable = false;
        gachaListCanvasGroup.blocksRaycasts = false;
        foreach (var item in _infiniteScroll.GetComponentsInChildren<ItemGachaInfo>())
        {
            item.SlideIn();
            _animationItems++;
        }
        if (_scrollBar && _scrollBar.activeSelf)
        {
            scrollbarCanvasGroup.alpha = 0;
            iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 1.2f * UIManager.Instance.headerShowTime, "easetype", iTween.EaseType.easeInQuart,
                "onupdate", "onTweenUpdate", "oncomplete", "onTweenComplete"));
        }
    }

    void onTweenUpdate(float delta)
    {
        scrollbarCanvasGroup.alpha = delta;
    }

    void onTweenComplete()
    {
        scrollbarCanvasGroup.alpha = 1;
    }

    /// <summary>
    /// Called as each item's slide finishes. The list accepts input again only when the count drops
    /// to zero.
    /// </summary>
    public void OnItemTweenComplete()
    {
        _animationItems--;
        if (_animationItems == 0)
        {
            gachaListCanvasGroup.interactable = true;
            gachaListCanvasGroup.blocksRaycasts = true;
        }
    }
}
