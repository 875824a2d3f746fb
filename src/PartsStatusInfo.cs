/*
 * Holds the state of one part object on the assembly screen: its ScriptableObject parameters, a
 * 5x5 occupancy grid parsed from them, connector data read from master data, its placement status,
 * and the visuals tied to that status. Parameters load once through Init_SO_Param, which Start,
 * setCreatePartsCtrl and Init_Force_SO_Param all call; the isPartsParam flag keeps later calls
 * from parsing again. PuzzleMenu reads the grid through getLayout and getLayoutSize to test and
 * record a placement. It then sets the status and calls changePartsStatusDisp, which switches the
 * named children "floating", "parts", "partsRare", "selecting" and "electric". Connection effects
 * are spawned under the Connecting transform after a delay that grows with the group number.
 */
using System.Collections.Generic;
using UnityEngine;
using uTools;
using LitJson;


public class PartsStatusInfo : MonoBehaviour
{
    /// <summary>
    /// These values drive the switch in changePartsStatusDisp. Unknown, or any value without a
    /// case, leaves the switch visuals untouched, but the selection block after the switch still
    /// runs.
    /// </summary>
    public enum ptState
    {
        Unknown = 0,
        floating = 1,   // 浮遊.
        setting = 2,    // 配置済み.
        settingEc = 3,    // 配置済(発電施設).
        error = 4,   // 不正.
        dust = 5,   // ごみ.
        selected = 6,   // 選択中.
        karioki       = 7,   // かりおき.
    }

    public PartsConnectorIdList ConnectorIdList;

    [SerializeField]
	public SO_PartsBaseParam so_PartsParam;                         // SOファイルパッケージ保管用.
    /// <summary>
    /// True once Init_SO_Param has parsed the layout. It blocks a second parse and makes
    /// getSOPartsParam return null until then.
    /// </summary>
    private bool isPartsParam = false;

	[SerializeField]
    public int typeID;                          // パーツのｐｄｆ上の形状ID.
    /// <summary>
    /// Board index 0..48 on the 7-wide board; PuzzleMenu decodes it as row = setMBID / 7 and column
    /// = setMBID % 7.
    /// </summary>
    public int setMBID;                         // 合成盤のパーツIDをセットする.
    public float nRot;                           // 回転した角度.
    /// <summary>
    /// Set by PuzzleMenu's area bonus code and passed with linkRate to the combo bonus update in
    /// checkLinkBonus.
    /// </summary>
    public int addLv = 0;                        // エレメントが付与した合成段階数.
    public bool isActive = false;
    bool isSelect = false;                       // 選択中.
    public ptState nowStatus = ptState.Unknown;           // 現在のパーツの状態.
	public GameObject	nodeCtrl;                // 受け渡されたノードコントローラー.
	public int			nNodeIndex = 0;           // 受け渡されたインデックス.

    /// <summary>
    /// SetConnectorData replaces this with a freshly parsed list whenever it finds connector data;
    /// otherwise it stays as the empty list that Init_SO_Param sets up.
    /// </summary>
    public ConnectorList connectList;

    PuzzleMenu puzzleMenu;

	/// <summary>
	/// Scale applied to the child visuals while the part is floating or selected; the setting,
	/// settingEc and error states put them back to 1.
	/// </summary>
	float movingScale = 1.3f;

    /// <summary>
    /// The part's 5x5 grid in row-major order, index = row * 5 + column; a nonzero cell means the
    /// part occupies it.
    /// </summary>
    List<int> layout = new List<int>();

    /// <summary>
    /// Written into partsOnBoardInfo.f_combo when PuzzleMenu saves the board.
    /// </summary>
    public float combo =1f;

    /// <summary>
    /// Covers parts that already exist in the scene. Parts built by PuzzleMenu call
    /// setCreatePartsCtrl, which runs the same initialisation earlier.
    /// </summary>
    void Start() {
        Init_SO_Param();
    }

