/*
 * Wraps the game server's endpoints in Unity coroutines. Each request method builds a parameter
 * dictionary, most of them stamped by SetRequireParam with the held guid and token. It hands that
 * dictionary, an endpoint name and a response handler to Query, then yields on what
 * ModelManager.SetCoroutine returns. Handlers mostly copy the response into ModelManager's user or
 * master data caches before calling the caller's callback, and several start follow-up list
 * refreshes without waiting for them. Identity lives in Guid, Token and UserID: LoadUserId
 * restores guid and contact id from device saves, Login, DataMigration and Reply replace them and
 * rewrite those saves, and Token is assigned only by Login.
 */
#pragma warning disable 219
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using LitJson;

public class APIManager:APIBase
{
		// インスタンスの作成
		static APIManager _instance = null;
		/// <summary>
		/// Gate for GetFriendRequest. True lets the next call reach the server, and the response
		/// handler sets it back to false. Later calls then return at once, without a callback,
		/// until ReloadFriendBudge is set to true again.
		/// </summary>
		bool _reloadFriendBudge = false;
		/// <summary>
		/// Gate for the parameterless GetPresentList, which returns with no request and no callback
		/// while it is false. The offset overload and GetPresentAll ignore it on the way in but
		/// still clear it in their handlers.
		/// </summary>
		bool _reloadPresentBudge = false;

		public bool ReloadFriendBudge {
				set {
						_reloadFriendBudge = value;
				}
				get {
						return _reloadFriendBudge;
				}
		}

	
		public bool ReloadPresentBudge {
				set {
						_reloadPresentBudge = value;
				}
				get {
						return _reloadPresentBudge;
				}
		}

		/// <summary>
		/// The constructor registers itself as the instance served by Instance, so a later
		/// construction replaces the earlier one. Both reload flags start true so the first friend
		/// and present list calls reach the server. Guid and UserID start empty until LoadUserId or
		/// a login fills them.
		/// </summary>
		public APIManager() : base()
		{
				// シングルトン.
				_instance = this;
	
				Guid = null;
				UserID = 0;
				_reloadFriendBudge = true;
				_reloadPresentBudge = true;

				Debug.Log("APIManager this.Guid=" + Guid);
		}

		~APIManager ()
		{
		}

		//User
		//ユーザー初期化データ用のクラス
		public class KeyData
		{
		/// <summary>
		/// A random 16-character string from CreateKey, saved under d_sign. The d_user record is
		/// written and read with this key as an extra argument, so losing it makes the saved guid
		/// unreadable through LoadUserId.
		/// </summary>
		public string key;
		}

		public class UserData
		{
		/// <summary>
		/// Saved under d_user with the d_sign key. DeleteGuid writes it as null, so a later
		/// LoadUserId sets Guid to null.
		/// </summary>
		public string guid;
		}

		public class ContactData
		{
				/// <summary>
				/// Saved under d_contact without a key and loaded into UserID; DeleteGuid leaves
				/// this record alone.
				/// </summary>
				public int contactID;
		}

		/// <summary>
		/// Sent as "guid" by SetRequireParam on almost every request. It is null after
		/// construction, resetData and DeleteGuid, and such requests carry a null guid.
		/// </summary>
		public string Guid {
				get;
				private set;
		}

	
		/// <summary>
		/// Assigned only from the login response, and LoadUserId does not restore it. Requests
		/// built before Login therefore send a null token.
		/// </summary>
		public string Token {
				get;
				private set;
		}

		/// <summary>
		/// The server contact id, set by LoadUserId, Login and DataMigration. Reply's transfer-data
		/// branch changes Guid but not this.
		/// </summary>
		public int UserID {
				get;
				private set;
		}
    /// <summary>
    /// Restores identity in dependency order: the d_sign key is read first because the d_user
    /// record can only be loaded with it. If the d_sign load fails, neither Guid nor UserID is
    /// touched, even though d_contact needs no key. Each inner load is checked on its own, so a
    /// failed d_user load still lets the contact id be restored.
    /// </summary>
    public void LoadUserId()
    {
      KeyData keyData = new KeyData();
      if (LoadData<KeyData>(Defs.DeviceSaveKey.d_sign.ToString(), ref keyData))
		  {
			  UserData userData = new UserData();
			  // The d_user load passes the key read just above; a key from any other CreateKey
			  // call would not match the saved record.
			  if (LoadData<UserData>(Defs.DeviceSaveKey.d_user.ToString(), keyData.key, ref userData))
			  {
				  this.Guid = userData.guid;
			  }

			  ContactData cData = new ContactData();
			  // The contact id is read without a key, and only when the d_sign record loaded.
			  if (LoadData<ContactData>(Defs.DeviceSaveKey.d_contact.ToString(), ref cData))
			  {
				  this.UserID = cData.contactID;
			  }
        }
    }
		/// <summary>
		/// Clears the in-memory guid only. The device saves stay intact, so LoadUserId brings the
		/// guid back.
		/// </summary>
		public void resetData ()
		{
				Guid = null;
		}

		public static APIManager Instance {
				get {
						return _instance;
				}
		}
	
		/// <summary>
		/// Overwrites the saved identity instead of deleting it. A fresh key goes to d_sign, and a
		/// d_user record holding a null guid is saved under that key. A later LoadUserId therefore
		/// loads a null Guid, while d_contact and UserID keep their values.
		/// </summary>
		public void DeleteGuid ()
		{
				Guid = null;
				string key = CreateKey ();
				KeyData keyData = new KeyData ();
				keyData.key = key;

				SaveData<KeyData> (Defs.DeviceSaveKey.d_sign.ToString (), ref keyData);
		
				UserData data = new UserData ();
				data.guid = null;
		
				SaveData<UserData> (Defs.DeviceSaveKey.d_user.ToString (), key, ref data);

		}
		
		/// <summary>
		/// Fills 16 bytes from the cryptographic random generator and maps each byte to one of
		/// pattern's 62 characters by remainder. For example, byte 200 gives 200 % 62 = 14, which
		/// is 'E'. The result is always 16 characters long.
		/// </summary>
		public static string CreateKey ()
		{		
				string pattern = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";
				byte[] rnd = new byte[16];
				using (System.Security.Cryptography.RNGCryptoServiceProvider rng = new System.Security.Cryptography.RNGCryptoServiceProvider ()) {
						rng.GetBytes (rnd);
				}
				System.Text.StringBuilder builder = new System.Text.StringBuilder (16);
				for (int i = 0; i < 16; i++) {
						builder.Append (pattern [rnd [i] % pattern.Length]);
				}
				return builder.ToString ();
		}

		//GetUserDataはMainUIでしか使われていないので、キャッシュを使うかどうかを明示的に指定する
		public IEnumerator GetUserData (bool useCache,Action<UserDataModel.UserDataResponse> callback)
		{

				// キャッシュを利用して実行。
				if (useCache && ModelManager.UserDataModel.user_param != null) {
						// Cache path: when the caller allows it and user_param is already cached,
						// the response is assembled from the cache with no server request. The
						// coroutine ends before its first yield, so the callback runs during the
						// first MoveNext.
						UserDataModel.UserDataResponse response = new UserDataModel.UserDataResponse ();
						// キャッシュの値を設定する
						response.user_param = ModelManager.UserDataModel.user_param;
						response.present_count = ModelManager.UserDataModel.present_count;
						callback (response);
						yield break;
				}

				// キャッシュ取得の場合はsetterが発火しないのでコールバック経由でキャッシュに保存する。
				Action<UserDataModel.UserDataResponse> resCallBack = delegate(UserDataModel.UserDataResponse res) {
						//キャッシュに入れる
						ModelManager.UserDataModel.user_param = res.user_param;
						ModelManager.UserDataModel.present_count = res.present_count;
						callback (res);
				};

				// The guid and token are set by hand rather than through SetRequireParam, so this
				// request carries no media_type or version_name.
				Dictionary<string,object> data = new Dictionary<string, object> ();
				data ["guid"] = Guid;
				data ["token"] = Token;
		
				// resCallBack, defined above, is the handler given to Query. It writes user_param
				// and present_count back into the cache so a later useCache call can skip the
				// server.
				yield return ModelManager.SetCoroutine (Query<UserDataModel.UserDataResponse> (Defs.QueryType.api.ToString (), "get-user-data", data, resCallBack));
		}

		//Userの指摘されている暫定対応。1体しか付けられないのに付けられるように見えてる
		//付けられたものを出されると非常にまずいので、最後の1個だけ出すようにしてもらう。
		class mod_state_data{
			/// <summary>
			/// Mirrors one slot object of a doll's mod_state JSON as LitJson maps it, so field
			/// names must match the JSON keys. mod_id drives ModJudge, and data_parts_id is how
			/// GetPartsList finds the part in that slot.
			/// </summary>
			public int mod_id;
			public int master_parts_id;
			public int data_parts_id;
			/// <summary>
			/// Candidate ids that ModJudge filters; each one is also the key looked up in the
			/// connect param list.
			/// </summary>
			public int[] addition_id;
		}
		/// <summary>
		/// Twelve slots can be decoded. GetDollList and GetPartsList read eight of them: melee 1–3,
		/// shot 1–3, defence 1 and evasion 1.
		/// </summary>
		class mod_state{
			public mod_state_data melee_type_1;
			public mod_state_data melee_type_2;
			public mod_state_data melee_type_3;
			
			public mod_state_data shot_type_1;
			public mod_state_data shot_type_2;
			public mod_state_data shot_type_3;
			
			public mod_state_data defence_type_1;
			public mod_state_data defence_type_2;
			public mod_state_data defence_type_3;
			
