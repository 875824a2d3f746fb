/*
 * Base class for server API clients that turns request data into JSON, encrypts it with AES and
 * posts it through WWWWrapper, then decodes, decrypts and parses the reply into a DataPack of the
 * requested type. Query hands each request a ticket under a lock, and QueryAsync waits until the
 * completed counter reaches that ticket, so requests run one at a time in the order they were
 * issued; a transport error makes every ticket still waiting cancel itself. A reply goes to the
 * subclass hook Reply or ReplyError and then to the registered callback. An error is routed by the
 * server status kept in the shared static statusDic to a failure callback, a retry dialog or a
 * status-specific dialog. The class also holds encrypted save-file helpers and a reflection-based
 * converter from MiniJSON output into typed objects.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Security.Cryptography;

using MiniJSON;

using LitJson;

using NORVIRIX;

/// <summary>
/// APIベース
/// </summary>

public abstract class APIBase
{
	//	応答通知後のコールバック型
	public delegate void ReplyCallback(string api, string method, ref string json, bool error);

	/// <summary>
	/// ReplySub calls this with error false after a successful reply, and ReplyErrorSub calls it
	/// with error true and the error text; both pass the text by ref, so the handler may rewrite
	/// it.
	/// </summary>
	public ReplyCallback callback;

	//	クエリ進捗
	public enum QUERY_PROCESS {
		NONE,
		QUERY,
		REPLY,
		ERROR,
	}

	/// <summary>
	/// Ticket counters: connect_index is the next ticket to hand out, connect_cnt is the number of
	/// finished tickets (only the ticket equal to it may run), and connect_num is the number still
	/// outstanding. For example, three queries issued together get tickets 0, 1 and 2, and ticket 2
	/// waits until connect_cnt reaches 2.
	/// </summary>
	private int connect_index = 0;		//	送りインデックス
	private int connect_cnt = 0;		//	完了インデックス
	private int connect_num = 0;		//	並行接続の数

	/// <summary>
	/// Query and ReQuery set QUERY, and ReplyBase sets REPLY or ERROR; a transport failure in
	/// QueryAsync leaves it at QUERY.
	/// </summary>
	public QUERY_PROCESS process = QUERY_PROCESS.NONE;

	private bool _is_connect = false;
	private bool _is_connect_error = false;
	private bool _is_api_error = false;

	/// <summary>
	/// Holds the transport error text or the decrypted error body of the last failed query, and is
	/// passed by ref so hooks may replace it.
	/// </summary>
	private string errorReply = string.Empty;
	public string ErrorMsg { get { return errorReply; } }

	private bool isAutoDeleteConnectingMask = true;
	public bool IsAutoDeleteConnetingMask { 
		get { return isAutoDeleteConnectingMask; } 
		set { isAutoDeleteConnectingMask = value; }
	}

	/// <summary>
	/// Shared by every instance: ReplyErrorSub sets it, a later successful ReplyBase or a failure
	/// callback clears it, and Query polls it before removing the connecting mask.
	/// </summary>
	public static bool IsCommunicationErrorWaiting = false;

	private bool _errorStatusTest = false;

	protected APIBase()
    {
    }

	public virtual void Initialize()
	{
	}

	public virtual void Release()
    {
    }

	/// <summary>
	/// 接続数のリセット
	/// </summary>
	public void Reset()
	{
		// Returns ticket numbering to 0 and clears the connection and error flags.
		connect_index = 0;
		connect_cnt = 0;
		connect_num = 0;
		_is_connect = false;
		_is_connect_error = false;
		_is_api_error = false;
	}

	/// <summary>
	/// APIエラー判定
	/// </summary>
	/// <returns>trueでエラー</returns>
	public bool IsError()
	{
		bool ret = false;

		// True for either an API-level error reported by the reply or a transport error.
		if (_is_api_error || _is_connect_error) ret = true;

		return ret;
	}

	/// <summary>
	/// 接続中
	/// </summary>

	public bool IsConnect()
	{
		return _is_connect;
	}

	/// <summary>
	/// 通知コールバック設定
	/// </summary>

	public void SetReplyCallback(ReplyCallback _callback)
	{
		callback = _callback;
	}

	/// <summary>
	/// クエリ送信
	/// </summary>

	public IEnumerator Query<REV_TYPE>(string api, string method, Dictionary<string, object> data, Action<REV_TYPE> query_callback = null, Action<Dictionary<string, object>> failedCall = null)
	{
		//	バージョン名をデータに含める

		data["version_name"] = "1.6.3";

		//	Plaform の種類（媒体）も送る

		data["media_type"] = 2;

		// The indexer writes the version and media fields into the caller's own dictionary before
		// it is handed to the generic overload.
		return Query<Dictionary<string, object>, REV_TYPE>(api, method, data, query_callback, failedCall);
	}

	/// <summary>
	/// Serializes any SEND_TYPE with LitJson, encrypts it with a fresh IV, takes a ticket and waits
	/// for QueryAsync to finish before closing the connecting mask.
	/// </summary>
	public IEnumerator Query<SEND_TYPE, REV_TYPE>(string api, string method, SEND_TYPE data, Action<REV_TYPE> query_callback = null, Action<Dictionary<string, object>> failedCall = null)
	{
		// 応答シーケンスでゲームを終了させた際にメモリリークしないためのガード
		if (ModelManager.Instance == null)
		{
			yield break;
		}

		// Clears the error text left by an earlier query.
		errorReply = string.Empty;

		process = QUERY_PROCESS.QUERY;

		//	サーバ処理に必要なデータの入ったクラスをJSON化

		string json = JsonMapper.ToJson(data);

		// The payload is logged in plain text before it is encrypted.
		Debug.Log("<color=lightblue>PostData:"+json+"</color>");
		
		//	暗号化

		json = Encrypt(json);

		// Stays true until the last outstanding ticket completes in QueryAsync.
		_is_connect = true;

		// The error flags are cleared only when no other query is outstanding, so an error from an
		// earlier query still cancels the queries queued behind it.
		if(connect_num == 0) {
			_is_connect_error = false;
			_is_api_error = false;
		}

		//	ロックして処理を順に行わせる

		int index = 0;

		// The index assignment and both increments happen together under the lock, so each query
		// gets its own ticket.
		lock(this) {
			index = connect_index;
			connect_index ++ ;
			connect_num ++;
		}

		//	QueryAsync

		yield return ModelManager.SetCoroutine(QueryAsync<REV_TYPE>(api, method, json, query_callback, index, failedCall));

		// Keeps this coroutine, and so the connecting mask, alive while any instance has an error
		// pending, until a retry succeeds or a failure callback clears the flag. Status dialogs
		// leave the flag set.
		while (IsCommunicationErrorWaiting)
		{
			yield return new WaitForSeconds(1f);
		}

		//	通信中表示

		if (isAutoDeleteConnectingMask)
		{
			SystemDialog.Instance.ConnectingMask(false);			
		}
	}


	/// <summary>
	/// Resends a payload that is already encrypted, so it skips the version fields and encryption.
	/// It passes no failedCall, which sends a repeated failure back to the retry dialog path. It
	/// neither waits on IsCommunicationErrorWaiting nor closes the mask.
	/// </summary>
	public IEnumerator ReQuery<REV_TYPE>(string api, string method, string jsonData, Action<REV_TYPE> query_callback = null)
	{
		// 応答シーケンスでゲームを終了させた際にメモリリークしないためのガード
		if (ModelManager.Instance == null)
		{
			yield break;
		}

		errorReply = string.Empty;

		process = QUERY_PROCESS.QUERY;

		_is_connect = true;

		if (connect_num == 0)
		{
			_is_connect_error = false;
			_is_api_error = false;
		}

		//	ロックして処理を順に行わせる

		int index = 0;

		lock (this)
		{
			index = connect_index;
			connect_index++;
			connect_num++;
		}

		yield return ModelManager.SetCoroutine(QueryAsync<REV_TYPE>(api, method, jsonData, query_callback, index));
	}

	/// <summary>
	/// クエリ送信
	/// </summary>
	/// <param name="api"></param>
	/// <param name="method"></param>
	/// <returns></returns>

	private IEnumerator QueryAsync<REV_TYPE>(string api, string method, string data, Action<REV_TYPE> query_callback, int index, Action<Dictionary<string, object>> failedCall = null)
	{
		//	順番待ち

		while(index != connect_cnt) {
			//	エラーを検出したら即キャンセル
			if(_is_connect_error) {
				// A cancelled ticket reports "404 " to the hook and "404" to ReplyErrorSub with
				// dialog false. That branch reads whatever status the previous response left in
				// statusDic.
				ReplyError(api, method, "404 ", ref errorReply);
				ReplyErrorSub<REV_TYPE>(api, method, "404", ref errorReply, false, data, query_callback, failedCall);
				// Cancelling still advances connect_cnt, so the next waiting ticket sees the same
				// flag and cancels in turn.
				lock(this) {
					connect_cnt++;
					connect_num--;
					if( connect_num <= 0 ) {
						connect_num = 0;
						_is_connect = false;
					}
				}
				yield break;
			}

			// Checks once per frame whether this ticket's turn has come.
			yield return null;
		}

		//	クエリ

		string url = MainSystem.SERVER_API_URL + api + "/" + method;
		
		//	通信開始・終了

		WWWWrapper.WWWReturn ret = null;

		// The lambda stores the result; if WWWWrapper never invokes it, ret stays null and is
		// treated as an unknown transport error.
		yield return WWWWrapper.WWW (url, data, WWWWrapper.LoadMode.Text, (WWWWrapper.WWWReturn _ret) => {
			ret = _ret;
		} );

		//	通信エラー
		
		if (ret == null || ret.error != null) {
			// Setting this flag cancels every ticket still waiting. dialog is true here, so
			// without a failedCall the user gets a retry dialog.
			_is_connect_error = true;
			errorReply = (ret == null) ? "Unknown error" : ret.error;
			ReplyError(api, method, (ret == null) ? string.Empty : ret.statusCode.ToString(), ref errorReply);
			ReplyErrorSub<REV_TYPE>(api, method, (ret == null) ? string.Empty : ret.statusCode.ToString(), ref errorReply, true, data, query_callback, failedCall);
			Debug.Log(errorReply);
		}
		else {
			//	通信結果処理			
			ReplyBase<REV_TYPE>(api, method, ret.statusCode.ToString(), ret.bodyText, data,query_callback, failedCall);
		}

		// Completion always advances connect_cnt, whatever the outcome, and connect_num is clamped
		// at 0 so the connecting flag drops once nothing is outstanding.
		lock(this) {
			connect_cnt++;
			connect_num--;
			if( connect_num <= 0 ) {
				connect_num = 0;
				_is_connect = false;
			}
		}
	}

	/// <summary>
	/// WWWの経過処理
	/// </summary>
	private IEnumerator wwwProcess(WWW _www) {

		//	経過時間でタイムアウトさせて欲しいので、
		//	60秒かかっているのにダウンロード進捗が動かないというケースがあるので、
		//	(午後の通信は調子が悪い)
		//	一定時間内に進捗にかかわらずタイムアウトさせる。

		//	等間隔で while を回す

		int timeOutCnt = 0;

		// This local hides the process field, so the loop does not touch the query state.
		float process = 0.0f;

		// Counts frames in which progress has not moved since the last change, and the counter is
		// never reset. The limit of 30 * 60 = 1800 stalled frames equals 30 seconds at 60 fps, and
		// reaching it disposes the request.
		while(_www.error == null && !_www.isDone) {

			if(_www.progress == process) {
				timeOutCnt++;
				
				//	30秒経過でタイムアウト
				
				if(timeOutCnt > 30 * 60) {
					_www.Dispose();
					break;
				}
			}
			else {
				process = _www.progress;
			}
			
			yield return null;
		}
	}


	/// <summary>
	/// 応答
	/// </summary>
	/// <param name="api"></param>
	/// <param name="method"></param>
	/// <param name="http_code"></param>
	/// <param name="data"></param>

	private bool ReplyBase<REV_TYPE>(string api, string method, string http_code, string data, string jsonData, Action<REV_TYPE> query_callback, Action<Dictionary<string, object>> failedCall)
	{
		// error_stop records that errorProcess found an error status; ReplyErrorSub's dialog
		// argument is its inverse.
		bool is_error = false;
		bool error_stop = false;

		DataPack<REV_TYPE> ret_data = null;

		data = data.Trim();

		//	復号化

		try {
			// The reply uses the same envelope Encrypt produces with an IV: Base64 of a JSON
			// object with a "value" ciphertext and an "iv".
			var decoded = Encoding.UTF8.GetString(Convert.FromBase64String(data));
			var mapp = (Dictionary<string, object>)MiniJSON.Json.Deserialize(decoded);

			// Decrypt returns its input unchanged if that input begins with "<", "{" or "[" or
			// cannot be decrypted, so a plain-text body passes through to the status check.
			data =	Decrypt((string)mapp["value"], (string)mapp["iv"]);

			//	エラーチェック
			error_stop = errorProcess(ref data, http_code);
			is_error = error_stop;

			if(!is_error) {
				ret_data = ToObject<DataPack<REV_TYPE>>(data);
			}				
		}
		catch(Exception e) {
			Debug.Log("ReplyBase:"+e+":"+data);

			//	エラーチェック

			if(!is_error) {
				// When the envelope itself fails to decode, the raw body is checked instead. A
				// body that is not a JSON object, such as an HTML error page, ends with status
				// 1001, so error_stop is true. Only a raw body whose status reads 0 leads to the
				// retry dialog.
				error_stop = errorProcess(ref data, http_code);
			}

			is_error = true;
		}

		//	リリース版では通信結果はコンソールだと見えないため、
		//	デバック補助のために表示する

		if(data.Length < 2000) {
			Debug.Log("ReplyBase: method="+method+" http_code="+http_code + " data="+ data+" error="+is_error);
		}
		else {
			Debug.Log("ReplyBase: method="+method+" http_code="+http_code + " data:too Long to disp. error="+is_error);
		}

		if(is_error) {
			_is_api_error = true;
			process = QUERY_PROCESS.ERROR;
			errorReply = data;
			ReplyError(api, method, http_code, ref errorReply);

			// An error status from the server gets status-specific handling, while a failure whose
			// status reads 0 offers a retry instead.
			ReplyErrorSub<REV_TYPE>(api, method, http_code, ref errorReply, !error_stop, jsonData, query_callback, failedCall);

			return false;
		}

		process = QUERY_PROCESS.REPLY;

		//	応答
		Reply(api, method, ref data);

		// Reply and the registered callback may rewrite data by ref, but query_callback receives
		// ret_data, which was parsed before either ran.
		ReplySub(api, method, ref data);

		if(query_callback != null) {
			query_callback(ret_data.data);
		}
        // Success releases any Query coroutine waiting on the shared error flag and tells the
        // dialog that a retry has finished.
        IsCommunicationErrorWaiting = false;
        
        SystemDialog.Instance.OnRetryFinish();

		return true;
	}

	/// <summary>
	/// Returns true when the text cannot be parsed or its status is not 0. For example,
	/// {"status":0} gives false, while {"message":"x"} has no status, which getResponseStatus reads
	/// as 1001, and gives true.
	/// </summary>
	private bool errorProcess(ref string json, string http_code)
	{
		var is_error = false;

		try { statusDic = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>; }
		catch {
			// On a parse exception a synthetic status 1001 with a generic message is stored, so
			// later dialogs still have text to show.
			statusDic = new Dictionary<string, object>();
			statusDic.Add("status", 1001);
			statusDic.Add("message", "例外エラー\n予期しないエラーが発生しました。\n申し訳ございませんがしばらく立ってからまた試してください。");
			is_error = true;
			return is_error;
		}

		if( getResponseStatus() != 0) {
			is_error = true;
		}

		return is_error;
	}

	private void UpdateDialogCB(int pressButton)
	{
		// Button 1 returns to the "init" scene.
		if(pressButton == 1) {
			SceneChangeManager.Instance.startChangeScene("init", SceneChangeManager.LoadingType.Image, false, true);
		}

	}
	private void ErrorDialogCriticalCB(int pressButton)
	{
		if(pressButton == 1) {
			SceneChangeManager.Instance.startChangeScene("init", SceneChangeManager.LoadingType.Image, false, true);
		}
	}
	private void ErrorDialogCB(int pressButton)
	{
	}

	private void ReplySub(string api, string method, ref string json)
	{
		if(callback != null) {
			callback(api, method, ref json, false);
		}
	}

	/// <summary>
	/// Static and shared by all instances; each errorProcess call overwrites it with the latest
	/// parsed response.
	/// </summary>
	public static Dictionary<string, object> statusDic = null;

	//	クエリごとのReply応答分岐

	public virtual void Reply(string api, string method, ref string json)
	{
	}

	/// <summary>
	/// In order: flags the shared error, notifies the callback with error true, hides the
	/// connecting screen and logs the status fields. Then it branches: a failedCall takes priority
	/// and clears the flag, else dialog chooses the retry dialog, else the branch is picked by
	/// status code.
	/// </summary>
	private void ReplyErrorSub<REV_TYPE>(string api, string method, string http_code, ref string error, bool dialog, string jsonData, Action<REV_TYPE> callBack, Action<Dictionary<string,object>> failedCall)
	{
        
        IsCommunicationErrorWaiting = true;
        
		Debug.Log("ReplyError:"+api+":"+method+":"+http_code+":"+error);
		
		if(callback != null) {
			Debug.Log("callBack");
			callback(api, method, ref error, true);
		}

		UIManager.Instance.setVisibleConnectingScreen(false);

		if(statusDic != null)
		{
			foreach(var key in statusDic.Keys)
			{
				Debug.Log (key + ":" + statusDic[key]);
			}
		}
		else Debug.Log ("エラー内容がありません");

		//	修正：応答があれば見る

		var status = getResponseStatus();

		if(failedCall != null) {
			IsCommunicationErrorWaiting = false;
			failedCall(statusDic);
		}
		else if(dialog) {
			Action callback1 = () => {
				// Retry resends the same encrypted payload with the original callback and takes a
				// new ticket.
				UIManager.SetCoroutine(ReQuery<REV_TYPE>(api, method, jsonData, callBack));
			};

			SystemDialog.Instance.OpenRetry(callback1);
		}
        else {        
			// バージョンアップ不要が分岐
			if(status == 1003){
				// ERROR 1003：トークンが無効になっています。
				SystemDialog.Instance.OpenUnknownError("通信エラー："+status, "トークンが無効になっています");
			}			
			else if(status == 1004){
				// ERROR 1004: トークンの有効期限が切れています。
				SystemDialog.Instance.OpenUnknownError("通信エラー："+status, "トークンの有効期限が\n切れています。\n再ログインして下さい。");
			}
			// バージョンアップ関連
			else if(status == 1005){
				// ERROR 1005: アプリアップデート（AppStoreでアップデートください）
				if (method == "get-version-info")
				{
					// For the version-info request this status goes to ServerInfoSet instead of
					// opening a dialog; the same holds for 1008 below.
					MainSystem.Instance.ServerInfoSet();
				}
				else
				{
					SystemDialog.Instance.OpenAppUpdate();
				}
			}
			else if(status == 1006){
				// ERROR 1006: アプリアップデート
				SystemDialog.Instance.OpenAppUpdate();
			}
			// メンテ関連
			else if(status == 1008){
				// ERROR 1008: メンテナンス処理
				if (method == "get-version-info")
				{
					MainSystem.Instance.ServerInfoSet();
				}
				else
				{
					SystemDialog.Instance.OpenMainteNance();
				}
			}
			else if(status == 1009){
				// ERROR 1009: 本体OSアンダー
				SystemDialog.Instance.OpenUnknownError("通信エラー："+status, "サポート外の端末です");
			}
			// ログイン関連
			else if(status == 101001){
				// ERROR 101001: IDまたはパスワードが間違っている時
				SystemDialog.Instance.OpenLoginInvalidId();
			}
			else if(status == 1010){
				// ERROR 1010: BANユーザログイン
				SystemDialog.Instance.OpenBanUser();
			}
			else if(status == 101002){
				// ERROR 101002: NGワードが含まれている
				SystemDialog.Instance.OpenWarning("<color=#ef0000>" + "CAUTION!" + "</color>", "使用できない名前が含まれているため、\n名前を登録することができませんでした。");
			}
			else if(status == 2020001 || status == 2030001 || status == 2030002 || status == 2030003){
				// ERROR 2020001: AP上限に達した
				// ERROR 2030001: 総エンゲージ数が上限かつエンゲージ獲得フラグなし
				// ERROR 2030002: コンティニューストック上限かつストック獲得フラグなし
				// ERROR 2030003: コンティニュー不足

				var message = getResponseMessage();
				if (string.IsNullOrEmpty(message))
				{
					message = string.Empty;
				}

				// The title depends on the status, and the message comes from the server.
				var title = string.Empty;
				if (status == 2020001) { title = "AP上限"; }
				if (status == 2030001 || status == 2030002) { title = "所持枠上限"; }
				if (status == 2030003) { title = "チップ不足"; }

				SystemDialog.Instance.OpenWarning(title, message);
			}
			else if(status == 6010001){
				// ERROR 6010001:プレミアムチケットの使用による報酬プレゼント：結果が一致しない。
				var message = getResponseMessage();
				SystemDialog.Instance.OpenWarning("<color=#ef0000>" + "CAUTION!" + "</color>", message);
			}
			else if(status == 11010001 
				 || status == 11010002
				 || status == 11010003){
				// ERROR 11010001, 11010002,11010003: 貯金不可エラー
				var message = getResponseMessage();
				SystemDialog.Instance.OpenWarning("<color=#ef0000>" + "CAUTION!" + "</color>", message);
			}
			else if(status == 4010001
				 || status == 4010002
				 || status == 4010003
				 || status == 4010004){
				// ERROR 4010001, 4010002,4010003,4010004: 特別報酬受取エラー
				SystemDialog.Instance.OpenWarning("<color=#ef0000>" + "CAUTION!" + "</color>", "所持数が一杯で受け取ることができませんでした。");
			}
			else if(status == 4010005
				 || status == 4010006){
				// ERROR 4010005, 4010006,: 特別報酬MAXエラー
				try {
					// Error 時、デフォルトで返ってくる値の Type は rev-special.RES_PRESENT。
					// 引数経由で取得すると受け取れない。
					REV_TYPE res = default(REV_TYPE);
					// For these statuses the "data" field of the error response is converted to
					// REV_TYPE and handed to the success callback. When it is missing the callback
					// gets default(REV_TYPE), and any exception is swallowed.
					object data = null;
					if (statusDic.TryGetValue("data",  out data))
					{
						res = (REV_TYPE)toObject(typeof(REV_TYPE), data);
					}
					
					if (callBack != null)
					{
						callBack(res);
					}
				} catch {
				}
			}
			else if(status == 5010001 || status == 5010002){
				// ERROR 5010001, 5010002 メールリクエスト関連
				
			}
			else if(status == 1001){
				// Error 1001: 処理失敗
				string message = getResponseMessage();
				// getResponseMessage already supplies a default when "message" is missing, so this
				// text applies only when the server sends an empty message.
				if (string.IsNullOrEmpty(message)) {
					message = "通信に失敗しました。タイトルに戻ります。";
				}
				SystemDialog.Instance.OpenUnknownError("通信エラー："+status, message);
			}
			else if(status == 1020001
				 || status == 1020002 
				 || status == 1020003){
				// Error 1020001, 1020002, 1020003: 忍法帳、称号、素材オリジン係数値が不正な値
				string message = getResponseMessage();
				if (string.IsNullOrEmpty(message)) {
					message = "通信に失敗しました。";
				}
				SystemDialog.Instance.OpenWarning("データ移行失敗", message);
			}
			else {
				string message = getResponseMessage();
				if(string.IsNullOrEmpty(message)) {
					message = "通信に失敗しました。";
				}
	            SystemDialog.Instance.OpenUnknownError("通信エラー：" + status, message);
			}
        }
	}

	/// <summary>
	/// Subclass hook called before ReplyErrorSub for every error path, including cancelled tickets.
	/// </summary>
	public virtual void ReplyError(string api, string method, string http_code, ref string error)
	{
	}

	public int getResponseStatus()
	{
		object obj = null;
		int status = 0;

		// Accepts any value whose text parses as an int, such as MiniJSON's long 0. A missing
		// response, a missing or null status, or text like "12.5" all give 1001.
		if (statusDic != null
			&& statusDic.TryGetValue("status", out obj)
			&& obj != null
			&& int.TryParse(obj.ToString(), out status))
			return status;

		return 1001;
	}

	protected string getResponseMessage()
	{
		object obj = null;

		if (statusDic != null
			&& statusDic.TryGetValue("message", out obj)
			&& obj != null)
			return obj.ToString();

		// Fallback when no response is stored or it has no message.
		return "通信エラー";
	}

    /// <summary>
    /// 暗号化
    /// </summary>
    /// <param name="text">暗号化対象文字列</param>
    /// <returns>暗号化済み文字列</returns>
    private string Encrypt(string text , bool useIv = true)
    {
        // Uses the built-in key for request payloads and save files.
        return Encrypt(text, "YOUR_16BYTE_KEY_" , useIv);
    }

	/// <summary>
	/// 暗号化
	/// </summary>
	/// <param name="text">暗号化対象文字列</param>
	/// <param name="key">暗号化キー</param>
	/// <returns>暗号化済み文字列</returns>
	private string Encrypt(string text, string key, bool useIv = true)
	{
		// Null or empty text is returned as is, without encryption.
		if (text == null || text.Length == 0)
		{
			return (text);
		}

		var aes = new RijndaelManaged();
		aes.BlockSize = 128;
		aes.KeySize = 128;
		// A new random IV is made on every call, so equal payloads encrypt differently in CBC
		// mode.
		aes.GenerateIV();
		// x-PH-Api-Key :ヘッダーの値
		aes.Key = UTF8Encoding.UTF8.GetBytes("YOUR_16BYTE_KEY_");
        if (useIv)
        {
            // CBC with the IV for server payloads; ECB, which uses no IV, for save files.
            aes.Mode = CipherMode.CBC;
        }
        else
        {
            aes.Mode = CipherMode.ECB;
        }
        aes.Padding = PaddingMode.PKCS7;
		//	文字を UTF8 でバイト配列に変換

		var encoded = UTF8Encoding.UTF8.GetBytes(text);

		//	暗号化オブジェクトを生成

		using (var encryptor = aes.CreateEncryptor())
		{
			//	暗号化 = 暗号化オブジェクト（バイト配列）

			var encrypted = encryptor.TransformFinalBlock(encoded, 0, encoded.Length);

            if (useIv)
            {
                //ivの値もサーバーに送信する
                var mapss = new Dictionary<string, object>();
                // The ciphertext and IV are each Base64 encoded inside a JSON object, and that
                // JSON is Base64 encoded again, which is the same envelope ReplyBase unwraps.
                mapss["value"] = Convert.ToBase64String(encrypted);

                //全くわからないけど、bitでわたすには Base64Stringにしないといけない・・・
                mapss["iv"] = Convert.ToBase64String(aes.IV);//C#ではIVをbase64encodeにする必要がある。

                var json = MiniJSON.Json.Serialize(mapss);
                return Convert.ToBase64String(UTF8Encoding.UTF8.GetBytes(json));
            }
            else
            {
			// 暗号化運の端文字列を返却
            	return Convert.ToBase64String(encrypted);
            }
		}
	}

	/// <summary>
	/// 復号化
	/// </summary>
	/// <param name="text">復号化対象文字列</param>
	/// <returns>復号化済み文字列</returns>
	private string Decrypt(string text, string iv)
	{
		return Decrypt(text, "YOUR_16BYTE_KEY_", iv);
	}

	/// <summary>
	/// 復号化
	/// </summary>
	/// <param name="text">復号化対象文字列</param>
	/// <param name="key">復号化キー</param>
	/// <returns>復号化済み文字列</returns>
	private string Decrypt(string text, string key, string iv)
	{
        // Text that is empty or begins with "<", "{" or "[" is treated as already plain and
        // returned unchanged.
        if (text == null || text.Length == 0 || text.IndexOf("<") == 0 || text.IndexOf("{") == 0 || text.IndexOf("[") == 0)
        {
            return (text);
        }

        bool useIv = true;
        // This sentinel IV value selects ECB, matching LoadData, which passes it, and SaveData,
        // which encrypts without an IV.
        if (iv == "static_const_key")
        {
            useIv = false;
        }

		//	RijndaelManagedオブジェクトを生成

		var aes = new RijndaelManaged();
		aes.BlockSize = 128;
		aes.KeySize = 128;
		aes.Key = UTF8Encoding.UTF8.GetBytes(key);

        if (useIv)
        {
            aes.Mode = CipherMode.CBC;
            // The IV arrives Base64 encoded from the envelope.
            aes.IV = Convert.FromBase64String(iv);//C#ではIVをbase64encodeにする必要がある。
        }
        else
        {
            aes.Mode = CipherMode.ECB;
            aes.IV = System.Text.Encoding.UTF8.GetBytes(iv);
        }
		aes.Padding = PaddingMode.PKCS7;

		try
		{
			//	文字列をBase64デコード → バイト配列

			var encrypted = Convert.FromBase64String(text);

			//	複号化オブジェクトを生成

			using (var decryptor = aes.CreateDecryptor())
			{
				//	複合化 = 複号化オブジェクト（復号化したいバイト配列）

				var decrypted = decryptor.TransformFinalBlock(encrypted, 0, encrypted.Length);

				//	復号化したデータ（バイト配列）をUTF8文字列化

				return UTF8Encoding.UTF8.GetString(decrypted);
			}
		}
		catch {
			// Any Base64, padding or key failure returns the input unchanged, so callers cannot
			// tell a failure from plain text.
			return text;
		}
	}

	/// <summary>
	/// データ保存
	/// </summary>
	/// <param name="name"></param>
	/// <param name="data"></param>
	/// <returns></returns>

	public bool SaveData<TYPE> (string name, ref TYPE data)
	{
		return SaveData<TYPE>(name, "YOUR_16BYTE_KEY_", ref data);
	}

	/// <summary>
	/// Writes ECB-encrypted JSON to SAVE_PATH plus name. Null data writes an empty file, and a
	/// write exception returns false.
	/// </summary>
	public bool SaveData<TYPE> (string name, string key, ref TYPE data)
	{
		bool is_ret = false;

		var filePath = MainSystem.SAVE_PATH + name;

		Debug.Log("SaveData filePath="+filePath);
		Debug.Log("SaveData data="+data);

		//	クラスデータをJSON化 → 暗号化

		string json = (data != null) ? Encrypt(JsonMapper.ToJson(data), false) : string.Empty;

		try
		{
			System.IO.File.WriteAllText(filePath, json);
			is_ret = true;
		}
		catch {

		}
		
		return is_ret;
	}

	/// <summary>
	/// データ読み込み
	/// </summary>
	/// <param name="name"></param>
	/// <param name="data"></param>

	public bool LoadData<TYPE>(string name, ref TYPE data)
	{
		return LoadData<TYPE>(name, "YOUR_16BYTE_KEY_", ref data);
	}

	/// <summary>
	/// A missing or unreadable file, or JSON that does not fit TYPE, returns false and leaves data
	/// unchanged; an empty file also leaves data unchanged but returns true.
	/// </summary>
	public bool LoadData<TYPE>(string name, string key, ref TYPE data)
	{
		bool is_ret = false;

		try
		{
			var filePath = MainSystem.SAVE_PATH + name;

			string json = System.IO.File.ReadAllText(filePath);
			
			// Save files carry no IV, so the sentinel selects ECB decryption.
			json = Decrypt (json, "static_const_key");
			
			if (json.Length != 0)
			{								
				data = JsonMapper.ToObject<TYPE>(json);
			}

			is_ret = true;
		}
		catch
		{
		}

		return is_ret;
	}

	/// <summary>
	/// データ削除
	/// </summary>
	/// <param name="name"></param>

	public void DeleteSaveData(string name)
	{
		// Failures to delete, such as a bad path, are silently ignored.
		try
		{
			var filePath = MainSystem.SAVE_PATH + name;
			Debug.Log("DeleteSaveData filePath="+filePath);

			System.IO.File.Delete(filePath);
		}
		catch {
		}
	}


	/// <summary>
	/// 保存データチェック
	/// </summary>
	/// <param name="name"></param>
	/// <returns></returns>

	public bool ExistFile(string name)
	{
		var filePath = MainSystem.SAVE_PATH + name;

		return File.Exists(filePath);
	}


	/// <summary>
	/// Any exception during parsing or conversion yields default(T) instead of propagating.
	/// </summary>
	public static T ToObject<T>(string json) where T : new()
	{
		try {
			var obj = MiniJSON.Json.Deserialize (json);
			return (T)toObject(typeof(T), obj);
		}
		catch(Exception) {
			return default(T);
		}
	}

	/// <summary>
	/// MiniJson.DeserializeでデシリアライズしたものをT型にキャスト
	/// </summary>
	
	private static object toObject(System.Type type, object obj)
	{
		if(obj == null) {
			return null;
		}

		if(obj is Dictionary<string, object>)
		{
			// Dictionary targets are built through reflection, converting each key and value with
			// tryCast. Entries whose types tryCast does not support are logged and skipped.
			if(type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
			{

				var gencs = type.GetGenericArguments();
				var dic = typeof(Dictionary<,>).MakeGenericType(gencs);
				
				
				// The parameterless constructor is looked up by reflection; a type without one
				// throws here, which ToObject turns into default.
				var instance = dic.GetConstructor(new System.Type[]{}).Invoke(null);

				foreach(var jsonKeyValue in (Dictionary<string, object>)obj)
				{
					object jsonKey;
					object jsonValue;

					if(tryCast(gencs[0], jsonKeyValue.Key, out jsonKey) && tryCast(gencs[1], jsonKeyValue.Value, out jsonValue)){
						dic.GetMethod("Add", gencs).Invoke(instance, new object[]{jsonKey, jsonValue});
					}else{
						Debug.LogWarning("{ \"" + jsonKeyValue.Key + "\": \"" + jsonKeyValue.Value + "\" }を "+ type.Name +" 型に格納するのに失敗しました。");	
					}				
				}
				return instance;
			}

			var jsonDictionary = obj as Dictionary<string, object>;

			var o = type.GetConstructor (new System.Type[0]).Invoke (null);
			
			foreach (var jsonKeyValue in jsonDictionary) {
				string jsonKey = jsonKeyValue.Key;
				object jsonValue = jsonKeyValue.Value;
				// Only public fields whose names match the JSON key exactly are filled, and
				// properties are never set. Unknown keys are logged and skipped.
				var field = type.GetField (jsonKey);
				
				if (field == null) {
					Debug.LogWarning (type.Name + " に " + jsonKey + " というフィールドがありません。");
					continue;
				}
				
				object v;
				if (tryCast(field.FieldType, jsonValue, out v)) {
					field.SetValue (o, v);
				}
				else {
					Debug.LogWarning (field.FieldType.Name + " の " + jsonKey + " に対応していない型が指定されています。");
				}
			}

			return o;
		}
		
		// Non-object input, such as a JSON array or number aimed at a class, yields null.
		Debug.LogWarning ("\"" + obj.ToString() + "\"を " + type.Name + " 型に変換するのに失敗しました。");
		return null;
	}

	private static DateTime? toNullableDateTime(object obj)
	{
		if (obj == null) {
			return null;
		}
		
		DateTime parseResult;
		if (DateTime.TryParse (obj.ToString(), out parseResult)) {
			return parseResult;
		}
		
		return null;
	}
	
	private static string toString(object obj)
	{
		if (obj == null) {
			return null;
		}
		return obj.ToString ();
	}
	
	private static int toInt(object obj)
	{
		// MiniJSON gives integers as long, and the explicit cast keeps only the low 32 bits in the
		// default unchecked context. A double such as 3.0 falls through to the warning and returns
		// 0.
		if (obj is System.Int64) {
			return (int)(System.Int64)obj;
		}
		else if (obj is string) {
			var value = 0;
			if( int.TryParse(obj.ToString(), out value)) {
				return value;
			}
			return 0;
		}

		Debug.LogWarning ("int 型に変換するのに失敗しました。");
		return 0;
	}

	private static long toLong(object obj) 
	{
		if (obj is System.Int64) {
			return (long)obj;
		}
		else if (obj is string) {
			var value = 0L;
			if( long.TryParse(obj.ToString(), out value)) {
				return value;
			}
			return 0L;
		}
		
		Debug.LogWarning ("long 型に変換するのに失敗しました。");
		return 0L;
	}
	
	private static float toFloat(object obj)
	{
		// Accepts double, long or numeric text; anything else becomes 0 with a warning.
		if (obj is double) {
			return (float)(double)obj;
		}
		else if (obj is System.Int64) {
			return (System.Int64)obj;
		}
		else if (obj is string) {
			var value = 0f;
			if( float.TryParse(obj.ToString(), out value)) {
				return value;
			}
			return 0f;
		}
		
		Debug.LogWarning ("float 型に変換するのに失敗しました。");
		return 0f;
	}
	
	private static double toDouble(object obj)
	{
		if (obj is double) {
			return (double)obj;
		}
		else if (obj is System.Int64) {
			return (System.Int64)obj;
		}
		else if (obj is string) {
			var value = 0d;
			if( double.TryParse(obj.ToString(), out value)) {
				return value;
			}
			return 0d;
		}
		
		Debug.LogWarning ("double 型に変換するのに失敗しました。");
		return 0;
	}
	
	private static bool toBool(object obj)
	{
		// Accepts bool, or a long where non-zero means true. Text such as "true" is not parsed and
		// gives false with a warning.
		if (obj is bool) {
			return (bool)obj;
		}
		else if (obj is System.Int64) {
			return (System.Int64)obj != 0;
		}
		
		Debug.LogWarning ("bool 型に変換するのに失敗しました。");
		return false;
	}
	
	private static object toArray(System.Type type, object obj)
	{
		if (obj == null) {
			return null;
		}
		
		if(obj is List<object>) {
			var jsonArray = (List<object>)obj;
			// Elements are collected in a List of the element type built by reflection, then
			// turned into an array with ToArray.
			var list = typeof(List<>).MakeGenericType (new[]{type});
			var instance = list.GetConstructor (new System.Type[]{}).Invoke (null);
			foreach (var value in jsonArray) {
				object parse;
				// tryCast fails only for unsupported types, so an element of a supported type that
				// could not be converted is still added as that type's default.
				if (tryCast(type, value, out parse)) {
					list.GetMethod ("Add", new[]{type}).Invoke (instance, new[]{parse});
				}
				else {
					Debug.LogWarning ("\"" + value + "\"を " + type.Name + " 型に変換するのに失敗しました。");
				}
			}
			return list.GetMethod ("ToArray").Invoke (instance, new object[]{});
		}

		Debug.LogWarning ("\"" + obj.ToString() + "\"を " + type.Name + "[] 型に変換するのに失敗しました。");

		return null;
	}
	
	private static bool tryCast(System.Type type, object obj, out object result)
	{
		// Order matters: string is a class, so it must be matched before the IsClass branch.
		// Nullable DateTime is tested first because it would otherwise reach the final unsupported
		// case.
		if (type == typeof(System.Nullable<System.DateTime>)) {
			result = toNullableDateTime(obj);
		}
		else if (type == typeof(string)) {
			result = toString(obj);
		}
		else if (type == typeof(int)) {
			result = toInt(obj);
		}
		else if (type == typeof(long)) {
			result = toLong(obj);
		}
		else if (type == typeof(float)) {
			result = toFloat(obj);
		}
		else if (type == typeof(double)) {
			result = toDouble(obj);
		}
		else if (type == typeof(bool)) {
			result = toBool(obj);
		}
		else if (type.IsEnum) {
			// Enums are read as their integer value through toInt.
			result = toInt(obj);
		}
		else if (type.IsArray) {
			result = toArray(type.GetElementType(), obj);
		}
		else if(type.IsClass) {
			//	自作クラスは解凍します
			result = toObject(type, obj);
		}
		else {
			//	対応してない
			result = null;
			// Only value types not listed, such as non-nullable DateTime, short, decimal or other
			// structs, report failure.
			return false;
		}

		return true;
	}

    // リソースが死ぬと処理が涙目だったので修正
    public static Coroutine LoadBannerTexture(string assetName, Action<Texture2D> callback)
    {
        // Starts the download on CoroutineManager, so it does not depend on any APIBase instance
        // staying alive.
        return CoroutineManager.StartCR(LoadBannerTextureCR(assetName, callback));
    }

    private static IEnumerator LoadBannerTextureCR(string assetName, Action<Texture2D> callback)
    {
        Texture2D retTex = null;
        // The timestamp query string gives each request a distinct URL.
        yield return WWWWrapper.WWW(MainSystem.RESOURCE_URL + "banner/" + assetName + ".png?" +
                DateTime.Now.ToString("yyyyMMddHHmmss"), null, WWWWrapper.LoadMode.Texture,
                    (WWWWrapper.WWWReturn _r) => {
                        retTex = _r.nonReadableTexture;
                    });
        // The callback receives null if WWWWrapper never reports a result.
        callback.Invoke(retTex);
    }

}
