/*
 * Controls the encyclopedia screen's state across Loading, Main and RelationMap by switching three
 * CanvasGroups and the common header. Start runs Init, which restores the saved rarity sort,
 * fetches the dictionary from the API and builds the sorted master doll list, the owned doll ids
 * and the gacha list; it then sets Initialized and shows the loading canvas. MoveCurrentState and
 * OnClickBackButton share the NowStateChanging flag and clear the focused-doll fields.
 * EnebleClickEvent and FadeIn are helpers for the other encyclopedia scripts.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static MasterDataModel;

public partial class Encyclopedia : MonoBehaviour
{
	/// <summary>
	/// 表示状態
	/// </summary>
	public enum DisplayStates
	{
		/// <summary>
		/// ローディング画面
		/// </summary>
		Loading,
		/// <summary>
		/// さまざまなドールが載っているメイン画面
		/// </summary>
		Main,
		/// <summary>
		/// ドールの相関図画面
		/// </summary>
		RelationMap
	}

	#region UI参照

	[Header("ローディング画面")]
	[SerializeField]
	private CanvasGroup		LoadingCanvasGroup;

	[Header("メイン画面")]
	[SerializeField]
	private CanvasGroup		MainCanvasGroup;

	[Header("メイン画面スクリプト")]
	[SerializeField]
	private EncyclopediaMain	EncyclopediaMain;

	[Header("相関図画面")]
	[SerializeField]
	private CanvasGroup		MapCanvasGroup;

	[Header("相関図スクリプト")]
	[SerializeField]
	private EncyclopediaMap 	EncyclopediaMap;

	[Header("ドール名、固有番号、相関図座標、ドール関係などが記載されたリスト")]
	[SerializeField]
	private DollRelationMap.RelationMapDefine _RelationMapDefine;
	/// <summary>
	/// ドールの関係一覧
	/// </summary>
	public DollRelationMap.RelationMapDefine RelationMapDefine 
	{
		get
		{
			return _RelationMapDefine;
		}
	}
	#endregion

	/// <summary>
	/// Set only after Init finishes, so readers can wait for the doll and gacha lists.
	/// </summary>
	private bool _initialized;

	/// <summary>
	/// 現在の状態
	/// </summary>
	public Encyclopedia.DisplayStates CurrentState { get; private set; }

	//関連したドールを所持しているか
	public bool NowFocusingDollHaveFlag { get; set; }
	//選択した基地管理人を所持しているかかどうか
	public bool NowFocusingBasicHaveFlag { get; set; }

	//選択したドール情報
	public MstDoll NowFocusingMstDoll { get; set; }
	
	//相関図シーン遷移用
	public int MovePage { get; set; }

	//ステート変更中かどうか
	public bool NowStateChanging { get; private set; }
	//現在表示している@レア度でソートしているかどうか
	public int SortRarity { get; set;}
	//@レア度ソートのためのユーザーセッティングを記録するキー
	private readonly string EncyclopediaSortRarityKey = "EncyclopediaSortRarity";

	public bool Initialized {
		get {
			return _initialized;
		}
	}

	//ドール名簿に入っているドールのリスト
	private List<int> _DollIdList;
	//ドール名簿リスト
	public  List<int> DollIdList { get { return _DollIdList; }}
      
	//ドールマスタデータ
	private IList<MstDoll> _GetDolls;
	//ドールマスタデータ
	public  IList<MstDoll> GetDolls { get { return _GetDolls; }}

	//ガチャリスト
	private IList<MstDictionaryGachaData> _GachaDataList;
	//ガチャリスト
	public IList<MstDictionaryGachaData> GachaDataList {get {return _GachaDataList; }}

	/// <summary>
	/// Doll ids exposed for other encyclopedia scripts.
	/// </summary>
	public readonly int Shizuku = 10031401;

	public readonly int Fermi = 10030401;

	// ボタンをクリックして多くの通信が行われることを防ぐために、最後にクリックした時間を記録しておく。
	private System.DateTime LastClickTime = System.DateTime.Now;
	// ボタンをクリックしてもいい間隔
	private float ClickDeley = 0.5f;

	//------------------------
	//共通メソッド
	//------------------------
	/// <summary>
	/// 図鑑の情報を取得する(get-dictionary): 手に入れたことのあるドール、ガチャ一覧。
	/// ドールはマスターの全ドールを ID 順に並べ、表示するレア度は保存されたもの(無ければ1)
	/// </summary>
	private IEnumerator Init()
	{
		// Defaults to 1 when no value is saved; any stored value below 1 is raised to 1.
		SortRarity = PlayerPrefs.GetInt(EncyclopediaSortRarityKey, 1);
		if (SortRarity < 1)
		{
			SortRarity = 1;
		}

		DictionaryResponse dictionary = null;
		// If the response is null, both lists stay empty rather than null.
		yield return ModelManager.SetCoroutine(APIManager.Instance.GetDictionary((DictionaryResponse res) =>
		{
			dictionary = res;
		}));

		// All master dolls, whether owned or not, ordered by doll_id.
		_GetDolls = ModelManager.MasterDataModel.GetDolls().OrderBy(w => w.doll_id).ToList();
		_DollIdList = new List<int>();
		_GachaDataList = new List<MstDictionaryGachaData>();
		if (dictionary != null)
		{
			if (dictionary.dictionary_doll_list != null)
			{
				_DollIdList.AddRange(dictionary.dictionary_doll_list);
			}
			if (dictionary.gacha_list != null)
			{
				_GachaDataList = dictionary.gacha_list.ToList();
			}
		}
	}

	private IEnumerator Start()
	{
		yield return StartCoroutine(Init());

		_initialized = true;

		LoadingCanvasGroup.gameObject.SetActive(true);
	}

	//돌아가기 버튼.
	public void OnClickBackButton()
	{
		// The flag is set and cleared within this one synchronous call, so it only blocks
		// re-entrant calls made during the switch.
		if (NowStateChanging)
		{
			return;
		}

		NowStateChanging = true;

		SoundManager.VoiceStopMain();
		SoundManager.VoiceStopSub();

		switch (CurrentState)
		{
		// From Loading or Main, Back leaves the encyclopedia for the RootMenu scene.
		case DisplayStates.Loading:
		case DisplayStates.Main:
			SoundManager.VoiceStopMain();
			SoundManager.VoiceStopSub();

			//「図鑑」画面を閉じる
			SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("RootMenu",SceneChangeManager.LoadingType.Image,false,true);
			break;
			
		// From the map, Back returns to Main, re-sorting and re-animating the doll icons.
		case DisplayStates.RelationMap:
			CurrentState = DisplayStates.Main;
			MapCanvasGroup.gameObject.SetActive(false);
			MainCanvasGroup.gameObject.SetActive(true);
			EncyclopediaMain.SortDollIcons();
			StartCoroutine(EncyclopediaMain.DelayAnimation());
			break;
		}
		
		// Runs after every branch, so focus is cleared and MovePage goes back to 1 even when the
		// scene is changing.
		NowFocusingDollHaveFlag = false;
		NowFocusingBasicHaveFlag = false;
		NowFocusingMstDoll = null;
		MovePage = 1;
		NowStateChanging = false;
	}

	//현재의 상태를 변경하는 메서드
	public void MoveCurrentState(DisplayStates _state)
	{
		if (NowStateChanging)
		{
			return;
		}

		NowStateChanging = true;

		DisplayStates beforeState = CurrentState;
		CurrentState = _state;

		SoundManager.VoiceStopMain();
		SoundManager.VoiceStopSub();

        switch (CurrentState)
		{
		case DisplayStates.Loading:
			MainCanvasGroup.gameObject.SetActive(false);
			MapCanvasGroup.gameObject.SetActive(false);
			LoadingCanvasGroup.gameObject.SetActive(true);
			break;
			
		case DisplayStates.Main:
			// The header and its Back action are set up only on the first switch out of Loading.
			if(beforeState == DisplayStates.Loading)
			{
				UIManager.Instance.commonHeader.BackButton.SetAction(OnClickBackButton);
				SingletonMonoBehaviour<SceneChangeManager>.Instance.EndNowLoading();
				UIManager.Instance.commonHeader.SetActiveBackButton(true);
				UIManager.Instance.commonHeader.SetActiveHomeButton(true);
				UIManager.Instance.commonHeader.SetActiveCenter(false);
				UIManager.Instance.commonHeader.Show(UIManager.Instance.headerShowTime);
			}
			LoadingCanvasGroup.gameObject.SetActive(false);
			MainCanvasGroup.gameObject.SetActive(true);
			break;
			
		case DisplayStates.RelationMap:
			// The map is built and shown only when CreateCharaStatus returns true; otherwise no
			// canvas changes, although CurrentState already holds RelationMap.
			if (EncyclopediaMap.CreateCharaStatus())
			{
				EncyclopediaMap.BuildRelationMap(RelationMapDefine);
				MainCanvasGroup.gameObject.SetActive(false);
				MapCanvasGroup.gameObject.SetActive(true);
			}
			break;
		}
		
		NowStateChanging = false;
	}

	/// <summary>
	/// イベントのクリック制限
	/// </summary>
	public bool EnebleClickEvent()
	{
		var now = System.DateTime.Now;
		// Example: clicks at 0.0s, 0.3s and 0.6s return true, false and true, because a rejected
		// click does not move LastClickTime.
		if( (now - LastClickTime ).TotalSeconds < ClickDeley )
		{
			return false;
		}
		LastClickTime = now;
		return true;
	}

	/// <summary>
	/// キャンバスのフェードイン処理
	/// </summary>
	public IEnumerator FadeIn(float _waitTime, CanvasGroup _target)
	{
		_target.alpha = 0;
		
		yield return new WaitForSeconds(_waitTime);
		
		// Steps of 0.05 per frame reach full opacity in about 20 frames after the wait.
		while (_target.alpha < 1)
		{
			_target.alpha += 0.05f;
			yield return _target.alpha;
		}
	}

	//----------------
	//説明本データ 保存
	//----------------
	public void SaveUserSettings()
	{
	}

	

	//----------------
	//説明本データ 読込
	//----------------
	private void LoadUserSettings()
	{
	}

}