    /// <summary>
    /// Swaps new parameters into an existing object and rebuilds its grid and connectors;
    /// PuzzleMenu's auto-layout reuses one scratch object this way to test each candidate. Clearing
    /// isPartsParam and layout first is required: Init_SO_Param returns early once the flag is set,
    /// and otherwise appends to the list, which would grow the grid past 25 cells.
    /// </summary>
    public void Init_Force_SO_Param(SO_PartsBaseParam so_Parts) {
        so_PartsParam = so_Parts;
        if(so_PartsParam.id == 1755)
        {
            Debug.Log("partsStatusInfo_HP:" +so_PartsParam.i_Hp);
        }


        SetConnectorData(so_PartsParam.i_masterID);
        isPartsParam = false;
        layout.Clear();
        Init_SO_Param();
    }

    /// <summary>
    /// マスターIDからConnector情報をSetする
    /// </summary>
    private bool SetConnectorData(int _masterID)
    {
        // Returns true only when both the parts row and its connector row exist. When the parts
        // row is missing, none of the fields below change.
        bool ret = false;

        int Master_ID = _masterID;
        int Connect_ID = 0;
        MasterDataModel.MstParts data = ModelManager.MasterDataModel.GetParts(Master_ID);

        if (data != null)
        {
            // Copies the master row onto the public fields PuzzleMenu reads, for example
            // limit_group in the placement limits and shape_type in CreateConnectingEffect.
            Connect_ID = data.connector_id;
            this.shape_type = data.shape_type;                 // 形状タイプ
            this.addition_id = data.addition_id;               // アディションID
            this.attribute_limit = data.attribute_limit;       // エレメントが付与可能か.
            this.doll_limit = data.doll_limit;                 // 必要な人形.
            this.doll_id_limit = data.doll_id_limit;           // 獲得できた人形ID.
            this.rarity_limit = data.rarity_limit;             // 必要なレア度.
            this.rarity = data.rarity;                         // 基本レア度.
            this.limit_group = data.limit_group;               // 付与制限グループ.
        

            MasterDataModel.MstConnector connector_data =
                ModelManager.MasterDataModel.GetConnector(Connect_ID);

            if (connector_data != null)
            {
                // The connector column holds a JSON string. LitJson maps it onto ConnectorList by
                // field name, so its top-level object needs a "list" array of ConnectorInfo
                // entries.
                string target_string = connector_data.connector;
                this.connectList = JsonMapper.ToObject<ConnectorList>(target_string);

                ret = true;
            }
        }
        return ret;
    }


    /// <summary>
    /// Parses the five layout rows and the connector data once. It returns early when this is
    /// already done or when so_PartsParam is null; in the null case isPartsParam stays false, so a
    /// later call tries again.
    /// </summary>
    void Init_SO_Param() {
        // 設定済みまでは初期化しない。

        if (isPartsParam) {
            return;
        }

        // Every fresh initialisation clears the connection flag, so ShowConnectingEffect spawns
        // nothing until something sets it again.
        isConnect = false;

        // Partsの検索.
        if (so_PartsParam == null) {
            Debug.Log("SO_Data is null!!");
            return;
        }

        // タイプ設定.
        typeID = so_PartsParam.i_type;

		// 回転設定.
		if (so_PartsParam.i_Rotate == 0) {
			// Rotation stays allowed only when i_Rotate is nonzero.
			isRotate = false;
		} else {
			isRotate = true;
		}

        string layout_list;
        string image;
        int num;

        // Each of layout00..layout04 supplies one grid row from its first five characters, each a
        // single digit; for example "01100" adds 0, 1, 1, 0, 0. A row shorter than five characters
        // makes Substring throw, and a non-digit makes int.Parse throw FormatException, leaving
        // isPartsParam false.
        layout_list = so_PartsParam.layout00;
        for (int i = 0; i < 5; i++) {
            image = layout_list.Substring(i, 1);
            num = int.Parse(image);
            layout.Add(num);
        }

        layout_list = so_PartsParam.layout01;
        for (int i = 0; i < 5; i++) {
            image = layout_list.Substring(i, 1);
            num = int.Parse(image);
            layout.Add(num);
        }

        layout_list = so_PartsParam.layout02;
        for (int i = 0; i < 5; i++) {
            image = layout_list.Substring(i, 1);
            num = int.Parse(image);
            layout.Add(num);
        }

        layout_list = so_PartsParam.layout03;
        for (int i = 0; i < 5; i++) {
            image = layout_list.Substring(i, 1);
            num = int.Parse(image);
            layout.Add(num);
        }

        layout_list = so_PartsParam.layout04;
        for (int i = 0; i < 5; i++) {
            image = layout_list.Substring(i, 1);
            num = int.Parse(image);
            layout.Add(num);
        }

        // Clearing matters only when SetConnectorData finds no connector row, because a successful
        // lookup replaces connectList with a new parsed object.
        if (connectList == null)
        {
            connectList = new ConnectorList();
            connectList.list = new List<ConnectorInfo>();
        }

        connectList.list.Clear();

        SetConnectorData(so_PartsParam.i_masterID);

        // Set only after every step above has run.
        isPartsParam = true;
    }

