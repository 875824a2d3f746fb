/*
 * Builds the encyclopedia's main screen once Encyclopedia is initialized: one list icon per doll
 * with its face icon, a click that opens the relation map, and the event banners. It then filters
 * the list by the chosen rarity, updating the collection count and gauge and saving user settings.
 * A staggered reveal replays each shown icon's intro and blocks rarity changes while it runs.
 * Banner browsing keeps a wrapping current index and lights one of three page markers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class EncyclopediaMain : MonoBehaviour
{
    [SerializeField] private Encyclopedia Encyclopedia;
    [Header("ソートボタン押下時")] [SerializeField] private GameObject[] SortButtons;

    [Header("ソートレアリティ表記")] [SerializeField] private Image SortRarityImage;

    [Header("レアリティ画像")] [SerializeField] private Sprite[] RaritySprites;

    [Header("ドール一覧内スクロールバー")] [SerializeField]
    private ScrollRect ListScrollRect;
    [SerializeField]
    private CanvasGroup ListScrollRectCanvasGroup;
    [Header("ドール一覧親")] [SerializeField]
    private Transform ListScrollContent;
    [SerializeField] [Header("ドール所持数")] private Text CollectHaveText;

    [SerializeField] [Header("ドール最大数")] private Text CollectMaxText;

    [Header("ドール所持ゲージ")] [SerializeField]
    private Image CollectGauge;

    [SerializeField] [Header("イベントバナー親")]
    private Transform EventScrollContent;

    [Header("イベントバナー内現在位置")] [SerializeField]
    private GameObject[] EventBannerPage;

    [Header("ドール一覧内複製元アイコン(prefab)")] [SerializeField]
    private GameObject ListDollTemplete;

    [Header("イベントバナー複製元アイコン(prefab)")] [SerializeField]
    private GameObject EventBannerTemplete;

    protected Dictionary<int, Sprite> _DollIcons = new Dictionary<int, Sprite>();
    private IList<EncyclopediaBanner> EncyclopediaBanner;
    public IList<EncyclopediaListDoll> EncyclopediaListDoll;
    /// <summary>
    /// eventIndexMax equals the number of banners built; eventIndex is the current banner.
    /// </summary>
    [HideInInspector] public int eventIndexMax;
    [HideInInspector] public int eventIndex;
    private int haveDoll;
    private bool isDelayAnimation;
    private int maxDoll;

    public Dictionary<int, Sprite> DollIcons
    {
        get
        {
            // Recreates the dictionary if it was set to null; keys are doll_id.
            if (_DollIcons == null)
            {
                _DollIcons = new Dictionary<int, Sprite>();
            }

            return _DollIcons;
        }
    }

    private IEnumerator Start()
    {
        while (!Encyclopedia.Initialized)
        {
            yield return null;
        }

        EncyclopediaListDoll = new List<EncyclopediaListDoll>();

        // Order matters: CreateDollPrefabs reads the list entries and icons that LoadDollIcons
        // fills, and the sort and reveal need every icon to exist.
        yield return StartCoroutine(LoadDollIcons());
        CreateDollPrefabs();
        yield return StartCoroutine(CreateEventBanner());

        Resources.UnloadUnusedAssets();
        Encyclopedia.MoveCurrentState(Encyclopedia.DisplayStates.Main);
        SortDollIcons();
        StartCoroutine(DelayAnimation());
    }

    /// <summary>
    /// Makes one list icon per doll of Encyclopedia.GetDolls, in that order, and loads each doll's
    /// face icon into _DollIcons by doll_id.
    /// </summary>
    private IEnumerator LoadDollIcons()
    {
        var icons = new Dictionary<string, Sprite>();
        foreach (var mstDoll in Encyclopedia.GetDolls)
        {
            var item = Instantiate(ListDollTemplete);
            item.transform.SetParent(ListScrollContent, false);
            item.name = "" + mstDoll.doll_id;

            var listDoll = item.GetComponent<EncyclopediaListDoll>();
            // Owned when DollIdList contains this doll_id; the flag is fixed here and reused by
            // the click listener.
            listDoll.SetDollData(mstDoll, Encyclopedia.DollIdList.Contains(mstDoll.doll_id));
            EncyclopediaListDoll.Add(listDoll);

            // 同じプレハブのアイコンは一度だけ読み込む
            var prefab = mstDoll.doll_prefab;
            if (!icons.ContainsKey(prefab))
            {
                // Yielding on the load coroutine waits for it, so the callback has stored the
                // sprite before icons[prefab] is read.
                yield return StartCoroutine(LoadAssetBundleManager.Instance.LoadCharaIcon(prefab, res =>
                {
                    icons[prefab] = res;
                }));
            }

            _DollIcons[mstDoll.doll_id] = icons[prefab];
        }
    }

    private void CreateDollPrefabs()
    {
        for (var cnt = 0; cnt < EncyclopediaListDoll.Count; cnt++)
        {
            // Locals declared inside the loop give each click listener its own doll; cnt matches
            // GetDolls because LoadDollIcons added entries in that order.
            var mstDoll = EncyclopediaListDoll[cnt].DollData;
            var isHave = EncyclopediaListDoll[cnt].IsHave;
            EncyclopediaListDoll[cnt].SetDollIcon(_DollIcons[Encyclopedia.GetDolls[cnt].doll_id]);
            //タップ時の動作を作成
            EncyclopediaListDoll[cnt].GetComponent<Button>().onClick.AddListener(() =>
            {
                Encyclopedia.NowFocusingDollHaveFlag = isHave;
                Encyclopedia.NowFocusingMstDoll = mstDoll;
                Encyclopedia.MovePage = 1;
                Encyclopedia.SortRarity = mstDoll.rarity;
                Encyclopedia.MoveCurrentState(Encyclopedia.DisplayStates.RelationMap);
            });
            if (EncyclopediaListDoll[cnt].IsHave) EncyclopediaListDoll[cnt].SetHaveDoll();
        }
    }

    private IEnumerator CreateEventBanner()
    {
        eventIndex = 0;
        eventIndexMax = 0;
        EncyclopediaBanner = new List<EncyclopediaBanner>();
        for (var i = 0; i < Encyclopedia.GachaDataList.Count; i++)
        {
            var item = Instantiate(EventBannerTemplete);
            item.transform.SetParent(EventScrollContent, false);
            item.name = "" + Encyclopedia.GachaDataList[i].gacha_id;

            var scr = item.GetComponent<EncyclopediaBanner>();
            yield return StartCoroutine(scr.SetGachaData(i, this, Encyclopedia.GachaDataList[i]));
            EncyclopediaBanner.Add(scr);
            eventIndexMax++;
        }

        // With more than one banner, the current index starts at 1 rather than 0.
        if (eventIndexMax > 1) eventIndex = 1;
        // Only the current banner gets SetBannerList; with no banners none is touched, and the
        // marker starts on page 0 either way.
        if (eventIndexMax > 0) EncyclopediaBanner[eventIndex].SetBannerList();
        SetEventBannerPage(0);
    }

    private void SetEventBannerPage(int _index)
    {
        // Exactly one marker is lit for 0–2 and any other value hides all; EventBannerPage needs
        // at least three entries.
        EventBannerPage[0].SetActive(_index == 0);
        EventBannerPage[1].SetActive(_index == 1);
        EventBannerPage[2].SetActive(_index == 2);
    }

    public void SetEventBannerIndex(int _add)
    {
        // Steps with wrap-around, then reorders siblings so the banner before the current one
        // comes first: with 4 banners and eventIndex 0 the order is 3, 0, 1, 2. Needs at least one
        // banner.
        eventIndex = GetNextIndex(eventIndex + _add, eventIndexMax);
        EncyclopediaBanner[eventIndex].SetBannerList();
        var cnt = eventIndex - 1 < 0 ? eventIndexMax - 1 : eventIndex - 1;

        for (var i = 0; i < eventIndexMax; i++)
        {
            if (cnt >= eventIndexMax)
            {
                cnt -= eventIndexMax;
            }

            EncyclopediaBanner[cnt].gameObject.transform.SetSiblingIndex(i);
            cnt++;
        }

        // num is a third of the banner count, rounded: with 6 banners num is 2, so indices 0–1
        // show page 0, 2–4 page 1 and 5 page 2.
        var num = Mathf.RoundToInt(eventIndexMax / 3f);
        var page = 1;
        if (eventIndex < num) page = 0;
        if (eventIndex > eventIndexMax - num) page = 2;
        SetEventBannerPage(page);
    }

    /// <summary>
    /// Wraps across one boundary only: any index at or past the end becomes 0 and any negative one
    /// becomes the last, so steps of ±1 cycle through every banner.
    /// </summary>
    private int GetNextIndex(int _index, int _indexMax)
    {
        var index = _index;
        if (index >= _indexMax) index = 0;
        if (index < 0) index = _indexMax - 1;
        return index;
    }

    public void SortDollIcons()
    {
        haveDoll = 0;
        maxDoll = 0;
        for (var i = 0; i < SortButtons.Length; i++)
        {
            // SortRarity is 1-based: rarity 1 lights SortButtons[0] and uses RaritySprites[0].
            SortButtons[i].SetActive(i == Encyclopedia.SortRarity - 1);
        }

        foreach (var haveIcon in EncyclopediaListDoll)
        {
            if (haveIcon.DollData.rarity == Encyclopedia.SortRarity)
            {
                haveIcon.SetIconVisible(true);
                maxDoll++;
                if (haveIcon.IsHave)
                {
                    haveDoll++;
                }
            }
            else
            {
                haveIcon.SetIconVisible(false);
            }
        }

        SortRarityImage.sprite = RaritySprites[Encyclopedia.SortRarity - 1];
        SortRarityImage.SetNativeSize();
        // A value of 1 scrolls the list to its top.
        ListScrollRect.verticalNormalizedPosition = 1;

        CollectHaveText.text = haveDoll.ToString();
        CollectMaxText.text = maxDoll.ToString();
        // Owned share of the shown rarity, e.g. 3 owned of 12 gives 0.25.
        CollectGauge.fillAmount = (float)haveDoll / maxDoll;

        Encyclopedia.SaveUserSettings();
    }

    public void OnClickRarityButton(int _rarity)
    {
        // Ignored while the staggered reveal runs.
        if (isDelayAnimation) return;

        Encyclopedia.SortRarity = _rarity;
        SortDollIcons();
        StartCoroutine(Encyclopedia.FadeIn(0f,ListScrollRectCanvasGroup));
    }

    /// <summary>
    /// Hides every icon, then reactivates those of the current rarity one at a time, 0.04 s apart,
    /// each restarting its intro; 10 icons take about 0.4 s. isDelayAnimation blocks rarity buttons
    /// until it ends.
    /// </summary>
    public IEnumerator DelayAnimation()
    {
        isDelayAnimation = true;
        foreach (var item in EncyclopediaListDoll)
        {
            item.gameObject.SetActive(false);
        }

        foreach (var item in EncyclopediaListDoll)
        {
            if (item.DollData.rarity == Encyclopedia.SortRarity)
            {
                yield return new WaitForSeconds(0.04f);
                item.SetAnimtionStart();
                item.gameObject.SetActive(true);
            }
        }

        isDelayAnimation = false;
    }
}
