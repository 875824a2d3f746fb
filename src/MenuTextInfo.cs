/*
 * Fills a menu's doll and parts information panels: text labels that show per-stat gains or
 * losses, horizontal bars sized through transform scale, and the parts detail panel. Stat values
 * come from the doll's original stats held by components on pzRoot (pzBoardInfo and
 * PuzzleParamControl), plus a per-stat sum over the parts that are children of objComp. Each child
 * carries a PartsStatusInfo with an SO_PartsBaseParam. Stats are addressed by index 0 to 5, and
 * the bar and text routines visit them in the order HP, stamina, power, speed, technique, IQ,
 * which is index 4, 5, 0, 1, 2, 3. Child objects are looked up by name under this transform, so
 * the panel hierarchy must match those paths.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/*
 UI表示制御クラス
 */

public class MenuTextInfo : MonoBehaviour
{
	/// <summary>
	/// Page indices for the parts text panel; the variants of page 2 take the values 3, 4 and 5.
	/// </summary>
	public const int m_PartsTextInfo_page0 = 0;
	public const int m_PartsTextInfo_page1 = 1;
	public const int m_PartsTextInfo_page2 = 2;
	public const int m_PartsTextInfo_page2_2 = 3;
	public const int m_PartsTextInfo_page2_Ex = 4;
	public const int m_PartsTextInfo_page2_ExGuage = 5;

	/// <summary>
	/// Page indices for the doll total panel; 0, 1 and 2 match the stat, energy and psycho cases
	/// handled in updateTotalParamText.
	/// </summary>
	public const int m_DollTotalInfo_page0 = 0;
	public const int m_DollTotalInfo_page1 = 1;
	public const int m_DollTotalInfo_page2 = 2;

    /// <summary>
    /// Start sets the _org charts to full size; this class never drives the _new charts.
    /// </summary>
    [SerializeField]
    [Tooltip("ドールパラメータのレーダーチャートのGameObject")]
    public GameObject m_DollMeshGraph_org;      // ドールパラメータのメッシュ情報
    [Tooltip("ドールパラメータのレーダーチャートのGameObject")]
    [SerializeField]
    public GameObject m_DollMeshGraph_new;      // ドールパラメータのメッシュ情報

    [Tooltip("パーツパラメータのレーダーチャートのGameObject")]
    [SerializeField]
    public GameObject m_PartsMeshGraph_org;     // パーツパラメータのメッシュ情報
    [Tooltip("パーツパラメータのレーダーチャートのGameObject")]
    [SerializeField]
    public GameObject m_PartsMeshGraph_new;     // パーツパラメータのメッシュ情報

    [Tooltip("パーツ詳細で仕様する☆のアイコンのリスト")]
    [SerializeField]
    public List<GameObject> m_StarIconList = new List<GameObject>();

    public const int m_BarType_Yellow = 0;
    public const int m_BarType_Green = 1;

    /// <summary>
    /// Selectors passed as EType to getEnergyOffset: supply looks at parts whose i_type is 1, and
    /// use looks at every other part.
    /// </summary>
    public const int m_EType_Suply = 0;
    public const int m_EType_Use = 1;

    public int m_ParamStringType;

    // テキスト関連のパラメータ
    private int i_hp;
    private int i_atk;
    private int i_def;
    private int i_weight;
    /// <summary>
    /// Part count that checkTextUpdate compares against objComp's child count; any difference
    /// reports that an update is needed.
    /// </summary>
    private int numComps;
    private const string str_text_color = "#1cff43";

    /// <summary>
    /// Label fragments for parts text; those that begin with a newline put their label on a new
    /// line when they are concatenated.
    /// </summary>
    private const string sPartsText_00 = "パーツ名:";
    private const string sPartsText_00_02 = "\nパワー：";
    private const string sPartsText_00_03 = "\nスピード：";
    private const string sPartsText_00_04 = "\nテクニック：";
    private const string sPartsText_00_05 = "\nIQ：";

    private const string sPartsText_01 = "パーツ名:";
    private const string sPartsText_01_01 = "\n供給電力：";
    private const string sPartsText_01_02 = "\n消費電力：";
    private const string sPartsText_01_03 = "\nスキル名：";
    private const string sPartsText_01_04 = "\n効果：";

    private const string sPartsText_02_02 = "強化ポイント：";