	/// <summary>
	///   生成したPartsに情報と制御Objectをセット.
	/// </summary>
	public void setCreatePartsCtrl(int nID, GameObject ctrlObj ) {
		// 初期化が間に合わないので、ここで実行する. 
		Init_SO_Param();

		// These tie the part back to its list entry. PuzzleMenu passes its own GameObject and the
		// sort index, or -1 for parts created straight from parameters.
		nodeCtrl		=	ctrlObj;
		nNodeIndex		=	nID;

		// Needs a scene object named "PuzzleMenu" that carries a PuzzleMenu component. If none is
		// found, puzzleMenu keeps its earlier value, and when that is null the checkFixArea call
		// below throws.
		GameObject	work	=	GameObject.Find ("PuzzleMenu");
		if (work != null)
		{
			puzzleMenu	=	work.GetComponent<PuzzleMenu>();
		}

		//状態チェック

		PuzzleMenu.AreaState state;
		// Tests the part at its current local position. Any result other than setOK (setNG or
		// setDust) marks it error and gives it the red tint; CORRECT is an alias of setOK.
		state = puzzleMenu.checkFixArea(transform, true);
		if (state == PuzzleMenu.AreaState.CORRECT) {
			nowStatus = ptState.setting;
		} else {
			nowStatus = ptState.error;
		}
		changePartsStatusDisp ();
	}

    /// <summary>
    /// Rotates the 5x5 grid 90 degrees clockwise: new cell (r, c) takes old cell (4 - c, r), so new
    /// row 0 is old column 0 read bottom to top (indices 20, 15, 10, 5, 0). It needs all 25 cells
    /// present and does not update nRot.
    /// </summary>
    public void setRotate() {
        //回転処理.  
        List<int> draw = new List<int>(25);

        //値を90°入れかえる.
        draw.Add(layout[20]);
        draw.Add(layout[15]);
        draw.Add(layout[10]);
        draw.Add(layout[5]);
        draw.Add(layout[0]);

        draw.Add(layout[21]);
        draw.Add(layout[16]);
        draw.Add(layout[11]);
        draw.Add(layout[6]);
        draw.Add(layout[1]);

        draw.Add(layout[22]);
        draw.Add(layout[17]);
        draw.Add(layout[12]);
        draw.Add(layout[7]);
        draw.Add(layout[2]);

        draw.Add(layout[23]);
        draw.Add(layout[18]);
        draw.Add(layout[13]);
        draw.Add(layout[8]);
        draw.Add(layout[3]);

        draw.Add(layout[24]);
        draw.Add(layout[19]);
        draw.Add(layout[14]);
        draw.Add(layout[9]);
        draw.Add(layout[4]);

        // 移し替え.
        for (int ii = 0; ii < draw.Count; ii++) {
            // Copying back cell by cell keeps the same list instance that getLayout reads.
            layout[ii] = draw[ii];
        }
    }


    /// <summary>
    /// 選択状態Set
    /// </summary>
    /// <param name="bset"></param>
	public void setStatusNowSelect(bool bset) {
		isSelect	=	bset;
	}

