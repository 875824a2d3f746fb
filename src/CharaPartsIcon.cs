/*
 * Shows one reward as an icon. Set switches on the product type: characters and parts get a rarity
 * frame plus a sprite loaded asynchronously, and the other product types get a fixed sprite from
 * _icons. Loaded sprites can go through a static cache that all instances share, keyed by sprite
 * name. In that cache a null entry marks a load in progress, so a second request for the same name
 * waits instead of loading again. The root object is hidden at the start of Set and shown again
 * once an icon is applied, and further methods fill in the count text, the bonus label and the
 * help button.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using GlobalDefine;

/// <summary>
/// 報酬リストとかに使う、キャラ、パーツのアイコンを設定をするクラス
/// </summary>
public class CharaPartsIcon : MonoBehaviour
{
    /// <summary>
    /// Indexes into the serialized _icons array for the product types that do not load a sprite, so
    /// the order of the array must match these values.
    /// </summary>
    private const int StoneIcon = 0;
    private const int MaterialIcon01 = 1;
    private const int MaterialIcon02 = 2;
    private const int MaterialIcon03 = 3;
    private const int MaterialIcon04 = 4;
    private const int MoneyIcon = 5;
    private const int TicketIcon = 6;
    private const int ExpIcon = 7;
    private const int PartsExpIcon = 8;
    private const int MaterialIcon05 = 9;
    private const int EpIcon = 10;

    [SerializeField]
    Image _frame;	// フレーム

    [SerializeField]
    Image _image;	// キャラ、武器等の画像

    [SerializeField]
    Text _textNum;	// 所持数、必要数等の数値

    [SerializeField]
    Text _textBonus;	// ボーナス値

    /// <summary>
    /// Indexed by rarity minus one in setFrame.
    /// </summary>
    [SerializeField]
    Sprite[] _frames;	// レア度毎のフレーム

    [SerializeField]
    Sprite[] _icons;

    [SerializeField]
    Image _kaiIconImage;

    public Image KaiIconImage
    {
        get
        {
            return _kaiIconImage;
        }
    }

    /// <summary>
    /// Shared by all instances. A key mapped to null means its sprite is still loading, or its load
    /// never stored a sprite. The dictionary is created lazily by the first cached load, or by
    /// ClearCache.
    /// </summary>
    private static Dictionary<string, Sprite> IconCache = null;

    /// <summary>
    /// Names whose first load is still running.
    /// </summary>
    private static HashSet<string> LoadingIconNames = new HashSet<string>();

    /// <summary>
    /// Starts a cached load for a character icon name. The callback can receive null if another
    /// request's load did not fill the entry in time.
    /// </summary>
    public static Coroutine LoadCharaSpriteUsingCache(string _charaName, System.Action<Sprite> _callback)
    {
        return NORVIRIX.CoroutineManager.StartCR(LoadSpriteUsingCacheCR(_charaName, _callback, LoadAssetBundleManager.Instance.LoadCharaIcon));
    }

    /// <summary>
    /// Resolves the parts asset name first, so the cache key is that name and not the master
    /// record.
    /// </summary>
    public static Coroutine LoadPartsIconSpriteUsingCache(MasterDataModel.MstParts mst, Defs.PartsType partsType, Defs.PartsSizeType size, System.Action<Sprite> _callback)
    {
        string _spriteName = LoadAssetBundleManager.Instance.LoadPartsAssetName(mst, partsType, size, false);
        return NORVIRIX.CoroutineManager.StartCR(LoadSpriteUsingCacheCR(_spriteName, _callback, LoadAssetBundleManager.Instance.LoadPartsIcon));
    }

    /// <summary>
    /// Handles three cases. A cached sprite is returned at once. A null entry means another request
    /// is loading the name, or left it empty, so this request waits. An unknown name claims the
    /// entry with null, runs the load, and stores whatever the load callback passes.
    /// </summary>
    private static IEnumerator LoadSpriteUsingCacheCR(string _spriteName, System.Action<Sprite> _callback, System.Func<string, System.Action<Sprite>, bool, IEnumerator> _loadMethod)
    {
        if (IconCache == null)
        {
            ClearCache();
        }

        if (IconCache.ContainsKey(_spriteName))
        {
            if (IconCache[_spriteName] != null)
            {
                if (_callback != null)
                {
                    _callback(IconCache[_spriteName]);
                }
                yield break;
            }
            else
            {
                /// NOTE もしヌルならタイムアウトするまでスプライトがロードされるのを待ってから、リターン
                float timeoutCount = 0.0f;
                while (IconCache[_spriteName] == null)
                {
                    if (!LoadingIconNames.Contains(_spriteName))
                    {
                        timeoutCount += Time.unscaledDeltaTime;
                    }
                    // Waits while the first load runs, then at most about 1 second of real time,
                    // then calls back with null; callers must handle a null sprite.
                    if (timeoutCount > 1f)
                    {
                        // If the entry is still null at this point, for example because the loader
                        // never called back, every later request for this name goes through the
                        // same wait.
                        if (_callback != null)
                        {
                            _callback(IconCache[_spriteName]);
                        }
                        yield break;
                    }
                    yield return null;
                }
                if (_callback != null)
                {
                    _callback(IconCache[_spriteName]);
                }
                yield break;

            }
        }
        else
        {
            // The null placeholder and the loading flag are set before the first yield. This way
            // requests that start in the same frame take the waiting branch instead of loading the
            // asset a second time.
            IconCache.Add(_spriteName, null);
            LoadingIconNames.Add(_spriteName);
            // The loader's callback only writes to the cache. The caller's callback runs after the
            // load coroutine ends and reads the stored value, which stays null if the loader never
            // called back.
            yield return NORVIRIX.CoroutineManager.StartCR(_loadMethod(_spriteName, new System.Action<Sprite>((_s) =>
            {
                IconCache[_spriteName] = _s;
            }), true));
            LoadingIconNames.Remove(_spriteName);

            if (_callback != null)
            {
                _callback(IconCache[_spriteName]);

            }
            yield break;
        }
    }

    /// <summary>
    /// Replaces the cache with an empty one, which also drops any null placeholders;
    /// LoadingIconNames is not touched. It then unloads assets Unity no longer references and
    /// forces a garbage collection, and both steps can take noticeable time.
    /// </summary>
    public static void ClearCache()
    {
        IconCache = new Dictionary<string, Sprite>();
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    /// <summary>
    /// 報酬アイコンにセットするために、取得する商品のタイプを指定する
    /// Defs.ProductType
    /// </summary>
    public int Type { get; private set; }
    /// <summary>
    /// 報酬に対応するIDを指定する
    /// </summary>
    public int Id { get; private set; }

    /// <summary>
    /// 何も設定されていないデフォルトのアイコンを設定する
    /// </summary>
    public void Set()
    {
        // Whether type 0 matches any case depends on Defs.ProductType. If it matches none, the
        // icon just ends up hidden.
        this.Set(0, 0);
    }

    /// <summary>
    /// Hides the icon, records Type and Id, then picks the display path from the product type.
    /// Characters and parts stay hidden until their sprite arrives. If the master record is missing
    /// or no case matches, the icon stays hidden and finish is never called. _useCache sends
    /// character and parts loads through the shared cache.
    /// </summary>
    public void Set(int type, int id, Action finish = null, bool _useCache = false)
    {
        this.gameObject.SetActive(false);
        this.Type = type;
        this.Id = id;
        switch ((Defs.ProductType)type)
        {
            case Defs.ProductType.DOLL:
                {
                    MasterDataModel.MstDoll mst = ModelManager.MasterDataModel.GetDoll(id);
                    if (mst != null)
                    {
                        this.setFrame(mst.rarity);
                        this.setDollIcon(mst.doll_prefab, finish, _useCache);
                    }
                }
                break;
            case Defs.ProductType.PARTS:
                {
                    MasterDataModel.MstParts mst = ModelManager.MasterDataModel.GetParts(id);
                    if (mst != null)
                    {
                        this.setFrame(mst.rarity);
                        this.setPartsIcon(mst, mst.type, mst.shape_type, finish, _useCache);
                    }
                }
                break;
            case Defs.ProductType.STONE_FREE:
            case Defs.ProductType.STONE_CHARGED:
                this.setIcon(StoneIcon, finish);
                break;
            case Defs.ProductType.MONEY:
                this.setIcon(MoneyIcon, finish);
                break;
            case Defs.ProductType.TICKET:
                this.setIcon(TicketIcon, finish);
                break;
            case Defs.ProductType.EXP:
                this.setIcon(ExpIcon, finish);
                break;
            case Defs.ProductType.PARTS_EXP:
                this.setIcon(PartsExpIcon, finish);
                break;
            case Defs.ProductType.MATERIAL_01://演習用チケット
                this.setIcon(MaterialIcon01, finish);
                break;
            case Defs.ProductType.MATERIAL_02://ドロップアップチケット
                this.setIcon(MaterialIcon02, finish);
                break;
            case Defs.ProductType.MATERIAL_03://勲章
                this.setIcon(MaterialIcon03, finish);
                break;
            case Defs.ProductType.MATERIAL_04://改修用素材
				this.setIcon(MaterialIcon04, finish);
				break;
			case Defs.ProductType.MATERIAL_05://ソウルコイン
				this.setIcon(MaterialIcon05, finish);
				break;
			case Defs.ProductType.EP:
				this.setIcon(EpIcon, finish);
				break;
        }
    }

    /// <summary>
    /// レア度を指定して、フレームをセットする
    /// </summary>
    /// <param name="rarity"></param>
    public void setFrame(int rarity)
    {
        if (_frame == null) return;
        if (_frames == null) return;
        // Rarity is 1-based, so rarity 3 uses _frames[2]. A value of 0, a negative value or a
        // value past the end of the array leaves the current frame sprite unchanged.
        if (rarity <= 0 || rarity > _frames.Length) return;
        this._frame.sprite = _frames[rarity - 1];
    }

    public Image GetImage()
    {
        return _image;
    }

    public Sprite GetFrameSprite()
    {
        return _frame.sprite;
    }

    public Sprite[] GetFrameSprites()
    {
        return _frames;
    }

    /// <summary>
    /// Assigns a ready sprite directly, without touching the frame or the root's active state.
    /// </summary>
    public void setIcon(Sprite iconSprite)
    {
        if (!_image) return;

        this._image.sprite = iconSprite;
        this._image.gameObject.SetActive(true);
    }

    public void setActive(bool active)
    {
        this.gameObject.SetActive(active);
    }

    /// <summary>
    /// 石、コイン、Exp等の画像を設定する
    /// </summary>
    /// <param name="index"></param>
    private void setIcon(int index, Action finish = null)
    {
        // The fixed sprite goes into the frame image, not into _image. The root is reactivated
        // only when the index is valid, while _image is hidden in every case, and finish runs even
        // when the index was out of range.
        if (_frame != null && _icons != null)
        {
            if (index >= 0 && index < _icons.Length)
            {
                this._frame.sprite = _icons[index];
                this.gameObject.SetActive(true);
            }
        }
        if (_image != null)
        {
            this._image.gameObject.SetActive(false);
        }
        if(finish != null)
        {
            finish();
        }
    }

    private void setDollIcon(string name, Action finish = null, bool _useCache = false)
    {
        if (!_image) return;

        // Applies the sprite and runs finish only when the sprite is non-null and _image still
        // exists. A null from a timed-out cache wait therefore leaves the icon hidden and finish
        // uncalled.
        System.Action<Sprite> _callback = (_s) =>
        {
            if (_image && _s)
            {
                IconLoadedCallback(_s);
                if (finish != null)
                {
                    finish();
                }
            }
        };

        if(_useCache)
        {
            LoadCharaSpriteUsingCache(name, _callback);
        }
        else
        {
            // Without the cache, the load runs on ModelManager's coroutine host. This matters
            // because Set has just deactivated this object, and a coroutine cannot be started on
            // an inactive object.
            ModelManager.Instance.StartCoroutine(LoadAssetBundleManager.Instance.LoadCharaIcon(name, _callback, true));
        }
    }

    void IconLoadedCallback(Sprite _loadedSprite)
    {
        this._image.sprite = _loadedSprite;
        // Sizes the image to the sprite's bounds times 100, so a sprite 1.28 units wide becomes
        // 128 wide.
        this._image.GetComponent<RectTransform>().sizeDelta = new Vector2(this._image.sprite.bounds.size.x * 100, this._image.sprite.bounds.size.y * 100);
        // Runs before the root is shown, so the scene rule has already decided whether the image
        // is visible.
        setProductImage();
        this.gameObject.SetActive(true);
    }

    private void setPartsIcon(MasterDataModel.MstParts mst, int type, int shape, Action finish = null, bool _useCache = false)
    {
        if (!_image) return;

        System.Action<Sprite> _callback = (_s) =>
        {
            if (_image && _s)
            {
                IconLoadedCallback(_s);
                if (finish != null)
                {
                    finish();
                }
            }
        };

        if(_useCache)
        {
            LoadPartsIconSpriteUsingCache(mst, (Defs.PartsType)type, (Defs.PartsSizeType)shape, _callback);
        }
        else
        {
            ModelManager.Instance.StartCoroutine(LoadAssetBundleManager.Instance.LoadPartsIcon(mst, (Defs.PartsType)type, (Defs.PartsSizeType)shape, _callback, true));
        }
    }

    public void setProductImage()
    {
        // In the EventReward scene only Type 1 or 2 keeps the image visible, and other types show
        // just their frame. Every other scene shows the image.
        if (SceneChangeManager.LoadedSceneName == "EventReward")
        {
            if (Type == 1 || Type == 2)
            {
                _image.gameObject.SetActive(true);
            }
            else
            {
                _image.gameObject.SetActive(false);
            }
        }
        else
        {
            _image.gameObject.SetActive(true);
        }
    }

    public void setNum(int num)
    {
        if (!_textNum) return;

        _textNum.text = num.ToString();
        _textNum.gameObject.SetActive(true);
    }

	public void setNum(string str)
	{
		if (!_textNum) return;

		_textNum.text = str;
		_textNum.gameObject.SetActive(true);
	}

    /// <summary>
    /// 周年時はEPボーナスが存在するので、そこのボーナスをセットする
    /// </summary>
    /// <param name="num">Number.</param>
    public void setEpBonus(float num)
    {
        if (!_textBonus) return;

        // With num 1.5 the label reads Bonus, a line break, then ×1.5. The text's parent object is
        // the one activated.
        _textBonus.text = "Bonus"+"\n"+ "×" + num;
        _textBonus.transform.parent.gameObject.SetActive(true);
    }

    public void setEpBonus(string str)
    {
        if (!_textBonus) return;

        _textBonus.text = str;
        _textBonus.transform.parent.gameObject.SetActive(true);
    }

    /// <summary>
    /// A value of -1 keeps the current Type or Id. Each call adds another click listener and does
    /// not remove earlier ones. The listener reads Type and Id at click time, so help is shown for
    /// the latest values.
    /// </summary>
    public void SetHelpButton(int type = -1, int id = -1)
    {
        Button btn = this.GetComponent<Button>();
        if (btn == null)
        {
            return;
        }
        btn.interactable = true;

        if (type > -1)
        {
            this.Type = type;
        }
        if (id > -1)
        {
            this.Id = id;
        }
        btn.onClick.AddListener(() =>
        {
            UIManager.Instance.ShowHelp(Input.mousePosition, this.Type, this.Id);
        });
    }

    /// <summary>
    /// Only makes the button non-interactable. Listeners added by SetHelpButton stay attached and
    /// work again once SetHelpButton re-enables the button.
    /// </summary>
    public void DisableHelpButton()
    {
        Button btn = this.GetComponent<Button>();
        if (btn == null)
        {
            return;
        }
        btn.interactable = false;
    }

    /// <summary>
    /// Unlike setNum, this method and hideNum do not check for missing references, so _image and
    /// _textNum must be assigned.
    /// </summary>
    public void ImageSetActive(bool active)
    {
        _image.gameObject.SetActive(active);
    }

    public void hideNum()
    {
        _textNum.gameObject.SetActive(false);
    }
}
