/*
 * Drives the doll power-up screen: it loads the selected doll and its board data, lets the player
 * spend pooled enhancement points on speed, shot, attack and defence one step at a time, and then
 * either commits the allocation to the server or plays the same result sequence without
 * committing. Awake fetches the doll, and Start fills the header and starts the InitialData
 * coroutine. That coroutine computes two offset tables, calls InitialParam and only then sets
 * isInitial, the flag the plus, minus and long-press paths check before changing anything. Those
 * paths share the now_param, up_param, baseExBonus and nextExBonus dictionaries keyed SP, SH, AT
 * and DF, and redraw the yellow graph mesh and labels after every change.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// ドールの強化ポイントを割り振る
/// </summary>
public class DollPowerupMenu : UIBase {

	/// <summary>
	/// ドールパラメーター最大数.
	/// </summary>
	private const float DollParamMax = 5000.0f;

	/// <summary>
	/// The exMaxParam.
	/// </summary>
	private const int exMaxParam = 999999;

	/// <summary>確認ダイアログ用</summary>
	[SerializeField, Tooltip("確認ダイアログ用")]
	private GameObject m_Dialog = null;

	/// <summary>強化完了</summary>
	[SerializeField, Tooltip("強化完了")]
	private GameObject m_Complete = null;

	/// <summary>
	/// The panel_mask image.
	/// </summary>
	[SerializeField]
	private GameObject panel_maskImage = null;


	/// <summary>
	/// Hidden during InitialData when GlobalUtility.isDollPowerupDisp returns false; otherwise left
	/// as placed in the scene.
	/// </summary>
	[Header("2D画像")]
	/// <summary>
	/// The _ image2 d.
	/// </summary>
	public Image _Image2D;

	/// <summary>
	/// The now doll.
	/// </summary>
	private SO_DollBoardParams nowDoll = null;

	/// <summary>
	/// The now tap param.
	/// </summary>
	private string nowTapParam;
		
	/// <summary>
	/// ベースに登録されているドールの攻撃力
	/// </summary>
	private int ex_melee;

	/// <summary>
	/// ドールのシュート
	/// </summary>
	private int ex_shot;

	/// <summary>
	/// ドールのスピード
	/// </summary>
	private int ex_speed;

	/// <summary>
	/// ドールのディフェンス.
	/// </summary>
	private int ex_defence;

	/// <summary>
	/// 初期化完了フラグ
	/// </summary>
	private bool isInitial;
	
	/// <summary>
	/// Goto home.
	/// </summary>
	private bool gotoHome;

	/// <summary>
	/// The info dialog.
	/// </summary>
	private GeneralDialog infoDialog;

	/// <summary>
	/// The LP x number count.
	/// </summary>
	private int LP_xNumCount;

	/// <summary>
	/// The is long tap now.
	/// </summary>
	private bool isLongTapNow;

	/// <summary>
	/// ドール強化後のパラメーター.
	/// </summary>
	private Dictionary<string, int> baseExBonus = new Dictionary<string, int>();

	/// <summary>
	/// ドール強化後のNextパラメーター.
	/// </summary>
	private Dictionary<string, int> nextExBonus = new Dictionary<string, int>();

	/// <summary>
	/// sub doll parametor dictionary.
	/// </summary>
	private Dictionary<string, int> subDollParams = new Dictionary<string, int>();

	/// <summary>
	/// sub base doll parametor dictionary.
	/// </summary>
	private Dictionary<string, int> subBaseDollParams = new Dictionary<string, int>();

	/// <summary>
	/// cGren.
	/// </summary>
	private Color cGren = new Color(60, 180, 60, 255);

	/// <summary>
	/// cOran.
	/// </summary>
	private Color cOran = new Color(255, 180, 0, 255);

	/// <summary>
	/// ドールのパラメーター.
	/// </summary>
	private Dictionary<string, int> now_param = new Dictionary<string, int>();

	/// <summary>
	/// ドールmaxパラメーター.
	/// </summary>
	private Dictionary<string, int> max_param = new Dictionary<string, int>();

	/// <summary>
	/// up_param.
	/// </summary>
	private Dictionary<string, int> up_param = new Dictionary<string, int>();

	/// <summary>
	/// The voice list.
	/// </summary>
	private string[] voiceList = {"006"};

	/// <summary>
	/// Longs the tap_x max.
	/// </summary>
	private int LongTap_xMax = 10;

	/// <summary>
	/// The LongTap_x num.
	/// </summary>
	private int LongTap_xNum = 2;


	/// <summary>
	/// Runs before Start, so nowDoll is already set when Start reads its name, rarity and prefab
	/// name.
	/// </summary>
	protected override void Awake ()
	{
		//
		m_Complete.GetComponent<Button> ().onClick.AddListener (delegate() {
			//
			SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("DollList", SceneChangeManager.LoadingType.Image);
		});
		// The completion panel stays hidden until execPowerup or fakePowerup shows it after the
		// confirmation dialog.
		m_Complete.SetActive (false);
		
		//
		UIManager.Instance.commonHeader.SetBackScene("DollList");
		UIManager.Instance.commonHeader.SetSceneTitle("ドール強化");
		UIManager.Instance.commonHeader.SetActiveBackButton(false);
		UIManager.Instance.commonHeader.SetActiveHomeButton(false);

		//
		Transform trans_clear = m_Complete.transform.FindChild("complete_plate");
		// Any running tween is stopped and the plate is shrunk to zero, so the later ScaleTo to 1
		// grows it from nothing.
		iTween.Stop (trans_clear.gameObject);
		trans_clear.localScale = Vector3.zero;
		
		//
		GlobalGameData.ConvertDollData ();
		// ConvertDollData runs first so that the doll returned here reflects the current global
		// data.
		nowDoll = GlobalGameData.getNowSelectDoll ();
	}
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	protected override void Start ()
	{
		//Doll Name + Rare
		transform.Find ("Graph_Mask/PowerupGraph/DollName/Text_DollName").GetComponent<Text> ().text = nowDoll.s_dollName;
		transform.Find("Graph_Mask/PowerupGraph/DollName/Stars").GetComponent<StarParamCtrl> ().setStarRare(nowDoll.i_Rarelity);
		// i_Type is one-based, so it is shifted down by one and clamped into the logo list; for
		// example i_Type 0 gives index 0, and a value past the end gives the last logo.
		int dollNum = Mathf.Clamp (nowDoll.i_Type - 1, 0, GetComponent<DollIconImageList> ().m_LogoImage.Count - 1);
		transform.Find("Graph_Mask/PowerupGraph/DollName/iconImage").GetComponent<Image> ().sprite = GetComponent<DollIconImageList> ().m_LogoImage [dollNum];

		//ボイスキャッシュ登録
		string nowFolder = GlobalGameData.getNowSelectDoll().s_prefabName.Substring (0, 6);
		// The cache key is the first six characters of the prefab name, so the name must be at
		// least six characters long or Substring throws.
		string tmpKey = nowFolder;
		DollVoiceCtrl.Instance.AddVoiceCacheKey(tmpKey, voiceList);

		//
		StartCoroutine(InitialData());
	}
	
	/// <summary>
	/// Initials the data.
	/// </summary>
	/// <returns>The data.</returns>
	private IEnumerator InitialData()
	{
		//ドール音声読み込み
		yield return StartCoroutine(DollVoiceCtrl.Instance.AddVoiceCache());
		// AddVoiceCache has already finished here; this only waits one more frame when the voice
		// controller reports it is initialized, and does not loop.
		if(DollVoiceCtrl.Instance.isInitialized()){
			yield return null;	
		}
		
		//ボード情報取得
		yield return StartCoroutine(GetComponent<pzBoardInfo>().getBoardInfo());
		// As above, getBoardInfo has completed, and one extra frame is waited only when the board
		// info reports it is initialized.
		if(GetComponent<pzBoardInfo>().isBoardInfoInitialized()){
			yield return null;	
		}

		if (!GlobalUtility.isDollPowerupDisp ()) {
			_Image2D.gameObject.SetActive (false);
		}

		// subDollParams holds how far the doll's current stats sit above the board's origin
		// values; it must be filled before the next block overwrites nowDoll's stats, or every
		// entry would be zero. SetUserDataModelPowerup adds these offsets back.
		subDollParams.Add ("SP", nowDoll.speed - GetComponent<pzBoardInfo>().OriginParam.doll_speed);
		subDollParams.Add ("SH", nowDoll.shot - GetComponent<pzBoardInfo>().OriginParam.doll_shot);
		subDollParams.Add ("AT", nowDoll.melee - GetComponent<pzBoardInfo>().OriginParam.doll_melee);
		subDollParams.Add ("DF", nowDoll.defence - GetComponent<pzBoardInfo>().OriginParam.doll_defence);

		//
		nowDoll.i_Hp = GetComponent<pzBoardInfo> ().OriginParam.doll_hp;
		// From here nowDoll carries the origin values, so InitialParam starts the graph and labels
		// from the board data rather than from the doll's previous stats.
		nowDoll.ability = GetComponent<pzBoardInfo> ().OriginParam.doll_ability;
		nowDoll.melee = GetComponent<pzBoardInfo> ().OriginParam.doll_melee;
		nowDoll.defence = GetComponent<pzBoardInfo> ().OriginParam.doll_defence;
		nowDoll.shot = GetComponent<pzBoardInfo> ().OriginParam.doll_shot;
		nowDoll.speed = GetComponent<pzBoardInfo> ().OriginParam.doll_speed;

		// subBaseDollParams is origin minus base per stat; every cost lookup subtracts it from
		// now_param, so costs follow the distance from the base doll. For example an origin speed
		// of 120 over a base of 100 looks up cost at now minus 20.
		subBaseDollParams.Add ("SP", GetComponent<pzBoardInfo>().OriginParam.doll_speed - GetComponent<pzBoardInfo>().OriginParam.base_doll_speed);
		subBaseDollParams.Add ("SH", GetComponent<pzBoardInfo>().OriginParam.doll_shot - GetComponent<pzBoardInfo>().OriginParam.base_doll_shot);
		subBaseDollParams.Add ("AT", GetComponent<pzBoardInfo>().OriginParam.doll_melee - GetComponent<pzBoardInfo>().OriginParam.base_doll_melee);
		subBaseDollParams.Add ("DF", GetComponent<pzBoardInfo>().OriginParam.doll_defence - GetComponent<pzBoardInfo>().OriginParam.base_doll_defence);

		//データの初期化
		InitialParam ();
		
		//
		isInitial = true;
		
		//ホームに戻るフラグ
		gotoHome = false;
		
		//
		SingletonMonoBehaviour<SceneChangeManager>.Instance.EndNowLoading (SceneChangeManager.LoadingType.Default);
	}
	
	/// <summary>
	/// Raises the onclick button_ reset event.
	/// </summary>
	public void OnclickButton_Reset(){

		//データの初期化
		InitialParam ();	
	}
	
	/// <summary>
	/// Updates the string param.
	/// </summary>
	/// <param name="paramType">Param type.</param>
	/// <param name="strType">String type.</param>
	/// <param name="nowParam">Now parameter.</param>
	/// <param name="maxParam">Max parameter.</param>
	private void updateStringParam(int paramType, string strType, int nowParam, int maxParam){
		
		//
		Transform labelTrans;

		//残りの強化ポイント
		int viewBaseParam = baseExBonus[strType] > exMaxParam ? exMaxParam : baseExBonus[strType];
		
		// The remaining pool is capped at 999999 for display only; baseExBonus itself keeps the
		// real value.
		labelTrans= transform.Find("ParamInput/Param_" + strType + "/Text_rest");
		labelTrans.GetComponent<Text>().text = viewBaseParam.ToString();
		
		//次に必要なポイント
		labelTrans= transform.Find("ParamInput/Param_" + strType + "/Text_next");
		// D2 pads to at least two digits, so a cost of 5 shows as 05.
		labelTrans.GetComponent<Text>().text = string.Format("{0:D2}",nextExBonus[strType]);
		
		//現在地
		labelTrans = transform.Find("Graph_Mask/PowerupGraph/pup_" + strType + "/Text_Now_" + strType);
		// D4 pads to four digits, so 123 shows as 0123 and the max label becomes /0500 for 500.
		labelTrans.GetComponent<Text>().text = string.Format("{0:D4}",nowParam);

		//最大
		labelTrans = transform.Find("Graph_Mask/PowerupGraph/pup_" + strType + "/Text_Max_" + strType);
		labelTrans.GetComponent<Text>().text = "/" + string.Format("{0:D4}",maxParam);
	}
	
	/// <summary>
	/// Resets the ex bonus.
	/// </summary>
	private void resetExBonus(){
		
		//登録ボタンの無効化をする
		transform.Find ("Common_Panel01/Button_powerup").GetComponent<Button> ().interactable = false;
		// Powerup and reset stay disabled until OnclickButton_param actually raises a stat.
		transform.Find ("Common_Panel01/Button_reset").GetComponent<Button> ().interactable = false;
		
		//
		//ドールのノーマルパラメーターの初期化
		baseExBonus["SP"] = ex_speed;
		// Each stat's pool restarts from the player's totals loaded in InitialParam, so any points
		// spent on screen are returned.
		baseExBonus["SH"] = ex_shot;
		baseExBonus["AT"] = ex_melee;
		baseExBonus["DF"] = ex_defence;
		
		//
		up_param ["AT"] = 0;
		// Clearing up_param makes isChangePowerupMenu false and makes the minus handlers return
		// early until a stat is raised again.
		up_param ["SP"] = 0;
		up_param ["SH"] = 0;
		up_param ["DF"] = 0;
	}
	
	/// <summary>
	/// Raises the onclick button_ powerup event.
	/// </summary>
	public void OnclickButton_Powerup(){

		//
		SetPowerupYesNo ();
	}



	/// <summary>
	/// Sets the powerup yes no.
	/// </summary>
	public void SetPowerupYesNo(){

		//
		infoDialog = m_Dialog.GetComponent<GeneralDialog>();
		
		//
		UnityEngine.Events.UnityAction Ayes = () => {
			
			//パワーアップ
			if(GlobalUtility.isPowerupConnect()){
				
				//
				Transform objTrans = transform.Find ("Graph_Mask/PowerupGraph/Meshes/MeshGraph_Spr_yellow");
				// When the connection check passes, the yellow mesh effect plays and execPowerup
				// runs as its completion callback, which is the only path that sends the
				// allocation to the server.
				objTrans.GetComponent<MeshTriangleController>().effectStartMesh(execPowerup);

			}
			//フェイクパワーアップ
			else{

				//
				Transform objTrans = transform.Find ("Graph_Mask/PowerupGraph/Meshes/MeshGraph_Spr_yellow");
				// Otherwise fakePowerup plays the same voice, plate and scene change without
				// calling the API or updating any stored data.
				objTrans.GetComponent<MeshTriangleController>().effectStartMesh(fakePowerup);
			}

			// Maskを有効にします
			panel_maskImage.SetActive(true);	
			
			//
			infoDialog.Close ();
		};
		
		//
		UnityEngine.Events.UnityAction Ano = () => {
			
			//
			infoDialog.Close ();
		};
		
		//Generalダイアログ
		infoDialog.HideCloseButton ();
		// The close button is hidden so the dialog can only be left through Yes or No.
		infoDialog.ShowYesNoButton ();
		// Yes starts the effect, turns on the input mask and closes the dialog; No only closes it.
		infoDialog.Set ("ドール強化", "ドール強化を開始します。よろしいですか？", TextAnchor.MiddleCenter, string.Empty, string.Empty, Ayes, Ano);
		infoDialog.Open ();
	}
	
	/// <summary>
	/// Execs the powerup.
	/// </summary>
	private void execPowerup(){
		
		//
		Dictionary<string, int> tmpParams = new Dictionary<string, int>();
		// The four allocated amounts are copied into a new dictionary, which is what SetDollBonus
		// receives, rather than up_param itself.
		tmpParams["AT"] = up_param["AT"];
		tmpParams["SP"] = up_param["SP"];
		tmpParams["SH"] = up_param["SH"];
		tmpParams["DF"] = up_param["DF"];
		
		// Everything in this callback runs only after SetDollBonus invokes it; the local copy is
		// refreshed and patched before the voice and animation start.
		ModelManager.SetCoroutine (APIManager.Instance.SetDollBonus(nowDoll.i_id, tmpParams, () => {
			
			//API再読込
			GlobalGameData.ConvertDollData ();
			nowDoll = GlobalGameData.getNowSelectDoll ();
			
			//局所DataModelのON
			SetUserDataModelPowerup();
			
			//ボイス
			DollVoiceCtrl.Instance.DoVoice(voiceList[0]);
			
			//
			m_Complete.SetActive (true);
			GameObject objs_credits = m_Complete.transform.FindChild ("complete_plate").gameObject;
			// The plate grows to full size over 0.5 seconds.
			iTween.ScaleTo (objs_credits, iTween.Hash ("x", 1, "y", 1, "z", 1, "time", 0.5f));
			// After a 1.5 second delay it collapses vertically over 0.2 seconds, finishing at 1.7
			// seconds, before the scene change is scheduled at 2.5 seconds.
			iTween.ScaleTo (objs_credits, iTween.Hash ("x", 1, "y", 0, "z", 1, "time", 0.2f, "delay", 1.5f));
			
			//
			Invoke ("EndPowerupChangeScene", 2.5f);
		}));
	}
	
	/// <summary>
	/// Fakes the powerup.
	/// </summary>
	private void fakePowerup(){
		
		//ボイス
		DollVoiceCtrl.Instance.DoVoice(voiceList[0]);
		
		//
		m_Complete.SetActive (true);
		// Same timing as execPowerup: grow over 0.5 seconds, collapse from 1.5 to 1.7 seconds,
		// scene change requested at 2.5 seconds.
		GameObject objs_credits = m_Complete.transform.FindChild ("complete_plate").gameObject;
		iTween.ScaleTo (objs_credits, iTween.Hash ("x", 1, "y", 1, "z", 1, "time", 0.5f));
		iTween.ScaleTo (objs_credits, iTween.Hash ("x", 1, "y", 0, "z", 1, "time", 0.2f, "delay", 1.5f));
		
		//
		Invoke ("EndPowerupChangeScene", 2.5f);
	}
	
	/// <summary>
	/// Ends the powerup change scene.
	/// </summary>
	private void EndPowerupChangeScene(){

		// 音声合成が終わるのを待つ
		StartCoroutine(doVoiceCheck(gotoChangeScene));
	}

	/// <summary>
	/// Dos the voice check.
	/// </summary>
	/// <returns>The voice check.</returns>
	/// <param name="callback">Callback.</param>
	public  IEnumerator doVoiceCheck(System.Action callback){
		
		//ボイス中のチェック
		while(DollVoiceCtrl.Instance.IsVoice()){
			// Polls once per frame, so the scene change waits for the power-up voice to finish
			// however long it runs past 2.5 seconds.
			yield return null;
		}
		
		//コールバック
		if(callback != null){
			// A null callback is allowed and simply ends the wait.
			callback();
		}
		yield break;
	}

	/// <summary>
	/// Gotoes the change scene.
	/// </summary>
	private void gotoChangeScene(){
		
		//ホームに戻る場合
		if(gotoHome){
			// gotoHome selects RootMenu; otherwise the player returns to DollList.
			SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("RootMenu", SceneChangeManager.LoadingType.Image);
			
		}else{
			SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("DollList", SceneChangeManager.LoadingType.Image);
		}
	}

	/// <summary>
	/// Sets the dialog.
	/// </summary>
	public void SetDialog(){
		
		//
		infoDialog = m_Dialog.GetComponent<GeneralDialog>();
		
		//
		UnityEngine.Events.UnityAction Acb = () => {
			
			//
			infoDialog.Close ();
		};
		
		//
		UnityEngine.Events.UnityAction Ano = () => {
			
			//
			infoDialog.Close ();
		};
		
		//Generalダイアログ
		infoDialog.ShowOkButton ();
		// Both the OK and the close action only close the dialog.
		infoDialog.Set ("ドール強化", "パワーアップしました", TextAnchor.MiddleCenter, string.Empty, string.Empty, Acb, Ano);
		infoDialog.Open ();
	}

	/// <summary>
	/// Initials the parameter.
	/// </summary>
	public void InitialParam(){

		//ドールのノーマルパラメーター
		now_param ["AT"] = nowDoll.melee;
		// now_param and max_param are rebuilt from nowDoll, which InitialData set to the board
		// origin values.
		max_param ["AT"] = nowDoll.max_melee;

		//
		now_param ["SP"] = nowDoll.speed;
		max_param ["SP"] = nowDoll.max_speed;

		//
		now_param ["SH"] = nowDoll.shot;
		max_param ["SH"] = nowDoll.max_shot;

		//
		now_param ["DF"] = nowDoll.defence;
		max_param ["DF"] = nowDoll.max_defence;
		
		//
		up_param ["AT"] = 0;
		up_param ["SP"] = 0;
		up_param ["SH"] = 0;
		up_param ["DF"] = 0;
		
		//プレイヤーの強化値を取得する
		ex_melee = ModelManager.UserDataModel.user_param.ex_melee;
		ex_shot = ModelManager.UserDataModel.user_param.ex_shot;
		ex_speed = ModelManager.UserDataModel.user_param.ex_speed;
		ex_defence = ModelManager.UserDataModel.user_param.ex_defence;
		
		//プレイヤー強化値タグの項目の設定
		nextExBonus ["AT"] = getBonusupPoint (now_param ["AT"] - subBaseDollParams ["AT"]);
		// The cost of the next step for each stat is looked up at the stat's value minus its
		// subBaseDollParams offset.
		nextExBonus ["SH"] = getBonusupPoint (now_param ["SH"] - subBaseDollParams ["SH"]);
		nextExBonus ["SP"] = getBonusupPoint (now_param ["SP"] - subBaseDollParams ["SP"]);
		nextExBonus ["DF"] = getBonusupPoint (now_param ["DF"] - subBaseDollParams ["DF"]);
		
		//
		resetExBonus ();
		
		//// graph ////

		//メインTexture移動パターン
		float mainColorR = max_param ["SP"] / DollParamMax;
		// Each stat is divided by 5000 to get a 0 to 1 graph radius; a max speed of 2500 gives
		// 0.5. The float constant keeps the division from truncating.
		float mainColorG = max_param ["SH"] / DollParamMax;
		float mainColorB = max_param ["AT"] / DollParamMax;
		float mainColorA = max_param ["DF"] / DollParamMax;
		
		//Grayボード表示
		Transform objTrans = transform.Find ("Graph_Mask/PowerupGraph/Meshes/MeshGraph_Spr_gray");
		// updateMeshParam takes its values in the order DF, AT, SP, SH; the gray mesh shows the
		// maximum stats as the outer limit.
		objTrans.GetComponent<MeshTriangleController> ().updateMeshParam (mainColorA, mainColorB, mainColorR, mainColorG);
		
		//メインTexture移動パターン
		mainColorR = now_param["SP"] / DollParamMax;
		// The same normalisation applied to the current stats drives the green and yellow meshes.
		mainColorG = now_param["SH"] / DollParamMax;
		mainColorB = now_param["AT"] / DollParamMax;
		mainColorA = now_param["DF"] / DollParamMax;

		Debug.Log ("fSP:" + mainColorR + " fSH:" + mainColorG + " fAT:" + mainColorB + " fDF:" + mainColorA);
		
		//Greenボード表示
		objTrans = transform.Find ("Graph_Mask/PowerupGraph/Meshes/MeshGraph_Spr_green");
		// Green keeps showing the starting stats, while yellow starts equal to it and is the only
		// mesh the plus and minus handlers redraw, so the gap between them shows the pending
		// allocation.
		objTrans.GetComponent<MeshTriangleController>().updateMeshParam(mainColorA, mainColorB, mainColorR, mainColorG);
		
		//Yellowボード表示
		objTrans = transform.Find ("Graph_Mask/PowerupGraph/Meshes/MeshGraph_Spr_yellow");
		objTrans.GetComponent<MeshTriangleController>().updateMeshParam(mainColorA, mainColorB, mainColorR, mainColorG);
		
		//全体パラメーターキーの表示
		updateStringParam (0, "SP", now_param["SP"], max_param["SP"]);
		updateStringParam (2, "SH", now_param["SH"], max_param["SH"]);
		updateStringParam (1, "AT", now_param["AT"], max_param["AT"]);
		updateStringParam (3, "DF", now_param["DF"], max_param["DF"]);
		
		//上部のドールパラメーターの表示
		Transform labelTrans;
		string paramType = "SP";
		
		// These writes repeat the now and max labels that updateStringParam has just set.
		labelTrans = transform.Find ("Graph_Mask/PowerupGraph/pup_" + paramType + "/Text_Now_" + paramType);
		labelTrans.GetComponent<Text>().text = string.Format("{0:D4}",now_param[paramType]);
		labelTrans = transform.Find ("Graph_Mask/PowerupGraph/pup_" + paramType + "/Text_Max_" + paramType);
		labelTrans.GetComponent<Text>().text = "/" + string.Format("{0:D4}",max_param[paramType]);
		
		paramType = "SH";
		labelTrans = transform.Find ("Graph_Mask/PowerupGraph/pup_" +paramType+ "/Text_Now_" + paramType);
		labelTrans.GetComponent<Text>().text = string.Format("{0:D4}",now_param[paramType]);
		labelTrans = transform.Find ("Graph_Mask/PowerupGraph/pup_" + paramType + "/Text_Max_" + paramType);
		labelTrans.GetComponent<Text>().text = "/" + string.Format("{0:D4}",max_param[paramType]);
		
		paramType = "AT";
		labelTrans = transform.Find ("Graph_Mask/PowerupGraph/pup_" + paramType + "/Text_Now_" + paramType);
		labelTrans.GetComponent<Text>().text = string.Format("{0:D4}",now_param[paramType]);
		labelTrans = transform.Find ("Graph_Mask/PowerupGraph/pup_" + paramType + "/Text_Max_" + paramType);
		labelTrans.GetComponent<Text>().text = "/" + string.Format("{0:D4}",max_param[paramType]);
		
		paramType = "DF";
		labelTrans = transform.Find ("Graph_Mask/PowerupGraph/pup_" + paramType + "/Text_Now_" + paramType);
		labelTrans.GetComponent<Text>().text = string.Format("{0:D4}",now_param[paramType]);
		labelTrans = transform.Find ("Graph_Mask/PowerupGraph/pup_" + paramType + "/Text_Max_" + paramType);
		labelTrans.GetComponent<Text>().text = "/" + string.Format("{0:D4}",max_param[paramType]);
		
		//// Button ////
		
		//+ボタン表示タイプ
		paramType = "SP";
		// Plus is enabled only when the pool is positive, covers the next cost and the stat is
		// below its max; for example a pool of 30, a cost of 25 and speed 100 of 200 enables it.
		if(ex_speed > 0 && ex_speed >= nextExBonus[paramType] && now_param[paramType] < max_param[paramType]){
			transform.Find ("ParamInput/Param_" + paramType + "/Button").GetComponent<Button>().interactable = true;
			
		}else{
			transform.Find ("ParamInput/Param_" + paramType + "/Button").GetComponent<Button>().interactable = false;
		}
		
		paramType = "SH";
		if(ex_shot > 0 && ex_shot >= nextExBonus[paramType] && now_param[paramType] < max_param[paramType]){
			transform.Find ("ParamInput/Param_" + paramType + "/Button").GetComponent<Button>().interactable = true;
			
		}else{
			transform.Find ("ParamInput/Param_" + paramType + "/Button").GetComponent<Button>().interactable = false;
		}
		
		paramType = "AT";
		if(ex_melee > 0 && ex_melee >= nextExBonus[paramType] && now_param[paramType] < max_param[paramType]){
			transform.Find ("ParamInput/Param_" + paramType + "/Button").GetComponent<Button>().interactable = true;

		}else{
			transform.Find ("ParamInput/Param_" + paramType + "/Button").GetComponent<Button>().interactable = false;
		}
		
		paramType = "DF";
		if(ex_defence > 0 && ex_defence>= nextExBonus[paramType] && now_param[paramType] < max_param[paramType]){
			transform.Find ("ParamInput/Param_" + paramType + "/Button").GetComponent<Button>().interactable = true;

		}else{
			transform.Find ("ParamInput/Param_" + paramType + "/Button").GetComponent<Button>().interactable = false;
		}

		//増減ボタン表示タイプ
		paramType = "SP";
		// Nothing is allocated yet, so every minus button starts disabled.
		transform.Find ("ParamInput/Param_" + paramType + "/Button_minus").GetComponent<Button>().interactable = false;
		
		paramType = "SH";
		transform.Find ("ParamInput/Param_" + paramType + "/Button_minus").GetComponent<Button>().interactable = false;
		
		paramType = "AT";
		transform.Find ("ParamInput/Param_" + paramType + "/Button_minus").GetComponent<Button>().interactable = false;
		
		paramType = "DF";
		transform.Find ("ParamInput/Param_" + paramType + "/Button_minus").GetComponent<Button>().interactable = false;
	}
	
	/// <summary>
	/// Raises the onclick button_ U_ sp event.
	/// </summary>
	public void OnclickButton_UseSP(){
		
		//ロングタップ時には以下の処理を抜く
		if (!isLongTapNow) {
			// The indices used throughout are SP 0, AT 1, SH 2, DF 3, matching the switch in the
			// long-tap handlers.
			int paramType = 0;
			string strType = "SP";
			OnclickButton_param (paramType, strType);
		}
	}
	
	/// <summary>
	/// Raises the onclick button_ U_ sh event.
	/// </summary>
	public void OnclickButton_UseSH(){

		//ロングタップ時には以下の処理を抜く
		if (!isLongTapNow) {
			int paramType = 2;
			string strType = "SH";
			OnclickButton_param (paramType, strType);
		}
	}
	
	/// <summary>
	/// Raises the onclick button_ U_ AT event.
	/// </summary>
	public void OnclickButton_UseAT(){

		//ロングタップ時には以下の処理を抜く
		if (!isLongTapNow) {
			int paramType = 1;
			string strType = "AT";
			OnclickButton_param (paramType, strType);
		}
	}
	
	/// <summary>
	/// Raises the onclick button_ U_ D.
	/// </summary>
	public void OnclickButton_UseDF(){

		//ロングタップ時には以下の処理を抜く
		if (!isLongTapNow) {
			int paramType = 3;
			string strType = "DF";
			OnclickButton_param (paramType, strType);
		}
	}
	
	/// <summary>
	/// Raises the onclick button_param event.
	/// </summary>
	/// <param name="paramType">Parameter type.</param>
	/// <param name="strType">String type.</param>
	private void OnclickButton_param(int paramType, string strType){

		//初期化が終わるまでは以下の処理を抜く
		if (!isInitial) {
			// Before InitialData finishes, the dictionaries and offset tables are not filled, so
			// the click does nothing.
			return;
		}

		//ドルに割り振ることが出来るかどうかの変数
		int nowParam = now_param [strType];
		// nowParam and maxParam keep the values from before this step, and the paying block below
		// uses them for its label refresh.
		int maxParam = max_param [strType];

		// **強化ポイントを使用してドールに割り振る** //
		if (nextExBonus [strType] > 0) {
			
			//最大値に達している場合は以下の処理を抜く
			if (nowParam >= maxParam) {
				// A stat already at its max takes no more points, and nothing is deducted.
				return;
			}

			//強化ポイントが足りない場合は以下の処理を抜く
			if (nextExBonus [strType] > baseExBonus [strType]) {
				// If the pool is smaller than the cost the click is refused without changes.
				return;
			}

			//強化ポイントを使用したとき、それぞれの項目毎に減らしたポイントを元に戻す
			baseExBonus [strType] -= nextExBonus [strType];
			nextExBonus [strType] = 0;
			
			//獲得Exポイントから+ボタンが押せるかどうかの判定
			int calcExBonus = getBonusupPoint (now_param [strType] - subBaseDollParams [strType]);
			// The cost is looked up again at the still unchanged value, so it equals the price
			// just paid; plus is disabled if the pool can no longer cover that price or the next
			// step reaches the max.
			if (calcExBonus > baseExBonus [strType] || now_param [strType] + 1 >= max_param [strType]) {
				Transform objTrans = transform.Find ("ParamInput/Param_" + strType + "/Button");
				if (objTrans != null) {
					objTrans.GetComponent<Button> ().interactable = false;
				}
			}
			
			//グラフの更新
			updateStringParam (paramType, strType, nowParam, maxParam);
			setRestEffect (strType);
		}

		//+ボタンを1回ずつ押して上限を超えてポイントを使用した場合
		if (nextExBonus [strType] <= 0) {

			//獲得したExポイントが最大で無い場合
			if (nowParam < maxParam) {
				
				//ボタンの有効化
				transform.Find ("Common_Panel01/Button_powerup").GetComponent<Button> ().interactable = true;
				// Any raised stat makes powerup and reset usable.
				transform.Find ("Common_Panel01/Button_reset").GetComponent<Button> ().interactable = true;

				//ドルのパラメーターのカウントアップ
				now_param [strType]++;
				// up_param counts the steps added this session, which is what the minus handler
				// may undo and what SetUserDataModelPowerup adds to the total.
				up_param [strType]++;
				
				//ドールのパラメーターのマイナスボタンを押せるようにする
				Transform minusTrans = transform.Find ("ParamInput/Param_" + strType + "/Button_minus");
				if (minusTrans != null) {
					minusTrans.GetComponent<Button> ().interactable = true;
				}
			}
		
			//次に必要なプレイヤーのExポイント計算する
			nextExBonus [strType] = getBonusupPoint (now_param [strType] - subBaseDollParams [strType]);
			
			//メインTexture移動パターン

			float mainColorR = now_param["SP"] / DollParamMax;
			// A cost of zero or less skips the paying block, so such a step is added without
			// reducing the pool. Worked example: pool 30, speed 100, cost 10 gives pool 20, speed
			// 101 and up 1, and the cost is then read again at 101.
			float mainColorG = now_param["SH"] / DollParamMax;
			float mainColorB = now_param["AT"] / DollParamMax;
			float mainColorA = now_param["DF"] / DollParamMax;
			
			//Yellowボード表示
			Transform objTrans = transform.Find ("Graph_Mask/PowerupGraph/Meshes/MeshGraph_Spr_yellow");
			// Only the yellow mesh follows the allocation.
			objTrans.GetComponent<MeshTriangleController>().updateMeshParam(mainColorA, mainColorB, mainColorR, mainColorG);
			
			//各項目の表示の更新
			updateStringParam (paramType, strType, now_param[strType], max_param[strType]);
			
			//パワーアップエフェクト
			startBonusUp (strType);
		}
	}
	
	/// <summary>
	/// Raises the onclick button_ out SP event.
	/// </summary>
	public void OnclickButton_OutSP(){
		
		//ロングタップ時には以下の処理を抜く
		if (!isLongTapNow) {
			// Minus clicks use the same index mapping as plus clicks and are also ignored during a
			// long press.
			int paramType = 0;
			string strType = "SP";
			OnclickButton_OutParam (paramType, strType);
		}
	}
	
	/// <summary>
	/// Raises the onclick button_ out AT event.
	/// </summary>
	public void OnclickButton_OutAT(){

		//ロングタップ時には以下の処理を抜く
		if (!isLongTapNow) {
			int paramType = 1;
			string strType = "AT";
			OnclickButton_OutParam (paramType, strType);
		}
	}
	
	/// <summary>
	/// Raises the onclick button_ out SH event.
	/// </summary>
	public void OnclickButton_OutSH(){
		
		//ロングタップ時には以下の処理を抜く
		if (!isLongTapNow) {
			int paramType = 2;
			string strType = "SH";
			OnclickButton_OutParam (paramType, strType);
		}
	}
	
	/// <summary>
	/// Raises the onclick button_ out DF event.
	/// </summary>
	public void OnclickButton_OutDF(){
		
		//ロングタップ時には以下の処理を抜く
		if (!isLongTapNow) {
			int paramType = 3;
			string strType = "DF";
			OnclickButton_OutParam (paramType, strType);
		}
	}
	
	/// <summary>
	/// Raises the onclick button_ out parameter event.
	/// </summary>
	/// <param name="paramType">Parameter type.</param>
	/// <param name="strType">String type.</param>
	private void OnclickButton_OutParam(int paramType, string strType){

		//初期化が終わるまでは以下の処理を抜く
		if (!isInitial) {
			// Nothing can be undone before initialisation completes.
			return;
		}

		//割り振ったポイントが無い場合には以下の処理を抜く
		if (up_param [strType] <= 0) {
			// Only steps added this session can be removed, so a stat never drops below its
			// starting value.
			return;
		}

		//ドルのパラメーターのマイナス
		now_param [strType]--;
		up_param [strType]--;

		//プレイヤーのExポイントを計算する
		nextExBonus [strType] = getBonusupPoint (now_param [strType] - subBaseDollParams [strType]);

		//ポイントをマイナスした分括弧のExポイントに+する
		baseExBonus [strType] += nextExBonus [strType];

		//
		int nowParam = now_param [strType];
		int maxParam = max_param [strType];
		
		//プレイヤーの強化値部分のアップ
		updateStringParam (paramType, strType, nowParam, maxParam);

		//メインTexture移動パターン
		float mainColorR = now_param["SP"] / DollParamMax;
		float mainColorG = now_param["SH"] / DollParamMax;
		float mainColorB = now_param["AT"] / DollParamMax;
		float mainColorA = now_param["DF"] / DollParamMax;
		
		//Yellowボード表示
		Transform objTrans = transform.Find ("Graph_Mask/PowerupGraph/Meshes/MeshGraph_Spr_yellow");
		objTrans.GetComponent<MeshTriangleController>().updateMeshParam(mainColorA, mainColorB, mainColorR, mainColorG);
		
		//プレイヤーの強化値部分のアップダウンで押したのとは逆のエフェクトを出して表現
		setRestEffect (strType, true);
		
		//グラフ部分のダウンエフェクト
		startBonusDown (strType);

		//ドールパラメーターの+ボタンが押せるかの判定
		int calcExBonus = getBonusupPoint (now_param [strType] - subBaseDollParams [strType]);
		// Plus is re-enabled when the refunded pool covers the next step; this check does not look
		// at the max.
		if (calcExBonus <= baseExBonus [strType]) {
			objTrans = transform.Find ("ParamInput/Param_" + strType + "/Button");
			if (objTrans != null) {
				objTrans.GetComponent<Button> ().interactable = true;
			}
		}
		
		//割り振ったポイントが無くなった場合はマイナスボタンを無効にする
		if (up_param [strType] <= 0) {
			// Once every added step is undone, minus is disabled.
			objTrans = transform.Find ("ParamInput/Param_" + strType + "/Button_minus");
			if (objTrans != null) {
				objTrans.GetComponent<Button> ().interactable = false;
			}
			return;
		}
	}
	
	/// <summary>
	/// Sets the rest effect.
	/// </summary>
	/// <param name="strType">String type.</param>
	/// <param name="bR">If set to <c>true</c> b r.</param>
	public void setRestEffect(string strType, bool bR = false){
		
		//初期化が終わるまでは以下の処理を抜く
		if (!isInitial) {
			return;
		}

		//ドール強化タグの数のエフェクト処理
		Transform labelTrans = transform.Find ("ParamInput/Param_" + strType + "/Text_rest");
		// The forward path flashes the remaining-points text and plays the up arrow, while the
		// reverse path only plays the text effect backwards. Missing children or components are
		// skipped.
		if (!bR) {
			if (labelTrans != null) {
				effect_col_Parts colTranse = labelTrans.GetComponent<effect_col_Parts>();
				if (colTranse != null) {
					//
					colTranse.effectStart();
				}
			}
			
			//上矢印のエフェクト
			labelTrans = transform.Find ("ParamInput/Param_" + strType + "/effect_Arrow");
			if (labelTrans != null) {
				effect_up_Parts colTranse = labelTrans.GetComponent<effect_up_Parts> ();
				if (colTranse != null) {
					colTranse.effectStart();
				}
			}
		} else {
			// Reverse only: the arrow effect is not played when points are returned.
			if (labelTrans != null) {
				
				//
				effect_col_Parts colTranse = labelTrans.GetComponent<effect_col_Parts> ();
				if (colTranse != null) {
					colTranse.effectRevStart();
				}
			}
		}
	}
	
	/// <summary>
	/// Starts the bonus up.
	/// </summary>
	/// <param name="ptype">Ptype.</param>
	public void startBonusUp(string ptype){
		
		//初期化が終わるまでは以下の処理を抜く
		if (!isInitial) {
			return;
		}
		
		//アップエフェクト
		Transform labelTrans = transform.Find ("Graph_Mask/PowerupGraph/pup_" + ptype + "/effect_up");
		// The effect object is activated before starting, so it can play even if it was hidden.
		// Unlike setRestEffect, these lookups must succeed.
		labelTrans.gameObject.SetActive (true);
		labelTrans.gameObject.GetComponent<effect_up_Ctrl> ().OnclickButton_effectStart ();

		//フォントアップエフェクト
		labelTrans = transform.Find ("Graph_Mask/PowerupGraph/pup_" + ptype + "/Text_Now_" + ptype);
		labelTrans.gameObject.GetComponent<effect_col_Parts> ().effectStart ();
	}

	/// <summary>
	/// Starts the bonus down.
	/// </summary>
	/// <param name="ptype">Ptype.</param>
	public void startBonusDown(string ptype){

		//初期化が終わるまでは以下の処理を抜く
		if (!isInitial) {
			return;
		}

		//アップエフェクト
		Transform labelTrans = transform.Find ("Graph_Mask/PowerupGraph/pup_" + ptype + "/effect_up");
		// Uses the same effect_up object as the raise, played in reverse.
		labelTrans.gameObject.SetActive (true);
		labelTrans.gameObject.GetComponent<effect_up_Ctrl> ().OnclickButton_effectRevStart ();

		//フォントアップエフェクト
		labelTrans = transform.Find ("Graph_Mask/PowerupGraph/pup_" + ptype + "/Text_Now_" + ptype);
		labelTrans.gameObject.GetComponent<effect_col_Parts> ().effectRevStart ();
	}
	
	/// <summary>
	/// Ends the bonus up.
	/// </summary>
	/// <returns>The bonus up.</returns>
	/// <param name="waitTime">Wait time.</param>
	/// <param name="action">Action.</param>
	private IEnumerator endBonusUp(float waitTime, System.Action action = null){

		// Waits the given time in scaled seconds, then runs the optional action.
		yield return new WaitForSeconds (waitTime);

		// A null action just ends the coroutine.
		if (action != null) {
			action.Invoke();	
		}
	}
	
	
	/// <summary>
	/// Raises the long tap param up event.
	/// </summary>
	/// <param name="paramType">Parameter type.</param>
	public void OnLongTap_ParamUp(string paramType){
		
		//初期化が終わるまでは以下の処理を抜く
		if (!isInitial) {
			return;
		}

		//
		if (!isLongTapNow) {
			
			Debug.Log ("Start LongTap xNum:" + LongTap_xNum);
			
			//
			nowTapParam = paramType;
			
			//
			LP_xNumCount = 0;
			// Each new long press starts at one step per tick with the acceleration counter
			// cleared.
			LongTap_xNum = 1;
			
			//
			InvokeRepeating ("LongTap_updateUp", 0.1f, 0.25f);
			
			//
			isLongTapNow = true;
		}
	}
	
	/// <summary>
	/// Longs the tap_update up.
	/// </summary>
	private void LongTap_updateUp(){

		//
		if (LongTap_xNum < LongTap_xMax) {
			// Acceleration: the first ten ticks apply one step each, and the eleventh tick sets
			// ten steps per tick. With the first tick at 0.1 seconds and 0.25 seconds between
			// ticks, that happens 2.6 seconds into the press, after which the counter stops
			// increasing.
			if (++LP_xNumCount > 10) {
				LongTap_xNum = 10;
			}
		}

		//初期化が終わるまでは以下の処理を抜く
		if (!isInitial) {
			return;
		}
		
		int itype = 0;

		// An unexpected key leaves index 0, which only affects the label refresh; the dictionaries
		// are still read with nowTapParam.
		switch (nowTapParam) {
		case "SP": itype = 0; break;
		case "AT": itype = 1; break;
		case "SH": itype = 2; break;
		case "DF": itype = 3; break;
		default:break;
		}
		
		// Every call applies its own max and pool checks, so when the pool runs out partway
		// through the batch the remaining calls change nothing.
		for (int i=0; i<LongTap_xNum; i++) {
			OnclickButton_param (itype, nowTapParam);
		}
		
		//
		GameObject btnObj = transform.Find ("ParamInput/Param_" + nowTapParam + "/Button").gameObject;

		// Release is only noticed here, after this tick's steps have run, so the tick that sees
		// the release still applies its batch before the repeat is cancelled and single clicks are
		// accepted again.
		if (!btnObj.GetComponent<LongPressButton> ().isPressed) {
			btnObj.GetComponent<LongPressButton> ().EndPress ();
			
			//
			CancelInvoke ("LongTap_updateUp");
			
			//
			isLongTapNow = false;
		}
	}
	
	/// <summary>
	/// Raises the long tap param dn event.
	/// </summary>
	/// <param name="paramType">Parameter type.</param>
	public void OnLongTap_ParamDn(string paramType){
		
		//初期化が終わるまでは以下の処理を抜く
		if (!isInitial) {
			return;
		}
		
		if (!isLongTapNow) {
			
			//
			GameObject btnObj = transform.Find ("ParamInput/Param_" + paramType + "/Button_minus").gameObject;
			
			//
			nowTapParam = paramType;
			
			//
			LP_xNumCount = 0;
			// Same start sequence as the raise, but repeating LongTap_updateDn on the minus
			// button.
			LongTap_xNum = 1;
			
			//
			InvokeRepeating ("LongTap_updateDn", 0.1f, 0.25f);
			
			//
			isLongTapNow = true;
		}
	}
	
	/// <summary>
	/// Longs the tap_update dn.
	/// </summary>
	private void LongTap_updateDn(){

		//
		if (LongTap_xNum < LongTap_xMax) {
			// Same acceleration as the raise: one step per tick, then ten from the eleventh tick.
			if (++LP_xNumCount > 10) {
				LongTap_xNum = 10;
			}
		}
		
		//初期化が終わるまでは以下の処理を抜く
		if (!isInitial) {
			return;
		}
		
		int itype = 0;
		
		switch (nowTapParam) {
		case "SP": itype = 0; break;
		case "AT": itype = 1; break;
		case "SH": itype = 2; break;
		case "DF": itype = 3; break;
		default:break;
		}
		
		for (int i=0; i<LongTap_xNum; i++) {
			// Each call returns early once up_param reaches zero, so a large batch cannot go below
			// the starting value.
			OnclickButton_OutParam (itype, nowTapParam);
		}
		
		//
		GameObject btnObj = transform.Find ("ParamInput/Param_" + nowTapParam + "/Button_minus").gameObject;
		
		// Release is read from the minus button, and the repeat stops after this tick's batch.
		if (!btnObj.GetComponent<LongPressButton> ().isPressed) {
			btnObj.GetComponent<LongPressButton> ().EndPress ();
			
			//
			CancelInvoke ("LongTap_updateDn");
			
			//
			isLongTapNow = false;
		}
	}
	
	/// <summary>
	/// Gets the bonusup point.
	/// </summary>
	/// <returns>The bonusup point.</returns>
	/// <param name="nowParam">Now parameter.</param>
	private int getBonusupPoint(int nowParam){

		// The step cost comes from master data for the offset stat value; the result is returned
		// unchanged.
		int exBonus = ModelManager.MasterDataModel.GetDollParamExp (nowParam);

		// A negative cost is only logged; callers treat it like zero and add the step without
		// spending.
		if( exBonus < 0) {
			Debug.Log("nowParam:" + nowParam + " exBonus:" + exBonus);
		}

		return exBonus;
	}
	
	/// <summary>
	/// Sets the user data model powerup.
	/// </summary>
	public void SetUserDataModelPowerup(){
		
		//グローバルからのドール情報取得
		SO_DollBoardParams tmpSO = GlobalGameData.getNowSelectDoll ();
		
		//API情報との元
		tmpSO.speed += subDollParams ["SP"];
		// The offsets removed in InitialData are added back to the stats of the doll reloaded
		// after SetDollBonus.
		tmpSO.shot += subDollParams ["SH"];
		tmpSO.melee += subDollParams ["AT"];
		tmpSO.defence += subDollParams ["DF"];
		
		//事前情報取得
		int orgTotal = tmpSO.total;
		// The total grows by the number of steps allocated this session; for example 3 AT and 2 SP
		// raise it by 5.
		tmpSO.total += up_param ["AT"] + up_param ["SP"] + up_param ["SH"] + up_param ["DF"];
		
		//
		int nowIndex = tmpSO.i_id;
		// -1 marks no match; the loop keeps the first entry whose id equals the doll's i_id.
		int saveIndex = -1;
		
		//
		for (int i = 0; i < ModelManager.UserDataModel.doll_params.Length; i ++) {
			
			//IDを比較して同じだった場合取得する
			if (nowIndex == ModelManager.UserDataModel.doll_params [i].id) {
				saveIndex = i;
				break;
			}
		}
		
		//ドールパラメーター更新
		if (saveIndex != -1) {
			
			//永続化情報
			ModelManager.UserDataModel.doll_params [saveIndex].total = tmpSO.total;
			// When no entry matches, the user data is left as it was.
			ModelManager.UserDataModel.doll_params [saveIndex].speed = tmpSO.speed;
			ModelManager.UserDataModel.doll_params [saveIndex].shot = tmpSO.shot;
			ModelManager.UserDataModel.doll_params [saveIndex].melee = tmpSO.melee;
			ModelManager.UserDataModel.doll_params [saveIndex].defence = tmpSO.defence;
		}
	}
	
	/// <summary>
	/// Ises the change powerup menu.
	/// </summary>
	/// <returns><c>true</c>, if change powerup menu was ised, <c>false</c> otherwise.</returns>
	public bool isChangePowerupMenu(){
		
		//
		if (up_param ["AT"] > 0) {
			// Any stat with at least one allocated step counts as unsaved work, which makes the
			// home and back buttons ask before leaving.
			return true;
			
		} else if (up_param ["SP"] > 0) {
			return true;
			
		} else if (up_param ["SH"] > 0) {
			return true;
			
		} else if (up_param ["DF"] > 0) {
			return true;

		} else {
			return false;
		}
	}
	
	/// <summary>
	/// Raises the finish event.
	/// </summary>
	public void pushHomeButton(){
		
		//強化ポイントの割り振り中は確認ダイアログを表示する
		if (isChangePowerupMenu()) {
			
			//
			infoDialog = m_Dialog.GetComponent<GeneralDialog>();
			
			//
			UnityEngine.Events.UnityAction Ayes = () => {
				
				//
				panel_maskImage.SetActive(true);
				
				// 画面遷移させるのに使用しているので必要
				Invoke ("pushHomeButton_EndAction", 1.5f);			
				
				//
				infoDialog.Close ();
			};
			
			//
			UnityEngine.Events.UnityAction Ano = () => {
				
				//
				infoDialog.Close ();
			};
			
			//Generalダイアログ
			infoDialog.HideCloseButton ();
			// Close is hidden so the player must answer Yes or No; Yes turns on the mask and
			// leaves for RootMenu after 1.5 seconds, discarding the allocation.
			infoDialog.ShowYesNoButton ();
			infoDialog.Set ("CAUTION", "強化ポイントの割り振りが完了していません。\nこのまま強化を終了してもよろしいですか？", TextAnchor.MiddleCenter, string.Empty, string.Empty, Ayes, Ano);
			infoDialog.Open ();
			
		}else{
			
			// 画面遷移させるのに使用しているので必要
			Invoke ("pushHomeButton_EndAction", 1.5f);
		}
	}	
	
	/// <summary>
	/// Raises the push home button_ end action event.
	/// </summary>
	private void pushHomeButton_EndAction(){
		
		//ルートに戻る
		SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("RootMenu", SceneChangeManager.LoadingType.Image);
	}
	
	/// <summary>
	/// Pushs the back button.
	/// </summary>
	public void pushBackButton(){
		
		//強化ポイントの割り振り中は確認ダイアログを表示する
		if (isChangePowerupMenu()) {
			
			//
			infoDialog = m_Dialog.GetComponent<GeneralDialog>();
			
			//
			UnityEngine.Events.UnityAction Ayes = () => {
				
				//
				panel_maskImage.SetActive(true);
				
				// 画面遷移させるのに使用しているので必要
				Invoke ("pushBackButton_EndAction", 1.5f);			
				
				//
				infoDialog.Close ();
			};
			
			//
			UnityEngine.Events.UnityAction Ano = () => {
				
				//
				infoDialog.Close ();
			};
			
			//Generalダイアログ
			infoDialog.HideCloseButton ();
			// Same confirmation as pushHomeButton, except that Yes goes to DollList after 1.5
			// seconds.
			infoDialog.ShowYesNoButton ();
			infoDialog.Set ("CAUTION", "強化ポイントの割り振りが完了していません。\nこのまま強化を終了してもよろしいですか？", TextAnchor.MiddleCenter, string.Empty, string.Empty, Ayes, Ano);
			infoDialog.Open ();
			
		}else{

			// 画面遷移させるのに使用しているので必要
			Invoke ("pushBackButton_EndAction", 1.5f);
		}
	}
	
	/// <summary>
	/// Raises the push back button_ end action event.
	/// </summary>
	private void pushBackButton_EndAction(){
		
		//DollRootに戻る
		SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("DollList", SceneChangeManager.LoadingType.Image);
	}
}