			public mod_state_data evasion_type_1;
			public mod_state_data evasion_type_2;
			public mod_state_data evasion_type_3;
		}
		/// <summary>
		/// Filters a slot's addition ids against its mod. An id with no entry in the connect list
		/// is kept as is. Otherwise each part id of each parameter in the entry is compared: ids
		/// below 10 against the mod's mod_type from master data, larger ids against mod_id, and
		/// each match appends the addition id once. Example: mod_id 25 of mod_type 3 and part ids
		/// {3, 25, 7}. Here 3 matches the type, 25 matches the id and 7 fails, so the addition id
		/// is appended twice.
		/// </summary>
		List<int> ModJudge(mod_state_data _mod_state_data,SO_ConnectParamList _list){
			List<int> _modLis = new List<int>();
			for(int a = 0;a < _mod_state_data.addition_id.Length;a ++){
				var data = _list.Get(_mod_state_data.addition_id[a]);
                if (data != null)
                {
					foreach(PartsParameter paramter in data.PartsList)
                    {
						foreach (int i in paramter.PartsIdList)
                        {
                        	// The master lookup sits inside the innermost loop, but its result
                        	// depends only on the slot's mod_id.
                        	var modLis = ModelManager.MasterDataModel.GetMod(_mod_state_data.mod_id);
							int modNum = _mod_state_data.mod_id;
							int j = modLis.mod_type;
							int num = 0;
							// Part ids 0–9 are compared with the mod type, and ids of 10 and above
							// are compared with the exact mod id.
							if (i < 10) {
								if (i != j)
									num = -1;
							} else {
								if (i != modNum)
									num = -1;
							}

						if (num != -1)
							_modLis.Add(_mod_state_data.addition_id[a]);
                        }
                    }
                }
                else
                {
					// A missing connect entry means no restriction, so the id passes unfiltered.
					_modLis.Add(_mod_state_data.addition_id[a]);
                }
            }
			// An empty list tells GetDollList to leave that slot's child array as the server sent
			// it.
			return _modLis;
		}

		//キャラクター一覧取得
		public IEnumerator GetDollList (Action<UserDataModel.GetDollListResponse> callback)
		{
				Dictionary<string,object> data = new Dictionary<string, object> ();
				SetRequireParam (ref data);
				// Replaces the cached doll list first, then rewrites child arrays on those same
				// cached objects. The caller's callback therefore sees the filtered ids both in
				// res.dolls and in the cache.
				Action<UserDataModel.GetDollListResponse> resCallBack = delegate(UserDataModel.GetDollListResponse res) {
						ModelManager.UserDataModel.doll_params = res.dolls;
                        SO_ConnectParamList clist = CommonManager.getConnectParamList();
                        UserDataModel.DollParam[] src = ModelManager.UserDataModel.doll_params;
						for (int i = 0; i < src.Length; i++)
                        {
							string mods = src[i].mod_state;
                            // An empty string or "[]" means the doll has no mods. Any other value
                            // is parsed as a mod_state object, and each non-null slot is filtered.
                            if (mods != string.Empty && mods != "[]") {
								mod_state _mod_state = JsonMapper.ToObject<mod_state> (mods);
								if(_mod_state.melee_type_1 != null){
									mod_state_data ms = _mod_state.melee_type_1;
									List<int> modLis = ModJudge(ms,clist); 
									// A filtered list is written only when non-empty. If every
									// candidate is rejected, the child array keeps what came from
									// the server.
									if(modLis.Count != 0)
										src[i].melee_type_01_child = modLis.ToArray();
								}
								if(_mod_state.melee_type_2 != null){
									mod_state_data ms = _mod_state.melee_type_2;
									List<int> modLis = ModJudge(ms,clist); 
									if(modLis.Count != 0)
										src[i].melee_type_02_child = modLis.ToArray();
								}
								if(_mod_state.melee_type_3 != null){
									mod_state_data ms = _mod_state.melee_type_3;
									List<int> modLis = ModJudge(ms,clist); 
									if(modLis.Count != 0)
										src[i].melee_type_03_child = modLis.ToArray();
								}
								if(_mod_state.shot_type_1 != null){
									mod_state_data ms = _mod_state.shot_type_1;
									List<int> modLis = ModJudge(ms,clist); 
									if(modLis.Count != 0)
										src[i].shot_type_01_child = modLis.ToArray();
								}
								if(_mod_state.shot_type_2 != null){
									mod_state_data ms = _mod_state.shot_type_2;
									List<int> modLis = ModJudge(ms,clist); 
									if(modLis.Count != 0)
										src[i].shot_type_02_child = modLis.ToArray();
								}
								if(_mod_state.shot_type_3 != null){
									mod_state_data ms = _mod_state.shot_type_3;
									List<int> modLis = ModJudge(ms,clist); 
									if(modLis.Count != 0)
										src[i].shot_type_03_child = modLis.ToArray();
								}
								if(_mod_state.defence_type_1 != null){
									mod_state_data ms = _mod_state.defence_type_1;
									List<int> modLis = ModJudge(ms,clist); 
									if(modLis.Count != 0)
										src[i].defence_type_01_child = modLis.ToArray();
								}
								if(_mod_state.evasion_type_1 != null){
									mod_state_data ms = _mod_state.evasion_type_1;
									List<int> modLis = ModJudge(ms,clist); 
									if(modLis.Count != 0)
										src[i].evasion_type_01_child = modLis.ToArray();
								}
							}
						}
								
						// The callback runs after every doll has been processed, so callers read
						// the filtered arrays.
						callback (res);
				};

					yield return ModelManager.SetCoroutine (Query<UserDataModel.GetDollListResponse> (Defs.QueryType.api.ToString (), "get-doll-list", data, resCallBack));
			
		}

		//パーツ一覧取得
		public IEnumerator GetPartsList (Action<UserDataModel.GetPartsListResponse> callback)
		{
				Dictionary<string,object> data = new Dictionary<string, object> ();
				SetRequireParam (ref data);
				// Replaces the cached parts, then copies each doll slot's child ids onto the part
				// whose id equals that slot's data_parts_id. This uses child arrays already
				// filtered by GetDollList. With no cached doll list, the parts are stored exactly
				// as received.
				Action<UserDataModel.GetPartsListResponse> resCallBack = delegate(UserDataModel.GetPartsListResponse res) {
						ModelManager.UserDataModel.parts_params = res.parts;
						if(ModelManager.UserDataModel.doll_params != null)
                        {
                            SO_ConnectParamList clist = CommonManager.getConnectParamList();
                            UserDataModel.DollParam[] a = ModelManager.UserDataModel.doll_params;
							for(int i = 0;i < a.Length;i ++){
								string mods = a[i].mod_state;
                                if (mods != string.Empty && mods != "[]") {
									mod_state _mod_state = JsonMapper.ToObject<mod_state> (mods);
									if(_mod_state.melee_type_1 != null){
										mod_state_data ms = _mod_state.melee_type_1;
										foreach(UserDataModel.PartsParam param in ModelManager.UserDataModel.parts_params){
											if(param.id == ms.data_parts_id){
												List<int> modLis = new List<int>(); 
												// When the doll has no child array for this slot,
												// the part keeps the addition_ids the server sent.
												if(a[i].melee_type_01_child != null){
													for(int b = 0;b < a[i].melee_type_01_child.Length;b ++)
														modLis.Add(a[i].melee_type_01_child[b]);
													// The part's addition_ids get a copy of the doll's
													// array, not the same array object.
													param.addition_ids = modLis.ToArray();
												}
											}
										}
									}
									if(_mod_state.melee_type_2 != null){
										mod_state_data ms = _mod_state.melee_type_2;
										foreach(UserDataModel.PartsParam param in ModelManager.UserDataModel.parts_params){
											if(param.id == ms.data_parts_id){
												List<int> modLis = new List<int>(); 
												if(a[i].melee_type_02_child != null){
													for(int b = 0;b < a[i].melee_type_02_child.Length;b ++)
														modLis.Add(a[i].melee_type_02_child[b]);
													param.addition_ids = modLis.ToArray();
												}
											}
										}
									}
									if(_mod_state.melee_type_3 != null){
										mod_state_data ms = _mod_state.melee_type_3;
										foreach(UserDataModel.PartsParam param in ModelManager.UserDataModel.parts_params){
											if(param.id == ms.data_parts_id){
												List<int> modLis = new List<int>(); 
												if(a[i].melee_type_03_child != null){
													for(int b = 0;b < a[i].melee_type_03_child.Length;b ++)
														modLis.Add(a[i].melee_type_03_child[b]);
													param.addition_ids = modLis.ToArray();
												}
											}
										}
									}
									if(_mod_state.shot_type_1 != null){
										mod_state_data ms = _mod_state.shot_type_1;
										foreach(UserDataModel.PartsParam param in ModelManager.UserDataModel.parts_params){
											if(param.id == ms.data_parts_id){
												List<int> modLis = new List<int>(); 
												if(a[i].shot_type_01_child != null){
													for(int b = 0;b < a[i].shot_type_01_child.Length;b ++)
														modLis.Add(a[i].shot_type_01_child[b]);
													param.addition_ids = modLis.ToArray();
												}
											}
										}
									}
									if(_mod_state.shot_type_2 != null){
										mod_state_data ms = _mod_state.shot_type_2;
										foreach(UserDataModel.PartsParam param in ModelManager.UserDataModel.parts_params){
											if(param.id == ms.data_parts_id){
												List<int> modLis = new List<int>(); 
												if(a[i].shot_type_02_child != null){
													for(int b = 0;b < a[i].shot_type_02_child.Length;b ++)
														modLis.Add(a[i].shot_type_02_child[b]);
													param.addition_ids = modLis.ToArray();
												}
											}
										}
									}
									if(_mod_state.shot_type_3 != null){
										mod_state_data ms = _mod_state.shot_type_3;
										foreach(UserDataModel.PartsParam param in ModelManager.UserDataModel.parts_params){
											if(param.id == ms.data_parts_id){
												List<int> modLis = new List<int>(); 
												if(a[i].shot_type_03_child != null){
													for(int b = 0;b < a[i].shot_type_03_child.Length;b ++)
														modLis.Add(a[i].shot_type_03_child[b]);
													param.addition_ids = modLis.ToArray();
												}
											}
										}
									}
									if(_mod_state.defence_type_1 != null){
										mod_state_data ms = _mod_state.defence_type_1;
										foreach(UserDataModel.PartsParam param in ModelManager.UserDataModel.parts_params){
											if(param.id == ms.data_parts_id){
												List<int> modLis = new List<int>(); 
												if(a[i].defence_type_01_child != null){
													for(int b = 0;b < a[i].defence_type_01_child.Length;b ++)
														modLis.Add(a[i].defence_type_01_child[b]);
													param.addition_ids = modLis.ToArray();
												}
											}
										}
									}
									if(_mod_state.evasion_type_1 != null){
										mod_state_data ms = _mod_state.evasion_type_1;
										foreach(UserDataModel.PartsParam param in ModelManager.UserDataModel.parts_params){
											if(param.id == ms.data_parts_id){
												List<int> modLis = new List<int>(); 
												if(a[i].evasion_type_01_child != null){
													for(int b = 0;b < a[i].evasion_type_01_child.Length;b ++)
														modLis.Add(a[i].evasion_type_01_child[b]);
													param.addition_ids = modLis.ToArray();
												}
											}
										}
									}
								}
							}
						}
						// Runs after all matching parts have been updated, whether or not any doll
						// had mods.
						callback (res);
				};
		
		yield return ModelManager.SetCoroutine (Query<UserDataModel.GetPartsListResponse> (Defs.QueryType.api.ToString (), "get-parts-list", data, resCallBack));
		}
			