    /// <summary>
    /// 選択状態Get
    /// </summary>
    /// <returns></returns>
	public bool getStatusNowSelect() {
		return isSelect;
	}

    /// <summary>
    /// レイアウトサイズ　データを持ってくる　2015/09/14
    /// </summary>
    /// <returns></returns>
	public int getLayoutSize() {
        return layout.Count;
    }

    /// <summary>
    /// データを持ってくる　2015/09/14
    /// </summary>
    /// <returns></returns>
	public int getLayout(int idx) {
        // Throws ArgumentOutOfRangeException for an idx outside 0..24, and for any idx before the
        // grid is parsed.
        return layout[idx];
    }

    /// <summary>
    /// ステータスのセット.
    /// </summary>
    /// <param name="st"></param>
    public bool setPartsStatus(ptState st) {
		// Returns true only when the status actually changed. It does not refresh the visuals, so
		// callers follow it with changePartsStatusDisp.
		bool bret = false;

		// ステータスが違う場合、変更する.
		if (nowStatus != st) {
			nowStatus = st;
			bret		=	true;
		}
		return bret;
    }

	public void setPartsIdx(int idx) {
		setMBID = idx;
	}

    /// <summary>
    /// ステータスの返却.
    /// </summary>
    /// <returns></returns>
    public ptState getPartsStatus() {
        return nowStatus;
    }

