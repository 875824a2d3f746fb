/*
 * Drives a part-details window. Two overloads of SetDollPartsParam fill the same UI fields, one
 * from a master or shop part (SO_PartsBaseParam) and one from an owned part
 * (UserDataModel.PartsParam), and the Show methods call them before activating the window. Start
 * launches a coroutine that loads a character icon for each owned doll with a master prefab into
 * _dollIcons. The owned-part overload reads that cache to show the doll the part is fitted to, so
 * an icon appears only once loading has reached that doll. UnShowDollPartsParam hides the window
 * again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DollPartsParam : MonoBehaviour {
    [Header ("パーツのパラメータのウインドウ")]
    public GameObject DollPartsParamWindow;
    [Header ("パーツのタブ")]
    public GameObject DollPartsTab;
    [Header ("パーツのレア度")]
    public GameObject[] Rares;
    [Header ("パーツのロック部分")]
    public GameObject Lock;
    [Header ("パーツの種別")]
    public GameObject Type;
    [Header ("PartsTypeValue")]
    public Text PartsTypeValue;
    [Header ("PartsValue")]
    public Text PartsValue;
    [Header ("LevelValue")]
    public Text LevelValue;
    [Header ("レベルのゲージ")]
    public Image LevelGauge;
    [Header ("パーツのタイプ")]
    public Image PartsType;

	[SerializeField]
	private Text _PartsDescText;
	/// <summary>
	/// Read-only access to the serialized description Text; both fill methods write the master
	/// part's description through it.
	/// </summary>
	public Text PartsDescText { get { return _PartsDescText; } }


	[Header ("HP")]
    public Text HPValue;
    [Header ("AB")]
    public Text ABValue;
    [Header ("SP")]
    public Text SPValue;
    [Header ("AT")]
    public Text ATValue;
    [Header ("SH")]
    public Text SHValue;
    [Header ("DF")]
    public Text DFValue;

    //スキル用
    [Header ("スキルのエリア")]
    public GameObject Skill;
    [Header ("スキルのアイコン")]
    public Image SkillIcon;
    [Header ("スキル名")]
    public Text SkillName;
    [Header ("スキル説明")]
    public Text SkillValue;
	[Header ("パーツのレア度")]
	public Sprite[] SkillCategorys;

	[Header("ドールアイコン情報")]
	[SerializeField]
	private GameObject _ScrollNodeDoll;
	/// <summary>
	/// Sprite cache keyed by master doll_id, filled by _loadDollIcons and read when showing the
	/// doll a part is fitted to.
	/// </summary>
	private Dictionary<int, Sprite> _dollIcons = new Dictionary<int, Sprite>();

    void Start () {
		// Loading runs asynchronously; until it reaches a doll, SetDollPartsParam skips that
		// doll's icon rather than waiting.
		StartCoroutine (_loadDollIcons ());
    }

	//商財のパーツのステータス
	//_parts_params:(値のソース)
	public void ShowDollPartsParam (SO_PartsBaseParam parts_params) {
		SetDollPartsParam (parts_params);
		DollPartsParamWindow.SetActive (true);
	}

	public void ShowDollPartsParam (UserDataModel.PartsParam parts_params) {
		SetDollPartsParam (parts_params);
		DollPartsParamWindow.SetActive (true);
	}
	/// <summary>
	/// Shows the window without filling it, with the parts tab hidden and the window's own
	/// background Image disabled, so the fields keep whatever the last SetDollPartsParam call
	/// wrote.
	/// </summary>
	public void ShowDollPartsParamFromDollParam () {
		DollPartsTab.SetActive(false);
		DollPartsParamWindow.SetActive (true);
		DollPartsParamWindow.GetComponent<Image> ().enabled = false;
	}
	/// <summary>
	/// Fills the window from a master/shop part. Rarity is kept between 1 and 4, as in the
	/// owned-part overload.
	/// </summary>
	public void SetDollPartsParam (SO_PartsBaseParam parts_params) {
		// mod_type both picks the skill label and indexes SkillCategorys, so that array needs an
		// entry at each of the four mod type values handled below.
		int s_type = parts_params.mod_type;
		switch (s_type) {
			case (int)Defs.PartsModType.Melee:
				Skill.SetActive (true);
				SkillIcon.sprite = SkillCategorys [s_type];
				SkillName.text = "格闘  ";
				break;
			case (int)Defs.PartsModType.Shot:
				Skill.SetActive (true);
				SkillIcon.sprite = SkillCategorys [s_type];
				SkillName.text = "射撃  ";
				break;
			case (int)Defs.PartsModType.Barrier:
				Skill.SetActive (true);
				SkillIcon.sprite = SkillCategorys [s_type];
				SkillName.text = "バリア  ";
				break;
			case (int)Defs.PartsModType.Counter:
				Skill.SetActive (true);
				SkillIcon.sprite = SkillCategorys [s_type];
				SkillName.text = "カウンター  ";
				break;
			// Any other mod type hides the skill area.
			default:
				Skill.SetActive (false);
				break;
		}
		// Each label ends with two spaces so the mod name follows it, for example the shot label
		// followed by the mod name.
		SkillName.text += parts_params.mod_name;
		SkillValue.text = parts_params.mod_description;

		int rare = parts_params.i_Rare;
		// Only four rarity markers exist; rarity 5 and above share the top one, 0 and below the
		// first.
		if (rare > 4)
			rare = 4;
		if (rare < 1)
			rare = 1;
		// All four markers are cleared before one is shown; after clamping, rarity 3 lights
		// Rares[2], and rarity 7 becomes 4 and lights Rares[3].
		Rares [0].SetActive (false);
		Rares [1].SetActive (false);
		Rares [2].SetActive (false);
		Rares [3].SetActive (false);
		Rares [rare - 1].SetActive (true);

		PartsValue.text = parts_params.s_PartsName;
		PartsTypeValue.text = GlobalGameData.GetPartsTypeName (parts_params.i_type);

		// The description comes from the master record looked up by i_masterID, while the name
		// comes from the part itself.
		MasterDataModel.MstParts tmp_part = ModelManager.MasterDataModel.GetParts(parts_params.i_masterID);
		PartsDescText.text =  tmp_part.description;

		if (parts_params.lockStatus) {
			Lock.SetActive (true);
		} else {
			Lock.SetActive (false);
		}
		LevelValue.text = parts_params.i_nowLevel + "/" + parts_params.i_maxLevel;
		HPValue.text = "" + parts_params.i_Hp;
		ABValue.text = "" + parts_params.ability;
		SPValue.text = "" + parts_params.speed;
		ATValue.text = "" + parts_params.melee;
		SHValue.text = "" + parts_params.shot;
		DFValue.text = "" + parts_params.defence;

		// The gauge is updated only when i_nextExp is positive and a higher level exists;
		// otherwise fillAmount keeps its previous value. For example, i_exp 30 with 120 needed for
		// the next level gives 0.25.
		if (parts_params.i_nextExp > 0 &&
                    parts_params.i_nowLevel < parts_params.i_maxLevel)
			LevelGauge.fillAmount = (float)parts_params.i_exp / ModelManager.MasterDataModel.GetPartsLevelExp(parts_params.i_nowLevel + 1);
	}

	/// <summary>
	/// Fills the window from an owned part. Then, if a ScrollNodeDoll is attached, it shows or
	/// hides the card of the doll this part is fitted to, found by used_id.
	/// </summary>
	public void SetDollPartsParam (UserDataModel.PartsParam parts_params) {
		int s_type = parts_params.mod_type;
		switch (s_type) {
			case (int)Defs.PartsModType.Melee:
				Skill.SetActive (true);
				SkillIcon.sprite = SkillCategorys [s_type];
				SkillName.text = "格闘  ";
				break;
			case (int)Defs.PartsModType.Shot:
				Skill.SetActive (true);
				SkillIcon.sprite = SkillCategorys [s_type];
				SkillName.text = "射撃  ";
				break;
			case (int)Defs.PartsModType.Barrier:
				Skill.SetActive (true);
				SkillIcon.sprite = SkillCategorys [s_type];
				SkillName.text = "バリア  ";
				break;
			case (int)Defs.PartsModType.Counter:
				Skill.SetActive (true);
				SkillIcon.sprite = SkillCategorys [s_type];
				SkillName.text = "カウンター  ";
				break;
			default:
				Skill.SetActive (false);
				break;
		}
		SkillName.text += parts_params.mod_name;
		SkillValue.text = parts_params.mod_description;
		// Clamped to 1..4 as in the master overload, so rarity 0 shows the first marker.
		int rare = parts_params.rarity;
		if (rare > 4)
			rare = 4;
		if (rare < 1)
			rare = 1;
		Rares [0].SetActive (false);
		Rares [1].SetActive (false);
		Rares [2].SetActive (false);
		Rares [3].SetActive (false);
		Rares [rare - 1].SetActive (true);

		// Name and description come from master data by parts_id; when no record exists, both
		// texts keep their previous values.
		MasterDataModel.MstParts tmp_part = ModelManager.MasterDataModel.GetParts(parts_params.parts_id);
		if (tmp_part != null)
		{
			PartsValue.text = tmp_part.name;
			PartsDescText.text =  tmp_part.description;
		}
		PartsTypeValue.text = "" + GlobalGameData.GetPartsTypeName (parts_params.type);

		// lock_flag is an int here, and only 1 counts as locked.
		if (parts_params.lock_flag == 1) {
			Lock.SetActive (true);
		} else {
			Lock.SetActive (false);
		}
		LevelValue.text = parts_params.level + "/" + parts_params.max_level;
		HPValue.text = "" + parts_params.hp;
		ABValue.text = "" + parts_params.ability;
		SPValue.text = "" + parts_params.speed;
		ATValue.text = "" + parts_params.melee;
		SHValue.text = "" + parts_params.shot;
		DFValue.text = "" + parts_params.defence;

		// Unlike the master overload, the gate is exp itself being positive, so a part with 0 exp
		// leaves the gauge at its previous fill.
		if (parts_params.exp > 0 &&
                    parts_params.level < parts_params.max_level)
			LevelGauge.fillAmount = (float)parts_params.exp / ModelManager.MasterDataModel.GetPartsLevelExp(parts_params.level + 1);

		// Runs only when the serialized doll node is set and carries a ScrollNodeDoll.
		if (_ScrollNodeDoll != null && _ScrollNodeDoll.GetComponent<ScrollNodeDoll> () != null)
		{
			ScrollNodeDoll tmp_dollnode = _ScrollNodeDoll.GetComponent<ScrollNodeDoll>();
			// used_id is looked up as a user doll id; a null result takes the else branch, which
			// hides the doll widgets.
			UserDataModel.DollParam dollParam = ModelManager.UserDataModel.GetDollByUserDollId(parts_params.used_id);
			if (dollParam != null)
			{
                tmp_dollnode.SetDollPartsList(dollParam);

                //ドールのレアリティ
                if (tmp_dollnode.Rarity != null)
                {
                    tmp_dollnode.Rarity.gameObject.SetActive(true);
                    tmp_dollnode.Rarity.sprite = tmp_dollnode.getRarityFremResource(dollParam.rarity);
                }
                //ドールアイコン
                if (tmp_dollnode.ChIcon != null && _dollIcons.ContainsKey(dollParam.doll_id))
                {
                    tmp_dollnode.ChIcon.gameObject.SetActive(true);
					tmp_dollnode.ChIcon.sprite = _dollIcons[dollParam.doll_id];
                }
				//ドールアイコンのレアリティ
				if (tmp_dollnode.DollIconRarity != null)
				{
					tmp_dollnode.DollIconRarity.gameObject.SetActive(true);
					tmp_dollnode.DollIconRarity.sprite = tmp_dollnode.getDollIconRarityResouce(dollParam.rarity);
				}
				//所属タグ卯
				if (tmp_dollnode.ParamTextBase != null && tmp_dollnode.ParamText.text != null)
                {
                    tmp_dollnode.ParamTextBase.SetActive(true);
					// Shows 総合 followed by the doll's Total.
					tmp_dollnode.ParamText.text = "総合"+ dollParam.Total.ToString();
				}

                //ドールタイプ
                if (tmp_dollnode.Type != null)
                {
                    tmp_dollnode.Type.gameObject.SetActive(true);
                    tmp_dollnode.Type.sprite = tmp_dollnode.getTypeResourceIcons(dollParam.type);
				}

                //使用中
                if (tmp_dollnode.UsedIcon != null)
                {
                    // A doll counts as in use when its id is among the team members or its
                    // assistant_flag is 1; Status is switched on here but not off.
                    List<int> usedIds = ModelManager.UserDataModel.GetTeamMembers();
                    bool isSupportDoll = false;
                    if (usedIds.Contains(dollParam.id) || dollParam.assistant_flag == 1)
                    {
                        isSupportDoll = true;
                    }
                    tmp_dollnode.UsedIcon.SetActive(isSupportDoll);
                    if (tmp_dollnode.Status != null && isSupportDoll )
                    {
                        tmp_dollnode.Status.gameObject.SetActive(true);
                    }
                }

                //使用中ドールテキスト
                if (tmp_dollnode.UsedDollTextIcon != null)
                {
                    // The in-use text icon is shown for any fitted doll, whatever isSupportDoll
                    // is.
                    tmp_dollnode.UsedDollTextIcon.gameObject.SetActive(true);
                }


                //skイコン
                if (tmp_dollnode.DollKaiIcon != null)
                {
                    // DollKaiIcon follows the master doll's expansion_flag; with no master record
                    // it keeps its state.
                    MasterDataModel.MstDoll tmp_mst = ModelManager.MasterDataModel.GetDoll(dollParam.doll_id);
                    if (tmp_mst != null)
                    {
                        if (tmp_mst.expansion_flag == 1)
                        {
                            tmp_dollnode.DollKaiIcon.gameObject.SetActive(true);
                        }
                        else
                        {
                            tmp_dollnode.DollKaiIcon.gameObject.SetActive(false);
                        }
                    }
                }
            }
			else
			{
                // Hides each widget that exists; DollKaiIcon is left as it is.
                if (tmp_dollnode.Rarity != null)
                {
                    tmp_dollnode.Rarity.gameObject.SetActive(false);
                }
                if (tmp_dollnode.ChIcon != null)
                {
                    tmp_dollnode.ChIcon.gameObject.SetActive(false);
                }
				if (tmp_dollnode.DollIconRarity != null)
				{
					tmp_dollnode.DollIconRarity.gameObject.SetActive (false);
				}
                if (tmp_dollnode.ParamTextBase != null)
                {
                   tmp_dollnode.ParamTextBase.SetActive(false);
				}
                if (tmp_dollnode.Type != null)
                {
                    tmp_dollnode.Type.gameObject.SetActive(false);
                }
                if (tmp_dollnode.UsedIcon != null)
                {
                    tmp_dollnode.UsedIcon.SetActive(false);
                }
                if (tmp_dollnode.Status != null)
                {
                    tmp_dollnode.Status.gameObject.SetActive(false);
                }
                if (tmp_dollnode.UsedDollTextIcon != null)
                {
                    tmp_dollnode.UsedDollTextIcon.gameObject.SetActive(false);
                }
            }
			
		}
	}

    public void UnShowDollPartsParam () {
        DollPartsParamWindow.SetActive (false);
    }

	/// <summary>
	/// Walks owned dolls in order, matches each to its master record by doll_id, and waits for each
	/// icon load before starting the next.
	/// </summary>
	private IEnumerator _loadDollIcons()
	{
		List<MasterDataModel.MstDoll> masterdolls = ModelManager.MasterDataModel.GetDolls();
		UserDataModel.DollParam[] UserDolls = ModelManager.UserDataModel.doll_params;
		int nLoadCnt = 0;

		for (int i = 0; i < UserDolls.Length; ++i)
		{
			UserDataModel.DollParam userdoll = UserDolls[i];
			MasterDataModel.MstDoll masterdoll = masterdolls.Find( (MasterDataModel.MstDoll w) => w.doll_id == userdoll.doll_id);
			// Dolls without a master record or a prefab name get no icon and are skipped.
			if (masterdoll == null || masterdoll.doll_prefab == null)
			{
				continue;
			}

			yield return StartCoroutine(LoadAssetBundleManager.Instance.LoadCharaIcon (masterdoll.doll_prefab, (Sprite res) => {
				// Set by key, so two owned dolls sharing a doll_id keep one icon.
				_dollIcons[userdoll.doll_id] = res;
			}));

			++nLoadCnt;
		}

		yield break;
	}
}