		//イベントアイコン取得
	public IEnumerator GetEventBanner(Action<MasterDataModel.MstEventBanner> callback)
		{
			Dictionary<string,object> data = new Dictionary<string, object> ();
			SetRequireParam (ref data);
			// Passes the banner response straight to the caller; nothing is cached.
			Action<MasterDataModel.MstEventBanner> resCallBack = delegate(MasterDataModel.MstEventBanner res){
				callback(res);
			};
			
			yield return ModelManager.SetCoroutine (Query<MasterDataModel.MstEventBanner> (Defs.QueryType.api.ToString (), "get-event-banner", data, resCallBack));
			// The extra null yield delays the coroutine's end by one frame after the request
			// routine finishes.
			yield return null;
		}
	
	
		//特定のキャラクター編成情報の取得
		public IEnumerator GetBoardInfo (int dollID, Action<UserDataModel.GetBoardInfoResponse> callback)
		{
				Dictionary<string,object> data = new Dictionary<string, object> ();
				SetRequireParam (ref data);
				// The doll id is added after SetRequireParam, alongside the common guid, token,
				// media_type and version_name.
				data ["doll_id"] = dollID;
				Debug.Log ("SetRequireParam doll_id=" + data ["doll_id"]);
				Action<UserDataModel.GetBoardInfoResponse> resCallBack = delegate(UserDataModel.GetBoardInfoResponse res) {
						// board_params is created on first use, so only its board_info is replaced
						// and any other fields of an existing object survive.
						if (ModelManager.UserDataModel.board_params == null){
								ModelManager.UserDataModel.board_params = new UserDataModel.BoardInfoParam();
						}
						ModelManager.UserDataModel.board_params.board_info = res.board_info;
						callback (res);
				};
				yield return ModelManager.SetCoroutine (Query<UserDataModel.GetBoardInfoResponse> (Defs.QueryType.api.ToString (), "get-board-info", data, resCallBack));
		}

	
	
		//チーム編成情報取得
		public IEnumerator GetTeamList (Action<UserDataModel.GetTeamListResponse> callback)
		{
				Dictionary<string,object> data = new Dictionary<string, object> ();
				SetRequireParam (ref data);
				Action<UserDataModel.GetTeamListResponse> resCallBack = delegate(UserDataModel.GetTeamListResponse res) {
						// The team list replaces the cache wholesale; SetTeam later sends this
						// cached list back to the server.
						ModelManager.UserDataModel.team_params = res.teams;
						callback (res);
				};
		
				yield return ModelManager.SetCoroutine (Query<UserDataModel.GetTeamListResponse> (Defs.QueryType.api.ToString (), "get-team-list", data, resCallBack));
		}
		
		//プレゼント一覧
	public IEnumerator GetPresentList(Action<UserDataModel.GetPresentListResponse> callback)
		{
		// With the flag false, the coroutine ends with no request and no callback, so callers
		// cannot rely on the callback firing.
		if(!_reloadPresentBudge)
			yield break;
			Dictionary<string,object> data = new Dictionary<string, object> ();
			SetRequireParam (ref data);
			Action<UserDataModel.GetPresentListResponse> resCallBack = delegate(UserDataModel.GetPresentListResponse res){
				ModelManager.UserDataModel.present_params = res.presents;
			// Clearing the flag stops repeat fetches until ReloadPresentBudge is set to true
			// again.
			_reloadPresentBudge = false;
				callback(res);
			};
			
			yield return ModelManager.SetCoroutine (Query<UserDataModel.GetPresentListResponse> (Defs.QueryType.api.ToString (), "get-present-list", data, resCallBack));
		}
		
		//ベース情報取得
		public IEnumerator GetFacilityInfo (Action<UserDataModel.GetFacilityInfoResponse> callback)
		{
				Dictionary<string,object> data = new Dictionary<string, object> ();
				SetRequireParam (ref data);
				Action<UserDataModel.GetFacilityInfoResponse> resCallBack = delegate(UserDataModel.GetFacilityInfoResponse res) {
						// The facility response replaces the cached value with no merging.
						ModelManager.UserDataModel.facility_params = res.facility;
						callback (res);
				};
		
				yield return ModelManager.SetCoroutine (Query<UserDataModel.GetFacilityInfoResponse> (Defs.QueryType.api.ToString (), "get-facility-info", data, resCallBack));
		}


		//街情報取得
		public IEnumerator GetTownInfo(Action<UserDataModel.GetTownInfoResponse> callback){
				Dictionary<string, object> data = new Dictionary<string, object>();
				SetRequireParam(ref data);

				// Both the map list and campaign_title are cached from the same response before
				// the callback.
				Action<UserDataModel.GetTownInfoResponse> resCallBack = delegate(UserDataModel.GetTownInfoResponse res){
						ModelManager.UserDataModel.towninfo_params = res.map_list;
						ModelManager.UserDataModel.campaign_title = res.campaign_title;
						callback(res);
				};

				yield return ModelManager.SetCoroutine (Query<UserDataModel.GetTownInfoResponse> (Defs.QueryType.api.ToString (), "get-town-info", data, resCallBack));
		}

		public IEnumerator GetStageProgressData(Action<UserDataModel.GetStageProgressResponse> callback){
			Dictionary<string, object> data = new Dictionary<string, object>();
			SetRequireParam(ref data);

			Action<UserDataModel.GetStageProgressResponse> resCallBack = delegate(UserDataModel.GetStageProgressResponse res){
				// Progress goes through SetStageProgress rather than a plain field assignment.
				ModelManager.UserDataModel.SetStageProgress(res.progress_list);
				callback(res);
			};

			yield return ModelManager.SetCoroutine (Query<UserDataModel.GetStageProgressResponse> (Defs.QueryType.api.ToString (), "get-stage-progress", data, resCallBack));
		}


		//クエストリスト
	public IEnumerator GetQuestList (Action<UserDataModel.GetQuestListResponse> callback,int min_level,int max_level)
		{
				Dictionary<string,object> data = new Dictionary<string, object> ();
				SetRequireParam (ref data);
				// The level range is sent exactly as given, without checks, and the result is not
				// cached.
				data ["min_level"] = min_level;
				data ["max_level"] = max_level;
				Debug.Log ("min_level" + min_level + "==>" + max_level);
				Action<UserDataModel.GetQuestListResponse> resCallBack = delegate(UserDataModel.GetQuestListResponse res) {
						callback (res);
				};
		
				yield return ModelManager.SetCoroutine (Query<UserDataModel.GetQuestListResponse> (Defs.QueryType.api.ToString (), "get-quest-list", data, resCallBack));
		}
		
		//フレンドバトルテーブル情報
		public IEnumerator GetFriendRequest (Action<UserDataModel.GetFriendRequestResponse> callback)
		{
		// Same gate pattern as GetPresentList: no request and no callback while the flag is false.
		if(!_reloadFriendBudge)
			yield break;
				Dictionary<string,object> data = new Dictionary<string, object> ();
				SetRequireParam (ref data);
				Action<UserDataModel.GetFriendRequestResponse> resCallBack = delegate(UserDataModel.GetFriendRequestResponse res) {
						ModelManager.UserDataModel.friend_request_params = res.user_list;
			_reloadFriendBudge = false;
						callback (res);
				};
		
				yield return ModelManager.SetCoroutine (Query<UserDataModel.GetFriendRequestResponse> (Defs.QueryType.api.ToString (), "get-friend-request", data, resCallBack));
		}
		
		//お知らせ情報を取得
	public IEnumerator GetNewsList (Action<UserDataModel.GetNewsListResponse> callback)
		{
				Dictionary<string,object> data = new Dictionary<string, object> ();
				SetRequireParam (ref data);
		
				yield return ModelManager.SetCoroutine (Query<UserDataModel.GetNewsListResponse> (Defs.QueryType.api.ToString (), "get-news-list", data,
            (UserDataModel.GetNewsListResponse res) => {
					ModelManager.UserDataModel.news_data = res.news;
                    // A null callback is allowed here; news_data is cached either way.
                    if (callback != null) {
						callback(res);	
				}
            }));
		}