    /// <summary>
    /// ステータスによる画像,エフェクトの切り分け.
    /// </summary>
    public void changePartsStatusDisp() {
        //ステータスに応じて表示.
        Color pColor;
        Transform floatingTr;
        Transform partsTr;
        Transform partsRare;
        Transform selectingTf;
        uTweenColor selectingTween;

        // 選択項目があるならカラー切り替え
        if(puzzleMenu != null)
        {
            // Only a part in the setting state becomes the assembly checker's current part; every
            // other state clears it, settingEc included.
            if(nowStatus != ptState.setting)
            {
                puzzleMenu.GetPartsAssembly().SetCurrentParts(null);
            }else
            {
                puzzleMenu.GetPartsAssembly().SetCurrentParts(this);
            }
        }

        // Each case switches the child visuals for its state: floating and selected enlarge them
        // by movingScale, while setting, settingEc and error reset their scale to 1. Children are
        // found by name, so a prefab missing "floating", "parts", "partsRare" or "selecting"
        // throws here.
        switch (nowStatus) {
            case ptState.floating:
                floatingTr	=	transform.Find("floating");
				floatingTr.gameObject.SetActive(true);

				partsTr		=	transform.Find("parts");
				partsTr.gameObject.SetActive(true);
				partsTr.localScale	=	new Vector3(movingScale,movingScale,movingScale);

				partsRare	= transform.Find("partsRare");
				partsRare.gameObject.SetActive(true);
				partsRare.localScale	=	new Vector3(movingScale,movingScale,movingScale);

                selectingTf	=	transform.Find("selecting");
				selectingTf.gameObject.SetActive(true);
				selectingTf.localScale	=	new Vector3(movingScale,movingScale,movingScale);

                pColor					=	new Color(1f, 1f, 1f, 0.5f);
				selectingTween			=	selectingTf.gameObject.GetComponent<uTweenColor>();
				selectingTween.from	=	pColor;
				selectingTween.to		=	pColor;
				selectingTween.enabled =	true;

				break;
            case ptState.setting:
                floatingTr = transform.Find("floating");
				floatingTr.gameObject.SetActive(false);

				selectingTf = transform.Find("selecting");
				selectingTf.localScale	=	new Vector3(1f,1f,1f);

				partsTr = transform.Find("parts");
				partsTr.localScale	=	new Vector3(1f,1f,1f);

				partsRare	=	 transform.Find("partsRare");
				partsRare.localScale	=	new Vector3(1f,1f,1f);


				selectingTween = partsTr.gameObject.GetComponent<uTweenColor>();
				selectingTween.enabled =	true;
				pColor	=	new Color(0.25f, 0.25f, 0.25f, 1);
				selectingTween.from	=	pColor;
				selectingTween.to		=	pColor;


                partsTr.gameObject.SetActive(true);
                break;
            case ptState.settingEc:		// 発電施設.
                floatingTr = transform.Find("floating");
				floatingTr.gameObject.SetActive(false);

				selectingTf = transform.Find("selecting");
				selectingTf.localScale	=	new Vector3(1f,1f,1f);

				partsTr = transform.Find("parts");
				partsTr.localScale	=	new Vector3(1f,1f,1f);

				partsRare =	transform.Find("partsRare");
				partsRare.localScale	=	new Vector3(1f,1f,1f);



                pColor	=	new Color(1f, 1f, 1f, 1f);
				selectingTween = partsTr.gameObject.GetComponent<uTweenColor>();
				selectingTween.from	=	pColor;
				selectingTween.to		=	pColor;
				selectingTween.enabled =	true;

                partsTr.gameObject.SetActive(true);
                break;
            // The error case sets only the red start colour on the "parts" tween. The method
            // returns right after the switch, so the selection block below never repaints it.
            case ptState.error:
                floatingTr = transform.Find("floating");
				floatingTr.gameObject.SetActive(true);

				selectingTf = transform.Find("selecting");
				selectingTf.localScale	=	new Vector3(1f,1f,1f);
				partsTr = transform.Find("parts");
				partsTr.localScale	=	new Vector3(1f,1f,1f);
				partsTr.gameObject.SetActive(true);

				partsRare =	transform.Find("partsRare");
				partsRare.localScale	=	new Vector3(1f,1f,1f);
				partsRare.gameObject.SetActive(true);


				pColor					=	new Color(1f, 0f, 0f, 1f);
				selectingTween			=	partsTr.gameObject.GetComponent<uTweenColor>();
				selectingTween.from	=	pColor;
				
				break;
            case ptState.dust:
                floatingTr = transform.Find("floating");
				floatingTr.gameObject.SetActive(true);

				partsTr = transform.Find("parts");
				partsTr.gameObject.SetActive(true);

				partsRare =	transform.Find("partsRare");
				partsRare.gameObject.SetActive(true);

                pColor					=	new Color(0f, 0f, 0f, 1f);
				selectingTween			=	partsTr.gameObject.GetComponent<uTweenColor>();
				selectingTween.from	=	pColor;
				
				break;
            case ptState.selected:
                floatingTr = transform.Find("floating");
				floatingTr.gameObject.SetActive(true);
				floatingTr.localScale	=	new Vector3(movingScale,movingScale,movingScale);

				selectingTf = transform.Find("selecting");
				selectingTf.gameObject.SetActive(true);
				selectingTf.localScale	=	new Vector3(movingScale,movingScale,movingScale);

				partsTr = transform.Find("parts");
				partsTr.gameObject.SetActive(true);
				partsTr.localScale	=	new Vector3(movingScale,movingScale,movingScale);

				partsRare	=	transform.Find("partsRare");
				partsRare.gameObject.SetActive(true);
				partsRare.localScale	=	new Vector3(movingScale,movingScale,movingScale);

				pColor					=	new Color(1f, 1f, 1f, 1f);
				selectingTween			=	partsTr.gameObject.GetComponent<uTweenColor>();
                selectingTween.from	=	pColor;
				selectingTween.to		=	new Color(0.5f, 0.5f, 0.5f, 1);
				selectingTween.enabled =	true;
				break;
            // かりおきの場合はエフェクトを出す
            case ptState.karioki:
				floatingTr = transform.Find("floating");
				floatingTr.gameObject.SetActive(true);

				partsTr = transform.Find("parts");
				partsTr.gameObject.SetActive(true);

				partsRare =	transform.Find("partsRare");
				partsRare.gameObject.SetActive(true);

                // Yellow, tweening from full to half alpha, marks a temporarily placed part.
                pColor					=	new Color(1f, 1f, 0.1f, 1f);
				selectingTween			=	partsTr.gameObject.GetComponent<uTweenColor>();
                selectingTween.from	=	pColor;					//	from color の色
				pColor					=	new Color(1f, 1f, 0.1f, 0.5f);
				selectingTween.to		=	pColor;					//	to Color の色
				selectingTween.enabled =	true;

                break;
            default:
                break;
        }

        //--------------------------------------------

        // エラーの場合、以降の処理はしない.
        if (nowStatus == ptState.error) {
            return;
        }

        // For every status except error, this block sets the "parts" and "selecting" tweens again,
        // and both branches hide the "electric" combo display.
        if (isSelect)
		{
			partsTr	=	transform.Find("parts");
			selectingTween	=	partsTr.gameObject.GetComponent<uTweenColor>();
			selectingTween.from	=	new Color(1f, 1f, 1f, 1f);
			selectingTween.to		=	Color.white;
			selectingTween.enabled =	true;
			partsTr.gameObject.SetActive(true);

			selectingTf	=	transform.Find("selecting");
			selectingTween	=	selectingTf.gameObject.GetComponent<uTweenColor>();
			selectingTween.from	=	new Color(1f, 1f, 1f, 1f);
			selectingTween.to		=	new Color(0.75f, 0.75f, 0.75f, 0.5f);
			selectingTween.enabled =	true;
			selectingTf.gameObject.SetActive(true);
	    	
			// 倍率表示を消す.
			Transform combo;
			combo	=	transform.Find("electric");
			combo.gameObject.SetActive(false);

		} else {
			partsTr	=	transform.Find("parts");

			selectingTween					=	partsTr.gameObject.GetComponent<uTweenColor>();
			selectingTween.from	=	new Color(1f, 1f, 1f, 1f);
			selectingTween.to		=	new Color(1f, 1f, 1f, 1f);
			selectingTween.enabled =	true;
			partsTr.gameObject.SetActive(true);
            
            selectingTf						=	transform.Find("selecting");
			// An unselected part hides its selection frame, but the frame's tween is still reset
			// to plain white.
			selectingTf.gameObject.SetActive(false);

			selectingTween					=	selectingTf.gameObject.GetComponent<uTweenColor>();
			selectingTween.from	=	new Color(1f, 1f, 1f, 1f);
			selectingTween.to		=	new Color(1f, 1f, 1f, 1f);
			selectingTween.enabled =	true;

			// 倍率表示を消す.
			Transform combo;
			combo					=	transform.Find("electric");
			combo.gameObject.SetActive(false);
		}
	}