    private const string sPartsText00 = "<b>GULTI-Product</b> パーツ情報";
    private const string sPartsText01 = "\nパーツ名：";
    private const string sPartsText02 = "\n真空管情報:";
    private const string sPartsText03 = "\n価格:";
    private const string sPartsText04 = "\n重量:";

    /// <summary>
    /// sBoardText00_00_01 lists the total, HP, stamina, power, speed, technique and IQ labels one
    /// per line, in the same order as the value lines that updateTotalParamText writes into
    /// PartsText2.
    /// </summary>
    private const string sBoardText00_00 = "ドール名：";
    private const string sBoardText00_00_01 = "\n総合力\nHP\nスタミナ\nパワー\nスピード\nテクニック\nIQ";
    private const string sBoardText00_01 = "\n\n";

    private const string sBoardText01_00 = "\n\n";
    private const string sBoardText01_00_01 = "\n供給電力：";
    private const string sBoardText01_00_02 = "\n消費電力：";
    private const string sBoardText01_00_03 = "\nスキル名：";
    private const string sBoardText01_00_04 = "\n効果：";
    private const string sBoardText01_00_05 = "\n電力効率：";

    private const string sBoardText02_00_01 = "\n超能力名:";
    private const string sBoardText02_00_02 = "\nコスト:";
    private const string sBoardText02_00_03 = "\n効果:";

    /// <summary>
    /// Prefix for updateBar lookups; together with "/Img_HP_Base/HPBarBase", the searched path
    /// becomes "Info_Doll/Img_HP_Base/HPBarBase".
    /// </summary>
    private const string strInfoDoll = "Info_Doll";

    /// <summary>
    /// Sets both original radar charts to full size on all four axes. Each object must carry a
    /// MeshController, otherwise GetComponent gives null and the call throws.
    /// </summary>
    void Start()
    {
		m_DollMeshGraph_org.GetComponent<MeshController>().updateMeshParam(1.0f, 1.0f, 1.0f, 1.0f);
		m_PartsMeshGraph_org.GetComponent<MeshController>().updateMeshParam(1.0f, 1.0f, 1.0f, 1.0f);
    }

    void Update()
    {
        
    }
    public void updateParamText(SO_PartsBaseParam param, int pageIdx)
    {
        if(param == null) { return; }
    }