		//ログインボーナス
	public IEnumerator GetLoginBonus (Action<UserDataModel.GetLoginBonusResponse> callback)
		{
				Dictionary<string,object> data = new Dictionary<string, object> ();
				SetRequireParam (ref data);
				yield return ModelManager.SetCoroutine (Query<UserDataModel.GetLoginBonusResponse> (Defs.QueryType.api.ToString (), "get-login-bonus", data,
            (UserDataModel.GetLoginBonusResponse res) => {
					
					//取得されたボーナスアイテム
					UserDataModel.BonusItemList bonusItem = res.bonus_item_list.FirstOrDefault (x => x.bonus_item_id == res.obtain_bonus_id);
					if (bonusItem != null) {
							//該当ボーナスアイテムをキャッシュに登録する
							switch ((Defs.ProductType)bonusItem.goods_type) {
									// Doll and part rewards are not added locally. Instead a fresh
									// list request is started without being waited on, so the
									// caller's callback can run before that list is refreshed.
									case Defs.ProductType.DOLL:
											ModelManager.SetCoroutine (APIManager.Instance.GetDollList ((UserDataModel.GetDollListResponse x) => {
											}));			
											break;
									case Defs.ProductType.PARTS:
											ModelManager.SetCoroutine (APIManager.Instance.GetPartsList ((UserDataModel.GetPartsListResponse x) => {			
											}));
											break;
									// Both stone kinds go into the same magic_stone count; stones
									// and materials are added to the cached values by
									// bonusItem.num.
									case Defs.ProductType.STONE_FREE:
									case Defs.ProductType.STONE_CHARGED:
											ModelManager.UserDataModel.user_param.magic_stone += bonusItem.num;
											break;
									case Defs.ProductType.MATERIAL_01:
											ModelManager.UserDataModel.user_param.material01 += bonusItem.num;
											break;
									case Defs.ProductType.MATERIAL_02:
											ModelManager.UserDataModel.user_param.material02 += bonusItem.num;
											break;
									case Defs.ProductType.MATERIAL_03:
											ModelManager.UserDataModel.user_param.material03 += bonusItem.num;
											break;
									case Defs.ProductType.MATERIAL_04:
											ModelManager.UserDataModel.user_param.material04 += bonusItem.num;
											break;
							}
					}
					if (callback != null) {
							callback (res);	
					}
				}));
				// The request coroutine has already been yielded above, so this only ends the
				// routine.
				yield break;
		}
		
		//プレゼント一覧を取得
		public IEnumerator GetPresentList (int offset, Action<UserDataModel.GetPresentListResponse> callback)
		{
				Dictionary<string,object> data = new Dictionary<string, object> ();
				SetRequireParam (ref data);
				// Unlike the parameterless overload, this one ignores _reloadPresentBudge on the
				// way in but still clears it in the handler.
				data ["offset"] = offset;
				Action<UserDataModel.GetPresentListResponse> resCallBack = delegate(UserDataModel.GetPresentListResponse res) {
						ModelManager.UserDataModel.present_params = res.presents;
				_reloadPresentBudge = false;
						callback (res);
				};
		
				yield return ModelManager.SetCoroutine (Query<UserDataModel.GetPresentListResponse> (Defs.QueryType.api.ToString (), "get-present-list", data, resCallBack));
		}
	
		//プレゼント取り出し
	public IEnumerator GetPresent(int present_id,Action<UserDataModel.PresentParam> callback)
		{
				Dictionary<string,object> data = new Dictionary<string, object> ();
				SetRequireParam (ref data);
				data ["present_id"] = present_id;
				Action<UserDataModel.PresentParam> resCallBack = delegate(UserDataModel.PresentParam res) {
					// Credits the taken present locally with the same type switch as the login
					// bonus, using res.number. Types not listed change nothing beyond the count
					// below.
					switch((Defs.ProductType)res.present_type)
				{
					case Defs.ProductType.DOLL://人形
						ModelManager.SetCoroutine(APIManager.Instance.GetDollList((UserDataModel.GetDollListResponse x) => {}));			
						break;
					case Defs.ProductType.PARTS://パーツ
						ModelManager.SetCoroutine(APIManager.Instance.GetPartsList((UserDataModel.GetPartsListResponse x) => {			
						}));
						break;
					case Defs.ProductType.STONE_FREE:
					case Defs.ProductType.STONE_CHARGED:
						ModelManager.UserDataModel.user_param.magic_stone += res.number;
						break;
					case Defs.ProductType.MATERIAL_01:
						ModelManager.UserDataModel.user_param.material01 += res.number;
						break;
					case Defs.ProductType.MATERIAL_02:
						ModelManager.UserDataModel.user_param.material02 += res.number;
						break;
					case Defs.ProductType.MATERIAL_03:
						ModelManager.UserDataModel.user_param.material03 += res.number;
						break;
					case Defs.ProductType.MATERIAL_04:
						ModelManager.UserDataModel.user_param.material04 += res.number;
						break;
				}
				// present_count drops by one for every present taken, whatever its type.
				ModelManager.UserDataModel.present_count--;
						callback (res);
				};
		
				yield return ModelManager.SetCoroutine (Query<UserDataModel.PresentParam> (Defs.QueryType.api.ToString (), "get-present", data, resCallBack));
				yield break;
		}
	
		//プレゼント一括取得
		public IEnumerator GetPresentAll (Action<UserDataModel.GetPresentAllResponse> callback)
		{
				Dictionary<string,object> data = new Dictionary<string, object> ();
				SetRequireParam (ref data);
				// Caches the remaining presents and calls the callback first. It then starts
				// uncached refreshes of user data, dolls and parts without waiting for them, so
				// the callback sees the cache as it was before those refreshes.
				Action<UserDataModel.GetPresentAllResponse> resCallBack = delegate(UserDataModel.GetPresentAllResponse res) {

						ModelManager.UserDataModel.present_params = res.presents;
				_reloadPresentBudge = false;
						callback (res);
						ModelManager.SetCoroutine (GetUserData (false, (UserDataModel.UserDataResponse x) => {
						}));
						ModelManager.SetCoroutine (GetDollList ((UserDataModel.GetDollListResponse x) => {
						}));
						ModelManager.SetCoroutine (GetPartsList ((UserDataModel.GetPartsListResponse x) => {			
						}));
				};

				yield return ModelManager.SetCoroutine (Query<UserDataModel.GetPresentAllResponse> (Defs.QueryType.api.ToString (), "get-present-all", data, resCallBack));
				yield break;
		}
	
		//引き継ぎ用のコードの取得
		public IEnumerator getInheritCode (Action<UserDataModel.InheritCode> callback)
		{
				Dictionary<string,object> data = new Dictionary<string, object> ();
				SetRequireParam (ref data);

				Action<UserDataModel.InheritCode> resCallBack = delegate(UserDataModel.InheritCode res) {
						// The new code is stored in the cached user_param, so user_param must
						// already be loaded.
						ModelManager.UserDataModel.user_param.inherit_code = res.inherit_code;
						callback (res);
				};

				yield return ModelManager.SetCoroutine (Query<UserDataModel.InheritCode> (Defs.QueryType.api.ToString (), "get-inherit-code", data, resCallBack));			
				
				
		}
	
		//レース情報取得
		public IEnumerator GetRaceInfo(int stage_id,Action<UserDataModel.GetRaceInfoResponse> callback)
		{
				Dictionary<string,object> data = new Dictionary<string, object> ();
				SetRequireParam (ref data);
				data ["stage_id"] = stage_id;
				// The caller's callback goes straight to Query; nothing is cached.
				yield return ModelManager.SetCoroutine (Query<UserDataModel.GetRaceInfoResponse>
			       (Defs.QueryType.api.ToString (), "get-race-info", data ,callback));
		}
	
		//イベント報酬受け取り
		public IEnumerator getEventpointReward(int ep_id,int event_id,Action<UserDataModel.EventpointRewardResponse> callback)
		{
				Dictionary<string,object> data = new Dictionary<string, object> ();
				SetRequireParam (ref data);
				data ["ep_id"] = ep_id;
				data ["event_id"] = event_id;
				// The wrapper only forwards the response; no cached value changes.
				Action<UserDataModel.EventpointRewardResponse> resCallBack = delegate(UserDataModel.EventpointRewardResponse res) {
						callback (res);
				};
		
				yield return ModelManager.SetCoroutine (Query<UserDataModel.EventpointRewardResponse> (Defs.QueryType.api.ToString (), "get-eventpoint-reward", data, resCallBack));
		}

		//イベント用アイテム交換
	public IEnumerator ChangeEventpoint(int ep_id,int change_id,Action<UserDataModel.EventpointRewardResponse> callback)
		{
				Dictionary<string,object> data = new Dictionary<string, object> ();
				SetRequireParam (ref data);
				data ["ep_id"] = ep_id;
				data ["change_id"] = change_id;
				
				// Same response type as the reward call and likewise not cached.
				Action<UserDataModel.EventpointRewardResponse> resCallBack = delegate(UserDataModel.EventpointRewardResponse res) {
						callback (res);
				};
		
				yield return ModelManager.SetCoroutine (Query<UserDataModel.EventpointRewardResponse> (Defs.QueryType.api.ToString (), "change-eventpoint", data, resCallBack));
		}

