/*
 * Fills a doll detail window from one of two sources, a board-parameter asset or a user-data
 * record, and switches among its doll, skill, ability and parts tabs. Each ShowDollParam overload
 * picks the source and forwards to ShowDollParamInternal. That method reads every value through
 * the _useSOParams flag, fills the name, rarity, lock, type and six stat gauges, rebuilds the mod
 * list through SetModParts, and then activates the window. The tab handlers record the chosen tab
 * in select_tab, and the next fill reads it to decide whether the shared parts panel is shown. Mod
 * rows are kept in PartsObjectList so that clicking one row resets the others through ResetParts.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class DollParam : MonoBehaviour {

	/// <summary>
	/// Its values follow the icon_type numbers passed to SetModParts: 0 melee, 1 shot, 2 defence, 3
	/// evansion, and 4 for the child rows.
	/// </summary>
	enum PartsIcon
	{
		melee,
		shot,
		defence,
		evansion,
		memory,
		max,
	}

	[Header("ドールのパラメータのウインドウ")]
	public GameObject DollParamWindow;

	[Header("パーツのパラメータのウインドウ")]
	public GameObject DollPartsParamWindow;

	[Header("ドールの名前")]
	public GameObject DollNameArea;

	[Header("ドールのレア度")]
	public GameObject[] Rares;

	[Header("ドールのロック部分")]
	public GameObject Lock;

	[Header("基盤拡張アイコン")]
	public GameObject dollKaiIcon;

	[Header("パーツObject")]
	public GameObject PartsObject;

	[Header("パーツObjectに紐づくパーツ")]
	public GameObject PartsObjectChild;

	[Header("パーツリストビュー")]
	public GameObject PartsListView;

	[Header("ドールの限界突破数")]
	public DollLimitOverCount LimitOverCount;

	[Header("ドール部分")]
	public GameObject DollWindow;

	[Header("スキル部分")]
	public GameObject SkillWindow;

	[Header("アビリティ部分")]
	public GameObject AvirityWindow;


	[Header("ドールのタブ")]
	public GameObject DollTab;

	[Header("スキルのタブ")]
	public GameObject SkillTab;

	[Header("アビリティのタブ")]
	public GameObject AvirityTab;

	[Header("パーツのタブ")]
	public GameObject PartsTab;


	[Header("ドール非選択時の画像")]
	public GameObject DollTabImage;

	[Header("スキル非選択時の画像")]
	public GameObject SkillTabImage;

	[Header("アビリティ非選択時の画像")]
	public GameObject AvirityTabImage;

	[Header("パーツ非選択時の画像")]
	public GameObject PartsTabImage;


	[Header("属性のアイコン")]
	public Sprite[] types;


	[Header("ドールの名前")]
	public Text DollName;

	[Header("ドールの属性")]
	public Image DollType;


	[Header("ドールの総合力")]
	public Text DollTotalValue;

	[Header("ドールの総合力")]
	public DollParamGauge DollParamGaugeTotal;

	[Header("Modの説明")]
	public Text ModText;


	[Header("ドール総合力表示")]
	public ImageDigits DollTotalPointDigits;

	[Header("ドール総合力表示(ヘッダ)")]
	public ImageDigits DollTotalPointDigits_Header;


	[Header("ドールのHP")]
	public DollParamGauge DollParamGaugeHP;

	[Header("ドールのAB")]
	public DollParamGauge DollParamGaugeAB;

	[Header("ドールのSP")]
	public DollParamGauge DollParamGaugeSP;

	[Header("ドールのAT")]
	public DollParamGauge DollParamGaugeAT;

	[Header("ドールのSH")]
	public DollParamGauge DollParamGaugeSH;

	[Header("ドールのDF")]
	public DollParamGauge DollParamGaugeDF;




	[Header("格闘攻撃")]
	public Text SkillName1;
	[Header("射撃攻撃")]
	public Text SkillName2;
	[Header("回避")]
	public Text SkillName3;
	[Header("防御")]
	public Text SkillName4;



	[Header("超能力名")]
	public Text EspName;
	[Header("超能力説明")]
	public Text EspAbout;

	[Header("アビリティ名1")]
	public Text AvirityName1;
	[Header("アビリティ説明1")]
	public Text AvirityAbout1;
	[Header("アビリティ名2")]
	public Text AvirityName2;
	[Header("アビリティ説明2")]
	public Text AvirityAbout2;
	[Header("アビリティ名3")]
	public Text AvirityName3;
	[Header("アビリティ説明3")]
	public Text AvirityAbout3;


	[Header("キャラクター情報")]
	public GameObject DollParameter;

	[Header("パーツが無い場合のテキスト")]
	public GameObject NoParts;

	/// <summary>
	/// Last parts data handed in; it is forwarded to the parts panel on every fill that supplies
	/// one.
	/// </summary>
	private SO_PartsBaseParam _SO_PartsBaseParam;

	private GameObject _DollPartsParamWindow;
	private DollPartsParam _DollPartsParam;

	/// <summary>
	/// Set once the parts panel has been instantiated, so later fills reuse that panel instead of
	/// creating another.
	/// </summary>
	private bool parts_set = false;

	/// <summary>
	/// 1 doll, 2 skill, 3 ability, 4 parts, as set by the ClickTab handlers; ShowDollParamInternal
	/// checks for 4.
	/// </summary>
	private int select_tab = 1;

	/// <summary>
	/// Any name containing this word gets the word wrapped in a rich-text color tag using
	/// colorChangeCode.
	/// </summary>
	private readonly string colorChangeWord = "巫女型";
	private readonly string colorChangeCode = "#ffcd00"; 

	/// <summary>
	/// Holds only top-level mod rows; child rows made in SetModParts are not added, so ResetParts
	/// never touches them.
	/// </summary>
	private List<PartsObject> PartsObjectList = new List<PartsObject>();

	/// <summary>
	/// Only the source chosen by _useSOParams is read, except for the base-expansion icon, which
	/// checks both. When Dict is non-null, it must contain the keys HP, Ability, Speed, Attack,
	/// Shot and Defence, because the Dictionary indexer throws on a missing key.
	/// </summary>
	public void ShowDollParamInternal(SO_DollBoardParams _soDollParams, UserDataModel.DollParam _modelDollParams, bool _useSOParams, Dictionary<string, float> Dict = null, SO_PartsBaseParam _partsParams = null, bool _showAbility = false, bool _showParts = false) 
	{

		// タブ表示設定
		AvirityTab.SetActive(_showAbility);
		PartsTab.SetActive(_showParts);

		if (_partsParams != null) 
		{
			_SO_PartsBaseParam = _partsParams;

			// The panel is created on the first call that brings parts data, parented without
			// keeping world position, and nudged to local y -14.
			if (!parts_set) 
			{
				_DollPartsParamWindow = Instantiate(DollPartsParamWindow);
				_DollPartsParamWindow.transform.SetParent (this.gameObject.transform, false);

				Vector3 p = _DollPartsParamWindow.transform.localPosition;
				p.y = -14;

				_DollPartsParamWindow.transform.localPosition = p;
				parts_set = true;
			}

			_DollPartsParam = _DollPartsParamWindow.GetComponent<DollPartsParam> ();
			_DollPartsParam.SetDollPartsParam (_SO_PartsBaseParam);
			// If the parts tab is already selected, the refreshed panel is shown at once;
			// otherwise it is hidden until ClickTabParts.
			if (select_tab == 4) {
				_DollPartsParam.ShowDollPartsParamFromDollParam ();
				NoParts.SetActive (!parts_set);
			} else {
				_DollPartsParam.UnShowDollPartsParam ();
				NoParts.SetActive (false);
			}
		}

		string doll_name;
		if( _useSOParams )
		{
			doll_name = _soDollParams.name;
		}
		else
		{
			doll_name = _modelDollParams.name;
		}

		// 巫女型の単語に色を付ける処理
		if (doll_name.Contains(colorChangeWord))
		{
			// The word is moved to the front of the name: a name "A" + word + "B" becomes the
			// colored word followed by "AB", and every other occurrence of the word is removed.
			string colorWord = "<color=#>$</color>".Replace("#", colorChangeCode).Replace("$", colorChangeWord);
			doll_name  = colorWord + doll_name.Replace(colorChangeWord, string.Empty);
		}

		DollName.text = doll_name;

		// ドールの総合値	
		float total = (_useSOParams) ? _soDollParams.total : _modelDollParams.total;
		// The total is shown as an int, so the fraction is dropped.
		DollTotalPointSet ( total );	

		int rare =  ( (_useSOParams) ? _soDollParams.i_Rarelity : _modelDollParams.Rarity);

		// Rarity is clamped to 1..4 so exactly one badge is lit: 0 lights Rares[0], and 7 lights
		// Rares[3].
		if( rare < 1 )
		{
			rare = 1;
		}

		if ( rare > 4 ) {
			rare = 4;
		}

		for (int i = 0; i < Rares.Length; i++) {
			Rares [i].SetActive ( (i == (rare-1)) );
		}

		bool isLock = (_useSOParams ) ? (_soDollParams.i_lock == 1) : (_modelDollParams.lock_flag == 1);

		Lock.SetActive ( isLock );

		// 基盤拡張(アイコン) 
		if( dollKaiIcon != null )
		{
			// The model's doll_id is preferred over the asset's type id. When the id is 0 or
			// master data has no entry, the icon keeps whatever state an earlier fill left it in.
			int doll_id = 0;

			if( _modelDollParams != null )
			{
				doll_id = _modelDollParams.doll_id;
			}
			else if( _soDollParams != null )
			{
				doll_id = _soDollParams.i_dollTypeID;
			}

			if( doll_id != 0 )
			{
				MasterDataModel.MstDoll mastData = ModelManager.MasterDataModel.GetDoll( doll_id );
				if( mastData != null )
				{
					if( mastData.expansion_flag == 1 )
					{
						dollKaiIcon.SetActive(true);
					}
					else
					{
						dollKaiIcon.SetActive(false);
					}
				}
			}
		}

		int limitOverCnt = (_useSOParams) ? _soDollParams.limit_over_count : _modelDollParams.limit_over_count;
		LimitOverCount.SetDigitSprite(limitOverCnt);

		// The type value indexes types directly, so it must lie within that array's bounds.
		int type =  ( (_useSOParams) ? _soDollParams.i_Type : _modelDollParams.Type);
		DollType.sprite = types[ type ];


		// HP
		DollParamGaugeHP.SetGauge("HP", 
			(_useSOParams) ? _soDollParams.i_Hp : _modelDollParams.Hp, 
			(_useSOParams) ? _soDollParams.i_HpMax : _modelDollParams.hp, 
			(Dict != null) ? Dict["HP"] : -1);

		// AB
		DollParamGaugeAB.SetGauge("アビリティ",  
			(_useSOParams) ? _soDollParams.ability : _modelDollParams.ability, 
			(_useSOParams) ? _soDollParams.ability : _modelDollParams.ability, 
			(Dict != null) ? Dict["Ability"] : -1);

		// SP
		DollParamGaugeSP.SetGauge("スピード", 
			(_useSOParams) ? _soDollParams.speed : _modelDollParams.speed, 
			(_useSOParams) ? _soDollParams.speed : _modelDollParams.speed, 
			(Dict != null) ? Dict["Speed"] : -1);

		// AT
		DollParamGaugeAT.SetGauge("格闘",  
			(_useSOParams) ? _soDollParams.melee : _modelDollParams.melee, 
			(_useSOParams) ? _soDollParams.melee : _modelDollParams.melee, 
			(Dict != null) ? Dict["Attack"] : -1);

		// SH
		DollParamGaugeSH.SetGauge("射撃", 
			(_useSOParams) ? _soDollParams.shot : _modelDollParams.shot, 
			(_useSOParams) ? _soDollParams.shot : _modelDollParams.shot, 
			(Dict != null) ? Dict["Shot"] : -1);

		// DF
		DollParamGaugeDF.SetGauge("防御力", 
			(_useSOParams) ? _soDollParams.defence : _modelDollParams.defence, 
			(_useSOParams) ? _soDollParams.defence : _modelDollParams.defence, 
			(Dict != null) ? Dict["Defence"] : -1);


		// Mod
		foreach (Transform childTransform in PartsListView.transform) { 
			// Destroy takes effect at the end of the frame, so the old rows still exist while the
			// new rows are added below.
			Destroy(childTransform.gameObject);
		}

		PartsObjectList.Clear ();
		// The description box is cleared because the new rows start with no selection.
		ModText.text = string.Empty;

		// 格闘攻撃準備
		SetModParts (
			0, 
			(_useSOParams) ? _soDollParams.melee_type_01 : _modelDollParams.melee_type_01, 
			(_useSOParams) ? _soDollParams.melee_01_name : _modelDollParams.melee_01_name, 
			true,
			(_useSOParams) ? _soDollParams.melee_type_01_child : _modelDollParams.melee_type_01_child);

		// The four groups share one list view, in order: three melee slots (icon 0), three shot
		// slots (1), three evasion slots (3) and one defence slot (2). With ShowEmpty true, each
		// empty slot still appears as a placeholder row.
		SetModParts (
			0, 
			(_useSOParams) ? _soDollParams.melee_type_02 : _modelDollParams.melee_type_02,
			(_useSOParams) ? _soDollParams.melee_02_name : _modelDollParams.melee_02_name, 
			true,
			(_useSOParams) ? _soDollParams.melee_type_02_child : _modelDollParams.melee_type_02_child);

		SetModParts (
			0, 
			(_useSOParams) ? _soDollParams.melee_type_03 : _modelDollParams.melee_type_03,
			(_useSOParams) ? _soDollParams.melee_03_name : _modelDollParams.melee_03_name, 
			true,
			(_useSOParams) ? _soDollParams.melee_type_03_child : _modelDollParams.melee_type_03_child);


		// 射撃攻撃
		SetModParts (
			1, 
			(_useSOParams) ? _soDollParams.shot_type_01 : _modelDollParams.shot_type_01,
			(_useSOParams) ? _soDollParams.shot_01_name : _modelDollParams.shot_01_name, 
			true,
			(_useSOParams) ? _soDollParams.shot_type_01_child : _modelDollParams.shot_type_01_child);

		SetModParts (
			1, 
			(_useSOParams) ? _soDollParams.shot_type_02 : _modelDollParams.shot_type_02,
			(_useSOParams) ? _soDollParams.shot_02_name : _modelDollParams.shot_02_name, 
			true,
			(_useSOParams) ? _soDollParams.shot_type_02_child : _modelDollParams.shot_type_02_child);

		SetModParts (
			1, 
			(_useSOParams) ? _soDollParams.shot_type_03 : _modelDollParams.shot_type_03,
			(_useSOParams) ? _soDollParams.shot_03_name : _modelDollParams.shot_03_name, 
			true,
			(_useSOParams) ? _soDollParams.shot_type_03_child : _modelDollParams.shot_type_03_child);


		// 回避
		SetModParts (
			3, 
			(_useSOParams) ? _soDollParams.evasion_type_01 : _modelDollParams.evasion_type_01,
			(_useSOParams) ? _soDollParams.evasion_name : _modelDollParams.evasion_name, 
			true,
			(_useSOParams) ? _soDollParams.evasion_type_01_child : _modelDollParams.evasion_type_01_child);

		// Evasion slots 2 and 3 take their names from master data by mod id rather than from a
		// name field. An id of 0 or an unknown id gives an empty name, which SetModParts turns
		// into the placeholder. Slot 3 is added without child parts.
		if (_useSOParams) {

			string evasion_name;

			if( _soDollParams.evasion_type_02 != 0 )
			{
				MasterDataModel.MstMod mod_02 = ModelManager.MasterDataModel.GetMod ( _soDollParams.evasion_type_02 );
				if( mod_02 == null )
				{
					evasion_name = string.Empty;
				}
				else
				{
					evasion_name = mod_02.name;
				}
			}
			else
			{
				evasion_name = string.Empty;
			}

			SetModParts (
				3, 
				_soDollParams.evasion_type_02,
				evasion_name, 
				true,
				_soDollParams.evasion_type_02_child);


			string evasion_name_03;

			if( _soDollParams.evasion_type_03 != 0 )
			{
				MasterDataModel.MstMod mod_03 = ModelManager.MasterDataModel.GetMod ( _soDollParams.evasion_type_03 );
				if( mod_03 == null )
				{
					evasion_name_03 = string.Empty;
				}
				else
				{
					evasion_name_03 = mod_03.name;
				}
			}
			else
			{
				evasion_name_03 = string.Empty;
			}
			SetModParts (
				3, 
				_soDollParams.evasion_type_03,
				evasion_name_03,
				true);
		}
		else
		{
			string evasion_name;

			if( _modelDollParams.evasion_type_02 != 0 )
			{
				MasterDataModel.MstMod mod_02 = ModelManager.MasterDataModel.GetMod ( _modelDollParams.evasion_type_02 );
				if( mod_02 == null )
				{
					evasion_name = string.Empty;
				}
				else
				{
					evasion_name = mod_02.name;
				}
			}
			else
			{
				evasion_name = string.Empty;
			}

			SetModParts (
				3, 
				_modelDollParams.evasion_type_02,
				evasion_name, 
				true,
				_modelDollParams.evasion_type_02_child);

			string evasion_name_03;

			if( _modelDollParams.evasion_type_03 != 0 )
			{
				MasterDataModel.MstMod mod_03 = ModelManager.MasterDataModel.GetMod ( _modelDollParams.evasion_type_03 );
				if( mod_03 == null )
				{
					evasion_name_03 = string.Empty;
				}
				else
				{
					evasion_name_03 = mod_03.name;
				}
			}
			else
			{
				evasion_name_03 = string.Empty;
			}

			SetModParts (
				3, 
				_modelDollParams.evasion_type_03,
				evasion_name_03, 
				true);
		}

		// 防御
		SetModParts (
			2, 
			(_useSOParams) ? _soDollParams.defence_type_01 : _modelDollParams.defence_type_01,
			(_useSOParams) ? _soDollParams.defence_name : _modelDollParams.defence_name, 
			true,
			(_useSOParams) ? _soDollParams.defence_type_01_child : _modelDollParams.defence_type_01_child);

		string esp_name = (_useSOParams) ? _soDollParams.esp_name : _modelDollParams.esp_name;
		string esp_description = (_useSOParams) ? _soDollParams.esp_description : _modelDollParams.esp_description;

		// The ESP texts are cleared first so that a doll without an ESP doesn't keep the previous
		// doll's texts; the description is shown only when a name exists.
		EspName.text = string.Empty;
		EspAbout.text = string.Empty;

		if (!string.IsNullOrEmpty(esp_name)) 
		{
			EspName.text = esp_name;
			EspAbout.text = esp_description;
		}

		// The three ability slots follow the same rule: clear both texts, then fill a slot only
		// when its name is non-empty.
		AvirityName1.text = string.Empty;
		AvirityAbout1.text = string.Empty;
		AvirityName2.text = string.Empty;
		AvirityAbout2.text = string.Empty;
		AvirityName3.text = string.Empty;
		AvirityAbout3.text = string.Empty;



		string ability_name_1 = ( (_useSOParams) ? _soDollParams.ability_01_name : _modelDollParams.ability_01_name );
		string ability_description_1 = ( (_useSOParams) ? _soDollParams.ability_01_description : _modelDollParams.ability_01_description );

		if (!string.IsNullOrEmpty(ability_name_1)) 
		{
			AvirityName1.text = ability_name_1;
			AvirityAbout1.text = ability_description_1;
		}

		ability_name_1 = ( (_useSOParams) ? _soDollParams.ability_02_name : _modelDollParams.ability_02_name );
		ability_description_1 = ( (_useSOParams) ? _soDollParams.ability_02_description : _modelDollParams.ability_02_description );

		if (!string.IsNullOrEmpty(ability_name_1)) 
		{
			AvirityName2.text = ability_name_1;
			AvirityAbout2.text = ability_description_1;
		}

		ability_name_1 = ( (_useSOParams) ? _soDollParams.ability_03_name : _modelDollParams.ability_03_name );
		ability_description_1 = ( (_useSOParams) ? _soDollParams.ability_03_description : _modelDollParams.ability_03_description );

		if (!string.IsNullOrEmpty(ability_name_1)) 
		{
			AvirityName3.text = ability_name_1;
			AvirityAbout3.text = ability_description_1;
		}

		// The window is activated last, after every field has been written.
		DollParamWindow.SetActive (true);

	}


	/// <summary>
	/// Showing the ability tab and showing the parts tab exclude each other here: the parts tab
	/// appears only when show_avirity is false.
	/// </summary>
	public void ShowDollParam(SO_DollBoardParams doll_params, Dictionary<string, float> Dict = null, bool show_avirity = false, SO_PartsBaseParam parts_params = null) 
	{
		ShowDollParamInternal ( doll_params ,null, true, Dict, parts_params, show_avirity, !show_avirity);
	}


	/// <summary>
	/// User-data dolls never get parts data or a parts tab.
	/// </summary>
	public void ShowDollParam(UserDataModel.DollParam doll_params, Dictionary<string, float> Dict = null,  bool show_avirity = false) 
	{
		ShowDollParamInternal ( null ,doll_params, false, Dict, null, show_avirity, false );
	}

	public void UnShowDollParam() 
	{
		DollParamWindow.SetActive (false);
	}

	/// <summary>
	/// Called by each row's click listener to reset every other tracked row; the clicked row itself
	/// is skipped.
	/// </summary>
	public void ResetParts( PartsObject SelectPartsObject)
	{
		foreach (PartsObject _PartsObject in PartsObjectList) 
		{
			if (SelectPartsObject != _PartsObject) 
			{
				if (_PartsObject != null) {
					_PartsObject.ResetParts ();
				}
			}
		}
	}

	/// <summary>
	/// An empty mod_name with ShowEmpty true becomes the placeholder text, so a row is still made.
	/// An empty name with ShowEmpty false adds nothing.
	/// </summary>
	public void SetModParts( int icon_type , int mod_id, string mod_name, bool ShowEmpty, int[] mod_child = null )
	{

		if (( string.IsNullOrEmpty (mod_name) == true ) && ( ShowEmpty == true ) ) {
			mod_name = "装備無し";
		}

		if (string.IsNullOrEmpty (mod_name) == false) 
		{

			GameObject parts = Instantiate (PartsObject);

			PartsObject _PartsObject = parts.GetComponent<PartsObject> ();

			// The row is tracked before its listener is attached, so ResetParts can reach it on
			// later clicks.
			PartsObjectList.Add ( _PartsObject );

			parts.transform.SetParent (this.PartsListView.transform, false);
			parts.transform.localScale = Vector3.one;


			_PartsObject.PartsSet (icon_type, mod_id, mod_name);


			// The lambda captures this row's PartsObject, so each button resets the others,
			// reselects itself and shows its own mod's description. A mod_id of 0 shows the
			// placeholder instead of a master-data lookup.
			parts.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(delegate() {

				ResetParts( _PartsObject);
				_PartsObject.TouchFlag = false;
				_PartsObject.TouchButton();

				if( _PartsObject.mod_id == 0 )
				{
					ModText.text = "装備無し";
				}
				else
				{
					ModText.text = string.Empty + ModelManager.MasterDataModel.GetMod( _PartsObject.mod_id ).description;
				}
			});

			if (mod_child != null) 
			{
				for (int i = 0; i < mod_child.Length; i++) 
				{
					GameObject parts_child = Instantiate (PartsObjectChild);
					parts_child.transform.SetParent (this.PartsListView.transform, false);
					parts_child.transform.localScale = Vector3.one;
					PartsObject _PartsObject_child = parts_child.GetComponent<PartsObject> ();
					// Each child row gets its position index and icon type 4, and its name comes
					// from the parts-addition master entry for that id.
					_PartsObject_child.SetConnect(i);

					_PartsObject_child.PartsSet (4, mod_child [i], ModelManager.MasterDataModel.GetPartsAddition ( mod_child [i] ).name);

					// The child's button is given the parent's click event object, so clicking a
					// child runs the parent's listener and selects the parent row.
					parts_child.GetComponent<UnityEngine.UI.Button> ().onClick = parts.GetComponent<UnityEngine.UI.Button> ().onClick;
				}
			}
		}

	}

	/// <summary>
	/// ドールのタブを押したとき
	/// </summary>
	public void ClickTabDoll()
	{
		// DollParameter is switched on again here, and also in the ability handler.
		select_tab = 1;
		DollParameter.SetActive (true);

		DollWindow.SetActive (true);
		SkillWindow.SetActive (false);
		AvirityWindow.SetActive (false);

		DollTabImage.SetActive (false);
		SkillTabImage.SetActive (true);
		AvirityTabImage.SetActive (true);
		PartsTabImage.SetActive (true);

		DollNameArea.SetActive (true);


		// The parts panel exists only after a fill that supplied parts data, hence the null checks
		// in every tab handler.
		if (_DollPartsParam != null) {

			_DollPartsParam.UnShowDollPartsParam ();
		}

		NoParts.SetActive (false);
	}

	/// <summary>
	/// スキルのタブを押したとき
	/// </summary>
	public void ClickTabSkill()
	{
		select_tab = 2;
		DollWindow.SetActive (false);
		SkillWindow.SetActive (true);
		AvirityWindow.SetActive (false);

		DollTabImage.SetActive (true);
		SkillTabImage.SetActive (false);
		AvirityTabImage.SetActive (true);
		PartsTabImage.SetActive (true);

		DollNameArea.SetActive (true);

		if (_DollPartsParam != null) {

			_DollPartsParam.UnShowDollPartsParam ();
		}

		NoParts.SetActive (false);
	}

	/// <summary>
	/// アビリティのタブを押したとき
	/// </summary>
	public void ClickTabAvirity()
	{
		select_tab = 3;
		DollParameter.SetActive (true);

		DollWindow.SetActive (false);
		SkillWindow.SetActive (false);
		AvirityWindow.SetActive (true);

		PartsTabImage.SetActive (false);

		DollTabImage.SetActive (true);
		SkillTabImage.SetActive (true);
		AvirityTabImage.SetActive (false);
		PartsTabImage.SetActive (true);

		DollNameArea.SetActive (true);

		if (_DollPartsParam != null) {

			_DollPartsParam.UnShowDollPartsParam ();
		}

		NoParts.SetActive (false);
	}

	/// <summary>
	/// パーツのタブを押したとき
	/// </summary>
	public void ClickTabParts()
	{
		select_tab = 4;
		DollWindow.SetActive (false);
		SkillWindow.SetActive (false);
		AvirityWindow.SetActive (false);

		DollTabImage.SetActive (true);
		SkillTabImage.SetActive (true);
		AvirityTabImage.SetActive (true);
		PartsTabImage.SetActive (false);

		// The name area is hidden on the parts tab, unlike on the other tabs.
		DollNameArea.SetActive (false);
		if (_DollPartsParam != null) {
			_DollPartsParam.ShowDollPartsParamFromDollParam ();
		}

		// The no-parts text appears only when no parts panel has ever been created.
		NoParts.SetActive (!parts_set);

	}

	/// <summary>
	/// 戻るボタンを押した時
	/// </summary>

	public void ClickTown()
	{
		// Leaving is refused with a warning dialog until the PUZZLE tutorial step is finished.
		if (!TutorialManager.checkEndTutorial ( TutorialFlg.PUZZLE ) ) {

			SystemDialog.Instance.OpenWarning ("<color=#ef0000>CAUTION!</color>", "組み立てを先にクリアしてください。");

		} else {
			// Any open doll detail window is closed before the scene change to town_map starts.
			var dollDetail = UIManager.Instance.getDollDetail();
			if(dollDetail != null){
				dollDetail.CloseDollWindow();
			}
			SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("town_map", SceneChangeManager.LoadingType.Image ,false,true);
		}
	}



	private void DollTotalPointSet(float _total)
	{
		// 総合力
		if ( DollTotalPointDigits != null ) {

			// The main counter uses SetValueDirect and the header counter uses SetValue; each is
			// skipped when not assigned. For example, 1234.9 shows as 1234.
			DollTotalPointDigits.SetValueDirect ((int)_total);
		}

		if ( DollTotalPointDigits_Header != null ) {
			DollTotalPointDigits_Header.SetValue ((int)_total);
		}

	}


}
