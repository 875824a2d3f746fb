/*
 * Loads part shape sprites, parts list icons and event icons through pzIconImageManager, raises a
 * completion flag after each load, and then fills the combo explanation dialog from a template
 * item. InitPartsDataLists runs the three loaders in a fixed order. setPartsImageLargeResource
 * fills _Icon_Keys from the user's owned parts, and setPartsIconResource later reads that
 * dictionary, so the first must finish before the second. The remaining methods map type IDs,
 * rarities and combo IDs to sprites in inspector-assigned lists, or build the dialog's text from
 * GlobalUtility.skillcombo_up_tbl.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// パーツ、エムブラ UI表示用
/// </summary>
public class PartsDataLists : MonoBehaviour
{

	public GameObject AlertDlg;
	/// <summary>
	/// Root of the combo dialog; setComboDialogResources looks up its template item at the path
	/// "RootDialog/Dialog/TextBox/ComboScrollView/Viewport/ComboLists/ComboImage".
	/// </summary>
	public GameObject pzComboGeneralDialog;

	[Tooltip("確認ダイアログ用")]
	public GameObject m_Dialog;

	[Header("ソートダイアログ用")]
	[Tooltip("ソートダイアログ用")]
	public GameObject pzSortGeneralDialog;

	[Header("おまかせ配置ダイアログ用")]
	public GameObject pzAutoSetupDialog;

	[Tooltip("エリアボーナスMB用")]
	public GameObject AreaBonusIconMB;
	[Tooltip("エリアボーナスPARTS用")]
	public GameObject AreaBonusIconPT;

	public Sprite	mGuage_Gray;		//	灰色ゲージ画像
	public Sprite	mSpr_Up;            // アップパラメータ
	public Sprite mSpr_Dn;              // ダウンパラメータ

	public Sprite mSpr_btn_bg_ba;
	public Sprite mSpr_btn_bg_co;
	public Sprite mSpr_btn_bg_cp;
	public Sprite mSpr_btn_bg_me;

	[Tooltip("パーツの形状の素材Imageをここでリストとして持つ(shape_idで判断)")]
	[SerializeField]
	public List<Sprite> m_PartsImageTypeList = new List<Sprite>();
	[SerializeField]
	[Tooltip("パーツ一覧のアイコン画像")]
	public List<Sprite> m_PartsIconsSpriteList = new List<Sprite>();   //基盤を含めた全部の枠のボタンイメージ
	[SerializeField]
	[Tooltip("レアリティの下地")]
	public List<Sprite> m_PartsIconsRarelitySpriteList = new List<Sprite>();   //基盤を含めた全部の枠のボタンイメージ
	[Tooltip("パーツの形状の素材Imageリスト(フィルタで使用)")]
	[SerializeField]
	public List<Sprite> m_PartsImageMiniList = new List<Sprite>();
	[Tooltip("パーツの形状のカラーアイコンリスト")]
	[SerializeField]
	public List<Sprite> m_PartsImageColorIconList = new List<Sprite>();
	[Tooltip("コンボ名の素材リスト")]
	[SerializeField]
	public List<Sprite> m_ComboNameImageList = new List<Sprite>();
	[SerializeField]
	[Tooltip("コンボダイアログのアイコンリスト")]
	public List<Sprite> m_ComboDialogIconImageList = new List<Sprite>();
	[SerializeField]
	[Tooltip("コンボ数字素材")]
	public List<Sprite> m_ComboNumImageList = new List<Sprite>();
	[SerializeField]
	[Tooltip("基盤上のパーツの上に重ねるレアリティの素材リスト")]
	public List<Sprite> m_RareIconList = new List<Sprite>();

	[Tooltip("エリアボーナスの種類リスト")]
	[SerializeField]
	public List<Sprite> AreaBonusTypeList = new List<Sprite>();
	[SerializeField]
	[Tooltip("エリアボーナスの＋タイプのリスト")]
	public List<Sprite> AreaBonusPlusList = new List<Sprite>();

	/// <summary>
	/// Icon names of owned parts whose master connector_id is nonzero, used as a set (the value is
	/// always 1). It is filled by setPartsImageLargeResource and never cleared, so ContainsKey
	/// keeps repeated runs from adding a name twice.
	/// </summary>
	Dictionary<string, int> _Icon_Keys = new Dictionary<string, int>();
	Dictionary<string, int> _Icon_Keys_One = new Dictionary<string, int>();
	/// <summary>
	/// Replaced as a whole by the parsed dictionary in the getComboTextResource callback.
	/// </summary>
	Dictionary<string, float> comboTextAsset = new Dictionary<string, float>();
	Dictionary<string,Sprite> mEventIconDic = new Dictionary<string, Sprite>();

	public GameObject partImageConnectorGameObject;

	/// <summary>
	/// Each flag is set to true only at the end of its loader, so a caller polling the
	/// is...Finished methods sees true only after that loader's sprites are stored.
	/// </summary>
	private bool isFinished_PartsImageLargeResource = false;
	private bool isFinished_PartsIconResource = false;
	private bool isFinished_EventIconResource = false;
	private bool isFinished_ComboTextResource = false;

	/// <summary>
	/// The dictionary indexer throws KeyNotFoundException for a name that setEventIconImageResource
	/// did not store, so call this only after isEventIconResourceFinished returns true.
	/// </summary>
	public Sprite getEventIcon( string name )
	{
		return mEventIconDic[ name ];
	}

	void Awake()
	{   //初期化
		isFinished_PartsImageLargeResource = false;
		isFinished_PartsIconResource = false;
		isFinished_EventIconResource = false;
		isFinished_ComboTextResource = false;
	}

	public bool isPartsResourceFinished()
	{
		return isFinished_PartsImageLargeResource;
	}

	public bool isMiniIconResourceFinished()
	{
		return isFinished_PartsIconResource;
	}

	public bool isEventIconResourceFinished()
	{
		return isFinished_EventIconResource;
	}

	public bool isComboTextResourceFinished()
	{   //コンボ表示に必要な素材が準備できたかどうか
		return isFinished_ComboTextResource;
	}

	/// <summary>
	/// Each yield return StartCoroutine suspends until the nested loader has completed. When a
	/// loader's flag is set, the extra yield return null adds one frame before the next stage. The
	/// combo dialog is built last, after the combo offsets are read from config.
	/// </summary>
	public IEnumerator InitPartsDataLists()
	{
		yield return StartCoroutine( setPartsImageLargeResource() );

		if( isPartsResourceFinished() )
		{
			yield return null;
		}

		yield return StartCoroutine( setPartsIconResource() );

		if( isMiniIconResourceFinished() )
		{
			yield return null;
		}

		yield return StartCoroutine( setEventIconImageResource() );

		if( isEventIconResourceFinished() )
		{
			yield return null;
		}

		GlobalUtility.setComboOffsetFromGameConfig();

        // ダイアログ
        setComboDialogResources();
	}

	/// <summary>
	/// Array positions become m_PartsImageTypeList indices, so do not reorder entries. 24
	/// first-generation names are followed by four rows of 9. Empty strings hold their slots as
	/// null entries; for example, "pa2_mv_core" ends up at index 33.
	/// </summary>
	string[] partImageLargeStrings = {
			"pa_01_01",  "pa_01_02",  "pa_01_03",  "pa_01_04",
			"pa_02_01",  "pa_02_02",  "pa_02_03",  "pa_02_04",
			"pa_03_01",  "pa_03_02",  "pa_03_03",  "pa_03_04",
			"pa_04_01",  "pa_04_02",  "pa_04_03",  "pa_04_04",
			"pa_05_01",  "pa_05_02",  "pa_05_03",  "pa_05_04",
			"pa_06_01",  "pa_06_02",  "pa_06_03",  "pa_06_04",
			"pa2_s_core",  "", "pa2_s_defence",  "pa2_s_shoot",  "pa2_s_attack",  "pa2_s_rare1",  "pa2_s_rare2",  "pa2_s_rare3",  "pa2_s_rare4",
			"pa2_mv_core", "", "pa2_mv_defence", "pa2_mv_shoot", "pa2_mv_attack", "pa2_mv_rare1", "pa2_mv_rare2", "pa2_mv_rare3", "pa2_mv_rare4",
			"pa2_mh_core", "", "pa2_mh_defence", "pa2_mh_shoot", "pa2_mh_attack", "pa2_mh_rare1", "pa2_mh_rare2", "pa2_mh_rare3", "pa2_mh_rare4",
			"pa2_l_core",  "", "",               "",               "",               "pa2_l_rare1",  "pa2_l_rare2",  "pa2_l_rare3",  "pa2_l_rare4",
	};

	/// <summary>
	/// Fills m_PartsImageColorIconList in this order, 7 entries with the first name repeated at the
	/// end. Every name is also queued through partImageLargeStrings.
	/// </summary>
	string[] partsListIconStrings = {
		"pa_01_01",  "pa_02_01",  "pa_03_01",  "pa_04_01",  "pa_05_01",  "pa_06_01",
		"pa_01_01"
	};

	/// <summary>
	/// The order sets the m_PartsIconsSpriteList index, 24 entries.
	/// </summary>
	string[] partIconSpriteListStrings = {
		"pa01_01","pa01_02","pa01_03","pa01_04",
		"pa02_01","pa02_02","pa02_03","pa02_04",
		"pa03_01","pa03_02","pa03_03","pa03_04",
		"pa04_01","pa04_02","pa04_03","pa04_04",
		"pa05_01","pa05_02","pa05_03","pa05_04",
		"pa06_01","pa06_02","pa06_03","pa06_04"
	};

	string[] dlgIconStrings = {
		"cmn_icon_cpu_02",
		"cmn_icon_battery_02",
		"cmn_icon_memory_02",
		"cmn_icon_decision",
		"cmn_icon_shooting_02",
		"cmn_icon_attack_02",
		"cmn_icon_cable_02"
	};

	/// <summary>
	/// Parallel to comboDetailStringLists and indexed by dialog item. Its length of 10 is what ends
	/// setComboDialogResources.
	/// </summary>
	string[] comboNameStringLists = {
		"デュアルコンボ",  //0
        "デュアルコンボ",
		"トリプルコンボ",
		"スモールコンボ",
		"ミドルコンボ",
		"ラージコンボ",  //5
        "ローグレードコンボ",
		"ハイグレードコンボ",
		"スーパーグレードコンボ",
		"ハイパーグレードコンボ"
	};

	string[] comboDetailStringLists = {
		"同種Ｓ,Ｍパーツ装備で\n能力値", //0
        "同種Ｍ,Ｌパーツ装備で\n能力値",
		"同種Ｓ,Ｍ,Ｌパーツ装備で\n能力値",
		"Ｓパーツ５個装備で\n能力値",
		"Ｍパーツ４個装備で\n能力値",
		"Ｌパーツ３個装備で\n能力値",  //5
        "★１パーツ４個装備で\n能力値",
		"★２パーツ４個装備で\n能力値",
		"★３パーツ４個装備で\n能力値",
		"★４パーツ４個装備で\n能力値"
	};

	/// <summary>
	/// Column and row spacing of the combo dialog grid in local units; the negative Y step places
	/// each row below the previous one.
	/// </summary>
	private float fpXadd = 298.0f;
	private float fpYadd = -92.0f;

	//-------------------------
	//		素材リソース
	//-------------------------
	public IEnumerator setPartsImageLargeResource()
	{
		// The list is cleared so that a second call rebuilds it instead of appending to it.
		m_PartsImageTypeList.Clear();

        pzIconImageManager.setAssetBundleName( "pzl_parts_image" );
		foreach (string name in partImageLargeStrings)
		{
			// Placeholders are not loaded, but the second loop below still gives them a null slot.
			if (name == string.Empty) continue;
            //画像書類
            pzIconImageManager.addReadList( name );
		}

        yield return pzIconImageManager.Instance.ImageLoad();

		foreach (UserDataModel.PartsParam parts in ModelManager.UserDataModel.parts_params)
		{
			MasterDataModel.MstParts mst_parts = ModelManager.MasterDataModel.GetParts(parts.parts_id);
			if (!_Icon_Keys.ContainsKey(mst_parts.icon) && mst_parts.connector_id != 0)
				_Icon_Keys.Add(mst_parts.icon, 1);
			if (!_Icon_Keys_One.ContainsKey(mst_parts.icon) && mst_parts.connector_id == 0)
				_Icon_Keys_One.Add(mst_parts.icon, 1);
		}

		// Queues the trimmed names, e.g. "icon_abc_rare3" becomes "abc", which are then loaded by
		// a second ImageLoad.
		foreach (KeyValuePair<string, int> icon in _Icon_Keys)
		{
            //画像書類
            pzIconImageManager.addReadList( TrimIconName( icon.Key ) );
		}

        yield return pzIconImageManager.Instance.ImageLoad();

        // Adds one entry per array element, with null for empties, so list indices match
        // partImageLargeStrings.
        foreach ( string name in partImageLargeStrings )
		{
			if (name != string.Empty)
			{
                m_PartsImageTypeList.Add( pzIconImageManager.getIconImage( name ) );
			}
			else
			{
				m_PartsImageTypeList.Add(null);
			}
		}

		m_PartsImageColorIconList.Clear();
		foreach (string name in partsListIconStrings)
		{
            m_PartsImageColorIconList.Add( pzIconImageManager.getIconImage( name ) );
		}

		isFinished_PartsImageLargeResource = true;

		yield break;
	}


	public IEnumerator setPartsIconResource()
	{
		// The list is cleared so that a repeated call does not append a second set.
		m_PartsIconsSpriteList.Clear();
        pzIconImageManager.setAssetBundleName( "parts_icon1" );
		foreach (string name in partIconSpriteListStrings)
		{
            //画像書類
            pzIconImageManager.addReadList( name );
		}

        yield return pzIconImageManager.Instance.ImageLoad();

        // Unlike the large-image loader, this queues the untrimmed icon names. If it runs before
        // setPartsImageLargeResource, _Icon_Keys is empty and only the 24 base icons are queued.
        foreach ( KeyValuePair<string, int> icon in _Icon_Keys )
		{
            //画像書類
            pzIconImageManager.addReadList( icon.Key );
		}

        yield return pzIconImageManager.Instance.ImageLoad();

        // Only the 24 base names go into the list; the owned-part icons loaded above are not added
        // to it.
        foreach (string name in partIconSpriteListStrings)
		{
            m_PartsIconsSpriteList.Add( pzIconImageManager.getIconImage( name ) );
		}

		isFinished_PartsIconResource = true;

		yield break;
	}

	string[] rareIconStrings = {
		"pzl_ico_rare1",
		"pzl_ico_rare2",
		"pzl_ico_rare3",
		"pzl_ico_rare4",
	};



	public IEnumerator setEventIconImageResource()
	{
        pzIconImageManager.setAssetBundleName( "pzl_event_icon" );

		List<string> evIconList = new List<string>();
		// Reads parts from the PuzzleMenu component on the same GameObject, which must be present.
		for ( int i = 0 ; i < GetComponent<PuzzleMenu>().getNumParts() ; i++ )
		{
			SO_PartsBaseParam so_parts = GetComponent<PuzzleMenu>().getParts( i );
			// Skips names that are empty, null or the literal text "null".
			if ( so_parts.eventIconName != string.Empty && so_parts.eventIconName != null && so_parts.eventIconName != "null" )
			{
				evIconList.Add( so_parts.eventIconName );
                pzIconImageManager.addReadList( so_parts.eventIconName );
			}
		}

		yield return pzIconImageManager.Instance.ImageLoad();

		for ( int i = 0 ; i < evIconList.Count ; i++ )
		{
			// Assigning through the indexer lets a name shared by several parts overwrite the same
			// key, where Add would throw on the duplicate.
			mEventIconDic[ evIconList[i] ]  = pzIconImageManager.getIconImage( evIconList[i] );
		}

		isFinished_EventIconResource = true;

		yield break;
	}

	//----------------------
	//		基盤画像
	//----------------------
	public Sprite getImgPartsIconBase( int typeID )
	{
		switch ( typeID )
		{
			case 2:
			return mSpr_btn_bg_cp;
			case 1:
			return mSpr_btn_bg_ba;
			case 3:
			return mSpr_btn_bg_me;
			case 4:
			case 5:
			case 6:
			return mSpr_btn_bg_co;
			default:
			{
				return mSpr_btn_bg_ba;
			}
		}
	}

	//----------------------------
	//	レアリティ画像
	//----------------------------
	public Sprite getImgRarelityIconBase(int rarelity)
	{
		// Out-of-range values are clamped, e.g. 0 maps to index 0 and 7 maps to index 3, so the
		// list needs at least 4 sprites.
		int rar = Mathf.Clamp(rarelity, 1, 4);
		return m_PartsIconsRarelitySpriteList[rar - 1];
	}
	//-------------------------
	//		コンボ素材取得
	//-------------------------
	public Sprite getComboIconResource(int id)
	{
		return null;
	}

	//
	//	コンボ　テキスト
	//
	public void getComboTextFromGameConfig()
	{
		GlobalUtility.setComboOffsetFromGameConfig();
		isFinished_ComboTextResource = true;
	}

	/// <summary>
	/// The load is started but not awaited, and yield break ends at once. The flag is set later,
	/// when the callback runs, so callers must poll isComboTextResourceFinished.
	/// </summary>
	public IEnumerator getComboTextResource()
	{
		StartCoroutine(SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.LoadTextAsset("pzl_text", "pzl_skillcombo",
			(res) =>
			{
				comboTextAsset = GlobalUtility.ConvStringToComboDict(res.text);
				GlobalUtility.setComboOffset(comboTextAsset);

				isFinished_ComboTextResource = true;

			}, true)
		);

		yield break;
	}
	//
	//		文字
	//
	public Sprite getComboMessageResource(int id)
	{
		int setID = 0;
		switch (id)
		{
			case 0:
			case 1:
			case 2:
			case 3:
			case 4:
			case 5:
			case 6:
			case 7:
			case 8:
			case 9:
			case 10:   //デュアル
			case 11:
				setID = 0;
				break;

			case 12:
			case 13:
			case 14:
			case 15:
			case 16:
			case 17://トリプル
				setID = 1;
				break;
			default:
				break;
			case 18:
			case 19:
			case 20:
			case 21:
			case 22:
			case 23:
			case 24:
				setID = id - 18 + 2;
				break;
		}


		return m_ComboNameImageList[setID];
	}


	//------
	string createComboString(int idx)
	{
		float fValue;
		switch (idx)
		{
			case 0:
			fValue = GlobalUtility.skillcombo_up_tbl[0];
			break;
			case 1:
			fValue = GlobalUtility.skillcombo_up_tbl[1];
			break;
			case 2:
			fValue = GlobalUtility.skillcombo_up_tbl[12];
			break;
			case 3:
			fValue = GlobalUtility.skillcombo_up_tbl[22];
			break;
			case 4:
			fValue = GlobalUtility.skillcombo_up_tbl[23];
			break;
			case 5:
			fValue = GlobalUtility.skillcombo_up_tbl[24];
			break;
			case 6:
			fValue = GlobalUtility.skillcombo_up_tbl[18];
			break;
			case 7:
			fValue = GlobalUtility.skillcombo_up_tbl[19];
			break;
			case 8:
			fValue = GlobalUtility.skillcombo_up_tbl[20];
			break;
			case 9:
			fValue = GlobalUtility.skillcombo_up_tbl[21];
			break;
			default:
			fValue = 0.0f;
			Debug.Log("comboTextAsset idx error");
			break;
		}


		string str1 = fValue.ToString("F1");

		string str2 = comboDetailStringLists[idx] + str1 + "%アップ";

		return str2;
	}

	//
	public  GameObject setComboDialogItem( GameObject obj, int idx )
	{
		GameObject newObject = Instantiate( obj );
		newObject.transform.Find( "iconImage" ).GetComponent<Image>().sprite = m_ComboDialogIconImageList[idx];
		newObject.transform.Find( "ComboText" ).GetComponent<Text>().text = comboNameStringLists[idx];
		newObject.transform.Find( "DetailText" ).GetComponent<Text>().text = createComboString(idx);
		return newObject;
	}

	/// <summary>
	/// Lays out clones in three columns. count is incremented before naming, so names run from
	/// "ComboImage_01" to "ComboImage_10". The tenth item lands at i=3, j=0, i.e. posX and
	/// posY-276.
	/// </summary>
	public void setComboDialogResources()
	{
		var trComb = pzComboGeneralDialog.transform.Find( "RootDialog/Dialog/TextBox/ComboScrollView/Viewport/ComboLists/ComboImage" );

		// Without the template, nothing is built and the template's active state is left
		// unchanged.
		if ( trComb == null ) {
			Debug.Log( "trComb error" );
			return;
		}

		float posX = trComb.localPosition.x;
		float posY = trComb.localPosition.y;

		int count = 0;

		for ( int i = 0 ; i < 99 ; i++ )
		{
			for ( int j = 0 ; j < 3 ; j++ )
			{
				GameObject item = setComboDialogItem( trComb.gameObject, count++ );
				item.transform.SetParent( trComb.parent );
				item.name = "ComboImage_" + string.Format( "{0:D2}", count );
				float newX = posX + j * fpXadd;

				float newY = posY + i * fpYadd;
				item.transform.localPosition = new Vector3( newX, newY, 0 );

				// SetParent keeps world transforms by default, which can change local scale, so
				// scale is reset to one after the position is set.
				item.transform.localScale = Vector3.one;

				if( count >= comboNameStringLists.Length )
				{
					// The template ComboImage is hidden here before returning, since the SetActive
					// below is reached only if the loops run out first.
					trComb.gameObject.SetActive( false );
					return;
				}
			}
		}

		trComb.gameObject.SetActive( false );
	}
	//
	//	レアアイコン
	//
	public void setRareIconResources()
	{

	}
	/// <summary>
	/// rareID 1 maps to index 0 and so on; 0 or negative values return null instead of indexing the
	/// list.
	/// </summary>
	public Sprite getRareIconResources(int rareID)
	{
		if ( rareID > 0 )
		{
			return m_RareIconList[rareID-1];
		}
		return null;
	}

	/// <summary>
	/// Replace removes every occurrence anywhere in the string, not only as a prefix or suffix,
	/// e.g. "icon_abc_rare2" becomes "abc".
	/// </summary>
	private string TrimIconName( string icon )
	{
		icon = icon.Replace( "icon_", string.Empty );
		icon = icon.Replace( "_rare1", string.Empty );
		icon = icon.Replace( "_rare2", string.Empty );
		icon = icon.Replace( "_rare3", string.Empty );
		icon = icon.Replace( "_rare4", string.Empty );
		return icon;
	}
}