		//ユーザDB照合＆キャッシュ
		public IEnumerator Login (string user_name, Action<UserDataModel.LoginResponse> callback)
		{
        
				Dictionary<string,object> data = new Dictionary<string, object> ();
				SetRequireParam (ref data);
				// Overwrites the token SetRequireParam just set, so login always sends an empty
				// token even when one is held.
				data ["token"] = "";

				data ["name"] = user_name;
			    
				Action<UserDataModel.LoginResponse> resCallBack = delegate(UserDataModel.LoginResponse res) {
                
						Debug.Log("res.guid = " + res.guid);
						Debug.Log("res.contact_id = " + res.contact_id);
						Debug.Log("res.user_param.name = " + res.user_param.name);
						Debug.Log("res.user_param.tutorialFlag = " + res.user_param.TutorialFlg);
						
						// user_param is replaced from the login response before the two
						// CommonManager enable calls and the identity check.
						ModelManager.UserDataModel.user_param = res.user_param;
					
                        CommonManager.enableAdjust();
                        CommonManager.enableMetapsAnalytics();

						// Saves only when the returned guid differs from the held one, so a user
						// restored by LoadUserId does not rewrite the saves. On a change, the
						// saves happen in the order LoadUserId needs: a new key under d_sign, then
						// the guid under d_user with that key, then the contact id under
						// d_contact.
						if (Guid != res.guid) {
								Debug.Log ("************************** 初回セーブ");
								Debug.Log ("guid : " + res.guid);
								Guid = res.guid;
								UserID = res.contact_id;

								string key = CreateKey ();
								KeyData keyData = new KeyData ();
								keyData.key = key;

								SaveData<KeyData> (Defs.DeviceSaveKey.d_sign.ToString (), ref keyData);
						
								UserData userData = new UserData ();
								userData.guid = Guid;
						
								SaveData<UserData> (Defs.DeviceSaveKey.d_user.ToString (), key, ref userData);
                    
								ContactData _data = new ContactData ();
								_data.contactID = UserID;
						
								SaveData<ContactData> (Defs.DeviceSaveKey.d_contact.ToString (), ref _data);
						}

						// The token is refreshed on every login, whether or not the guid changed.
						Token = res.token;
					
						callback (res);
				};
		
				yield return ModelManager.SetCoroutine (Query<UserDataModel.LoginResponse> (Defs.QueryType.api.ToString (), "login", data, resCallBack));
		}
	
		//データ引き継ぎメソッド
	public IEnumerator DataMigration(int userID,string code,Action<UserDataModel.MigrationResponse> callback)
		{
				// This request sends no guid or token, only the inherit code and contact id; the
				// contact id goes out as a string.
				Dictionary<string,object> data = new Dictionary<string, object> ();
				data ["media_type"] = 2;
				data ["version_name"] = "1.6.3";
				data ["inherit_code"] = code;
				data ["contact_id"] = userID.ToString ();

				Action<UserDataModel.MigrationResponse> resCallBack = delegate(UserDataModel.MigrationResponse res) {

						// Same save sequence as Login. A migration that returns the guid already
						// held writes nothing and leaves UserID unchanged.
						if (Guid != res.guid) {
								Debug.Log ("************************** 引継ぎ完了 newID :" + res.contact_id);
								Guid = res.guid;
								UserID = res.contact_id;
								
								string key = CreateKey ();
								KeyData keyData = new KeyData ();
								keyData.key = key;
								
								SaveData<KeyData> (Defs.DeviceSaveKey.d_sign.ToString (), ref keyData);
								
								UserData userData = new UserData ();
								userData.guid = Guid;
								
								SaveData<UserData> (Defs.DeviceSaveKey.d_user.ToString (), key, ref userData);

								ContactData _data = new ContactData ();
								_data.contactID = UserID;
								
								SaveData<ContactData> (Defs.DeviceSaveKey.d_contact.ToString (), ref _data);
							
						}
						callback (res);
				};
		
				yield return ModelManager.SetCoroutine (Query<UserDataModel.MigrationResponse> (Defs.QueryType.api.ToString (), "data-migration", data, resCallBack));
		}
	
		//レジスタンスキャラに設定する
	public IEnumerator SetAssistant(int usr_doll_id,Action callback)
		{
				Dictionary<string,object> data = new Dictionary<string, object> ();
				SetRequireParam (ref data);
				data ["doll_id"] = usr_doll_id;
				// The connecting screen is shown before the request and hidden in the handler,
				// after the cache update and the callback.
				UIManager.Instance.setVisibleConnectingScreen (true);
				Action<UserDataModel.EmptyParam> resCallBack = delegate(UserDataModel.EmptyParam res) {
						// The local assistant change waits for the server's empty reply.
						ModelManager.UserDataModel.ChangeAssistantDollId (usr_doll_id);
						callback ();
						UIManager.Instance.setVisibleConnectingScreen (false);
				};
		
				yield return ModelManager.SetCoroutine (Query<UserDataModel.EmptyParam> (Defs.QueryType.api.ToString (), "set-assistant", data, resCallBack));
		}


		//ロックの状態変更
	public IEnumerator ChangeDollState(int[] lock_ids,int[] new_ids,Action callback)
		{
				Dictionary<string,object> data = new Dictionary<string, object> ();
				SetRequireParam (ref data);
				data ["lock_doll_ids"] = lock_ids;
				data ["new_doll_ids"] = new_ids;
				UIManager.Instance.setVisibleConnectingScreen (true);
				// Only the UI state changes here; no cached doll flags are updated.
				Action<UserDataModel.EmptyParam> resCallBack = delegate(UserDataModel.EmptyParam res) {
						callback ();
						UIManager.Instance.setVisibleConnectingScreen (false);
				};
				yield return ModelManager.SetCoroutine (Query<UserDataModel.EmptyParam> (Defs.QueryType.api.ToString (), "change-doll-state", data, resCallBack));
				yield return null;
		}
		
		//ロック編集（ロック・NEW消し・アンロック全部入り）
	public IEnumerator SetDollState(int[] lock_ids,int[] unlock_ids,int[] new_ids,Action callback)
		{
				Dictionary<string,object> data = new Dictionary<string, object> ();
				SetRequireParam (ref data);
				data ["lock_doll_ids"] = lock_ids;
				data ["unlock_doll_ids"] = unlock_ids;
				data ["new_doll_ids"] = new_ids;

				
				// Shown before the request; the handler hides it after calling the callback.
				UIManager.Instance.setVisibleConnectingScreen (true);

				Action<UserDataModel.EmptyParam> resCallBack = delegate(UserDataModel.EmptyParam res) {
						callback ();
						UIManager.Instance.setVisibleConnectingScreen (false);
				};
		
				yield return ModelManager.SetCoroutine (Query<UserDataModel.EmptyParam> (Defs.QueryType.api.ToString (), "set-doll-state", data, resCallBack));
		}


		//ロック編集
	public IEnumerator ChangePartsState(int[] lock_ids,int[] new_ids,Action callback)
		{
            // When both arrays are empty, no request is made, no callback runs and the connecting
            // screen is never shown.
            if (lock_ids.Length<=0 && new_ids.Length <= 0)
                yield break;
				Dictionary<string,object> data = new Dictionary<string, object> ();
				SetRequireParam (ref data);
				data ["lock_parts_ids"] = lock_ids;

				data ["new_parts_ids"] = new_ids;
				UIManager.Instance.setVisibleConnectingScreen (true);
		
		Action<UserDataModel.EmptyParam> resCallBack = delegate(UserDataModel.EmptyParam res)
		{
						// lock_flag is toggled, not set: each listed part flips between 1 and 0,
						// so listing a part twice leaves it as it was.
						foreach(int val in lock_ids){
							UserDataModel.PartsParam param = ModelManager.UserDataModel.GetPartsByUserPartsId(val);
							if(param.lock_flag == 1){
								param.lock_flag = 0;
							}else{
								param.lock_flag = 1;
							}
						}
						// Listed parts lose their new flag in the cache.
						foreach(int val in new_ids){
							ModelManager.UserDataModel.GetPartsByUserPartsId(val).new_flag = 0;
						}
						callback ();
						UIManager.Instance.setVisibleConnectingScreen (false);
				};
		
				yield return ModelManager.SetCoroutine (Query<UserDataModel.EmptyParam> (Defs.QueryType.api.ToString (), "change-parts-state", data, resCallBack));
				yield return null;
		}

		//編成キャラの保存
		public IEnumerator SetBoardInfo(int doll_id,string board_info,Action callback)
		{
				Dictionary<string,object> data = new Dictionary<string, object> ();
				SetRequireParam (ref data);
				data ["doll_id"] = doll_id;
				data ["board_info"] = board_info;

				// The saved board is not written into board_params; call GetBoardInfo to see it.
				Action<UserDataModel.EmptyParam> resCallBack = delegate(UserDataModel.EmptyParam res) {
						callback ();
				};
		
				yield return ModelManager.SetCoroutine (Query<UserDataModel.EmptyParam> (Defs.QueryType.api.ToString (), "set-board-info", data, resCallBack));
		}
	