    /// <summary>
    /// Parts状態自信で、Partsステータス返却.
    /// </summary>
    /// <returns></returns>
	public SO_PartsBaseParam getSOPartsParam() {
		// Returns null until Init_SO_Param has finished, even when so_PartsParam is already
		// assigned.
		if (isPartsParam) {
			return so_PartsParam;
		} else {
			return null;
		}
	}
    /// <summary>
    /// コンボエフェクトを表示する
    /// </summary>
    /// <param name="cmbID"></param>
	public void startInvokeComboEffect(int cmbID) {

		// Shows the "electric" child and ping-pongs its colour with a 0.15 s tween; the Invoke
		// below stops it after 0.5 s through endInvokeComboEffect.
		GameObject comboObj	=	transform.Find("electric").gameObject;
		comboObj.SetActive(true);
		Transform combo					=	transform.Find("electric");
		uTweenColor aniObj	=	combo.GetComponent<uTweenColor>();
		aniObj.enabled		=	true;
		aniObj.Reset();
		aniObj.loopStyle	=	LoopStyle.PingPong;
		aniObj.from			=	new Color(1f, 1f, 1f, 1f);
		aniObj.to			=	new Color(1f, 1f, 0.5f, 0.5f);
		aniObj.duration		=	0.15f;
		aniObj.Play(PlayDirection.Forward);

        Invoke("endInvokeComboEffect", 0.5f);
	}
    /// <summary>
    /// コンボエフェクトを終了する
    /// </summary>
    public void endInvokeComboEffect() {
		// Hides "electric" and disables its tween, undoing startInvokeComboEffect.
		GameObject comboObj = transform.Find("electric").gameObject;
        comboObj.SetActive(false);

		Transform combo					=	transform.Find("electric");
		uTweenColor aniObj	=	combo.GetComponent<uTweenColor>();
        aniObj.enabled = false;
    }

