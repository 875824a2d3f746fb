/*
 * Shows a strip of event banners fetched from the server, with a row of index markers and timed
 * auto-scrolling. Start runs as a coroutine: it requests the banner list, loads each image, and
 * builds one BannerInfo and one index marker per image. It then lays out the markers and passes
 * the loaded count to InfiniteScroll. Update watches which item the scroll shows and lights the
 * matching marker, while ScrollChange tweens the scroll rect one item width to the left at a fixed
 * interval. With no banners the whole object is deactivated.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 通常ダンジョンにあるイベント告知の表示。
/// ・バナー群の表示
/// ・バナーインデックスの表示
/// ・バナーの定期表示
/// </summary>
public class EventBannerList : MonoBehaviour
{
    /// <summary>
    /// One loaded banner: its sprite and the news link taken from the server entry.
    /// </summary>
    public class BannerInfo
    {
        public string news_url;
        public Sprite image;
    }


    [SerializeField]
    private GameObject _IndexBase;

    // スクロール描写と情報
    private InfiniteScroll _infiniteScroll;
    private RectTransform _scrollRect;
    // インデック表示親と情報
    private Transform _indexParent;
    private int _prevIndex = 0;

    private List<BannerInfo> _bannerInfo = new List<BannerInfo>();
    /// <summary>
    /// Banners and markers are appended in the same callback, so _bannerInfo[i] and IndexList[i]
    /// refer to the same image.
    /// </summary>
    public List<BannerInfo> bannerInfo { get { return _bannerInfo; } }
    
    [SerializeField]
    private float _bannerChangeInterval = 5f;          // 次の画像に切り替わるタイミング
    [SerializeField]
    private float _bannerChangeSpeed = 0.2f;            // 次の画像へスクロールする速度

    // インデックス上の画像で、現画像と対応したものを入れているList
    private List<GameObject> IndexList = new List<GameObject>();

    private void Awake()
    {
        // Requires a child named IndexParent and an InfiniteScroll among the children. _scrollRect
        // is the rect that ScrollChange moves.
        _indexParent = transform.FindChild("IndexParent");
        _infiniteScroll = GetComponentInChildren<InfiniteScroll>();
        _scrollRect = _infiniteScroll.gameObject.GetComponent<RectTransform>();
    }

    /// <summary>
    /// 画像もろもろのセットアップ
    /// 情報取得後転送をする
    /// 
    /// もし、情報取得に失敗の場合は所持コンポーネントを止める。
    /// </summary>
    /// <returns></returns>
    IEnumerator Start()
    {
        MasterDataModel.EventBanner[] eveBanner = null;

        {
            _bannerInfo.Clear();

            yield return ModelManager.SetCoroutine(APIManager.Instance.GetEventBanner((resEventBanner) =>
            {
                // The callback only stores the array. The coroutine resumes after the request, so
                // eveBanner is either set by then or still null.
                eveBanner = resEventBanner.event_banner_list;
            }));

            if (eveBanner != null && 0 < eveBanner.Length)
            {
                int i = 0;
                // バナー情報が存在した場合、画像処理を行う。
                foreach (var bInfo in eveBanner)
                {
                    // Only entries with locale equal to 1 are loaded; the others get neither a
                    // banner nor a marker.
                    if (bInfo.locale != 1)
                        continue;


                    // Images load one after another. i counts only callbacks that ran, so it can
                    // be smaller than the array length, and it becomes the item count passed to
                    // InitItems.
                    yield return APIBase.LoadBannerTexture(bInfo.banner_img, (texture) =>
                    {
                        BannerInfo info = new BannerInfo();
                        info.image = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), Vector2.zero);
                        info.news_url = bInfo.news_url;
                        _bannerInfo.Add(info);


                        GameObject avatarIcon = Instantiate(_IndexBase);
                        avatarIcon.transform.SetParent(_indexParent);
                        avatarIcon.transform.localScale = Vector3.one;
                        avatarIcon.transform.localPosition = Vector3.zero;
                        // The marker stays inactive until the layout loop below. Only the first
                        // marker's ImageOn is switched on, so the first banner shows as current.
                        avatarIcon.SetActive(false);
                        var imageOn = avatarIcon.transform.FindChild("ImageOn").gameObject;
                        avatarIcon.transform.FindChild("ImageOff").gameObject.SetActive(true);
                        IndexList.Add(imageOn);
                        if (i == 0)
                            imageOn.SetActive(true);
                        i++;
                    });
                }

                float movePos = -90;
                List<RectTransform> indexPos = new List<RectTransform>();
                int listIndex = 0;
                foreach (GameObject indexIcon in IndexList)
                {
                    indexPos.Add(indexIcon.transform.parent.GetComponent<RectTransform>());
                    // Markers are centred on x = 0 at y = -90: the first sits at
                    // -(width/2)*(count-1) and each next one is one width further right. Example:
                    // three markers 20 wide land at x = -20, 0 and 20.
                    indexPos[listIndex].anchoredPosition = (new Vector3(-(indexPos[listIndex].sizeDelta.x / 2 * (IndexList.Count - 1)), movePos, 0f));
                    indexPos[listIndex].anchoredPosition = new Vector3(indexPos[listIndex].anchoredPosition.x + (listIndex * indexPos[listIndex].sizeDelta.x), movePos, 0f);

                    indexIcon.transform.parent.gameObject.SetActive(true);
                    listIndex++;
                }

                _infiniteScroll.isLoopBanner = true;
                _infiniteScroll.InitItems(i);

                // バナーのスクロール機能
                if (2 <= i)
                {
                    // Auto-scrolling runs only with two or more banners, first after one interval
                    // and then every interval. With a single banner, its lone marker is hidden
                    // instead.
                    InvokeRepeating("ScrollChange", _bannerChangeInterval, _bannerChangeInterval);
                }
                else if (0 < IndexList.Count)
                {
                    IndexList[0].transform.parent.gameObject.SetActive(false);
                }
            }
            else
            {
                // バナー情報が存在しない場合はコンポーネントをOFFにする。
                this.gameObject.SetActive(false);
            }
            // 上から表示
            _prevIndex = 0;
        }
    }

    /// <summary>
    /// 現在アクティブMe状態のオブジェクトを見て、その番号を検知したらインデックスを切り替える
    /// </summary>
    void Update()
    {
        if (_infiniteScroll == null ||
            _infiniteScroll.currentItemObj == null)
            return;


        // The current item's name is compared as text with _prevIndex and, when it differs, parsed
        // back to an int. Item objects must therefore be named with their index. With one marker
        // or none, nothing changes.
        if (_prevIndex.ToString() != _infiniteScroll.currentItemObj.name)
        {
            if (1 < IndexList.Count)
            {
                _prevIndex = Convert.ToInt32(_infiniteScroll.currentItemObj.name);
                SetIndex(_prevIndex);
            }
        }
    }

    /// <summary>
    /// 移動用のDOを作るのにかなり苦戦し、1XXスクリプトのを使用した
    /// </summary>
    private void ScrollChange()
    {
        // Tweens from the current x to one item width further left over _bannerChangeSpeed
        // seconds. iTween passes each value to UpdateVal by name.
        iTween.ValueTo(this.gameObject, iTween.Hash("from", _scrollRect.anchoredPosition.x, "to", _scrollRect.anchoredPosition.x - _infiniteScroll.RectItemBase.sizeDelta.x, "time", _bannerChangeSpeed, "onUpdate", "UpdateVal"));
    }

    /// <summary>
    /// 1XXのスクリプトより移植
    /// </summary>
    /// <param name="val"></param>
    void UpdateVal(float val)
    {
        // Only x moves; y is kept.
        _scrollRect.anchoredPosition = new Vector2(val, _scrollRect.anchoredPosition.y);
    }

    /// <summary>
    /// 現在バナーから見て対応しているインデックスを表示する。
    /// (IndexListのみ使用)
    /// </summary>
    /// <param name="currentIndex"></param>
    private void SetIndex(int currentIndex)
    {
        foreach (var Indexdisable in IndexList)
        {
            Indexdisable.SetActive(false);
        }

        // currentIndex must be inside IndexList. All markers are turned off first, so exactly one
        // stays lit.
        IndexList[currentIndex].SetActive(true);
    }
}