		//キャラに対してボーナスポイントを設定する
		public IEnumerator SetDollBonus(int doll_id,Dictionary<string,int> dic,Action callback)
		{
				Dictionary<string,object> data = new Dictionary<string, object> ();
				SetRequireParam (ref data);
				data ["doll_id"] = doll_id;
				// dic must contain the keys AT, SH, SP and DF. A missing key throws
				// KeyNotFoundException before any request is made.
				data ["add_melee"] = dic["AT"];
				data ["add_shot"] = dic["SH"];
				data ["add_speed"] = dic["SP"];
				data ["add_defence"] = dic["DF"];
		
				// The reply carries both the remaining bonus pool (ex_*) and the doll's new stats.
				// Both overwrite the cache, with the doll located by GetDollIdKey.
				Action<UserDataModel.SetDollBonusResponse> resCallBack = delegate(UserDataModel.SetDollBonusResponse res) {
						//更新ポイントを保存

						int index = ModelManager.UserDataModel.GetDollIdKey (doll_id);
						//余りポイントを保存
						ModelManager.UserDataModel.user_param.ex_melee = res.ex_melee;
						ModelManager.UserDataModel.user_param.ex_shot = res.ex_shot;
						ModelManager.UserDataModel.user_param.ex_speed = res.ex_speed;
						ModelManager.UserDataModel.user_param.ex_defence = res.ex_defence; 

						//dollのポイント保存
						ModelManager.UserDataModel.doll_params [index].melee = res.melee; 
						ModelManager.UserDataModel.doll_params [index].shot = res.shot;
						ModelManager.UserDataModel.doll_params [index].speed = res.speed;
						ModelManager.UserDataModel.doll_params [index].defence = res.defence; 

						Debug.Log ("doll_id:" + ModelManager.UserDataModel.doll_params [index].id
			   + " SP:" + ModelManager.UserDataModel.doll_params [index].speed
			   + " SH:" + ModelManager.UserDataModel.doll_params [index].shot
			   + " AT:" + ModelManager.UserDataModel.doll_params [index].melee
			   + " DF:" + ModelManager.UserDataModel.doll_params [index].defence);
			
						callback ();
				};
		
				yield return ModelManager.SetCoroutine (Query<UserDataModel.SetDollBonusResponse> (Defs.QueryType.api.ToString (), "set-doll-bonus", data, resCallBack));
		}
	
	
		//ガチャ展開
		public IEnumerator PlayGacha (int gacha_id, int category_id, Action<UserDataModel.PlayGachaResponse> callback)
		{
				Dictionary<string,object> data = new Dictionary<string, object> ();
				SetRequireParam (ref data);
				data ["gacha_id"] = gacha_id;
				data ["category_id"] = category_id;
		
				Action<UserDataModel.PlayGachaResponse> resCallBack = delegate(UserDataModel.PlayGachaResponse res) {
						// Results of goods_type 1 refresh both lists, and goods_type 2 refreshes
						// parts. A draw holding both types therefore starts two parts list
						// requests. None of these refreshes are waited for before the callback.
						if (res.results.Count (x => x.goods_type == 1) > 0) {
								ModelManager.SetCoroutine (APIManager.Instance.GetDollList ((UserDataModel.GetDollListResponse x) => {
								}));
								ModelManager.SetCoroutine (APIManager.Instance.GetPartsList ((UserDataModel.GetPartsListResponse x) => {			
								}));
						}
						if (res.results.Count (x => x.goods_type == 2) > 0) {
								ModelManager.SetCoroutine (APIManager.Instance.GetPartsList ((UserDataModel.GetPartsListResponse x) => {			
								}));
						}
						callback (res);
				};
		
				yield return ModelManager.SetCoroutine (Query<UserDataModel.PlayGachaResponse> (Defs.QueryType.api.ToString (), "play-gacha", data, resCallBack));
		}
	
		//課金処理
		public IEnumerator Payment (string receipt, string signature, int zone_id, Action<UserDataModel.PaymentResponseParam> callback,Action<Dictionary<string,object>> failedCallBack)
		{
            Debug.Log("==SKD Payment() START");
            Debug.Log("==SKD Payment() receipt="+receipt);
            Debug.Log("==SKD Payment() signature="+signature);
            Debug.Log("==SKD Payment() zone_id="+zone_id);

				Dictionary<string,object> data = new Dictionary<string, object> ();
				SetRequireParam (ref data);
				data ["receipt"] = receipt;
				data ["signature"] = signature;
				data ["zone_id"] = zone_id;
				
				UIManager.Instance.setVisibleConnectingScreen (true);

				// Cached stones are set to the server's total rather than incremented, and the
				// monthly charge is updated on the cached payment list.
				Action<UserDataModel.PaymentResponseParam> resCallBack = delegate(UserDataModel.PaymentResponseParam res) {
					Debug.Log("==SKD BEFORE ModelManager.UserDataModel.user_param.magic_stone="+ModelManager.UserDataModel.user_param.magic_stone);


						ModelManager.UserDataModel.user_param.magic_stone = res.magic_stone;
						ModelManager.MasterDataModel.payment_list_param.monthly_charge = res.monthly_charge;

					
					Debug.Log("==SKD AFTER ModelManager.UserDataModel.user_param.magic_stone="+ModelManager.UserDataModel.user_param.magic_stone);

						callback (res);
						UIManager.Instance.setVisibleConnectingScreen (false);
				};
		
				// failedCallBack goes to Query as a separate failure handler. This method hides
				// the connecting screen only in resCallBack.
				yield return ModelManager.SetCoroutine (Query<UserDataModel.PaymentResponseParam> (Defs.QueryType.api.ToString (), "payment", data, resCallBack, failedCallBack));
        Debug.Log("==SKD Payment() END");
        yield return null;
    }
	
		//AP回復
		public IEnumerator RecoveryAp (Action<UserDataModel.RecoveryApResponse> callback)
		{
				Dictionary<string,object> data = new Dictionary<string, object> ();
				SetRequireParam (ref data);
				
				UIManager.Instance.setVisibleConnectingScreen (true);
		
				Action<UserDataModel.RecoveryApResponse> resCallBack = delegate(UserDataModel.RecoveryApResponse res) {
						ModelManager.UserDataModel.user_param.magic_stone = res.magic_stone;
						// AP is set to max_ap, and stones are set to the server's remaining count.
						ModelManager.UserDataModel.user_param.ap = res.max_ap;
						
						callback (res);
						UIManager.Instance.setVisibleConnectingScreen (false);
				};
		
				yield return ModelManager.SetCoroutine (Query<UserDataModel.RecoveryApResponse> (Defs.QueryType.api.ToString (), "recovery-ap", data, resCallBack));
				yield return null;
		}
	
		//ドール・パーツの保管スロット拡張
		public IEnumerator ExpandSlot(Defs.ExpandType type,Action<UserDataModel.ExpandSlotResponse> callback)
		{
				// ExpandType.None returns without a request or a callback.
				if(type == Defs.ExpandType.None)
				yield break;//フリーは課金がないので

				Dictionary<string,object> data = new Dictionary<string, object> ();
				SetRequireParam (ref data);
				data ["extension"] = (int)type;
				UIManager.Instance.setVisibleConnectingScreen(true);
				
				Action<UserDataModel.ExpandSlotResponse> resCallBack = delegate(UserDataModel.ExpandSlotResponse res) {
					// The local slot bonus grows by the difference between limits. For example, a
					// before_limit of 100 and a current_limit of 110 add 10 to doll_slot_ex. Types
					// other than Chara and Parts change only magic_stone.
					if(type == Defs.ExpandType.Chara)
							ModelManager.UserDataModel.user_param.doll_slot_ex += (res.current_limit - res.before_limit);
					else if (type == Defs.ExpandType.Parts)
							ModelManager.UserDataModel.user_param.parts_slot_ex += (res.current_limit - res.before_limit);

					ModelManager.UserDataModel.user_param.magic_stone = res.magic_stone;
					callback(res);

					UIManager.Instance.setVisibleConnectingScreen(false);
				};
		
				yield return ModelManager.SetCoroutine (Query<UserDataModel.ExpandSlotResponse> (Defs.QueryType.api.ToString (), "expand-slot", data, resCallBack));
		
			yield return null;
		}
	
		//ドール売却
		public IEnumerator SellDoll(int[] doll_ids,Action<UserDataModel.SellDollResponse> callback)
		{
				Dictionary<string,object> data = new Dictionary<string, object> ();
				SetRequireParam (ref data);

			foreach(int val in doll_ids){
				Debug.Log("SellDollSellDollSellDollSellDoll doll_ids=" + val);
			}
				data ["doll_ids"] = doll_ids;
				UIManager.Instance.setVisibleConnectingScreen (true);
		
		// Stores the returned ex_* points, then refreshes the doll list. The caller's callback and
		// the hiding of the connecting screen wait for that refresh, so the caller sees the
		// updated list.
		Action<UserDataModel.SellDollResponse> resCallBack = delegate(UserDataModel.SellDollResponse res) {
						ModelManager.UserDataModel.user_param.ex_melee = res.ex_melee;
						ModelManager.UserDataModel.user_param.ex_shot = res.ex_shot;
						ModelManager.UserDataModel.user_param.ex_speed = res.ex_speed;
						ModelManager.UserDataModel.user_param.ex_defence = res.ex_defence;
						ModelManager.SetCoroutine (APIManager.Instance.GetDollList ((UserDataModel.GetDollListResponse dollRes) => {
								callback (res);
								UIManager.Instance.setVisibleConnectingScreen (false);
						}));
				};
		
				yield return ModelManager.SetCoroutine (Query<UserDataModel.SellDollResponse> (Defs.QueryType.api.ToString (), "sell-doll", data, resCallBack));
       	  	yield return null;
		}
	
				
		//パーツ売却
		public IEnumerator SellParts (int[] parts_ids, Action<UserDataModel.SellPartsResponse> callback)
		{
				Dictionary<string,object> data = new Dictionary<string, object> ();
				SetRequireParam (ref data);
				data ["parts_ids"] = parts_ids;
				UIManager.Instance.setVisibleConnectingScreen (true);

				Action<UserDataModel.SellPartsResponse> resCallBack = delegate(UserDataModel.SellPartsResponse res) {
						ModelManager.UserDataModel.user_param.ex_melee = res.ex_melee;
						ModelManager.UserDataModel.user_param.ex_shot = res.ex_shot;
						ModelManager.UserDataModel.user_param.ex_speed = res.ex_speed;
						ModelManager.UserDataModel.user_param.ex_defence = res.ex_defence;
						// Same pattern as SellDoll: the callback and screen hiding run only after
						// the parts list refresh completes.
						ModelManager.SetCoroutine (APIManager.Instance.GetPartsList ((UserDataModel.GetPartsListResponse partsRes) => {
								callback (res);
								UIManager.Instance.setVisibleConnectingScreen (false);
						}));
				};
		
				yield return ModelManager.SetCoroutine (Query<UserDataModel.SellPartsResponse> (Defs.QueryType.api.ToString (), "sell-parts", data, resCallBack));
				yield return null;
		}
	