    // ドールの総合パラメータ
    public void updateTotalParamText(GameObject pzRoot, GameObject objComp, int dollID, int pageIdx)
    {
        // Rebuilds the doll total panel for one page. The doll's base record comes from
        // GlobalGameData by dollID, while stat differences come from pzRoot and the parts under
        // objComp. A pageIdx outside 0 to 2 leaves the panel unchanged.
        Transform objBar;
		Vector3 tScale=new Vector3(1.0f, 1.0f, 1.0f);
        Text pPartsText;
        SO_DollBoardParams nDoll = GlobalGameData.GetBaseDollParam(dollID);

        switch(pageIdx)
        {
            // Each bar base holds an HP_Damage and an HP_Now child; colType 1 feeds the first and
            // 0 the second. The stats are visited as HP (4), stamina (5), power (0), speed (1),
            // technique (2) and IQ (3), and only the x scale changes while y and z stay 1.
            case 0: // stat
                // ドルバー
                objBar = gameObject.transform.Find("HPBarBase00/HP_Damage");
				tScale.x=getPupOffset(pzRoot, objComp, nDoll, 4, 1);
				objBar.localScale = tScale;
				objBar = gameObject.transform.Find("HPBarBase00/HP_Now");
				tScale.x = getPupOffset(pzRoot, objComp, nDoll, 4, 0);
				objBar.localScale = tScale;

                objBar = gameObject.transform.Find("HPBarBase01/HP_Damage");
				tScale.x = getPupOffset(pzRoot, objComp, nDoll, 5, 1);
				objBar.localScale = tScale;
                objBar = gameObject.transform.Find("HPBarBase01/HP_Now");
				tScale.x = getPupOffset(pzRoot, objComp, nDoll, 5, 0);
				objBar.localScale = tScale;

                objBar = gameObject.transform.Find("HPBarBase02/HP_Damage");
                tScale.x = getPupOffset(pzRoot, objComp, nDoll, 0, 1);
                objBar.localScale = tScale;
                objBar = gameObject.transform.Find("HPBarBase02/HP_Now");
                tScale.x = getPupOffset(pzRoot, objComp, nDoll, 0, 0);
                objBar.localScale = tScale;

                objBar = gameObject.transform.Find("HPBarBase03/HP_Damage");
                tScale.x = getPupOffset(pzRoot, objComp, nDoll, 1, 1);
                objBar.localScale = tScale;
                objBar = gameObject.transform.Find("HPBarBase03/HP_Now");
                tScale.x = getPupOffset(pzRoot, objComp, nDoll, 1, 0);
                objBar.localScale = tScale;

                objBar = gameObject.transform.Find("HPBarBase04/HP_Damage");
                tScale.x = getPupOffset(pzRoot, objComp, nDoll, 2, 1);
                objBar.localScale = tScale;
                objBar = gameObject.transform.Find("HPBarBase04/HP_Now");
                tScale.x = getPupOffset(pzRoot, objComp, nDoll, 2, 0);
                objBar.localScale = tScale;

                objBar = gameObject.transform.Find("HPBarBase05/HP_Damage");
				tScale.x = getPupOffset(pzRoot, objComp, nDoll, 3, 1);
				tScale.x = 0.2f;
                objBar.localScale = tScale;
                objBar = gameObject.transform.Find("HPBarBase05/HP_Now");
				tScale.x = getPupOffset(pzRoot, objComp, nDoll, 3, 0);
                objBar.localScale = tScale;

                // PartsText0 gets the name line followed by one label per line. PartsText2 starts
                // with an empty line so the total sits beside the total label and each later value
                // beside its stat label.
                pPartsText = gameObject.transform.Find("PartsText0").gameObject.GetComponent<Text>();
                pPartsText.text = sBoardText00_00 + nDoll.s_dollName + sBoardText00_00_01;

                pPartsText = gameObject.transform.Find("PartsText1").gameObject.GetComponent<Text>();

                pPartsText = gameObject.transform.Find("PartsText2").gameObject.GetComponent<Text>();
                pPartsText.text = "\n" + GlobalGameData.GetDollTotalParam(nDoll);

				// Each stat adds a line showing its change from the original value. A
				// getSubPupParam result of 70 appends a white "+70"; -15 appends a red "-15",
				// because the sign is written by hand and the number negated; 0 shows "+0".
				int nParam = getSubPupParam(pzRoot, objComp, nDoll, 4);
				if(nParam >= 0)
					pPartsText.text = pPartsText.text + "\n<color=white>+" + nParam + "</color>";
				else
					pPartsText.text = pPartsText.text + "\n<color=red>-" + (-nParam) + "</color>";

				nParam = getSubPupParam(pzRoot, objComp, nDoll, 5);
				if(nParam >= 0)
					pPartsText.text = pPartsText.text + "\n<color=white>+" + nParam + "</color>";
				else
					pPartsText.text = pPartsText.text + "\n<color=red>-" + (-nParam) + "</color>";

				nParam = getSubPupParam(pzRoot, objComp, nDoll, 0);
				if(nParam >= 0)
					pPartsText.text = pPartsText.text + "\n<color=white>+" + nParam + "</color>";
				else
					pPartsText.text = pPartsText.text + "\n<color=red>-" + (-nParam) + "</color>";

				nParam = getSubPupParam(pzRoot, objComp, nDoll, 1);
				if(nParam >= 0)
					pPartsText.text = pPartsText.text + "\n<color=white>+" + nParam + "</color>";
				else
					pPartsText.text = pPartsText.text + "\n<color=red>-" + (-nParam) + "</color>";

				nParam = getSubPupParam(pzRoot, objComp, nDoll, 2);
				if(nParam >= 0)
					pPartsText.text = pPartsText.text + "\n<color=white>+" + nParam + "</color>";
				else
					pPartsText.text = pPartsText.text + "\n<color=red>-" + (-nParam) + "</color>";

				nParam = getSubPupParam(pzRoot, objComp, nDoll, 3);
				if(nParam >= 0)
					pPartsText.text = pPartsText.text + "\n<color=white>+" + nParam + "</color>";
				else
					pPartsText.text = pPartsText.text + "\n<color=red>-" + (-nParam) + "</color>";

                break;

            case 1: // Energy
                // The energy page writes everything into PartsText0: name, supply, consumption and
                // efficiency, ending with the skill-name label with no value after it.
                pPartsText = gameObject.transform.Find("PartsText0").gameObject.GetComponent<Text>();
                
                int nEnergyOffset = getEnergyOffset(objComp, nDoll, m_EType_Suply);
                int nEnergyUse = getEnergyOffset(objComp, nDoll, m_EType_Use);

                // Efficiency is supply divided by use as floats; with zero use it shows "-".
                pPartsText.text = sBoardText00_00 + nDoll.s_dollName 
					+ sBoardText01_00_01 + "<color=white>" + nEnergyOffset + "</color>" 
					+ sBoardText01_00_02 + "<color=white>" + nEnergyUse + "</color>" 
					+ sBoardText01_00_05 + "<color=white>" + (nEnergyUse != 0 ? ((float)nEnergyOffset / (float)nEnergyUse).ToString() : "-") + "</color>" 
					+ sBoardText01_00_03;

                break;
            // The psycho page shows the name, cost and description of the doll's i_Psycho ability,
            // each value wrapped in a white colour tag.
            case 2:
                pPartsText = gameObject.transform.Find("PartsText0").gameObject.GetComponent<Text>();
                pPartsText.text = sBoardText00_00 + nDoll.s_dollName + sBoardText02_00_01 + "<color=white>" +  GlobalGameData.GetPsychoName(nDoll.i_Psycho) + "</color>" + sBoardText02_00_02 + "<color=white>" + nDoll.i_PsyCost + "</color>" + sBoardText02_00_03 + "<color=white>" +  GlobalGameData.GetPsychoAbout(nDoll.i_Psycho) + "</color>";
                break;
        }
    }

