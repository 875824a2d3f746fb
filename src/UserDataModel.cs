/*
 * Holds the game's client-side state: a singleton MonoBehaviour owns one UserDataModel, one
 * MasterDataModel and one APIManager and exposes them, along with coroutine helpers, through
 * static members. Awake must run before any static accessor is used, because every one of them
 * dereferences the stored instance. UserDataModel keeps the player's data and plain response
 * classes. Its lookups scan the cached arrays, and SetStageProgress indexes stage progress by
 * stage id. It also keeps a news read-history set that is loaded from device storage on first
 * access and saved back whenever an entry is added.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// モデル管理クラス.
/// </summary>
public class ModelManager : MonoBehaviour
{
	/// <summary>
	/// Set once in Awake from the surviving singleton's transform, and shared by every class
	/// deriving from ModelManager.
	/// </summary>
	protected static Transform _Transform;
	/// <summary>
	/// The single live manager. The static properties and coroutine helpers all go through it, so
	/// it must be assigned before any of them is called.
	/// </summary>
	private static ModelManager _instance = null;
	/// <summary>
	/// Read-only; the instance can only be set by Awake, which accepts the first manager and
	/// destroys any later one.
	/// </summary>
	public static ModelManager Instance
	{
		get
		{
			return _instance;
		}
	}

	/// <summary>	ユーザーデータモデル. </summary>
	public UserDataModel userDataModel;
	/// <summary>
	/// The static accessors read and write the instance's public field, so assigning here replaces
	/// the model for every caller that goes through ModelManager.
	/// </summary>
	public static UserDataModel UserDataModel
	{
		get { return _instance.userDataModel; }
		set { _instance.userDataModel = value; }
	}

	/// <summary>	API通信管理. </summary>
	public APIManager apiManager;
	public static APIManager APIManager
	{
		get { return _instance.apiManager; }
		set { _instance.apiManager = value; }
	}

	/// <summary>	マスターデータ. </summary>
	public MasterDataModel masterDataModel;
	public static MasterDataModel MasterDataModel
	{
		get { return _instance.masterDataModel; }
		set { _instance.masterDataModel = value; }
	}
	//--------------------------------------------------------------------------------
	//	初期化
	//--------------------------------------------------------------------------------
	/// <summary>
	/// 初期化 (起動時に1回のみ実行).
	/// </summary>
	void Awake(){
		// A second manager, for example one created again by reloading a scene that contains it,
		// destroys its own GameObject and keeps the first instance and its models untouched.
		if (_instance != null) {
			// 複数create対応
			Destroy(this.gameObject);
			return;
		}
		
		// プロパティ初期化
		_instance = this;
		// Assigned only after the duplicate check, so only the surviving manager's transform is
		// stored.
		_Transform = this.transform;
		
		// ゲーム中は破棄できない
		DontDestroyOnLoad(this.gameObject);
		// The three models are built here rather than in field initializers, so they exist only on
		// the surviving instance and are ready before any Start runs.
		userDataModel = new UserDataModel();
		masterDataModel = new MasterDataModel();
		apiManager = new APIManager();

		// Called after all three models exist, since the user model may reach them through the
		// static accessors.
		userDataModel.StartPlayLog();
	}
	/// <summary>
	/// 初回更新
	/// </summary>
	IEnumerator Start(){
		// 音量などのロード
		SoundManager.loadVolumeData();

		// プッシュ通知関連のロード
		CommonManager.loadPushData();
		// As an IEnumerator, Start runs as a coroutine after every Awake in the scene, so the
		// volume and push data loads can rely on the models built above.
		yield break;
	}
	/// <summary>
	/// 更新
	/// </summary>	
	void Update(){

	}
	/// <summary>
	/// 遅延更新
	/// </summary>
	void LateUpdate(){}
	/// <summary>
	/// 有効化時
	/// </summary>
	void OnEnable(){}
	/// <summary>
	/// 無効化時
	/// </summary>
	void OnDisable(){}
	/// <summary>
	/// リソース開放(Object.DestroyObjectで呼ばれる)
	/// </summary>
	void OnDestroy(){
		// Each model is released and then nulled in turn. The null checks let this run safely when
		// a field was never assigned.
		if(apiManager!=null)
			apiManager.Release();
		apiManager = null;
		if(userDataModel!=null)
			userDataModel.Release();
		userDataModel = null;
		if(masterDataModel!=null)
			masterDataModel.Release();
		masterDataModel = null;
	}
	//--------------------------------------------------------------------------------
	//	コルーチン
	//--------------------------------------------------------------------------------
	/// <summary>
	/// コルーチン開始
	/// </summary>
	/// <returns>コルーチン情報.</returns>
	/// <param name="_routine">コルーチン.</param>
	public static Coroutine SetCoroutine(IEnumerator _routine)
	{
		// Coroutines run on the persistent manager, so they keep running across scene loads until
		// it is destroyed.
		return _instance.StartCoroutine(_routine);
	}
	/// <summary>
	/// コルーチン終了
	/// </summary>
	/// <param name="_name">停止させるコルーチンの名前.</param>
	public static void StopCoroutineWithName(string _name)
	{
		// Uses Unity's name-based StopCoroutine on the singleton, which matches coroutines by the
		// method name given as a string.
		_instance.StopCoroutine( _name );
	}
	/// <summary>
	/// コルーチン全停止
	/// </summary>
	public static void StopCoroutineAll()
	{
		// Stops every coroutine running on the manager, including ones started through
		// SetCoroutine by unrelated callers.
		_instance.StopAllCoroutines();
	}

}

/// <summary>
/// ユーザーデータ保持クラス.
/// </summary>
public class UserDataModel : APIBase
{
	// ユーザ情報.
	public UserParam user_param = new UserParam();
	/// <summary>
	/// Per-player values mirrored from server responses. ClearCache replaces the whole object with
	/// a fresh default one.
	/// </summary>
	public class UserParam
	{
		public string name = null;
		public int rank = 0;
		public int exp = 0;
		public int max_ap = 0;
		public int ap = 0;
		/// <summary>
		/// Nullable. GetRecoveryTimeAp reads it through .Value, so it must be set before that
		/// method is called.
		/// </summary>
		public DateTime? ap_time = null;
		public int material01 = 0;
		public int material02 = 0;
		public int material03 = 0;
		public int material04 = 0;
		public int magic_stone = 0;
		public int ex_melee = 0;
		public int ex_shot = 0;
		public int ex_speed = 0;
		public int ex_defence = 0;
		public int assistant_doll_id = 0;
		public int login_count = 0;
		public DateTime? last_login_time = null;
		public int doll_slot = 0;
		public int doll_slot_ex = 0;
		public int parts_slot = 0;
		public int parts_slot_ex = 0;
		public int main_team_no = 0;
		public int ban_flag = 0;
		public int free_quest_progress = 0;
		public string inherit_code = null;
		public DateTime? inherit_code_date = null;
		public int ingame_tutorial_flag = 0;
		public int ingame_tutorial_progress = 0;
		public int max_material01 = 0;
		public int max_material02 = 0;
		public int max_material03 = 0;
		public int max_material04 = 0;
		public int tutorial_flag = 0;
		public int tutorial_progress = 0;
		/// <summary>
		/// Convert.ToBoolean maps any nonzero tutorial_flag to true, so a stored 2 reads as true.
		/// Assigning writes back 1 or 0.
		/// </summary>
		public bool TutorialFlg
		{
			get { return Convert.ToBoolean(tutorial_flag); }
			set { tutorial_flag = Convert.ToInt32(value); }
		}

		/// <summary>
		/// One shared result object. Each GetRecoveryTimeAp call overwrites and returns this same
		/// instance, so a caller that keeps an earlier result sees it change on the next call.
		/// </summary>
		private RecoveryAp _recoveryAp = new RecoveryAp();
		/// <summary>
		/// Remaining time split into two-digit strings for display, plus the absolute moment the
		/// recovery completes.
		/// </summary>
		public class RecoveryAp
		{
			public string hour = null;
			public string minute = null;
			public string second = null;
			/// <summary>
			/// The target time computed from ap_time plus the recovery seconds. It is not a
			/// countdown.
			/// </summary>
			public DateTime nextTime;
		}

		/// <summary>
		/// ap消費できるかチェック
		/// </summary>
		/// <returns><c>true</c>, if consumption was checked, <c>false</c> otherwise.</returns>
		/// <param name="consumptionAp">消費ap.</param>
		public bool CheckConsumptionAp(int consumptionAp)
		{
			bool result = false;
			// Equal values pass: with ap 10 and a cost of 10 the check returns true.
			if (ap >= consumptionAp) {
				result = true;
			}

			return result;
		}

		/// <summary>
		/// ap回復までの残り時間の取得
		/// type = 0 : 1ap回復までの残り時間
		/// type = 1 : apが最大になるまでの残り時間
		/// </summary>
		/// <returns>回復までの残り時間</returns>
		public RecoveryAp GetRecoveryTimeAp(int type = 0) {
			
			// Local clock time. It is subtracted from nextTime, which is built from ap_time, so
			// both are assumed to be on the same clock.
			DateTime now          = DateTime.Now;
			// The game config gives the seconds needed to regain one AP. Its config_value is
			// truncated to int below.
			MasterDataModel.MstGameConfigs recover = ModelManager.MasterDataModel.GetGameConfig(Defs.GameConfigsId.RECOVERRY_AP_SECONDS);
			int recoveryTime      = 0;

			// type 0 measures one AP interval. type 1 scales it by the missing AP. For example,
			// with 180 seconds per AP, max_ap 50 and ap 45, type 1 gives 180 * 5 = 900 seconds.
			switch (type) {
			case 0 :
				recoveryTime = (int)recover.config_value;
				break;
			case 1 :
				// When ap equals max_ap the product is 0, so nextTime equals ap_time itself.
				recoveryTime = (int)recover.config_value * (max_ap - ap);
				break;
			// Any other type returns null without touching the shared result object.
			default :
				return null;
			}
			
			// Reads ap_time from the singleton's current user_param, not from this object's own
			// field, so the two coincide only when this is the live model's UserParam.
			DateTime nextTime     = ModelManager.UserDataModel.user_param.ap_time.Value.AddSeconds(recoveryTime);
			// Whole seconds left. Continuing the example, if now is 100 seconds after ap_time,
			// then 900 - 100 = 800.
			int      recoveryTimeAp = (int)(nextTime - now).TotalSeconds;
			
			// 800 seconds splits as 800 / 3600 = 0 → "00", (800 % 3600) / 60 = 13 → "13", and 800
			// % 60 = 20 → "20", giving 00:13:20. D2 pads each part to two digits.
			_recoveryAp.hour      = ( recoveryTimeAp / 3600 ).ToString("D2");
			_recoveryAp.minute    = ( (recoveryTimeAp % 3600) / 60 ).ToString("D2");
			_recoveryAp.second    = ( (recoveryTimeAp % 3600) % 60 ).ToString("D2");
			_recoveryAp.nextTime  = nextTime;
			
			return _recoveryAp;
		}
	};

	// プレゼント件数.
	public int present_count = 0;

	/// <summary>	所持人形リスト. </summary>
	public DollParam[] doll_params;
	/// <summary>	所持弾リスト. </summary>
	public PartsParam[] parts_params;
	/// <summary>	ボード情報. </summary>
	public BoardInfoParam board_params;
	/// <summary>	チームリスト. </summary>
	public TeamParam[] team_params;
	/// <summary>	プレゼントリスト. </summary>
	public PresentParam[] present_params;
	/// <summary>	施設リスト. </summary>
	public FacilityParam[] facility_params;
	/// <summary>	指令リスト. </summary>
	public FriendRequestParam[] friend_request_params;
	/// <summary>	町情報リスト. </summary>
	public TownInfoParam[] towninfo_params;
	/// <summary>	キャンペーンタイトル. </summary>
	public string campaign_title;
	/// <summary>	現在のメインストーリーのステージID. </summary>
	public int current_mainstory_stage_id;
	/// <summary>	現在のサイドストーリーのステージID. </summary>
	public int current_sidestory_stage_id;
	/// <summary>	お知らせリスト. </summary>
	public NewsData[] news_data;
	public int townStageId;
	public bool townEventDialogOpen;

	/// <summary>	お知らせ閲覧履歴. </summary>
	private HashSet<int> _newsBrowsingHistory;
	/// <summary>
	/// Lazy accessor. The first read loads the saved history, so BrowseNews and IsNewsBrowsed never
	/// see a null set.
	/// </summary>
	private HashSet<int> newsBrowsingHistory
	{
		get
		{
			if (_newsBrowsingHistory == null) {
				loadNewsData();
			}
			return _newsBrowsingHistory;
		}
	}

	/// <summary>
	/// プレイログ開始
	/// </summary>
	public void StartPlayLog()
	{
	}

	/// <summary>
	/// お知らせを閲覧済みにする
	/// </summary>
	/// <param name="id">お知らせID.</param>
	public void BrowseNews(int id)
	{
		// Saving only when the id is new avoids writing to device storage for repeated views of
		// the same news item.
		if (!newsBrowsingHistory.Contains(id)) {
			newsBrowsingHistory.Add(id);
			saveNewsData();
		}
	}

	/// <summary>
	/// お知らせが閲覧済みかどうか
	/// </summary>
	/// <param name="id">お知らせID.</param>
	public bool IsNewsBrowsed(int id)
	{
		return newsBrowsingHistory.Contains(id);
	}

	/// <summary>
	/// お知らせ閲覧履歴の保存
	/// </summary>
	private void saveNewsData()
	{
		NewsBrowsingHistoryData data = new NewsBrowsingHistoryData();
		// The null-coalescing keeps the save valid, as an empty array, even when the history was
		// never loaded.
		data.ids = (_newsBrowsingHistory ?? new HashSet<int>()).ToArray();
		APIManager.Instance.SaveData<NewsBrowsingHistoryData>(Defs.DeviceSaveKey.d_news.ToString(), ref data);
	}

	/// <summary>
	/// お知らせ閲覧履歴のロード
	/// </summary>
	private void loadNewsData()
	{
		// A fresh empty set is assigned before the load, so a failed load, a missing entry or a
		// null ids array all leave an empty history instead of null.
		_newsBrowsingHistory = new HashSet<int>();
		NewsBrowsingHistoryData data = null;
		// The load's boolean result and both null checks must pass before any id is copied.
		// Duplicate ids in the saved array collapse in the set.
		if (APIManager.Instance.LoadData<NewsBrowsingHistoryData>(Defs.DeviceSaveKey.d_news.ToString(), ref data)
			&& data != null && data.ids != null) {
			foreach (int id in data.ids) {
				_newsBrowsingHistory.Add(id);
			}
		}
	}

	/// <summary>
	/// キャッシュクリア
	/// </summary>
	public void ClearCache()
	{
		// Resets the server-derived data. present_count, townEventDialogOpen and the news read
		// history are left as they are.
		user_param = new UserParam();
		doll_params = null;
		parts_params = null;
		board_params = null;
		team_params = null;
		present_params = null;
		facility_params = null;
		friend_request_params = null;
		towninfo_params = null;
		campaign_title = null;
		// The dictionary is replaced with an empty one, matching its initial state, so
		// SetStageProgress can store into it again.
		stageprogress_list = new Dictionary<int, StageProgressParam>();
		// Zero is the same value these fields start with before SetStageProgress records a current
		// stage.
		current_mainstory_stage_id = 0;
		current_sidestory_stage_id = 0;
		news_data = null;
		townStageId = 0;
	}

	/// <summary>
	/// ユーザー人形IDから配列のインデックスを取得
	/// </summary>
	/// <returns>インデックス(見つからなければ-1).</returns>
	/// <param name="usr_doll_id">ユーザー人形ID.</param>
	public int GetDollIdKey(int usr_doll_id)
	{
		// -1 is the not-found result, which SetAssistantFlag checks for.
		int key = -1;
		// The loop has no break, so if two dolls share an id the index of the last one is
		// returned. doll_params must be non-null here.
		for (int i = 0; i < doll_params.Length; i++) {
			if (doll_params[i].id == usr_doll_id) {
				key = i;
			}
		}
		return key;
	}

	/// <summary>
	/// ユーザー人形IDから人形情報を取得
	/// </summary>
	/// <param name="usr_doll_id">ユーザー人形ID.</param>
	public DollParam GetDollByUserDollId(int usr_doll_id)
	{
		// Same scan as GetDollIdKey, including the last-match rule, but it returns the element
		// itself or null when nothing matches.
		int key = -1;
		for (int i = 0; i < doll_params.Length; i++) {
			if (doll_params[i].id == usr_doll_id) {
				key = i;
			}
		}
		if (key != -1) {
			return doll_params[key];
		}
		return null;
	}

	/// <summary>
	/// 秘書人形のマスターIDを取得
	/// </summary>
	/// <param name="callback">取得したマスターIDを受け取るコールバック.</param>
	public IEnumerator GetMstAssistantDollId(Action<int> callback)
	{
		// The callback is invoked before the single yield, so it has already run by the first
		// MoveNext of this enumerator.
		int index = GetAssistantDollIdKey();
		// With no doll flagged as assistant, it falls back to the first doll in the array after
		// logging an error.
		if (index < 0) {
			Debug.LogError("==GARNEBEX GetAssistantDollId() Assistant Doll Not Found!!");
			callback(doll_params[0].doll_id);
		} else {
			callback(doll_params[index].doll_id);
		}
		// Yields once so the method can be run as a coroutine. The result has already been
		// delivered.
		yield return null;
	}

	/// <summary>
	/// 秘書人形のユーザー人形IDを取得
	/// </summary>
	private int GetAssistantDollId()
	{
		// Returns the user doll id of the flagged doll, not its array index. If several dolls are
		// flagged, the last one wins, and -1 means none is flagged.
		int id = -1;
		for (int i = 0; i < doll_params.Length; i++) {
			if (doll_params[i].assistant_flag == 1) {
				id = doll_params[i].id;
			}
		}
		return id;
	}

	/// <summary>
	/// 秘書人形の配列のインデックスを取得
	/// </summary>
	private int GetAssistantDollIdKey()
	{
		int key = -1;
		// Unlike GetAssistantDollId, this scan tolerates a null doll_params and then reports -1.
		if (doll_params != null) {
			for (int i = 0; i < doll_params.Length; i++) {
				if (doll_params[i].assistant_flag == 1) {
					key = i;
				}
			}
		}
		return key;
	}

	/// <summary>
	/// 秘書人形の変更
	/// </summary>
	/// <param name="usr_doll_id">新しい秘書人形のユーザー人形ID.</param>
	public void ChangeAssistantDollId(int usr_doll_id)
	{
		// The old assistant is cleared before the new one is set. If the same doll is passed, it
		// ends up flagged again; in the reverse order it would end up cleared. With no current
		// assistant, the -1 id finds no doll and the clear does nothing.
		SetAssistantFlag(GetAssistantDollId(), 0);
		// Setting the flag also locks the doll and records it in user_param.assistant_doll_id. The
		// doll cleared above keeps its lock flag.
		SetAssistantFlag(usr_doll_id, 1);
	}

	/// <summary>
	/// 秘書フラグの設定(秘書にした人形はロックする)
	/// </summary>
	private void SetAssistantFlag(int usr_doll_id, int flag)
	{
		// An unknown id leaves every doll and user_param unchanged.
		int key = GetDollIdKey(usr_doll_id);
		if (key < 0) {
			return;
		}
		doll_params[key].assistant_flag = flag;
		// Only a flag of 1 touches lock_flag and assistant_doll_id. Clearing with 0 changes
		// assistant_flag alone.
		if (flag == 1) {
			doll_params[key].lock_flag = flag;
			user_param.assistant_doll_id = usr_doll_id;
		}
	}

	/// <summary>
	/// 人形情報の差し替え
	/// </summary>
	public void ChangeDollParam(int usr_doll_id, DollParam doll_param)
	{
		// The id must be present in doll_params. The found index is written directly, with no
		// check against -1.
		int key = GetDollIdKey(usr_doll_id);
		doll_params[key] = doll_param;
	}

	/// <summary>
	/// 施設情報の取得
	/// </summary>
	/// <param name="facility_id">施設ID.</param>
	/// <param name="callback">取得した施設情報を受け取るコールバック.</param>
	public IEnumerator GetFacility(int facility_id, Action<FacilityParam> callback)
	{
		FacilityParam param = null;
		// Scans every facility and keeps the last match. The callback receives null when no
		// facility_id matches.
		for (int i = 0; i < facility_params.Length; i++) {
			if (facility_params[i].facility_id == facility_id) {
				param = facility_params[i];
			}
		}
		callback(param);
		yield return null;
	}

	/// <summary>
	/// チームに所属している人形IDの一覧(重複なし)
	/// </summary>
	public List<int> GetTeamMembers()
	{
		List<int> members = new List<int>();
		// Reads the singleton's team_params rather than this instance's. Every team contributes
		// all three slots, whatever value they hold.
		foreach (TeamParam team in ModelManager.UserDataModel.team_params) {
			members.Add(team.doll_id01);
			members.Add(team.doll_id02);
			members.Add(team.doll_id03);
		}
		// Distinct keeps the first occurrence of each value in order. For example, teams {1, 2, 0}
		// and {2, 3, 0} give [1, 2, 0, 3].
		return members.Distinct().ToList();
	}

	/// <summary>
	/// ユーザー弾IDから弾情報を取得
	/// </summary>
	/// <param name="usr_parts_id">ユーザー弾ID.</param>
	public PartsParam GetPartsByUserPartsId(int usr_parts_id)
	{
		int key = -1;
		for (int i = 0; i < parts_params.Length; i++) {
			if (parts_params[i].id == usr_parts_id) {
				key = i;
				// Stops at the first match, unlike the doll lookups, which keep scanning and
				// return the last match.
				break;
			}
		}
		if (key != -1) {
			return parts_params[key];
		}
		return null;
	}

	/// <summary>
	/// ステージ進捗の設定
	/// </summary>
	public void SetStageProgress(StageProgressParam[] stage_progress)
	{
		for (int i = 0; i < stage_progress.Length; i++) {
			// Entries are stored by stage_id, so a later entry with the same id replaces the
			// earlier one, whether it came from this call or an earlier one.
			stageprogress_list[stage_progress[i].stage_id] = stage_progress[i];
			// Each stage marked current overwrites the matching current-stage id. If the array
			// holds several current stages of one kind, the last one is kept.
			if (stage_progress[i].current_flag) {
				// The stage must exist in the master data. A stage type of 1 routes to the main
				// story; every other type routes to the side story.
				if (ModelManager.MasterDataModel.GetStage(stage_progress[i].stage_id).type == 1) {
					current_mainstory_stage_id = stage_progress[i].stage_id;
				} else {
					current_sidestory_stage_id = stage_progress[i].stage_id;
				}
			}
		}
	}

	public IEnumerator SetDebugUserParam(UserParam param)
	{
		yield return null;
	}

	public IEnumerator SetDebugDollParams(DollParam[] param)
	{
		yield return null;
	}

	public IEnumerator SetDebugPresentParams(PresentParam[] param)
	{
		yield return null;
	}

	public IEnumerator SetDebugFacilityParams(FacilityParam[] param)
	{
		yield return null;
	}

	// 所持人形情報.
	[Serializable]
	public class DollParam : INodeData
	{
		/// <summary>
		/// User-specific doll id. The lookups and assistant methods match on this, while doll_id is
		/// the master id handed to GetMstAssistantDollId's callback.
		/// </summary>
		public int id = 0;
		public int doll_id = 0;

		/// <summary>	二つ名を含まない名だけの名前	</summary>
		/// <remarks>	現行rcの場合は、名前から二つ名の部分を取り除いた物が格納される	</remarks>
		public string name = null;

		/// <summary> 名前 </summary>
		/// <remarks> ver3.2以降で扱われるデータ項目 </remarks>
		public string basic_name = null;

		/// <summary> 二つ名。空の場合は nullまたは空文字列</summary>
		/// <remarks> ver3.2以降で扱われるデータ項目 </remarks>
		public string variation_name = null;

		/// <summary> 名前無し人形：名前ナンバー	</summary>
		/// <remarks> ver3.2以降で扱われるデータ項目 </remarks>
		public int basic_num = 0;

		/// <summary> 名前無し人形：二つ名ナンバー </summary>
		/// <remarks> ver3.2以降で扱われるデータ項目 </remarks>
		public int variation_num = 0;

		public int rarity = 0;
		public int type = 0;
		public int total = 0;
		public int hp = 0;
		public int ability = 0;
		public int melee = 0;
		public int shot = 0;
		public int speed = 0;
		public int defence = 0;
		public int max_melee = 0;
		public int max_shot = 0;
		public int max_speed = 0;
		public int max_defence = 0;

		public int esp_id = 0;
		public string esp_name = null;
		public string esp_description = null;

		public int ability_01_id = 0;
		public string ability_01_name = null;
		public string ability_01_description = null;

		public int ability_02_id = 0;
		public string ability_02_name = null;
		public string ability_02_description = null;

		public int ability_03_id = 0;
		public string ability_03_name = null;
		public string ability_03_description = null;

		public string mod_state = null;

		// ver3.2までの射撃1保持
		public int shot_type_01 = 0;
		public string shot_01_name = null;
		public int[] shot_type_01_child = null;

		// ver3.2までの射撃2保持
		public int shot_type_02 = 0;
		public string shot_02_name = null;
		public int[] shot_type_02_child = null;

		// ver3.2までの射撃3保持
		public int shot_type_03 = 0;
		public string shot_03_name = null;
		public int[] shot_type_03_child = null;

		// ver3.2までの白兵1保持
		public int melee_type_01 = 0;
		public string melee_01_name = null;
		public int[] melee_type_01_child = null;

		// ver3.2までの白兵2保持
		public int melee_type_02 = 0;
		public string melee_02_name = null;
		public int[] melee_type_02_child = null;

		// ver3.2までの白兵3保持
		public int melee_type_03 = 0;
		public string melee_03_name = null;
		public int[] melee_type_03_child = null;

		public string defence_name = null; // 防御
		public int defence_type_01 = 0; // 防御力(機動)
		public int defence_type_02 = 0; // 防御力(重装)
		public int defence_type_03 = 0; // 防御力(砲台)
		public int[] defence_type_01_child = null;

		public string evasion_name = null; // 回避
		public int evasion_type_01 = 0; // 回避力(機動)
		public int evasion_type_02 = 0; // 回避力(重装)
		public int evasion_type_03 = 0; // 回避力(砲台)
		public int[] evasion_type_01_child = null;
		public int[] evasion_type_02_child = null;

		public int lock_flag = 0;
		public int new_flag = 0;
		public int assistant_flag = 0;

		/// <summary> 売却フラグ</summary>
		/// <remarks> 1:売却不可, 0: 売却可. </remarks>
		public int unsalable_flag = 0;

		/// <summary> リミット解除カウント数. </summary>
		public int limit_over_count = 0;

		/// <summary> リミット解除ゲージ. </summary>
		public int limit_over_gauge = 0;

		public int UserId{
			get
			{
				return id;
			}
		}
	
		public int MasterId{
			get
			{
				return doll_id;
			}
		}
	
		/// <summary>
		/// The name exposed through INodeData comes from basic_name, not from the name field.
		/// </summary>
		public string Name{
			get
			{
				return basic_name;
			}
		}
	
		public int Rarity{
			get
			{
				return rarity;
			}
		}
	
		public int Type{
			get
			{
				return type;
			}
		}
	
		public int Total{
			get
			{
				return total;
			}
		}
	
		public int Hp{
			get
			{
				return hp;
			}
		}
	
		public int Ability{
			get
			{
				return ability;
			}
		}
	
		public int Melee{
			get
			{
				return melee;
			}
		}
	
		public int Shot{
			get
			{
				return shot;
			}
		}
	
		public int Speed{
			get
			{
				return speed;
			}
		}
	
		public int Defence{
			get
			{
				return defence;
			}
		}
	
		/// <summary>
		/// Dolls have no level or size here; these members return constant zeros so that DollParam
		/// satisfies the same INodeData interface as PartsParam.
		/// </summary>
		public int Level{
			get{
				return 0;
			}
		}
	
		public int Size{
			get{
				return 0;
			}
		}

		public int NameSortSpecilaSize{
			get{
				return 0;
			}
		}
	}

	// 所持弾情報.
	[Serializable]
	public class PartsParam : INodeData
	{
		/// <summary> ユーザー固有ID </summary>
		public int id = 0;

		public int parts_id = 0;
		public string name = null;
		public int rarity = 0;
		public int type = 0;
		public int total = 0;
		public int shape_type = 0;
		public int level = 0;

		/// <summary>
		/// 強化(level)時に上昇(減少)したステータスの値
		/// </summary>
		public int bonus_level = 0;
		public int max_level = 0;
		public int exp = 0;
		public int hp = 0;
		public int ability = 0;
		public int melee = 0;
		public int shot = 0;
		public int speed = 0;
		public int defence = 0;

		/// <summary>
		/// ツール画面レベルMAX時のステータス
		/// </summary>
		public int max_hp = 0;
		public int max_ability = 0;
		public int max_melee = 0;
		public int max_shot = 0;
		public int max_speed = 0;
		public int max_defence = 0;
		/// <summary>
		/// 戦闘可能タイマー
		/// </summary>
		public int max_stamina = 0;

		/// <summary>
		/// ギミック情報
		/// </summary>
		public int mod_id = 0;
		public int mod_type = 0;
		public string mod_name = null;
		public string mod_description = null;

		/// <summary> チーム所属フラグ(1:装備中).</summary>
		public int equip_flag = 0;
		/// <summary> イベントアイコン(0:イベントアイコンなし).</summary>
		public string event_icon = null;
		/// <summary> 装備人形(装備していなければ0).</summary>
		public int used_id = 0;
		/// <summary> 新着フラグ(最初に見たかどうか).</summary>
		public int new_flag = 0;
		/// <summary> ロックフラグ(1:ロック).</summary>
		public int lock_flag = 0;
		/// <summary>追加予定の変わり身</summary>
		public int ReplaceMod_id = 0;
		public float AttackVal;
		public int AttackType;
		public float CoolTimeVal;
		public int CoolTimeType;

		public int[] addition_ids = null;
		
		/// <summary>
		/// UserId and MasterId map onto id and parts_id, the same way they do for dolls, so callers
		/// can handle both types through INodeData.
		/// </summary>
		public int UserId{
			get
			{
				return id;
			}
		}
		
		public int MasterId{
			get
			{
				return parts_id;
			}
		}

		public string Name{
			get
			{
				return name;
			}
		}
		
		public int Rarity{
			get
			{
				return rarity;
			}
		}
		
		public int Type{
			get
			{
				return type;
			}
		}
		
		public int Total{
			get
			{
				return total;
			}
		}
		
		public int Hp{
			get
			{
				return hp;
			}
		}
		
		public int Ability{
			get
			{
				return ability;
			}
		}
		
		public int Melee{
			get
			{
				return melee;
			}
		}
		
		public int Shot{
			get
			{
				return shot;
			}
		}
		
		public int Speed{
			get
			{
				return speed;
			}
		}
		
		public int Defence{
			get
			{
				return defence;
			}
		}
		
		public int Level{
			get{
				return level;
			}
		}
		
		public int Size{
			get{
				return shape_type;
			}
		}
		
		/// <summary>
		/// Shape 3 is reported as 2 for name sorting, so shapes 2 and 3 group together, while Size
		/// still returns 3.
		/// </summary>
		public int NameSortSpecilaSize{
			get{
				if( shape_type == 3 ) {
					return 2;
				}
				return shape_type;
			}
		}
	}

	// ボード情報.
	public class BoardInfoParam
	{
		public string board_info = null;
		public int doll_hp = 0;
		public int doll_ability = 0;
		public int doll_melee = 0;
		public int doll_shot = 0;
		public int doll_speed = 0;
		public int doll_defence = 0;
	}

	// チーム情報.
	public class TeamParam
	{
		public int team_no = 0;
		public int doll_id01 = 0;
		public int doll_id02 = 0;
		public int doll_id03 = 0;
		public int team_param = 0;

		/// <summary>	人形連携フラグ(2人人形;1/3人人形;0)	</summary>
		public bool combination_flag = false;
		public string pair_name = null;

		public int mag_melee = 0;
		public int mag_shot = 0;
		public int mag_speed = 0;
		public int mag_defence = 0;
	}

	// プレゼント情報.
	public class PresentParam
	{
		public int present_id = 0;
		public int present_type = 0;
		public int master_id = 0;
		public string title = null;
		public string message = null;
		public string name = null;
		public int number = 0;
		public string created_at = null;
	}

	// 施設情報.
	public class FacilityParam
	{
		public int id = 0;
		public int facility_id = 0;
		public string name = null;
		public int level = 0;
		public int resource_type = 0;
		public int production = 0;
		public int max_production = 0;
		/// <summary>
		/// Nullable, so a facility that is not upgrading can leave both dates unset.
		/// </summary>
		public DateTime? upgrade_start_date = null;
		public DateTime? upgrade_end_date = null;
	}

	// 町情報.
	public class TownInfoParam
	{
		public string name = null;
		public int map_type = 0;
		public string map_img = null;
		public EventLocaleData[] event_list = null;
	}

	// イベントリスト情報 ロケール.
	[Serializable]
	public class EventLocaleData
	{
		public int event_type = 0;
		public int sub_type = 0;
		public int locale = 0;
		public int difficulty = 0;
		public string doll_prefab = null;
		public int rarity = 0;
		public int type = 0;
		public bool new_flag = false;
		public bool lock_flag = false;
		public string event_page = null;
		/// <summary>
		/// Initialized to an empty string, while the other string fields in this class start as
		/// null.
		/// </summary>
		public string banner_img = string.Empty;
		public int ep_id = 0;
		public int event_id = 0;
		public int ep_type = 0;
		public int total_ep = 0;
		public int next_ep = 0;
		public int use_ep = 0;
		public DateTime? show_start_date = null;
		public DateTime? show_end_date = null;
		public bool event_new_flag = false;
		public int event_script = 0;
		public DateTime? start_date = null;
		public DateTime? end_date = null;
		public EventData[] event_data = null;
		public string reward_page = null;
	}

	// イベントリスト情報 クエスト.
	[Serializable]
	public class EventData
	{
		public int chapter = 0;
		public int episode = 0;
		public int no = 0;
		public string title = null;
		public int story_progress = 0;
		public int ap_cost = 0;
		public string difficulty_name = null;
		public bool clear_flag = false;
		public int stage_id = 0;
		public OpponentData[] opponent_list = null;
		public RewardData[] reward_list = null;
		public string reward_page = null;
	}

	// 鎮守府リスト情報.
	public class TownInfo
	{
		public string name = null;
		public int map_type = 0;
		public string map_img = null;
		public TownLocaleData[] local_data_list = null;
	};
	
	// 鎮守府リスト情報 ロケール.
	public class TownLocaleData
	{
		public int event_type = 0;
		public int fragment = 0;
		public string title = null;
		/// <summary>
		/// Starts at ProductType.NONE instead of an enum value of zero, so an unset icon has an
		/// explicit value.
		/// </summary>
		public Defs.ProductType icon_type = Defs.ProductType.NONE;
		public string icon_id = null;
		public int icon_locale = 0;
		public DateTime? start_date = null;
		public DateTime? end_date = null;
		public bool new_flag = false;
		public bool clear_flag = false;
		public bool current_flag = false;
		public QuestData[] quest_data = null;
	};
	
	// 鎮守府リスト情報 クエスト.
	public class QuestData
	{
		public int event_type = 0;
		public int sub_type = 0;
		public int stage_id = 0;
		public int race_id = 0;
		public string title = null;
		public int ap_cost = 0;
		public bool new_flag = false;
		public bool clear_flag = false;
		public bool current_flag = false;
	};
	
	// クエストリスト情報.
	public class QuestDataDetail
	{
		public string title = null;
		public int story_progress = 0;
		public int ap_cost = 0;
		public string difficulty_name = null;
		public int stage_id = 0;
		public OpponentData[] opponent_list = null;
		public RewardData[] reward_list = null;
	};

	/// <summary>	ステージプログレス情報	</summary>
	public Dictionary<int, StageProgressParam> stageprogress_list = new Dictionary<int, StageProgressParam>();
	/// <summary>
	/// The value type of stageprogress_list, which is keyed by stage_id. Its three mission flags
	/// are stored per stage.
	/// </summary>
	public class StageProgressParam
	{
		public int stage_id = 0;
		public bool new_flag = false;
		public bool clear_flag = false;
		public bool current_flag = false;
		public bool mission1_flag = false;
		public bool mission2_flag = false;
		public bool mission3_flag = false;
	}

	// 対戦相手情報.
	[Serializable]
	public class OpponentData
	{
		public int id = 0;
		public string doll_prefab = null;
		public int power = 0;
		public int rarity = 0;
		public int type = 0;
	};

	// ストーリー情報
	[Serializable]
	public class StoryData
	{
		public string scene_name = null;
		public bool archive_flag = false;
	};

	// 物語アーカイブ情報.
	public class StoryArchiveParam
	{
		public string name = null;
		public int story_archive_type = 0;
		public StoryArchiveListData[] story_archive_list = null;
	};
	
	// 物語アーカイブ情報 チャプター.
	[Serializable]
	public class StoryArchiveListData
	{
		public int story_archive_chapter = 0;
		public StoryArchiveData[] story_archive_data = null;
	}
	
	// 物語アーカイブ情報.
	[Serializable]
	public class StoryArchiveData
	{
		public int episode = 0;
		public string scene_name = null;
		public string title = null;
	}

	// 任務情報.
	public class RequestData
	{
		public int id = 0;
		public string request = null;
		public int request_progress = 0;
		public int request_goal = 0;
		public bool goal_flag = false;
		public string transition = null;
	}

	// 報酬情報.
	[Serializable]
	public class RewardData
	{
		public int id = 0;
		public int reward_type = 0;
		public int reward_id = 0;
		public int reward_num = 0;
		public string reward_disp_num = null;
		public bool first_flag = false;
	}

	// お知らせ情報.
	public class NewsData
	{
		public int news_id = 0;
		public int news_type = 0;
		public string title = null;
		public string created_at = null;
		public string transition = null;
		public string button_text = null;
		public string file = null;
	}

	// アイテムリスト情報.
	public class BonusItemList
	{
		public int bonus_item_id = 0;
		public int goods_type = 0;
		public int goods_id = 0;
		public string name = null;
		public int num = 0;
		public int obtained_flag = 0;
	}

	// 指令情報.
	public class FriendRequestParam {
		public int id = 0;
		public string name = null;
	}
	
	// ガチャ.
	public class GoodsDataParam
	{
		public int goods_type = 0;
		public int goods_id = 0;
	}

	// ロック.
	public class LockParam
	{
		public int lock_flag = 0;
	}

	// 物語開放.
	public class OpenStory
	{
		public int event_type = 0;
		public int chapter = 0;
		public int episode = 0;
		public string title = null;
	}

	// アイテム情報.
	public class ItemData
	{
		public int item_type = 0;
		public int item_id = 0;
		public int num = 0;
	}

	// 弾幅広げる情報.
	public class PartsLevelupInfo
	{
		public int doll_id = 0;
		public int levelup_parts_count = 0;
		public int levelstop_parts_count = 0;
	}

	// イベントリスト情報 ポイント報酬.
	public class EventPointRewardData
	{
		public int threshold = 0;
		public int accept_flag = 0;
		public int loop_flag = 0;
		public EventPointItemData[] item_list = null;
	}
	
	// イベントリスト情報 報酬アイテム情報.
	public class EventPointItemData
	{
		public int item_type = 0;
		public int item_id = 0;
		public int num = 0;
	}
		
	// イベントリスト情報 ポイント交換.
	public class EventPointChangeData
	{
		public int change_id = 0;
		public int change_ep = 0;
		public int change_count = 0;
		public int change_limit = 0;
		public EventPointItemData[] item_list = null;
	}

	/// <summary>
	/// イベントランキング情報取得. 自分用.
	/// </summary>
	public class EventUserRankingData
	{
		public int user_id;
		public string name;
		public int doll_id;
		public int rank;
		public int total_ep;
		public int eventpoint_id;
	}

	/// <summary>
	/// イベントランキング情報取得.
	/// </summary>
	public class EventRankingData
	{
		public int user_id;
		public string name;
		public int doll_id;
		public int rank;
		public int total_ep;
		public int eventpoint_id;
	}

	///////////////////////////////////////////////////////////////////
	//パラメータ　無し
	public class EmptyParam
	{
	}
	///////////////////////////////////////////////////////////////////
	/// ショップなどで使用するアイテム情報
	public class UserItemParam
	{
		public int id = 0;
		/// <summary>
		/// A direct cast of id to the enum. An id with no matching member still casts, and
		/// GetFileName sends it to the default branch.
		/// </summary>
		public Defs.UserItemType itemType
		{
			get
			{
				return (Defs.UserItemType)id;
			}
		}
		
		public static string GetFileName(Defs.UserItemType id)
		{
			string result;
			// Only RARE_DROP_TURBO has an icon file name. Every other type returns string.Empty
			// and logs the id.
			switch (id) {
			case Defs.UserItemType.RARE_DROP_TURBO:
				result = "item_q_icon_01";
				break;
			default:
				result = string.Empty;
				Debug.Log("id=" + id);
				break;
			}
			return result;
		}
	}
	///////////////////////////////////////////////////////////////////
	/// 行動リソースと、お知らせ受け取りのみのユーザー情報
	public class UserDataResponse
	{
		/// <summary>
		/// Carries the same two fields as UserDataModel's user_param and present_count, as a
		/// response that updates only those.
		/// </summary>
		public UserParam	user_param;						//ユーザ情報
		public int			present_count;					//プレゼント件数
	}
	
	/// ログイン情報
	public class LoginResponse
	{
		/// <summary> APサーバから払い出されるGUID. </summary>
		public string	guid;
		
		/// <summary> APサーバから払い出されるトークン. </summary>
		public string	token;
		
		/// <summary> ユーザー情報. </summary>
		public UserParam	user_param;
		
		/// <summary> DeviceKey. </summary>
		public int contact_id;
	}
	
	/// 引き継ぎ実施
	public class MigrationResponse
	{
		/// <summary> GUID. </summary>
		public string	guid;
		
		/// <summary> DeviceKey. </summary>
		public int contact_id;
	}
	
	/// 所持人形リスト取得
	public class GetDollListResponse
	{
		public DollParam[] dolls = null;			//具体的な中身ConvertDollParamを参照
	}
	
	/// 所持弾リスト取得
	public class GetPartsListResponse
	{
		public PartsParam[] parts = null;			//具体的な中身ConvertPartsParamを参照
	}
	
	/// ボード情報取得
	public class GetBoardInfoResponse
	{
		public string board_info = null;
		public int doll_hp = 0;
		public int doll_ability = 0;
		public int doll_melee = 0;
		public int doll_shot = 0;
		public int doll_speed = 0;
		public int doll_defence = 0;
		/// <summary>
		/// The base_ values come in addition to the fields mirrored by BoardInfoParam, so this
		/// response holds more than the cached board_params keeps.
		/// </summary>
		public int base_doll_melee = 0;
		public int base_doll_shot = 0;
		public int base_doll_speed = 0;
		public int base_doll_defence = 0;
	}
	
	/// チーム情報取得
	public class GetTeamListResponse
	{
		public TeamParam[] teams = null;			//具体的な中身ConvertTeamParamを参照
	}
	
	/// プレゼント情報取得
	public class GetPresentListResponse
	{
		public PresentParam[] presents = null;			//具体的な中身ConvertPresentParamを参照
	}
	
	/// 施設情報取得
	public class GetFacilityInfoResponse
	{
		public FacilityParam[] facility = null;			//具体的な中身ConvertFacilityParamを参照
	}
	
	/// 支払い情報取得
	public class GetPaymentInfoResponse
	{
		public int magic_stone_total = 0;
		public int magic_stone = 0;
		public int magic_stone_free = 0;
	}
	
	/// クエスト開始
	public class StartQuestResponse
	{
		public string scene_name = null; 			//シーン名
	}
	
	/// 指令リスト取得
	public class GetFriendRequestResponse
	{
		public FriendRequestParam[] user_list = null;			//具体的な中身ConvertFriendRequestParamを参照
	}
	
	/// 町情報取得
	public class GetTownInfoResponse
	{
		public TownInfoParam[] map_list = null;			//具体的な中身ConvertTownInfoParamを参照
		public string campaign_title = null; 			//キャンペーンタイトル
	}
	
	/// ステージ進捗取得
	public class GetStageProgressResponse
	{
		public StageProgressParam[] progress_list = null;			//具体的な中身ConvertStageProgressParamを参照
	}
	
	/// クエストリスト取得
	public class GetQuestListResponse
	{
		public EventData[] quest_list = null;			//具体的な中身ConvertEventDataを参照
	}
	
	/// お知らせ情報取得
	public class GetNewsListResponse
	{
		public NewsData[] news = null;			//具体的な中身ConvertNewsDataを参照
	}
	
	/// ログインボーナス取得
	public class GetLoginBonusResponse
	{
		public BonusItemList[] bonus_item_list = null;			//具体的な中身ConvertBonusItemListを参照
		public int obtain_bonus_id = 0;
	}
	
	/// プレゼント受取り
	public class GetPresentResponse
	{
	}
	
	/// プレゼント一括受取り
	public class GetPresentAllResponse
	{
		public PresentParam[] presents = null;			//具体的な中身ConvertPresentParamを参照
	}
	
	/// ガチャ実行
	public class PlayGachaResponse
	{
		public GoodsDataParam[] results = null;			//獲得物リスト
		public int	junk = 0;							//汎用物.
		public OpenStory[] open_story = null;			//開放した物語
	}

	/// 決済
	public class PaymentResponseParam
	{
		/// <summary>
		/// Uses MasterDataModel's Goods type, so payment results share their shape with the master
		/// data.
		/// </summary>
		public MasterDataModel.Goods[] goods = null;	// 商品情報
		public int magic_stone = 0;			//マジックストーン所持数.
		public int monthly_charge = 0;		//今月決済額.
	}
	
	/// 行動力回復
	public class RecoveryApResponse
	{
		public int before_recovery_ap = 0;		//使用前に回復していた行動力.
		public int max_ap = 0;					//最大行動力.
		public int magic_stone = 0;				//マジックストーン所持数.
	}
	
	/// 人形格納数増加
	public class ExpandSlotResponse
	{
		public int before_limit = 0;	//拡張前の限界値.
		public int current_limit = 0;	//現在の限界値.
		public int magic_stone = 0;		//マジックストーン所持数.
	}
	
	/// 人形売却
	public class SellDollResponse
	{
		public int doll_num = 0;	//売却人形数
		public int ex_melee = 0;	//白兵経験値所持数
		public int ex_shot = 0;		//射撃経験値所持数
		public int ex_speed = 0;	//機動経験値所持数
		public int ex_defence = 0;	//防御経験値所持数
	}
	
	/// 弾売却
	public class SellPartsResponse
	{
		public int parts_num = 0;	//売却弾数
		public int ex_melee = 0;	//白兵経験値所持数
		public int ex_shot = 0;		//射撃経験値所持数
		public int ex_speed = 0;	//機動経験値所持数
		public int ex_defence = 0;	//防御経験値所持数
	}
	
	/// 人形運用ボーナス
	public class SetDollBonusResponse
	{
		public int ex_melee = 0;	//白兵経験値所持数
		public int ex_shot = 0;		//射撃経験値所持数
		public int ex_speed = 0;	//機動経験値所持数
		public int ex_defence = 0;	//防御経験値所持数
		public int melee = 0;	//白兵
		public int shot = 0;	//射撃
		public int speed = 0;	//機動
		public int defence = 0;	//防御
	}
	
	/// レース情報取得
	public class GetRaceInfoResponse
	{
		public string race_name = null;			//レース名
		public int course_id = 0;					//コースID
		public string team_name = null;			//相手陣営名
		public string user_name = null;			//自陣営名
		public string bgm = null;					//レースBGM
		public int time_limit = 0;					//レース時間
		public int victory_terms_1 = 0;			//勝利条件１
		public int victory_terms_2 = 0;			//勝利条件２
		public int attribute1_flag = 0;			//属性条件 機動
		public int attribute2_flag = 0;			//属性条件 重装
		public int attribute3_flag = 0;			//属性条件 砲台
		public int rarity1_flag = 0;				//レア度条件 レア度１
		public int rarity2_flag = 0;				//レア度条件 レア度２
		public int rarity3_flag = 0;				//レア度条件 レア度３
		public int rarity4_flag = 0;				//レア度条件 レア度４
		public MasterDataModel.MstEnemyDoll[]	enemy_dolls = null;		//敵軍人形リスト
		public string campaign_title = null; 		//キャンペーンタイトル
	}
	
	/// クエスト終了
	public class GetEndQuestResponse
	{
		public OpenStory[] open_story = null;				//開放した物語
		public ItemData[] item_list = null;				//獲得アイテム一覧
		public ItemData[] first_reward = null;				//初回報酬
		public PartsLevelupInfo[] parts_levelup_info = null; 	//解放弾数増加情報
		/// <summary>
		/// The before_ and after_ pairs below let a caller compare the limits from before and after
		/// the quest without holding copies of the old values.
		/// </summary>
		public bool rankup_reward_flag = false;					//ランクアップ報酬取得フラグ
		public int material_01 = 0;							//資材１
		public int material_02 = 0;							//資材２
		public int material_03 = 0;							//資材３
		public int material_04 = 0;							//資材４
		public int magic_stone = 0;							//マジックストーン
		public int ap = 0;									//行動力
		public int before_max_ap = 0;							//最大行動力(前)
		public int after_max_ap = 0;							//最大行動力(後)
		public int before_parts_slot = 0;						//弾数所持数上限(前)
		public int after_parts_slot = 0;						//弾数所持数上限(後)
		public int rank = 0;									//ランク
		public bool rankup_flag = false;						//ランクアップフラグ
		public int exp = 0;									//指揮官経験値
		public int parts_exp = 0;								//弾経験値
		public int obtain_user_exp = 0;						//獲得指揮官経験値
		public int get_ep = 0;								//獲得イベントポイント数
		public int total_ep = 0;								//累積イベントポイント数
		public int use_ep = 0;								//消費イベントポイント数
		public int bonus_ep = 0;								//ボーナスイベントポイント数

		/// <summary>	ポイント報酬	</summary>
		public EventPointRewardData[] event_point_reward = null;
	}

	/// <summary>
	/// 人形リミットオーバー.
	/// </summary>
	public class DollLimitOverResponse
	{
		/// <summary>
		/// Carries a whole DollParam. A caller can swap it into the cached array with
		/// ChangeDollParam, keyed by its id.
		/// </summary>
		public DollParam data_doll;
	}

	/// <summary>
	/// イベントリスト情報取得 報酬受取り/交換.
	/// </summary>
	public class EventpointRewardResponse
	{
		public int			total_ep;				// 累計獲得イベントポイント
		public int			next_ep;				// 次の報酬までに必要な獲得イベントポイント.
		public int			ep_type;				// ランキング区分.
		public EventPointRewardData[]		reward_list;		// ポイント報酬リスト.	
		public int			use_ep;					// 使用イベントポイント.
		public EventPointChangeData[]		change_list;		// ポイント報酬リスト.
		public EventUserRankingData		user_ranking_data;	// ランキング情報.
		public EventRankingData[]			ranking_data;		// ランキングリスト.
	}
	
	//サーバーから情報の返ってこないもの
	//引数があるもの(DollParam等)は情報を保持するように返っているが、
	//返って来ないものもありえる
	/// 主に送信するだけで返答情報を取らないやつ.
	/// リペアなど
	public class NonResponse{}
	
	/// <summary>
	/// Holds only the code string, the same field as UserParam.inherit_code.
	/// </summary>
	public class InheritCode
	{
		public string inherit_code = null;
	}
	
	public class ResponseChangeName
	{
		public string dummy = null;
	}

	public class PurchaseItemResponseParam
	{
		public UserItemParam[] items = null;
		public int total_price = 0;
		public int magic_stone = 0;
	}

	/// <summary>
	/// Both ids are strings here, while other responses hold user_id as an int.
	/// </summary>
	public class TransferDataResponseParam
	{
		public string	user_id;
		public string	guid;
	}

}
