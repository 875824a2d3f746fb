/*
 * Shows the relation map for the doll that Encyclopedia is focusing on. CreateCharaStatus reads
 * that doll, resets the view and starts loading its model, cut-in art and sounds. BuildRelationMap
 * then places an icon for each unlocked partner and for the center doll, draws a line for each
 * relation and gives every partner icon a tap handler that refocuses the encyclopedia on that
 * partner. The two build steps share _DollData, pageMax and the page and position tables, so
 * CreateCharaStatus must run first. Paging coroutines fade DollMapGroup out and back in around
 * each page change, and Update keeps the lines following their icons while the map state is
 * active.
 */
using DollRelationMap;
using NORVIRIX;
using static MasterDataModel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class EncyclopediaMap : MonoBehaviour
{
	[SerializeField]
	private Encyclopedia Encyclopedia;

	[SerializeField]
	private EncyclopediaSoundManager EncyclopediaSoundManager;

	[Header("UI全般")]
	[SerializeField]
	private GameObject MapUi;

	[Header("ズームボタン(on)")]
	[SerializeField]
	private GameObject ZoomViewSelect;

	[SerializeField]
	[Header("ズームボタン(非所持)")]
	private GameObject ZoomViewFalse;

	[SerializeField]
	private CanvasGroup _DollMapGroup;

	[Header("ドール相関図内複製元アイコン(prefab)")]
	[SerializeField]
	private EncyclopediaMapDoll MapDollTemplete;

	[Header("ドール一覧内複製元ライン(prefab)")]
	[SerializeField]
	private GameObject MapRelationTemplete;

	[SerializeField]
	[Header("ドール相関図内アイコン親")]
	private Transform DollIconsParent;

	[SerializeField]
	[Header("ドール相関図内ライン親")]
	private Transform MapRelationsParent;

	[SerializeField]
	[Header("ドール相関図内オーバーレイ親")]
	private Transform MapRelationsOverlayParent;

	[Header("ドール相関図ページリスト")]
	[SerializeField]
	private GameObject[] MapRelationPages;

	[Header("ドール相関図現在のページ")]
	[SerializeField]
	private GameObject[] MapRelationSelectPages;

	[Header("名前とかの箱")]
	[SerializeField]
	private CanvasGroup CharaStatusCanvasGroup;

	[SerializeField]
	[Header("名前")]
	private Text CharaNameText;

	[Header("プロフィールスクロール")]
	[SerializeField]
	private ScrollRect CharaProfileScrollRect;

	[Header("プロフィールスクロール上ボタン")]
	[SerializeField]
	private GameObject CharaProfileScrollUp;

	[SerializeField]
	[Header("プロフィールスクロール下ボタン")]
	private GameObject CharaProfileScrollDown;

	[Header("プロフィール")]
	[SerializeField]
	private Text CharaProfileText;

	[Header("立ち絵レア度アイコン")]
	[SerializeField]
	private Image CharaRarityImage;

	[Header("レア度アイコン")]
	[SerializeField]
	private Sprite[] RaritySprites;

	[Header("xxドール")]
	[SerializeField]
	private GameObject DollSpriteObject;

	[Header("立ち絵2D")]
	[SerializeField]
	private Image CharaImage;

	[Header("立ち絵ズーム親")]
	[SerializeField]
	private Transform ZoomModelParent;

	[Header("立ち絵ズーム複製元(prefab)")]
	[SerializeField]
	private GameObject DollDetailWholeBodyTemplete;

	[Header("3Dボタン(on)")]
	[SerializeField]
	private GameObject ModelViewSelect;

	[SerializeField]
	[Header("3Dボタン(非所持)")]
	private GameObject ModelViewFalse;

	[Header("3Dモデル親")]
	[SerializeField]
	private GameObject CharaModelParent;

	[SerializeField]
	private DollModelControl _DollModelController;

	[Header("3Dモデルカメラ")]
	[SerializeField]
	private GameObject ModelCamera;

	[Header("3Dモデルズームカメラ")]
	[SerializeField]
	private GameObject ZoomModelCamera;

	[SerializeField]
	[Header("ボイスボタン")]
	private Button VoiceButton;

	[Header("ボイスボタン(on)")]
	[SerializeField]
	private GameObject VoiceSelect;

	/// <summary>
	/// Position given to the center doll's icon in CreateRelationDataList; partners take theirs
	/// from the relation data.
	/// </summary>
	private readonly Vector2 RelationPositionCenter = new Vector2(120f, 10f);

	/// <summary>
	/// Set only by CreateCharaStatus; everything that builds the map reads basic_num and doll_id
	/// from it.
	/// </summary>
	private MstDoll _DollData;

	/// <summary>
	/// Maps a basic number to the page its icon appears on in the current center's map. The center
	/// doll is stored with page 0.
	/// </summary>
	private Dictionary<int, int> relationPageList = new Dictionary<int, int>();

	/// <summary>
	/// Maps a basic number to its icon position in the current center's map. Filled together with
	/// relationPageList, so both hold the same keys.
	/// </summary>
	private Dictionary<int, Vector2> relationPosList = new Dictionary<int, Vector2>();

	/// <summary>
	/// Highest page used by any partner, never below 1. It is reset only in ClearObjects and only
	/// raised in CreateRelationDataList. It also bounds the page objects and page indicators that
	/// get toggled.
	/// </summary>
	private int pageMax = 1;

	private bool isZoomView;

	private bool isModelView;

	/// <summary>
	/// Animation component of the loaded model, which is handed to the sound manager once the model
	/// has loaded.
	/// </summary>
	private AnimBase _AnimBase;

	/// <summary>
	/// True while PagingCR runs, so OnClickPageButton drops taps until the current fade finishes.
	/// </summary>
	private bool PageFading;

	public CanvasGroup DollMapGroup
	{
		get
		{
			return _DollMapGroup;
		}
	}

	public DollModelControl DollModelController
	{
		get
		{
			return _DollModelController;
		}
	}

	public List<EncyclopediaMapDoll> EncyclopediaMapDolls
	{
		get;
		private set;
	}

	/// <summary>
	/// Returns null before the first build or when no icon has that basic ID. With duplicates, the
	/// first icon in the list wins.
	/// </summary>
	public EncyclopediaMapDoll GetDollByBasicID(int _basicID)
	{
		if (EncyclopediaMapDolls == null)
		{
			return null;
		}
		
		return EncyclopediaMapDolls.FirstOrDefault((EncyclopediaMapDoll _d) => _d.Define.BasicID == _basicID);
	}

	/// <summary>
	/// The two output lists run in parallel: _relations holds indexes into Relations and _dolls
	/// holds the partner's basic ID at the same position. Example: center 5 and a built relation
	/// A=5, B=8 at index 2 give 2 and 8. Relations must already be filled, as it is when
	/// UpdateDollDetail calls this.
	/// </summary>
	public void GetRelatedDolls(int _centerDollBasicID, out List<int> _relations, out List<int> _dolls)
	{
		_relations = new List<int>();
		_dolls = new List<int>();
		List<int> dollRelatedRelationID = Encyclopedia.RelationMapDefine.GetDollRelatedRelationID(_centerDollBasicID);
		foreach (int dollRelation in dollRelatedRelationID)
		{
			// Relation IDs index the global relation table; each is matched to its entry in
			// Relations, which holds only relations built for the current center, and skipped if absent.
			DollRelationDefine relationDefine = Encyclopedia.RelationMapDefine.Relations[dollRelation];
			int relationIndex = Relations.FindIndex((MapRelation r) => r != null && r.Define != null && r.Define.BasicID_A == relationDefine.BasicID_A && r.Define.BasicID_B == relationDefine.BasicID_B);
			if (relationIndex < 0)
			{
				continue;
			}
			MapRelation mapRelation = Relations[relationIndex];
			_relations.Add(relationIndex);
			int relatedBasicId;
			if (mapRelation.Define.BasicID_A == _centerDollBasicID)
			{
				relatedBasicId = mapRelation.Define.BasicID_B;
			}
			else
			{
				relatedBasicId = mapRelation.Define.BasicID_A;
			}
			_dolls.Add(relatedBasicId);
		}
	}

	public List<MapRelation> Relations
	{
		get;
		private set;
	}

	public MstDoll DollData
	{
		get
		{
			return _DollData;
		}
	}

	/// <summary>
	/// Returns false and leaves the view untouched when nothing is focused. ClearObjects hides
	/// DollMapGroup before the load coroutine starts, and that coroutine shows it again only once
	/// loading ends.
	/// </summary>
	public bool CreateCharaStatus()
	{
		_DollData = Encyclopedia.NowFocusingMstDoll;
		if (_DollData == null)
		{
			return false;
		}
		ClearObjects();
		StartCoroutine(_loadDollIcons());
		CharaNameText.text = _DollData.variation_name + _DollData.basic_name;
		// RaritySprites is indexed by rarity minus one, so rarity 1 uses element 0, and rarity
		// must lie between 1 and the array length.
		CharaRarityImage.sprite = RaritySprites[_DollData.rarity - 1];
		CharaRarityImage.SetNativeSize();
		CharaRarityImage.gameObject.SetActive(true);
		// A doll that is not owned gets its art tinted to 40% gray and shows the "not owned"
		// overlays on the zoom and 3D buttons.
		CharaImage.color = ((!Encyclopedia.NowFocusingDollHaveFlag) ? new Color(0.4f, 0.4f, 0.4f, 1f) : Color.white);
		ZoomViewFalse.SetActive(!Encyclopedia.NowFocusingDollHaveFlag);
		ModelViewFalse.SetActive(!Encyclopedia.NowFocusingDollHaveFlag);
		// For the doll whose id equals Encyclopedia.Shizuku, the next two lines hide both the 2D
		// art and the rarity icon, overriding the activation above.
		DollSpriteObject.SetActive(_DollData.doll_id != Encyclopedia.Shizuku);
		CharaRarityImage.gameObject.SetActive(_DollData.doll_id != Encyclopedia.Shizuku);
		StartCoroutine(Encyclopedia.FadeIn(0.3f, CharaStatusCanvasGroup));
		return true;
	}

	/// <summary>
	/// Returns the view to page one with no model, no profile, no selected toggles and the voice
	/// button off.
	/// </summary>
	private void ClearObjects()
	{
		DollMapGroup.gameObject.SetActive(false);
		GameObject[] mapRelationPages = MapRelationPages;
		foreach (GameObject gameObject in mapRelationPages)
		{
			gameObject.SetActive(false);
		}
		// Page 0 always stays visible. BuildRelationMap turns the rest on, up to pageMax.
		MapRelationPages[0].SetActive(true);
		if (CharaModelParent.transform.childCount > 0)
		{

			// Destroy takes effect at the end of the frame, so the children can be removed while
			// the transform is still being enumerated.
			foreach (Transform child in CharaModelParent.transform)
			{
				Destroy(child.gameObject);
			}
		}
		CharaImage.enabled = false;
		CharaImage.gameObject.SetActive(true);
		CharaModelParent.gameObject.SetActive(false);
		CharaNameText.text = string.Empty;
		CharaRarityImage.gameObject.SetActive(false);
		pageMax = 1;
		isZoomView = false;
		isModelView = false;
		ZoomViewSelect.SetActive(false);
		ModelViewSelect.SetActive(false);
		MapUi.SetActive(true);
		VoiceSelect.SetActive(false);
		VoiceButton.enabled = false;
		CharaProfileText.gameObject.SetActive(false);
		CharaProfileText.text = string.Empty;
		CharaProfileScrollRect.verticalNormalizedPosition = 1f;
	}

	/// <summary>
	/// The model is loaded by its doll_prefab name and placed under CharaModelParent, turned 180
	/// degrees. Inside that callback a second load fetches the cut-in textures. A new material is
	/// built from CharaImage's shader, with the alpha texture in _SubTex, and a sprite is made that
	/// covers the whole texture.
	/// </summary>
	private IEnumerator _loadDollIcons()
	{
		string loadName = _DollData.doll_prefab;
		CharaImage.enabled = false;
		// Points the model controller at the parent that receives the loaded model.
		DollModelController.TargetTrans = CharaModelParent.transform;
		yield return StartCoroutine(SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.LoadCharaAdv(loadName, delegate (GameObject res)
		{
			res.name = loadName;
			res.transform.SetParent(CharaModelParent.transform);
			res.transform.localPosition = Vector3.zero;
			res.transform.localScale = new Vector3(1f, 1f, 1f);
			CharaModelParent.transform.localScale = Vector3.one;
			CharaModelParent.transform.localPosition = new Vector3(0f, -0.8f, 0f);
			res.transform.localEulerAngles = new Vector3(0f, 180f, 0f);
			_AnimBase = res.transform.GetComponent<AnimBase>();
			StartCoroutine(SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.LoadScriptableObject("ingame/chara/" + loadName, loadName, delegate (ScriptableObject sobj)
			{
				PlayerDataHolder playerDataHolder = (PlayerDataHolder)sobj;
				Texture2D texture2D = (Texture2D)playerDataHolder.CutInTexture;
				Material material = new Material(CharaImage.material.shader);
				material.mainTexture = playerDataHolder.CutInTexture;
				material.SetTexture("_SubTex", playerDataHolder.CutInAlphaTexture);
				CharaImage.material = material;
				CharaImage.sprite = Sprite.Create(texture2D, new Rect(0f, 0f, texture2D.width, texture2D.height), Vector2.zero);
				CharaImage.enabled = true;
			}, true));
		}, true));
		// _AnimBase is assigned inside the load callback, so the sound manager receives the
		// model's component only if that callback has already run.
		yield return StartCoroutine(EncyclopediaSoundManager.LoadSoundManager(loadName, _AnimBase));
		SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.UnLoadCharaAdv(_DollData.doll_prefab);
		Resources.UnloadUnusedAssets();
		CharaProfileScrollRect.verticalNormalizedPosition = 1f;
		// Shows the map group again after ClearObjects hid it, now that loading is done.
		DollMapGroup.gameObject.SetActive(true);
	}

	/// <summary>
	/// Needs _DollData from CreateCharaStatus. Old icons and lines are cleared, the page and
	/// position tables are rebuilt, and an icon is made for each key, center included. Lines are
	/// then created, positions set and pages enabled, and InitPaging opens Encyclopedia.MovePage.
	/// </summary>
	public void BuildRelationMap(RelationMapDefine _define)
	{
		ClearRelationMap();
		CreateRelationDataList();
		EncyclopediaMapDolls = new List<EncyclopediaMapDoll>();
		Dictionary<int, MstDoll> dollsMaster = ModelManager.MasterDataModel.GetDollsMaster();
		DollDefine dollDefine = null;
		foreach (KeyValuePair<int, int> relationPage in relationPageList)
		{
			int dollId = -1;
			bool isHave = false;
			bool anyInList = false;
			int topRarity = 0;
			// Picks the highest-rarity owned variation of each basic number as the doll to open on
			// tap; anyInList becomes true when any variation is in DollIdList.
			foreach (MstDoll value in dollsMaster.Values)
			{
				MstDoll masterData = ModelManager.MasterDataModel.GetDoll(value.doll_id);
				if (masterData == null)
				{
					continue;
				}
				if (relationPage.Key == masterData.basic_num)
				{
					if (topRarity < masterData.rarity)
					{
						if (!Encyclopedia.GetDolls.Any((MstDoll w) => w.doll_id == masterData.doll_id))
						{	//解放していない絆をチェックしていたらコンティニュー
							continue;
						}
						dollId = masterData.doll_id;
						topRarity = masterData.rarity;
						isHave = Encyclopedia.DollIdList.Contains(masterData.doll_id);
					}
					anyInList = (anyInList || Encyclopedia.DollIdList.Contains(masterData.doll_id));
				}
			}
			// A basic number gets no icon when none of its variations is in GetDolls.
			if (dollId < 0)
			{
				continue;
			}
			if (!Encyclopedia.GetDolls.Any((MstDoll w) => w.basic_num == relationPage.Key))
			{	//解放していない絆をチェックしていたらコンティニュー
				continue;
			}
			EncyclopediaMapDoll encyclopediaMapDoll = Instantiate(MapDollTemplete);
			// Both variables refer to the same instantiated icon.
			EncyclopediaMapDoll component = encyclopediaMapDoll.GetComponent<EncyclopediaMapDoll>();
			component.transform.SetParent(DollIconsParent);
			component.transform.localScale = Vector3.one;
			component.gameObject.name = relationPage.Key.ToString();
			dollDefine = _define.GetDollDefineByBasicID(relationPage.Key);
			component.SetDollData(dollDefine, relationPage.Value, relationPosList[relationPage.Key], anyInList);
			component.BasicId = relationPage.Key;
			// Partner icons get a tap handler. The center icon instead fills in the profile and
			// voice controls.
			if (relationPage.Key != _DollData.basic_num)
			{
				MstDoll dollBasicData = ModelManager.MasterDataModel.GetDoll(dollId);
				if (dollBasicData == null)
				{	//生情報取れずスルー
					continue;
				}
				// nextPage is the page where the current center appears in the tapped doll's own
				// map, so the jump lands next to this doll. Example: relation A=5 (center), B=8
				// with PageNum_AinB=2 opens doll 8's map at page 2. It stays 1 when no relation
				// matches, and the last match wins.
				int nextPage = 1;
				List<DollRelationDefine> dollRelatedRelation = Encyclopedia.RelationMapDefine.GetDollRelatedRelation(dollBasicData.basic_num);
				foreach (DollRelationDefine item in dollRelatedRelation)
				{
					if (item.BasicID_A == _DollData.basic_num)
					{
						nextPage = item.PageNum_AinB;
					}
					if (item.BasicID_B == _DollData.basic_num)
					{
						nextPage = item.PageNum_BinA;
					}
				}

				// Each handler captures its own isHave, dollBasicData and nextPage. It then
				// refocuses Encyclopedia and switches the state to RelationMap.
				encyclopediaMapDoll.GetComponent<Button>().onClick.AddListener(delegate
				{
					Encyclopedia.NowFocusingDollHaveFlag = isHave;
					Encyclopedia.NowFocusingMstDoll = dollBasicData;
					Encyclopedia.MovePage = nextPage;
					Encyclopedia.SortRarity = dollBasicData.rarity;
					Encyclopedia.MoveCurrentState(global::Encyclopedia.DisplayStates.RelationMap);
				}
				);
			}
			else
			{
				// The profile is shown only when some variation of this basic number is in
				// DollIdList. Otherwise only the voice actor line and a placeholder appear, and
				// scrolling is disabled.
				Encyclopedia.NowFocusingBasicHaveFlag = anyInList;
				dollDefine = _define.GetDollDefineByBasicID(relationPage.Key);
				CharaProfileText.text = ((!Encyclopedia.NowFocusingBasicHaveFlag) ? ("[CV. " + _DollData.cv + "]\n？？？") : dollDefine.profileText);
				CharaProfileText.gameObject.SetActive(true);
				CharaProfileScrollRect.verticalNormalizedPosition = 1f;
				CharaProfileScrollRect.enabled = Encyclopedia.NowFocusingBasicHaveFlag;
				CharaProfileScrollUp.SetActive(false);
				CharaProfileScrollDown.SetActive(Encyclopedia.NowFocusingBasicHaveFlag);
				VoiceButton.enabled = EncyclopediaSoundManager.IsVoiceList();
				encyclopediaMapDoll.IsAnimation = false;
			}
			EncyclopediaMapDolls.Add(encyclopediaMapDoll);
		}
		// Runs after the icons exist, because each line looks up its two end icons by basic ID.
		CreateRelationMap(_define);
		UpdateDollDetail();
		// MapRelationPages must have at least pageMax entries.
		for (int j = 0; j < pageMax; j++)
		{
			MapRelationPages[j].SetActive(true);
		}
		InitPaging();
	}

	/// <summary>
	/// Destroys every icon and line object but keeps the lists, emptied, skipping entries that are
	/// already null.
	/// </summary>
	public void ClearRelationMap()
	{
		if (EncyclopediaMapDolls != null)
		{
			for (int i = 0; i < EncyclopediaMapDolls.Count; i++)
			{
				if (EncyclopediaMapDolls[i] != null)
				{
					Destroy(EncyclopediaMapDolls[i].gameObject);
				}
			}
			EncyclopediaMapDolls.Clear();
		}
		if (Relations != null)
		{
			for (int j = 0; j < Relations.Count; j++)
			{
				if (Relations[j] != null)
				{
					Destroy(Relations[j].gameObject);
				}
			}
			Relations.Clear();
		}
	}

	/// <summary>
	/// Takes each relation touching the center whose two dolls both appear in GetDolls and records
	/// the partner's page and position as seen from the center. Example: relation A=3, B=5 (center)
	/// with PageNum_AinB=2 stores page 2 for doll 3 and raises pageMax to 2. Dictionary.Add throws
	/// on a repeated key, so each partner may appear in only one such relation.
	/// </summary>
	private void CreateRelationDataList()
	{
		relationPageList = new Dictionary<int, int>();
		relationPosList = new Dictionary<int, Vector2>();
		List<DollRelationDefine> dollRelatedRelation = Encyclopedia.RelationMapDefine.GetDollRelatedRelation(_DollData.basic_num);
		foreach (DollRelationDefine item in dollRelatedRelation)
		{
			if (!Encyclopedia.GetDolls.Any((MstDoll w) => w.basic_num == item.BasicID_A) || !Encyclopedia.GetDolls.Any((MstDoll w) => w.basic_num == item.BasicID_B))
			{
				continue;
			}
			if (item.BasicID_A == _DollData.basic_num)
			{
				relationPageList.Add(item.BasicID_B, item.PageNum_BinA);
				relationPosList.Add(item.BasicID_B, item.Position_BinA);
				pageMax = ((item.PageNum_BinA > pageMax) ? item.PageNum_BinA : pageMax);
			}
			else if (item.BasicID_B == _DollData.basic_num)
			{
				relationPageList.Add(item.BasicID_A, item.PageNum_AinB);
				relationPosList.Add(item.BasicID_A, item.Position_AinB);
				pageMax = ((item.PageNum_AinB > pageMax) ? item.PageNum_AinB : pageMax);
			}
		}
		relationPageList.Add(_DollData.basic_num, 0);
		relationPosList.Add(_DollData.basic_num, RelationPositionCenter);
	}

	/// <summary>
	/// Uses the same filter as CreateRelationDataList, so relationPageList holds every partner
	/// reached here. num counts the lines that have been configured and also names each line
	/// object.
	/// </summary>
	private void CreateRelationMap(RelationMapDefine _define)
	{
		Relations = new List<MapRelation>();
		int num = 0;
		foreach (DollRelationDefine relation in _define.Relations)
		{
			if (relation.BasicID_A != _DollData.basic_num && relation.BasicID_B != _DollData.basic_num)
			{
				continue;
			}
			if (!Encyclopedia.GetDolls.Any((MstDoll w) => w.basic_num == relation.BasicID_A) || !Encyclopedia.GetDolls.Any((MstDoll w) => w.basic_num == relation.BasicID_B))
			{
				continue;
			}
			GameObject gameObject = Instantiate(MapRelationTemplete);
			MapRelation component = gameObject.GetComponent<MapRelation>();
			component.transform.SetParent(MapRelationsParent);
			component.transform.localScale = Vector3.one;
			component.gameObject.name = num.ToString();
			Relations.Add(component);
			EncyclopediaMapDoll dollByBasicID = GetDollByBasicID(relation.BasicID_A);
			EncyclopediaMapDoll dollByBasicID2 = GetDollByBasicID(relation.BasicID_B);
			if (dollByBasicID == null || dollByBasicID2 == null)
			{
				continue;
			}
			Relations[num].SetRelationDefine(relation, dollByBasicID, dollByBasicID2, MapRelationsOverlayParent);
			// The partner is whichever end is not the center, and the line takes that partner's
			// page.
			int basicId = (relation.BasicID_A != _DollData.basic_num) ? relation.BasicID_A : relation.BasicID_B;
			Relations[num].BasicId = basicId;
			Relations[num].Page = relationPageList[basicId];
			Relations[num].SetRelationText();
			num++;
		}
	}

	/// <summary>
	/// Works only in the RelationMap state. Lines are re-aligned every frame, and the profile
	/// arrows show while the view is away from the top (1) or the bottom (0).
	/// </summary>
	private void Update()
	{
		if (Encyclopedia.CurrentState != global::Encyclopedia.DisplayStates.RelationMap)
		{
			return;
		}
		UpdateDollAndRelation();
		if (Encyclopedia.NowFocusingBasicHaveFlag)
		{
			CharaProfileScrollUp.SetActive(CharaProfileScrollRect.verticalNormalizedPosition < 0.999f);
			CharaProfileScrollDown.SetActive(CharaProfileScrollRect.verticalNormalizedPosition > 0.001f);
		}
	}

	private void UpdateDollAndRelation()
	{
		UpdateRelationMap();
	}

	/// <summary>
	/// Re-applies the define data to every icon, passing true for the owned flag. Each Relations[j]
	/// is then re-linked to the j-th entry of the global relation table.
	/// </summary>
	private void UpdateRelationMap_Editable()
	{
		if (EncyclopediaMapDolls != null)
		{
			for (int i = 0; i < EncyclopediaMapDolls.Count; i++)
			{
				EncyclopediaMapDolls[i].gameObject.SetActive(true);
				int basicId = EncyclopediaMapDolls[i].BasicId;
				DollDefine dollDefine = Encyclopedia.RelationMapDefine.GetDollDefineByBasicID(basicId);
				EncyclopediaMapDolls[i].SetDollData(dollDefine, relationPageList[basicId], relationPosList[basicId], true);
			}
		}
		if (Relations != null)
		{
			for (int j = 0; j < Relations.Count; j++)
			{
				DollRelationDefine dollRelationDefine = Encyclopedia.RelationMapDefine.Relations[j];
				EncyclopediaMapDoll dollByBasicID = GetDollByBasicID(dollRelationDefine.BasicID_A);
				EncyclopediaMapDoll dollByBasicID2 = GetDollByBasicID(dollRelationDefine.BasicID_B);
				if (dollByBasicID == null || dollByBasicID2 == null)
				{
					continue;
				}
				Relations[j].SetRelationDefine(dollRelationDefine, dollByBasicID, dollByBasicID2, MapRelationsOverlayParent);
			}
		}
	}

	private void UpdateRelationMap()
	{
		if (Relations != null)
		{
			for (int i = 0; i < Relations.Count; i++)
			{
				Relations[i].UpdateRelationPositionAndRotation();
			}
		}
	}

	/// <summary>
	/// Shows the center and the partners found through GetRelatedDolls and hides every other icon.
	/// Icons go back to their base positions, and the lines listed in _relations are re-aligned.
	/// </summary>
	private void UpdateDollDetail()
	{
		EncyclopediaMapDoll dollByBasicID = GetDollByBasicID(_DollData.basic_num);
		if (dollByBasicID == null)
		{
			return;
		}
		GetRelatedDolls(dollByBasicID.Define.BasicID, out List<int> _relations, out List<int> _dolls);
		if (EncyclopediaMapDolls != null)
		{
			for (int i = 0; i < EncyclopediaMapDolls.Count; i++)
			{
				if (!_dolls.Contains(EncyclopediaMapDolls[i].Define.BasicID) && EncyclopediaMapDolls[i].Define.BasicID != _DollData.basic_num)
				{
					EncyclopediaMapDolls[i].gameObject.SetActive(false);
					continue;
				}
				EncyclopediaMapDolls[i].gameObject.SetActive(true);
				int basicId = EncyclopediaMapDolls[i].BasicId;
				EncyclopediaMapDolls[i].SetDollBasicPosition(relationPosList[basicId]);
			}
		}
		if (Relations != null)
		{
			for (int j = 0; j < Relations.Count; j++)
			{
				// _relations holds indexes into Relations, so j can be checked against it
				// directly.
				if (_relations.Contains(j))
				{
					Relations[j].UpdateRelationPositionAndRotation();
				}
			}
		}
	}

	/// <summary>
	/// Moves up half the range and snaps to the top. Example: 0.2 becomes 0.7, while 0.6 would give
	/// 1.1, which is not below 0.999, so it becomes 1.
	/// </summary>
	public void OnClickScrollUpButton()
	{
		CharaProfileScrollRect.verticalNormalizedPosition = ((CharaProfileScrollRect.verticalNormalizedPosition + 0.5 < 0.9990000128746033) ? (CharaProfileScrollRect.verticalNormalizedPosition + 0.5f) : 1f);
	}

	/// <summary>
	/// Moves down half the range and snaps to the bottom. Example: 0.4 would give -0.1, which is
	/// not above 0.001, so it becomes 0.
	/// </summary>
	public void OnClickScrollDownButton()
	{
		CharaProfileScrollRect.verticalNormalizedPosition = ((CharaProfileScrollRect.verticalNormalizedPosition - 0.5 > 0.0010000000474974513) ? (CharaProfileScrollRect.verticalNormalizedPosition - 0.5f) : 0f);
	}

	/// <summary>
	/// Switches between the 2D art and the 3D model. InitZoomMode runs first, so every switch
	/// starts unzoomed with the model transform reset.
	/// </summary>
	public void OnClickModelButton()
	{
		if (!Encyclopedia.EnebleClickEvent())
		{
			return;
		}
		InitZoomMode();
		isModelView = !isModelView;
		CharaModelParent.gameObject.SetActive(isModelView);
		DollModelController.gameObject.SetActive(isModelView);
		CharaImage.gameObject.SetActive(!isModelView);
		ModelViewSelect.SetActive(isModelView);
	}

	/// <summary>
	/// In 3D, zoom only swaps between the two cameras. In 2D, a whole-body viewer is created under
	/// ZoomModelParent, and the map UI plus the header back and home buttons stay hidden until the
	/// viewer's close callback restores them.
	/// </summary>
	public void OnClickZoomButton()
	{
		if (!Encyclopedia.EnebleClickEvent())
		{
			return;
		}
		isZoomView = !isZoomView;
		if (isModelView)
		{
			ModelCamera.SetActive(!isZoomView);
			ZoomModelCamera.SetActive(isZoomView);
			ZoomViewSelect.SetActive(isZoomView);
			return;
		}
		MstDoll dollBasicData = ModelManager.MasterDataModel.GetDoll(_DollData.doll_id);
		MapUi.SetActive(false);
		ZoomViewSelect.SetActive(true);
		GameObject gameObject = Instantiate(DollDetailWholeBodyTemplete);
		DollDetailWholeBody component = gameObject.GetComponent<DollDetailWholeBody>();
		component.OpenWholeBodyImage(ZoomModelParent, dollBasicData.doll_prefab, delegate
		{
			MapUi.SetActive(true);
			ZoomViewSelect.SetActive(false);
			UIManager.Instance.commonHeader.SetActiveBackButton(true);
			UIManager.Instance.commonHeader.SetActiveHomeButton(true);
		});
		UIManager.Instance.commonHeader.SetActiveBackButton(false);
		UIManager.Instance.commonHeader.SetActiveHomeButton(false);
	}

	/// <summary>
	/// Puts both zoom paths back: normal camera, toggle off, map UI and header buttons shown, and
	/// the model parent at the same offset _loadDollIcons uses.
	/// </summary>
	private void InitZoomMode()
	{
		isZoomView = false;
		ModelCamera.SetActive(!isZoomView);
		ZoomModelCamera.SetActive(isZoomView);
		ZoomViewSelect.SetActive(isZoomView);
		MapUi.SetActive(true);
		ZoomViewSelect.SetActive(false);
		UIManager.Instance.commonHeader.SetActiveBackButton(true);
		UIManager.Instance.commonHeader.SetActiveHomeButton(true);
		CharaModelParent.transform.localPosition = new Vector3(0f, -0.8f, 0f);
		CharaModelParent.transform.localScale = Vector3.one;
		CharaModelParent.transform.localRotation = Quaternion.identity;
	}

	/// <summary>
	/// GetIsSound returning false is treated as a voice still playing, so a tap then stops both
	/// voice channels. Otherwise an owned basic number plays a random voice and an unowned one
	/// plays only index 0.
	/// </summary>
	public void OnClickVoiceButton()
	{
		if (!EncyclopediaSoundManager.GetIsSound())
		{
			SoundManager.VoiceStopMain();
			SoundManager.VoiceStopSub();
			VoiceSelect.SetActive(false);
		}
		else
		{
			if (Encyclopedia.NowFocusingBasicHaveFlag)
			{
				EncyclopediaSoundManager.PlayRandomSound(isModelView);
			}
			else
			{
				EncyclopediaSoundManager.PlaySound(0, isModelView);
			}
			VoiceSelect.SetActive(true);
			StartCoroutine(GetVoiceFinish());
		}
	}

	/// <summary>
	/// Checks once per frame until GetIsSound is true, then clears the voice highlight.
	/// </summary>
	private IEnumerator GetVoiceFinish()
	{
		while (!EncyclopediaSoundManager.GetIsSound())
		{
			yield return null;
		}
		VoiceSelect.SetActive(false);
	}

	public void OnClickPageButton(int _page)
	{
		if (!PageFading)
		{
			StartCoroutine(PagingCR(_page));
		}
	}

	/// <summary>
	/// Fades out at once, setting alpha to 0, so the new map never shows the previous page's icons
	/// before fading in.
	/// </summary>
	public void InitPaging()
	{
		StartCoroutine(PagingCR(Encyclopedia.MovePage, true));
	}

	/// <summary>
	/// _page counts from 1, which is why the indicator index is _page minus 1. Example: page 2 with
	/// pageMax 3 turns indicators 0 to 2 off and turns index 1 on. Visibility is switched while the
	/// group is faded out, then it fades in over 0.5 seconds.
	/// </summary>
	private IEnumerator PagingCR(int _page, bool _immidiateFadeout = false)
	{
		PageFading = true;
		int i = 0;
		while (i < pageMax)
		{
			MapRelationSelectPages[i].SetActive(false);
			i++;
		}
		MapRelationSelectPages[_page - 1].SetActive(true);
		if (_immidiateFadeout)
		{
			DollMapGroup.alpha = 0f;
		}
		else
		{
			yield return DollMapGroupFade(0.3f, false);
		}
		foreach (EncyclopediaMapDoll item in EncyclopediaMapDolls)
		{
			item.SetIconVisible(_page, _DollData.basic_num);
		}
		foreach (MapRelation item2 in Relations)
		{
			item2.SetIconVisible(_page, _DollData.basic_num);
		}
		yield return DollMapGroupFade(0.5f, true);
		PageFading = false;
	}

	/// <summary>
	/// Returns the Coroutine so callers can yield on it. Alpha follows the fade value when fading
	/// in and 1 minus that value when fading out.
	/// </summary>
	private Coroutine DollMapGroupFade(float _fadeTime, bool _isFadeIn)
	{
		return StartCoroutine(Fade.FloatFade(delegate(float _f)
		{
			DollMapGroup.alpha = ((!_isFadeIn) ? (1f - _f) : _f);
		}, _fadeTime, true));
	}
}