    public void updateDollInfo(GameObject pzRoot, GameObject objComp)
    {
    }

    /// <summary>
    /// Builds "9999", then the bracketed change, then "/" and the current total padded to four
    /// digits. It uses the currently selected doll rather than a passed-in record. An original of
    /// 100 and a total of 120 give "9999(+20)/0120", and equal values of 100 give "9999/0100".
    /// </summary>
    public string updateParamString(GameObject pzRoot, GameObject objComp, int paramType)
    {
        string str;
        SO_DollBoardParams nDoll = GlobalGameData.getNowSelectDoll();
        // The original value is read from PuzzleParamControl on pzRoot, the current total from
        // pzBoardInfo on pzRoot and the parts in objComp.
        int dollParam = pzRoot.GetComponent<PuzzleParamControl>().getOriginParam(paramType);
        int partsParam = getNowTotalParam(pzRoot, objComp, nDoll, paramType);

        string s_dif;

        // The negative branch adds no minus sign of its own, since the difference already carries
        // it: 80 against 100 gives "(-20)".
        if (partsParam > dollParam)
        {
            s_dif = "(+" + string.Format("{0:D4}", partsParam - dollParam + ")");
        }
        else if (partsParam == dollParam)
        {
            s_dif = string.Empty;
        }
        else
        {
            s_dif = "(" + string.Format("{0:D4}", partsParam - dollParam + ")");
        }

        str = string.Format("{0:D4}", 9999) + s_dif + "/" + string.Format("{0:D4}", partsParam);

        return str;
    }

    /// <summary>
    /// Refreshes the six doll stat bars under Info_Doll, pairing each bar path with its stat index.
    /// </summary>
    public void updateBarBase(GameObject pzRoot, GameObject objComp)
    {
        updateBar(pzRoot, objComp, "/Img_HP_Base/HPBarBase", 4);
        updateBar(pzRoot, objComp, "/Img_Sta_Base/StaBarBase", 5);
        updateBar(pzRoot, objComp, "/Img_Pow_Base/PowBarBase", 0);
        updateBar(pzRoot, objComp, "/Img_Spd_Base/SpdBarBase", 1);
        updateBar(pzRoot, objComp, "/Img_Tec_Base/TecBarBase", 2);
        updateBar(pzRoot, objComp, "/Img_IQ_Base/IQBarBase", 3);
    }