	/// <summary>
	///	 つながっているパーツのグループ番号を返却する.
	///
	///		GroupNo:	グループ番号.
	/// </summary>
	private	int	GroupNo	=	-1;

	public	int GetGroupNo()
	{
		return	GroupNo;
	}

	/// <summary>
	/// Sets the group no.
	/// </summary>
	/// <param name="group_no">Group no.</param>
	public void  SetGroupNo(int group_no = 0,int index = 0)
	{
		GroupNo	=	group_no;
	}

	/// <summary>
	/// Shows the connecting effect.
	/// </summary>
	public void	ShowConnectingEffect()
	{
		// The old effect children are destroyed first, so repeated calls do not stack effects. The
		// spawn is delayed by GroupNo * 1.3 seconds, so group 0 appears at once and group 2 after
		// 2.6 s.
		DeleteConnectingEffect();
		if(isConnect)
		{
			Invoke("CreateConnectingEffect",GroupNo*1.3f);
		}
	}

	/// <summary>
	/// Check whether this instance is connecting. 
	/// </summary>
	public void CheckConnectingEffect()
	{
		// The effect is cleared only when isConnect is false; a connected part keeps it.
		if(isConnect == false)
		{
			isConnecting = false;
			DeleteConnectingEffect();	
		}
	}

	/// <summary>
	/// Deletes the connecting effect.
	/// </summary>
	private void DeleteConnectingEffect()
	{
		// Needs Connecting to be assigned. Destroy takes effect at the end of the frame, so the
		// children still count until then.
		foreach(Transform child in Connecting.transform)
		{
			Destroy(child.gameObject);
		}
	}

	/// <summary>
	/// Creates the connecting effect.
	/// </summary>
	private void CreateConnectingEffect()
	{
		//リセットボタンかどうか
		IsReset = false;

		// shape_type from master data picks the prefab and its offset: 1 centred, 2 up 32, 3 right
		// 32, 4 left 32 and up 32, each at scale 0.62. Other values spawn nothing, but the
		// connector effects are still reset.
		switch(shape_type)
		{
			case 1:

				//接続エフェクト複製
				ConnectEffect = Instantiate(ConnectingEffectS);
				ConnectEffect.transform.SetParent(Connecting,true);
				ConnectEffect.transform.localScale = new Vector3(0.62f,0.62f,0.62f);
				ConnectEffect.transform.localPosition = new Vector3(0.0f,0.0f,0);

				//種類別に画像を変更
				ConnectEffect.GetComponent<PartsConnectEffectResource>().ChangeSprite(this.so_PartsParam);

				break;
			case 2:

				//接続エフェクト複製
				ConnectEffect = Instantiate(ConnectingEffectM1);
				ConnectEffect.transform.SetParent(Connecting,true);
				ConnectEffect.transform.localScale = new Vector3(0.62f,0.62f,0.62f);
				ConnectEffect.transform.localPosition = new Vector3(0.0f,32.0f,0);

				//種類別に画像を変更
				ConnectEffect.GetComponent<PartsConnectEffectResource>().ChangeSprite(this.so_PartsParam);

				break;
			case 3:

				//接続エフェクト複製
				ConnectEffect = Instantiate(ConnectingEffectM2);
				ConnectEffect.transform.SetParent(Connecting,true);
				ConnectEffect.transform.localScale = new Vector3(0.62f,0.62f,0.62f);
				ConnectEffect.transform.localPosition = new Vector3(32.0f,0.0f,0);

				//種類別に画像を変更
				ConnectEffect.GetComponent<PartsConnectEffectResource>().ChangeSprite(this.so_PartsParam);

				break;
			case 4:

				//接続エフェクト複製
				ConnectEffect = Instantiate(ConnectingEffectL);
				ConnectEffect.transform.SetParent(Connecting,true);
				ConnectEffect.transform.localScale = new Vector3(0.62f,0.62f,0.62f);
				ConnectEffect.transform.localPosition = new Vector3(-32.0f,32.0f,0);

				//種類別に画像を変更
				ConnectEffect.GetComponent<PartsConnectEffectResource>().ChangeSprite(this.so_PartsParam);

				break;
			default:
				break;
		}
		ResetConnectorEffect();
	}

