/*
 * Drives the shared top-of-screen header: it shows the player's name, rank, EXP, AP, magic stones
 * and four material counts from ModelManager.UserDataModel.user_param, and offers toggles for its
 * buttons and panels plus a slide in/out animation. Awake finds every child widget by fixed
 * hierarchy path. Start caches the displayed values in the m_ fields, draws them, and schedules
 * checkUpdate every half second. Each tick advances AP recovery against the clock, writing
 * recovered AP and ap_time back into the shared user model, and redraws through dispUpdate only
 * when a cached value differs from the model. Show and Hide depend on the resting position
 * captured in Start, so they should run after it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class CommonHeader : UIBase {

	private Text			_textUserName		= null;
	private Text			_textRank			= null;
	private Text			_textAp				= null;
	private Text			_textApRecoverTime	= null;
	private Image			_imageApGauge		= null;
	private Image			_imageExpGauge		= null;
	private Text			_textMagicStone		= null;
	private Text			_textSozai01		= null;
	private Text			_textSozai02		= null;
	private Text			_textSozai03		= null;
	private Text			_textSozai04		= null;
	private Text			_textScenTitle		= null;
	private GameObject		_userStatus			= null;

	private GameObject		_backButton			= null;
	private GameObject		_center				= null;
	private GameObject		_homeButton			= null;
	private GameObject		_materials			= null;

	/// <summary>
	/// OnClickSceneChange component on the back button, found in Awake; SetBackScene and
	/// ReserveBackScene write the destination into it.
	/// </summary>
	private OnClickSceneChange	_backButtonSceneChange = null;

	/// <summary>
	/// Last values drawn on screen; checkUpdate compares them with the user model to decide whether
	/// dispUpdate must run, and dispUpdate refreshes them as it draws.
	/// </summary>
	private int		m_rank			        = 0;
	private int		m_magic_stone			= 0;
	private int		m_ap			        = 0;
	private int		m_max_ap		        = 0;
	private int		m_sozai01		        = 0;
	private int		m_sozai02		        = 0;
	private int		m_sozai03		        = 0;
	private int		m_sozai04		        = 0;
	private bool	m_isStart				= false;
	/// <summary>
	/// Resting local position recorded in Start; Show and Hide animate between its y and a point
	/// 400 units above it.
	/// </summary>
	private Vector3 _orgPos 				= Vector3.zero;
	/// <summary>
	/// Back target recorded by ReserveBackScene; while it is non-empty, the next SetBackScene call
	/// is ignored and clears it.
	/// </summary>
	private string _reserveScene = string.Empty;


	/// <summary>
	/// Gives callers direct access to the back button's scene-change component; it is null until
	/// Awake has run.
	/// </summary>
	public OnClickSceneChange BackButton {
		get{ return _backButtonSceneChange;}
	}


	// Use this for initialization
	protected override void Awake () {
		// Each lookup uses a fixed path under this object or under Center; if a path is missing,
		// FindChild returns null and the following .gameObject access throws, so moving or
		// renaming a child in the prefab means updating its path here.
		base.Awake();
		_center 			= this.transform.FindChild("Center").gameObject;
		_textMagicStone 	= _center.transform.FindChild("Materials/Right/crystal/sozaiNum").gameObject.GetComponent<Text>();
		_textSozai01 		= _center.transform.FindChild("Materials/Left/sozai01/sozaiNum").gameObject.GetComponent<Text>();
		_textSozai02 		= _center.transform.FindChild("Materials/Left/sozai02/sozaiNum").gameObject.GetComponent<Text>();
		_textSozai03 		= _center.transform.FindChild("Materials/Left/sozai03/sozaiNum").gameObject.GetComponent<Text>();
		_textSozai04 		= _center.transform.FindChild("Materials/Left/sozai04/sozaiNum").gameObject.GetComponent<Text>();
		_textRank 			= _center.transform.FindChild("Infos/BackGround/UserStatus/rank/gauge/light/frame/Num").gameObject.GetComponent<Text>();
		_textAp 			= _center.transform.FindChild("Infos/BackGround/UserStatus/ApText/Ap").gameObject.GetComponent<Text>();
		_textApRecoverTime	= _center.transform.FindChild("Infos/BackGround/UserStatus/ApText/Recover").gameObject.GetComponent<Text>();
		_textUserName 		= _center.transform.FindChild("Infos/BackGround/UserStatus/UserName").gameObject.GetComponent<Text>();
		_imageApGauge 		= _center.transform.FindChild("Infos/BackGround/UserStatus/ApGaugeBg/ApGauge").gameObject.GetComponent<Image>();
		_imageExpGauge 		= _center.transform.FindChild("Infos/BackGround/UserStatus/rank/gauge").gameObject.GetComponent<Image>();
		_textScenTitle		= _center.transform.FindChild("Infos/BackGround/SceneTitle").gameObject.GetComponent<Text>();

		_userStatus			= _center.transform.FindChild("Infos/BackGround/UserStatus").gameObject;

		_backButton			= this.transform.FindChild("BackButton").gameObject;
		_homeButton			= this.transform.FindChild("HomeButton").gameObject;
		_materials			= _center.transform.FindChild("Materials").gameObject;

		_backButtonSceneChange = _backButton.GetComponent<OnClickSceneChange>();

		// Both navigation buttons start hidden; scenes that need them turn them on through
		// SetActiveBackButton and SetActiveHomeButton.
		SetActiveBackButton(false);
		SetActiveHomeButton(false);

		Initialized = true;
	}

	// Use this for initialization
	protected override void Start () {
		// Before Start runs, _orgPos is zero, so Show or Hide called earlier would animate around
		// y = 0 instead of the header's resting height.
		_orgPos = this.gameObject.transform.localPosition;
		GlobalGameData.Initialize();

		// ユーザー管理データモデルを参照しUIに表示するパラメータを取得、保存
		m_rank = ModelManager.UserDataModel.user_param.rank;
		m_ap = ModelManager.UserDataModel.user_param.ap;
		m_max_ap = ModelManager.UserDataModel.user_param.max_ap;
		m_magic_stone = ModelManager.UserDataModel.user_param.magic_stone;
		m_sozai01 = ModelManager.UserDataModel.user_param.material01;
		m_sozai02 = ModelManager.UserDataModel.user_param.material02;
		m_sozai03 = ModelManager.UserDataModel.user_param.material03;
		m_sozai04 = ModelManager.UserDataModel.user_param.material04;
		// Draws once right away; the repeating check scheduled below first fires after one second
		// and then every 0.5 seconds.
		dispUpdate();
		m_isStart=true;

		// APが回復し更新されているかをチェック
		InvokeRepeating("checkUpdate", 1.0f, 0.5f);
	}

	//0.5秒ごとにAPが回復し更新されたかをチェック
	void checkUpdate(){
		// flg stays true only when ap_time is set, AP is below max and the recovery config exists;
		// it decides whether the recovery-time label is visible.
		bool flg = true;
		DateTime dt = DateTime.Now;

		// APの回復
		if (ModelManager.UserDataModel.user_param.ap_time != null) {
			if(ModelManager.UserDataModel.user_param.ap >= ModelManager.UserDataModel.user_param.max_ap){
				flg = false;
				// At full AP, ap_time is pinned to now, so the countdown starts fresh from this
				// moment once AP next drops below max.
				ModelManager.UserDataModel.user_param.ap_time  = dt;
			} else {
				// Only the presence of the recovery config is checked here; its value is not read
				// in this method.
				MasterDataModel.MstGameConfigs gameConfig = ModelManager.MasterDataModel.GetGameConfig( Defs.GameConfigsId.RECOVERRY_AP_SECONDS );
				// 管理テーブルの取得に失敗した場合
				if (gameConfig == null) {
					flg = false;
				} else {				
					if(ModelManager.UserDataModel.user_param.ap < ModelManager.UserDataModel.user_param.max_ap){
						UserDataModel.UserParam.RecoveryAp recoveryap = ModelManager.UserDataModel.user_param.GetRecoveryTimeAp(0);
						DateTime nextTime = recoveryap.nextTime;
						// Catches up on every recovery point that has come due since the last
						// tick: if two intervals have elapsed, the loop adds 1 AP twice, moving
						// ap_time to each due time in turn and re-reading the next due time after
						// each step.
						while(dt >= nextTime){
							// 時間が来たのでAP回復
							ModelManager.UserDataModel.user_param.ap++;
							ModelManager.UserDataModel.user_param.ap_time = recoveryap.nextTime;
							// Clamps AP to max and stops catching up; flg turns false, so the
							// label is cleared and hidden below.
							if(ModelManager.UserDataModel.user_param.ap >= ModelManager.UserDataModel.user_param.max_ap){
								ModelManager.UserDataModel.user_param.ap = ModelManager.UserDataModel.user_param.max_ap;
								flg = false;
								break;
							}
							recoveryap = ModelManager.UserDataModel.user_param.GetRecoveryTimeAp(0);
							nextTime = recoveryap.nextTime;
						}
						if(ModelManager.UserDataModel.user_param.ap < ModelManager.UserDataModel.user_param.max_ap){
							// minute and second are joined as they are, with no zero padding.
							_textApRecoverTime.text = "回復まで "+ recoveryap.minute + ":" + recoveryap.second;
						}
					}
				}
			}
		} else {
			flg = false;
		}
		
		// 回復時間ラベル
		if (!flg) {
			_textApRecoverTime.text = string.Empty;
		}


		// 表示の変更
		_textApRecoverTime.gameObject.SetActive(flg);

		// 値の変化をローカル変数と比較し 変更する
		// ユーザー管理データモデルを参照し最新の値と比較し変更があるパラメータのみ変更
		if( m_rank != ModelManager.UserDataModel.user_param.rank || 
		   m_ap != ModelManager.UserDataModel.user_param.ap ||
		   m_max_ap != ModelManager.UserDataModel.user_param.max_ap ||
		   m_magic_stone  != ModelManager.UserDataModel.user_param.magic_stone  ||
		   m_sozai01  != ModelManager.UserDataModel.user_param.material01 ||
		   m_sozai02  != ModelManager.UserDataModel.user_param.material02 ||
		   m_sozai03  != ModelManager.UserDataModel.user_param.material03 ||
		   m_sozai04  != ModelManager.UserDataModel.user_param.material04 )
		{
			// AP gained in the loop above always differs from m_ap, so a recovery reaches the
			// screen on the same tick.
			dispUpdate();
		}
	}

	// ヘッダに表示された部分をアップデートする
	// ユーザー管理データモデルの更新を参照して更新
	private void dispUpdate(){
		// ランクの表示を取得
		m_rank = ModelManager.UserDataModel.user_param.rank;
		// Each block re-reads a value, stores it in its m_ cache and then writes the label, so the
		// next checkUpdate comparison is made against what is now on screen.
		_textRank.text = "RANK\n" + m_rank.ToString();  

		// マジックストーンの表示を取得
		m_magic_stone = ModelManager.UserDataModel.user_param.magic_stone;
		_textMagicStone.text = m_magic_stone.ToString();

		m_ap = ModelManager.UserDataModel.user_param.ap;
		m_max_ap = ModelManager.UserDataModel.user_param.max_ap;

		// Material limit from master data; if it cannot be read, the method returns here, leaving
		// the material labels and the SetUserStatus block unrefreshed, though rank, magic stones
		// and the AP caches are already updated.
		MasterDataModel.MstGameConfigs gameConfig = ModelManager.MasterDataModel.GetGameConfig( Defs.GameConfigsId.MATERIA_LINIT );
		int sozai_max = 0;
		if(gameConfig == null){
			return;
		} else {
			sozai_max = (int)gameConfig.config_value;
		}

		// 素材
		m_sozai01 = ModelManager.UserDataModel.user_param.material01;
		_textSozai01.text = m_sozai01.ToString();
		// A count at or above the limit turns red: with a limit of 999, a count of 999 is red and
		// 998 is white.
		if(m_sozai01 >= sozai_max){
			_textSozai01.color = Color.red;
		} else {
			_textSozai01.color = Color.white;
		}

		m_sozai02 = ModelManager.UserDataModel.user_param.material02;
		_textSozai02.text = m_sozai02.ToString();
		if(m_sozai02 >= sozai_max){
			_textSozai02.color = Color.red;
		} else {
			_textSozai02.color = Color.white;
		}

		m_sozai03 = ModelManager.UserDataModel.user_param.material03;
		_textSozai03.text = m_sozai03.ToString();
		if(m_sozai03 >= sozai_max){
			_textSozai03.color = Color.red;
		} else {
			_textSozai03.color = Color.white;
		}

		m_sozai04 = ModelManager.UserDataModel.user_param.material04;
		_textSozai04.text = m_sozai04.ToString();
		if(m_sozai04 >= sozai_max){
			_textSozai04.color = Color.red;
		} else {
			_textSozai04.color = Color.white;
		}

		// Name, EXP gauge, AP text and AP gauge are drawn by SetUserStatus, which is public so
		// other code can refresh them directly.
		SetUserStatus();
	}

	/// <summary>
	/// ウィンドウを表示する
	/// </summary>
	/// <param name="time">アニメーション時間</param>
	public void Show(float time){
		// ローカルで移動させているため、ローカルで現在位置を保存する。
		transform.localPosition = new Vector2(transform.localPosition.x,(_orgPos.y+400f));
		// Jumps 400 units above the resting y, then eases down to rest over time seconds; any
		// running tween is stopped first so an unfinished Hide does not keep moving the object.
		// Assigning a Vector2 sets local z to 0.
		iTween.Stop(gameObject);
		iTween.MoveTo(gameObject,iTween.Hash("y",_orgPos.y,"islocal",true,"time",time,"easetype",iTween.EaseType.easeOutSine));
	}
	
	/// <summary>
	/// ウィンドウを隠す
	/// </summary>
	/// <param name="time">アニメーション時間</param>
	public void Hide(float time){
		// ローカルで移動させているため、ローカルで現在位置を保存する。
		transform.localPosition = new Vector2(transform.localPosition.x,_orgPos.y);
		iTween.Stop(gameObject);
		// Reverse of Show: snaps to the resting y, then eases up by 400 units, accelerating as it
		// leaves.
		iTween.MoveTo(gameObject,iTween.Hash("y",_orgPos.y+400f,"islocal",true,"time",time,"easetype",iTween.EaseType.easeInSine));
	}

	/// <summary>
	/// BackButtonを表示、非表示する
	/// </summary>
	/// <param name="active"> true 表示 / false 非表示 </param>
	public void SetActiveBackButton(bool active){
		// These toggles do nothing when called before Awake has found their object.
		if (_backButton == null)
			return;

		_backButton.SetActive(active);
	}

	/// <summary>
	/// Centerを表示,非表示する
	/// </summary>
	/// <param name="active"> true 表示 / false 非表示 </param>
	public void SetActiveCenter(bool active){
		if (_center == null)
			return;
		
		_center.SetActive(active);
	}
	
	/// <summary>
	/// HomeButtonを表示、非表示する
	/// </summary>
	/// <param name="active"> true 表示 / false 非表示 </param>
	public void SetActiveHomeButton(bool active){
		if (_homeButton == null)
			return;
		
		_homeButton.SetActive(active);
	}

	/// <summary>
	/// UserParamを表示、非表示する
	/// 非表示にすると同時にシーン名が表示される
	/// </summary>
	/// <param name="active"> true 表示 / false 非表示 </param>
	public void SetActiveUserStatus(bool active){
		if (_userStatus == null)
			return;

		// The user status block and the scene title are mutually exclusive: showing one hides the
		// other.
		if( active ){
			_userStatus.SetActive(active);
			_textScenTitle.gameObject.SetActive(false);
		} else {
			_userStatus.SetActive(active);
			_textScenTitle.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// 所持素材を表示、非表示する
	/// </summary>
	/// <param name="active"> true 表示 / false 非表示 </param>
	public void SetActiveCenterMaterial(bool active){
		if (_materials == null)
			return;

		_materials.SetActive(active);
	}

	/// <summary>
	/// ユーザーステータスを更新する
	/// ユーザー管理データモデルからユーザーステータス情報を取得し更新する
	/// </summary>
	public void SetUserStatus(){
		// ユーザー名
		_textUserName.text =  ModelManager.UserDataModel.user_param.name;
		
		// ユーザーランク
		_textRank.text = "RANK\n" + ModelManager.UserDataModel.user_param.rank.ToString();
		// 次ランクまでの EXP
		int nextExp = ModelManager.MasterDataModel.GetRankExp( ModelManager.UserDataModel.user_param.rank + 1);

		// EXP fill is current exp over the exp needed for the next rank, e.g. exp 150 with 300
		// needed for rank + 1 gives 0.5.
		_imageExpGauge.fillAmount =  (float)ModelManager.UserDataModel.user_param.exp / (float)nextExp;
		// D2 pads to two digits: ap 5 with max 30 reads "AP:05/30", and the gauge fill is 5/30,
		// about 0.17.
		_textAp.text = "AP:"+ModelManager.UserDataModel.user_param.ap.ToString("D2")+"/"+ModelManager.UserDataModel.user_param.max_ap.ToString("D2");
		_imageApGauge.fillAmount = (float)ModelManager.UserDataModel.user_param.ap / (float)ModelManager.UserDataModel.user_param.max_ap;
	}

	/// <summary>
	/// 戻るボタンに遷移シーンをセットする
	/// 戻るボタンを押す前にシーンが乗っ取られている場合は、セットしない
	/// </summary>
	/// <param name="sceneName">シーン名</param>
	public void SetBackScene(string sceneName){
		// 予約状態中は何もしない
		if ( _reserveScene != string.Empty ){
			// 予約状態を解除
			_reserveScene = string.Empty;
			// A reservation absorbs exactly one overwrite: after ReserveBackScene("A"),
			// SetBackScene("B") leaves the button on A and clears the reservation, so a later
			// SetBackScene("C") takes effect.
			return;
		}
		// シーン登録
		_backButtonSceneChange.SetScene(sceneName);
	}
	
	/// <summary>
	/// シーンのタイトルを設定
	/// </summary>
	/// <param name="sceneTitle">シーンタイトル</param>
	public void SetSceneTitle(string sceneTitle){
		if ( _textScenTitle != null ){
			_textScenTitle.text = sceneTitle;
		}
	}

	/// <summary>
	/// 戻るボタンのシーン移動先を乗っ取り予約する
	/// </summary>
	/// <param name="sceneName">シーン名</param>
	public void ReserveBackScene(string sceneName){
		// 乗っ取りシーン登録
		_reserveScene = sceneName;
		// シーン登録
		_backButtonSceneChange.SetScene(sceneName);
	}

	/// <summary>
	/// APリカバリーボタンをタップ
	/// </summary>
	public void OnClickRecoveryApButton(){
		// Ignores taps that fail the shared 0.1-second availability check, then opens UIManager's
		// dialogPayStone through OpenApRecover with a null argument.
		if(!EventSystemUtil.CheckTapAvailable(0.1f)) return;
		UIManager.Instance.dialogPayStone.OpenApRecover(null);
	}
}