    /// <summary>
    /// Compares the original value from PuzzleParamControl with the current total from
    /// fgetNowTotalParam, both as floats, and scales two overlapping bars. A bar path that cannot
    /// be found leaves the panel unchanged.
    /// </summary>
    public void updateBar(GameObject pzRoot, GameObject objComp, string stPath, int paramType)
    {
        SO_DollBoardParams nDoll = GlobalGameData.getNowSelectDoll();
        string stBag;
        Transform objW;
        stBag = strInfoDoll + stPath;
        objW = this.transform.Find(stBag);

        if(objW != null)
        {
			float dollParam = pzRoot.GetComponent<PuzzleParamControl>().fgetOriginParam(paramType);
			float partsParam = fgetNowTotalParam(pzRoot, objComp, nDoll, paramType);
			
			// HP_Damage always takes the larger value and HP_Now the smaller, so the visible
			// difference is the gain or loss. An original of 0.3 and a total of 0.5 put HP_Damage
			// at 0.5 and HP_Now at 0.3. Equal values go to the else branch and give both bars the
			// same length, and both images lose their sprite.
			if(partsParam > dollParam)
			{
				objW.Find("HP_Damage").localScale = new Vector3(partsParam, 1.0f, 1.0f);
				objW.Find("HP_Damage").GetComponent<Image>().sprite = null;
				objW.Find("HP_Now").localScale = new Vector3(dollParam, 1.0f, 1.0f);
				objW.Find("HP_Now").GetComponent<Image>().sprite = null;
			}
			else
			{
				objW.Find("HP_Damage").localScale = new Vector3(dollParam, 1.0f, 1.0f);
				objW.Find("HP_Damage").GetComponent<Image>().sprite = null;
				objW.Find("HP_Now").localScale = new Vector3(partsParam, 1.0f, 1.0f);
				objW.Find("HP_Now").GetComponent<Image>().sprite = null;
			}
        }
    }

    // parts info
    public void updatePartsInfo(SO_PartsBaseParam param)
    {
        // Forwards a part's parameters to the Info_Parts_Controller on the Info_Parts child. A
        // null part does nothing, and a missing child logs a message and returns.
        if (param == null) return;
        Transform mWInfo_Parts = this.transform.Find("Info_Parts");


        if (mWInfo_Parts == null)
        {
            Debug.Log("Info_Parts がnull？");
            return;
        }

        Info_Parts_Controller pPartsInfo = mWInfo_Parts.gameObject.GetComponent<Info_Parts_Controller>();
        pPartsInfo.setParameters(param);
    }

	/// <summary>
	/// Walks every part under objComp, each of which must carry a PartsStatusInfo. m_EType_Suply
	/// looks at parts whose i_type is 1, and m_EType_Use at all other parts.
	/// </summary>
	public int getEnergyOffset(GameObject objComp, SO_DollBoardParams nDoll, int EType)
	{
		int i;
		
		int val = objComp.transform.childCount;
		int nOffset = 0;
		
		for (i = 0; i < val; i++)
		{
			Transform child = objComp.transform.GetChild(i);
			PartsStatusInfo pInfo = child.gameObject.GetComponent<PartsStatusInfo>();
			SO_PartsBaseParam param = pInfo.getSOPartsParam();
			switch(EType)
			{
			case m_EType_Suply:
				if(param.i_type == 1)
					nOffset = nOffset;
				break;
			case m_EType_Use:
				if(param.i_type != 1)
					nOffset = nOffset;
				break;
			}
		}
		
		return nOffset;
	}

    public float getPupOffset(GameObject pzRoot, GameObject objComp, SO_DollBoardParams nDoll, int paraType, int colType)
    {
		return 0.0f;
    }

    /// <summary>
    /// Sums one stat over every part under objComp, where 0 is melee, 1 speed, 2 shot, 3 defence, 4
    /// i_Hp and 5 ability. Parts with melee 50 and 20 give 70 for index 0. No children, or an index
    /// outside 0 to 5, gives 0, and every child needs a PartsStatusInfo.
    /// </summary>
    public int getTotalPupParam(GameObject objComp, SO_DollBoardParams nDoll, int paraType)
    {
        int i;

        int val = objComp.transform.childCount; // num
        int nOffset = 0;

        for (i = 0; i < val; i++)
        {
            Transform child = objComp.transform.GetChild(i);
            PartsStatusInfo pInfo = child.gameObject.GetComponent<PartsStatusInfo>();
            SO_PartsBaseParam param = pInfo.getSOPartsParam();

            switch(paraType)
            {
                case 0: nOffset += param.melee; break;
                case 1: nOffset += param.speed; break;
                case 2: nOffset += param.shot; break;
                case 3: nOffset += param.defence; break;
                case 4: nOffset += param.i_Hp; break;
                case 5: nOffset += param.ability; break;
            }
        }

        return nOffset;
    }