	/// <summary>
	/// Resets the connector effect.
	/// </summary>
	private void ResetConnectorEffect()
	{
		// Restarts the connector marker animations under ConnectGameObj. Every group except
		// "ImageRare" must hold sprites that carry a uTweenColor on themselves and on their first
		// child. Active sprites also need an Animator, which is disabled and re-enabled to restart
		// it.
		if(ConnectGameObj != null)
		{
			foreach(Transform cGroup in ConnectGameObj.transform)
			{
				if(cGroup.name != "ImageRare")
				{
					foreach(Transform cSprite in cGroup)
					{
						if(cSprite.gameObject.activeSelf == true)
						{
							cSprite.gameObject.GetComponent<uTweenColor>().ResetTimeBeforePlay();
							cSprite.GetChild(0).gameObject.GetComponent<uTweenColor>().ResetTimeBeforePlay();
							cSprite.gameObject.GetComponent<Animator>().enabled = false;
							cSprite.gameObject.GetComponent<Animator>().enabled = true;
						}else
						{
							cSprite.gameObject.GetComponent<uTweenColor>().ResetTimeBeforePlay();
							cSprite.GetChild(0).gameObject.GetComponent<uTweenColor>().ResetTimeBeforePlay();
						}
					}
				}
			}
		}
	}

    /// <summary>
    /// 接続データ
    /// </summary>
	public class ConnectorList {
		/// <summary>
		/// Filled by LitJson from the master connector string. Each ConnectorInfo's x and y pick
		/// the marker placement in PuzzleMenu.setconnectPartsImage.
		/// </summary>
		public List<ConnectorInfo> list;
	}

	public class PartsConnectorIdList {
		public List<int> id;
	}

	public bool				isRotate		=	true;

	/// <summary>
	/// Used as the combo factor for this part in PuzzleMenu.checkLinkBonus; it starts at 1.
	/// </summary>
	[HideInInspector]
	public float			linkRate		=	1f;

	//接続完了時に特殊な演出
	public bool 			isConnect;					// 接続成功フラグ

	//ディレクター検出パーツかどうか
	[HideInInspector]
	public bool				isConnecting;

	/// <summary>
	/// PuzzleMenu.setconnectPartsImage sets this to the "partsRare" child, where the connector
	/// markers are created.
	/// </summary>
	public GameObject		ConnectGameObj;				//エフェクト生成先

	//再生中のConnect エフェクト
	GameObject				ConnectEffect;

	[SerializeField]
	public GameObject		ConnectingEffectS;
	[SerializeField]
	public GameObject		ConnectingEffectM1;
	[SerializeField]
	public GameObject		ConnectingEffectM2;
	[SerializeField]
	public GameObject		ConnectingEffectL;
	[SerializeField]
	public Transform		Connecting;
	Animator 				_Animator;
	bool					IsReset;

	[HideInInspector]
	public  int				addition_id;			// パーツエレメントのＩＤ.
	[HideInInspector]
	public	int				shape_type;				// 形状のＩＤ.
	[HideInInspector] 
	public int 				attribute_limit;		// エレメントが付与可能か.
	[HideInInspector]
    public int 				doll_limit;				// 必要な人形.
	[HideInInspector]
	public int 				doll_id_limit;			// 獲得できた人形ID.
	[HideInInspector]
	public int 				rarity_limit;			// 必要なレア度.
	[HideInInspector]
	public int 				rarity;					// 基本レア度.
	[HideInInspector]
	public int 				limit_group;			// 付与制限グループ.
}