		//チュートリアルネームチェック
		public IEnumerator setName (string newName,bool tutorialFin, Action<UserDataModel.ResponseChangeName> callback)
		{
				Dictionary<string,object> data = new Dictionary<string, object> ();
				
				SetRequireParam (ref data);
				data ["name"] = newName;
				// The bool is sent as is, while the cache below stores it as 1 or 0 via
				// Convert.ToInt32. The in-game tutorial fields are copied from the cached
				// user_param, so they stay unchanged on the server.
				data ["tutorial_flag"] =tutorialFin;
				data ["ingame_tutorial_flag"] = ModelManager.UserDataModel.user_param.ingame_tutorial_flag;
				data ["ingame_tutorial_progress"] = ModelManager.UserDataModel.user_param.ingame_tutorial_progress;
				
				Action<UserDataModel.ResponseChangeName> resCallBack = delegate(UserDataModel.ResponseChangeName res) {
						// A null reply is replaced with an empty object so the callback always
						// receives non-null. dummy then carries the new name back to the caller.
						if (res == null) {
								res = new UserDataModel.ResponseChangeName();
						}
						res.dummy = newName;
						ModelManager.UserDataModel.user_param.name = newName;
						ModelManager.UserDataModel.user_param.tutorial_flag = Convert.ToInt32(tutorialFin);
						callback (res);
				};
		
				yield return ModelManager.SetCoroutine (Query<UserDataModel.ResponseChangeName> (Defs.QueryType.api.ToString (), "set-user-data", data, resCallBack));
				yield break;
		}
	
		//ユーザー情報を書き換え
		public IEnumerator setUserData (UserDataModel.UserParam uParam, Action<UserDataModel.ResponseChangeName> callback)
		{
				Dictionary<string,object> data = new Dictionary<string, object> ();

				SetRequireParam (ref data);
				data ["name"] = uParam.name;
				data ["tutorial_flag"] = uParam.tutorial_flag ;
				data ["ingame_tutorial_flag"] = uParam.ingame_tutorial_flag;
				data ["ingame_tutorial_progress"] = uParam.ingame_tutorial_progress;
				
				// Applies uParam's four fields to the cache only after the server replies; other
				// user_param fields are untouched.
				Action<UserDataModel.ResponseChangeName> resCallBack = delegate(UserDataModel.ResponseChangeName res) {
						if (res == null) {
								res = new UserDataModel.ResponseChangeName();
						}
						
                    ModelManager.UserDataModel.user_param.name = uParam.name;
						ModelManager.UserDataModel.user_param.tutorial_flag = uParam.tutorial_flag;
						ModelManager.UserDataModel.user_param.ingame_tutorial_flag = uParam.ingame_tutorial_flag;
						ModelManager.UserDataModel.user_param.ingame_tutorial_progress = uParam.ingame_tutorial_progress;
						callback (res);
				};
		
				yield return ModelManager.SetCoroutine (Query<UserDataModel.ResponseChangeName> (Defs.QueryType.api.ToString (), "set-user-data", data, resCallBack));
		}
	
		//チーム編成情報登録
		public IEnumerator SetTeam (int mainTeamNo,Action<UserDataModel.NonResponse> callback)
		{
				Dictionary<string,object> data = new Dictionary<string, object> ();
				SetRequireParam (ref data);
				data ["main_team_no"] = mainTeamNo;

				List<object> updateTeamList = new List<object> ();
				// Sends every cached team, so the caller edits team_params first. team_params must
				// be non-null, because foreach over null throws.
				foreach (UserDataModel.TeamParam team in ModelManager.UserDataModel.team_params) {
						Dictionary<string, int> updateTeamData = new Dictionary<string, int>();
						updateTeamData ["team_no"] = team.team_no;
						updateTeamData ["doll_id01"] = team.doll_id01;
						updateTeamData ["doll_id02"] = team.doll_id02;
						updateTeamData ["doll_id03"] = team.doll_id03;
						updateTeamData ["team_param"] = team.team_param;
						updateTeamList.Add (updateTeamData);
				}
				data ["teams"] = updateTeamList;
		
				Action<UserDataModel.NonResponse> resCallBack = delegate(UserDataModel.NonResponse res) {
					// main_team_no is updated only when user_param is cached; the callback runs
					// either way.
					if(ModelManager.UserDataModel.user_param != null)
                    {
                        ModelManager.UserDataModel.user_param.main_team_no = mainTeamNo;
                    }
						callback (res);
				};
		
				yield return ModelManager.SetCoroutine (Query<UserDataModel.NonResponse> (Defs.QueryType.api.ToString (), "set-team", data, resCallBack));
		}
	
		//ドール限界突破
		public IEnumerator DollLimitOver(int baseUserDollId,IList<int> materialDollIds,Action<UserDataModel.DollLimitOverResponse> callback)
		{
				// Only 1 to 10 material dolls are accepted. Outside that range an error is logged,
				// no request is made and no callback runs.
				if (materialDollIds.Count <= 0 || materialDollIds.Count > 10) {
						Debug.LogError ("合成に使用するドール数が不正です。");
						yield break;
				}
		
				Dictionary<string,object> data = new Dictionary<string, object> ();
				SetRequireParam (ref data);
				data ["doll_id"] = baseUserDollId;
				data ["material_doll_ids"] = materialDollIds;
		
				Action<UserDataModel.DollLimitOverResponse> resCallBack = delegate(UserDataModel.DollLimitOverResponse res) {
						//アップグレードしたユーザドールのインデックス
						var userDollIndex = ModelManager.UserDataModel.doll_params
              .Select((value, index) => new { Value = value, Index = index })
              .Where(w => w.Value.id == res.data_doll.id)
              .FirstOrDefault();
				//アップグレードするユーザドール
				if (userDollIndex != null){
					// The upgraded doll replaces the cached entry at the same index, keeping list
					// order.
					ModelManager.UserDataModel.doll_params[userDollIndex.Index] = res.data_doll;
				}else{
						Debug.LogError ("合成元となったドール情報がありません。");
				}
				//消失したユーザドールを更新
						UserDataModel.DollParam[] p = ModelManager.UserDataModel.doll_params.Where (w => !materialDollIds.Contains (w.id)).ToArray ();

						// Material dolls are removed from the cache without a list refresh.
						ModelManager.UserDataModel.doll_params = p;

	          //持っているパーツの装備を外す
						var equipParts = ModelManager.UserDataModel.parts_params
						.Where (w => materialDollIds.Contains (w.used_id)).ToList ();
	          
	          // Parts equipped on the consumed dolls are unequipped locally so they do not point
	          // at dolls that no longer exist.
	          foreach (var ep in equipParts) {
							if (ep != null) {
								ep.equip_flag = 0;
								ep.used_id = 0;
							}
	          }
	          callback (res);
		  };
		
		  yield return ModelManager.SetCoroutine (Query<UserDataModel.DollLimitOverResponse> (Defs.QueryType.api.ToString (), "doll-limit-over", data, resCallBack));
	  }
	
	  //マスターデータ取得
	  public IEnumerator GetMaster (int version, string[] names, Action<MasterDataModel.MasterResponse> callback)
	  {
			  // No guid or token is sent; the version and table names choose what is returned, and
			  // the response goes straight to the caller.
			  Dictionary<string,object> data = new Dictionary<string, object> ();
			  data ["version"] = version;
			  data ["names"] = names;
			  data ["media_type"] = 2;
			  data ["version_name"] = "1.6.3";
		
			  yield return ModelManager.SetCoroutine (Query<MasterDataModel.MasterResponse> (Defs.QueryType.api.ToString (), "get-master", data, callback));
	  }
	
	
	  //マスター 人形ガチャ一覧取得
	  public IEnumerator GetGachaList (Action<MasterDataModel.GetGachaListResponse> callback)
	  {
			  Dictionary<string,object> data = new Dictionary<string, object> ();
			  SetRequireParam (ref data);
		
			  Action<MasterDataModel.GetGachaListResponse> resCallBack = delegate(MasterDataModel.GetGachaListResponse res) {
					  // The gacha list is cached on MasterDataModel before the callback.
					  ModelManager.MasterDataModel.gacha_list_param = res.gacha_list;
					  callback (res);
			  };
		
			  yield return ModelManager.SetCoroutine (Query<MasterDataModel.GetGachaListResponse> (Defs.QueryType.api.ToString (), "get-gacha-list", data, resCallBack));
	  }

	  //マスター 課金商品一覧
	  public IEnumerator GetPaymentShopInfo (Action<MasterDataModel.MstPaymentShopInfo> callback)
	  {
			  Dictionary<string,object> data = new Dictionary<string, object> ();
			  SetRequireParam (ref data);
		
			  Action<MasterDataModel.MstPaymentShopInfo> resCallBack = delegate(MasterDataModel.MstPaymentShopInfo res) {
					  // The whole response object becomes the cached shop info.
					  ModelManager.MasterDataModel.payment_shop_info_param = res;
					  callback (res);
			  };
		
			  yield return ModelManager.SetCoroutine (Query<MasterDataModel.MstPaymentShopInfo> (Defs.QueryType.api.ToString (), "get-payment-shop-info", data, resCallBack));
		      yield return null;
    }