    /// <summary>
    /// Scales the parts sum by 9999 into a bar fraction, so 70 becomes about 0.007; sums above 9999
    /// give values above 1.
    /// </summary>
    public float fgetTotalPupParam(GameObject objComp, SO_DollBoardParams nDoll, int paraType)
    {
        
        float offset;
        int Nf = getTotalPupParam(objComp, nDoll, paraType);
        offset = Nf / 9999.0f;
        return offset;
    }

    /// <summary>
    /// Adds the parts sum to the doll's original stat taken from pzBoardInfo on pzRoot. For index
    /// 0, a doll_melee of 300 plus parts worth 70 gives 370. Unknown indices return 0.
    /// </summary>
    public int getNowTotalParam(GameObject pzRoot, GameObject objComp, SO_DollBoardParams nDoll, int paraType)
    {
        int offset = 0;
        DollOriginalParam mOPar = pzRoot.GetComponent<pzBoardInfo>().getOriginDollParam();

        switch (paraType)
        {
            case 0: offset = mOPar.doll_melee + getTotalPupParam(objComp, nDoll, paraType); break;
            case 1: offset = mOPar.doll_speed + getTotalPupParam(objComp, nDoll, paraType); break;
            case 2: offset = mOPar.doll_shot + getTotalPupParam(objComp, nDoll, paraType); break;
            case 3: offset = mOPar.doll_defence + getTotalPupParam(objComp, nDoll, paraType); break;
            case 4: offset = mOPar.doll_hp + getTotalPupParam(objComp, nDoll, paraType); break;
            case 5: offset = mOPar.doll_ability + getTotalPupParam(objComp, nDoll, paraType); break;
        }
        return offset;
    }


    /// <summary>
    /// Copies the moves granted by parts into nDoll. Parts are visited in child order and grouped
    /// by i_type: 4 fills the melee slots, 5 the shot slots, 6 the defence slots and 2 the evasion
    /// slots. A part counts only if its mod_name is non-empty, and each group keeps its first
    /// three. The move ID comes from the master data entry for the part's i_masterID, and unfilled
    /// slots stay 0 with an empty name.
    /// </summary>
    public void setDollAbilityInfo(GameObject pzRoot, GameObject objComp, SO_DollBoardParams nDoll)
    {
        int i;

        int val = objComp.transform.childCount;
        int nMCount = 0;
        int nMeleeCount = 0;
        int nEvasionCount = 0;
        int nShotCount = 0;
        int[] nAttack_1 = { 0, 0, 0 };
        string[] sAttack_1 = { string.Empty, string.Empty, string.Empty };
        int[] nAttack_2 = { 0, 0, 0 };
        string[] sAttack_2 = { string.Empty, string.Empty, string.Empty };
        int[] nDefence_1 = { 0, 0, 0 };
        string[] sDefence = { string.Empty, string.Empty, string.Empty };
        int[] nEvasion_1 = { 0, 0, 0 };
        string[] sEvasion = { string.Empty, string.Empty, string.Empty };

        for (i = 0; i < val; i++)
        {

            Transform child = objComp.transform.GetChild(i);
            PartsStatusInfo pInfo = child.gameObject.GetComponent<PartsStatusInfo>();

            if (pInfo.so_PartsParam.i_type == 4)
            {
                if (nMeleeCount < 3)
                {
                    if (pInfo.so_PartsParam.mod_name != null && pInfo.so_PartsParam.mod_name != string.Empty)
                    {
                        MasterDataModel.MstParts master = ModelManager.MasterDataModel.GetParts(pInfo.so_PartsParam.i_masterID);
                        nAttack_1[nMeleeCount] = master.mod_id;
                        sAttack_1[nMeleeCount] = pInfo.so_PartsParam.mod_name;
                        ++nMeleeCount;
                    }
                }
            }
            if (pInfo.so_PartsParam.i_type == 5)
            {
                if (nMCount < 3)
                {
                    if (pInfo.so_PartsParam.mod_name != null && pInfo.so_PartsParam.mod_name != string.Empty)
                    {
                        MasterDataModel.MstParts master = ModelManager.MasterDataModel.GetParts(pInfo.so_PartsParam.i_masterID);
                        nAttack_2[nMCount] = master.mod_id;
                        sAttack_2[nMCount] = pInfo.so_PartsParam.mod_name;
                        ++nMCount;
                    }
                }
            }

            if (pInfo.so_PartsParam.i_type == 6)
            {
                if (pInfo.so_PartsParam.mod_name != null && pInfo.so_PartsParam.mod_name != string.Empty)
                {
                    if (nEvasionCount < 3)
                    {
                        MasterDataModel.MstParts master = ModelManager.MasterDataModel.GetParts(pInfo.so_PartsParam.i_masterID);
                        nDefence_1[nEvasionCount] = master.mod_id;
                        sDefence[nEvasionCount] = pInfo.so_PartsParam.mod_name;
                        ++nEvasionCount;
                    }
                }
            }

            if (pInfo.so_PartsParam.i_type == 2)
            {
                if (pInfo.so_PartsParam.mod_name != null && pInfo.so_PartsParam.mod_name != string.Empty)
                {
                    if (nShotCount < 3)
                    {
                        MasterDataModel.MstParts master = ModelManager.MasterDataModel.GetParts(pInfo.so_PartsParam.i_masterID);
                        nEvasion_1[nShotCount] = master.mod_id;
                        sEvasion[nShotCount] = pInfo.so_PartsParam.mod_name;
                        ++nShotCount;
                    }
                }
            }
        }
        // Every slot is written back, empty ones included, so moves left on nDoll from an earlier
        // call are cleared. Defence and evasion keep only their first name.
        nDoll.melee_type_01 = nAttack_1[0];
        nDoll.melee_type_02 = nAttack_1[1];
        nDoll.melee_type_03 = nAttack_1[2];
        nDoll.melee_01_name = sAttack_1[0];
        nDoll.melee_02_name = sAttack_1[1];
        nDoll.melee_03_name = sAttack_1[2];

        nDoll.shot_type_01 = nAttack_2[0];
        nDoll.shot_type_02 = nAttack_2[1];
        nDoll.shot_type_03 = nAttack_2[2];
        nDoll.shot_01_name = sAttack_2[0];
        nDoll.shot_02_name = sAttack_2[1];
        nDoll.shot_03_name = sAttack_2[2];

        nDoll.defence_type_01 = nDefence_1[0];
        nDoll.defence_type_02 = nDefence_1[1];
        nDoll.defence_type_03 = nDefence_1[2];
        nDoll.defence_name = sDefence[0];

        nDoll.evasion_type_01 = nEvasion_1[0];
        nDoll.evasion_type_02 = nEvasion_1[1];
        nDoll.evasion_type_03 = nEvasion_1[2];
        nDoll.evasion_name = sEvasion[0];
    }

    /// <summary>
    /// Current total as a fraction of 9999 for bar scale: a total of 370 gives about 0.037, and
    /// 9999 gives 1.
    /// </summary>
    public float fgetNowTotalParam(GameObject pzRoot, GameObject objComp, SO_DollBoardParams nDoll, int paraType)
    {
        int n = getNowTotalParam(pzRoot, objComp, nDoll, paraType);
        return n / 9999.0f;
    }

    /// <summary>
    /// Difference between the current total and the original value from PuzzleParamControl on
    /// pzRoot; a positive result means the parts raised the stat. A total of 370 against an
    /// original of 300 returns 70.
    /// </summary>
    public int getSubPupParam(GameObject pzRoot, GameObject objComp, SO_DollBoardParams nDoll, int paraType)
    {
        int originParam = pzRoot.GetComponent<PuzzleParamControl>().getOriginParam(paraType);
        int nowTotal = 0;
        nowTotal = getNowTotalParam(pzRoot, objComp, nDoll, paraType);

        int val = nowTotal - originParam;

        return val;
    }

    /// <summary>
    /// Reports whether the displayed text is stale. A changed child count under objComp returns
    /// true at once. Otherwise the cached i_hp, i_atk, i_def and i_weight are compared with local
    /// tallies, and false is returned only if all four match.
    /// </summary>
    public bool checkTextUpdate(GameObject objComp)
    {
        int num = objComp.transform.childCount;
        if (num != numComps) { return true; }

        int defence, attack, hp, img;
        img = defence = attack = hp = 0;
        if (num > 0)
        {
            for (int i = 0; i < num; i++)
            {
                Transform child = objComp.transform.GetChild(i);
                PartsStatusInfo pInfo = child.gameObject.GetComponent<PartsStatusInfo>();
            }
        }

        if (i_hp != hp) { return true; }
        if (i_atk != attack) { return true; }
        if (i_def != defence) { return true; }
        if (i_weight != img) { return true; }
        return false;
    }     

}