	  //ユーザー課金情報サマリー
	  public IEnumerator GetPaymentInfo (Action<UserDataModel.GetPaymentInfoResponse> callback)
	  {
			  Dictionary<string,object> data = new Dictionary<string, object> ();
			  SetRequireParam (ref data);
		
			  Action<UserDataModel.GetPaymentInfoResponse> resCallBack = delegate(UserDataModel.GetPaymentInfoResponse res) {
					  // Stones are set to the server's total, which overrides any local additions
					  // from bonuses or presents.
					  ModelManager.UserDataModel.user_param.magic_stone = res.magic_stone_total;
					  callback (res);
			  };
		
			  yield return ModelManager.SetCoroutine (Query<UserDataModel.GetPaymentInfoResponse> (Defs.QueryType.api.ToString (), "get-payment-info", data, resCallBack));
	  }
	
	  //マスター 購入可能一覧
	  public IEnumerator GetPaymentList (Defs.PurchaseShopProductType type, Action<MasterDataModel.MstPaymentList> callback)
	  {
			  Dictionary<string,object> data = new Dictionary<string, object> ();
			  SetRequireParam (ref data);
			  // The enum is sent as its integer value; the whole response replaces
			  // payment_list_param, which Payment later updates.
			  data ["type"] = (int)type;
		
			  UIManager.Instance.setVisibleConnectingScreen (true);

			  Action<MasterDataModel.MstPaymentList> resCallBack = delegate(MasterDataModel.MstPaymentList res) {
					  ModelManager.MasterDataModel.payment_list_param = res;
					  callback (res);
					  UIManager.Instance.setVisibleConnectingScreen (false);
			  };
		
			  yield return ModelManager.SetCoroutine (Query<MasterDataModel.MstPaymentList> (Defs.QueryType.api.ToString (), "get-payment-list", data, resCallBack));
		yield return null;
	  }
	
	  //クエスト終了
	  public IEnumerator EndQuest (int stage_id, Action<UserDataModel.GetEndQuestResponse> callback)
	  {
			  Dictionary<string,object> data = new Dictionary<string, object> ();
			  SetRequireParam (ref data);
			  data ["stage_id"] = stage_id;
		
		// The callback goes straight to Query; nothing is cached.
		yield return ModelManager.SetCoroutine (Query<UserDataModel.GetEndQuestResponse> (Defs.QueryType.api.ToString (), "end-quest", data, callback));
	  }

	// stage_id = ステージID
	// team_no = 0 = 1か2
	// doll_id = チームのドールIDは自動で含まれますが指定すると 6 体を選択できます。6 体ともID:0が入っている場合は 3 体で登録。
	  public IEnumerator StartGame (int stage_id, int team_no , IList<int> doll_ids ,Action<UserDataModel.NonResponse> callback)
	  {
			Dictionary<string,object> data = new Dictionary<string, object> ();
			SetRequireParam (ref data);
			data ["stage_id"] = stage_id;
			data ["team_no"] = team_no;
			// Per the comment above, doll_ids may hold six ids; six zeros register the team's
			// three.
			data ["doll_ids"] = doll_ids;
		yield return ModelManager.SetCoroutine (Query<UserDataModel.NonResponse> (Defs.QueryType.api.ToString (), "start-game", data, callback));
	  }


	  //戦闘終了(UIのためのAPI)
	  public IEnumerator EndGame (int stage_id, int game_result, Action<UserDataModel.GetEndQuestResponse> callback,string clear_time = "")
	  {
			  Dictionary<string,object> data = new Dictionary<string, object> ();
			  SetRequireParam (ref data);
			  data ["stage_id"] = stage_id;
			  data ["game_result"] = game_result;
				// clear_time is sent only when non-empty, so the default "" omits the key
				// entirely.
				if(clear_time.Length>0)
					data ["clear_time"] = clear_time;

			  yield return ModelManager.SetCoroutine (Query<UserDataModel.GetEndQuestResponse> (Defs.QueryType.api.ToString (), "end-game", data, callback));
	  }
	
	
	  //図鑑情報取得
	  public IEnumerator GetDictionary (Action<MasterDataModel.DictionaryResponse> callback)
	  {
			  Dictionary<string,object> data = new Dictionary<string, object> ();
			  SetRequireParam (ref data);
		
			  // Forwards the response only; nothing is cached.
			  Action<MasterDataModel.DictionaryResponse> resCallBack = delegate(MasterDataModel.DictionaryResponse res) {
					  callback (res);
			  };

			  yield return ModelManager.SetCoroutine (Query<MasterDataModel.DictionaryResponse> (Defs.QueryType.api.ToString (), "get-dictionary", data, resCallBack));
	  }

    //SavedataからGuidとTokenを取得しtokenを設定
	  private void SetRequireParam (ref Dictionary<string, object> data)
	  {
			  // Every call sets all four keys. Values a caller assigns afterwards win, as Login
			  // does for token.
			  data ["guid"] = Guid;
			  data ["token"] = Token;
			  data ["media_type"] = 2;
			  data ["version_name"] = "1.6.3";
	  }


	  public IEnumerator GetVersionInfo (Action<MasterDataModel.VersionInfoParam> callback)
	  {
				Dictionary<string,object> data = new Dictionary<string, object> ();
				data ["media_type"] = 2;
				data ["version_name"] = "1.6.3";

				// The literal "api" is the same string as Defs.QueryType.api.ToString() used
				// elsewhere; no guid or token is sent.
				yield return ModelManager.SetCoroutine (Query<MasterDataModel.VersionInfoParam> ("api", "get-version-info", data, callback));
	  }

	public IEnumerator StartQuest(Action<UserDataModel.StartQuestResponse> callback,int stage_id){

		Dictionary<string,object> data = new Dictionary<string, object>();
		SetRequireParam(ref data);
		data["stage_id"] = stage_id;

		// Forwards the response only; nothing is cached.
		Action<UserDataModel.StartQuestResponse> resCallBack = delegate(UserDataModel.StartQuestResponse res) {
			callback(res);
		};

		yield return ModelManager.SetCoroutine (Query<UserDataModel.StartQuestResponse> (Defs.QueryType.api.ToString (), "start-quest", data, resCallBack));
		yield return null;

	}

		//Addtional
		//強制的にレスポンススキーマを変換する
		public override void Reply (string api, string method, ref string json)
		{
				// Runs base handling first. For a transfer-data reply it re-parses json and, when
				// data is present, replaces Guid and saves a new key and guid record the same way
				// Login does. UserID and d_contact are left alone. Any exception is logged and not
				// rethrown.
				try {
						base.Reply (api, method, ref json);
						//principalがnullの場合があるので。
						if (api == Defs.QueryType.api.ToString ()) {
								switch (method) {
										case "transfer-data":
												DataPack<UserDataModel.TransferDataResponseParam> dataPack = APIBase.ToObject<DataPack<UserDataModel.TransferDataResponseParam>> (json);//TransferDataResponse
												if (dataPack != null) {
														if (dataPack.data != null) {
																Guid = dataPack.data.guid;//"作りなおしました guid"
						
																string key = CreateKey ();
																KeyData keyData = new KeyData ();
																keyData.key = key;
			
																SaveData<KeyData> (Defs.DeviceSaveKey.d_sign.ToString (), ref keyData);
							
																UserData data = new UserData ();
																data.guid = Guid;
							
																SaveData<UserData> (Defs.DeviceSaveKey.d_user.ToString (), key, ref data);
														}
												}
												break;
										default:
												break;
								}
						}
				} catch (Exception e) {
						Debug.Log (e);
				}
		}

		/// <summary>
		/// Clears only the user data cache; device saves and master data stay.
		/// </summary>
		public void ClearCache ()
		{
				// キャッシュをクリアする
				ModelManager.UserDataModel.ClearCache ();
		}

		/// <summary>
		/// Deletes the saved copy of every master table named in Defs.MasterTableName except None;
		/// names are compared as strings.
		/// </summary>
		public void ClearMstData ()
		{
				// キャッシュをクリアする
				foreach (Defs.MasterTableName mst in Enum.GetValues(typeof(Defs.MasterTableName))) {
						if (Defs.MasterTableName.None.ToString () == mst.ToString ()) {
								continue;
						}
						DeleteSaveData (mst.ToString ());
				}
		}

		/// <summary>
		/// Deletes every device save key except None, then two fixed save names, then the master
		/// tables. Guid, Token and UserID in memory are not cleared.
		/// </summary>
		public void DeleteAllSaveData ()
		{
				//マスターデータを削除
				foreach (Defs.DeviceSaveKey dsKey in Enum.GetValues(typeof(Defs.DeviceSaveKey))) {
						if (Defs.DeviceSaveKey.None.ToString () == dsKey.ToString ()) {
								continue;
						}
						DeleteSaveData (dsKey.ToString ());
				}

				DeleteSaveData ("soundVolumeData");
						DeleteSaveData ("tutorialProgressData");

				ClearMstData ();
		}

		//1.9.4追加-GameStart中、フラグ書き換え
		public IEnumerator SetTutorialFlag (int progress, Action<UserDataModel.ResponseChangeName> callback)
		{
				// Sends only the progress value; the cached user_param is not updated.
				Dictionary<string,object> data = new Dictionary<string, object> ();
				SetRequireParam (ref data);
				data ["progress"] = progress;		
				Action<UserDataModel.ResponseChangeName> resCallBack = delegate(UserDataModel.ResponseChangeName res) {
						callback (res);
				};
				
				yield return ModelManager.SetCoroutine (Query<UserDataModel.ResponseChangeName> (Defs.QueryType.api.ToString (), "set-tutorial-flag", data, resCallBack));
		}
}
