/*
 * Runs in-app purchases and the recovery of unfinished ones as a per-frame state machine on a
 * persistent singleton. A purchase saves a pending record, asks the store to buy, and queues the
 * receipt from the success event. It then sends the receipt to the game server, consumes the
 * product, and deletes the record. Restores query the store for products that still have saved
 * records and feed the results through the same validate-and-consume loop. Every outcome goes
 * through purchaseCallBack, which stops Update, resets to IDLE and invokes the one registered
 * callback.
 */
using System;
using UnityEngine;
using Prime31;
using System.Collections.Generic;

// 各コールバック関数が返す結果
 public enum PurchaseResult
 {
	SUPPORT_CHECK_FAIL,				// 課金機能が動作しない端末
	SUPPORT_CHECK_TIMEOUT,			// レスポンスのタイムオーバー
	SUPPORT_CHECK_FINISH,			// 課金機能使えるよチェック　終了
	PRODUCT_CHECK_ERROR,			// 取引はできないようです。・・　おそらく　itunnesから応答がないとか
	PRODUCT_CHECK_TIMEOUT,			// レスポンスのタイムオーバー
	PRODUCT_CHECK_FINISH,			// 商品確認完了
	PURCHASE_REQUEST_TIMEOUT,		// レスポンスのタイムオーバー　　ネットワークが切れているときに購入ボタンを押せるので
	PURCHASE_REQUEST_CANCEL,		// 購入リクエストをしたがキャンセルされた
	PURCHASE_REQUEST_ERROR,			// 購入リクエストでエラーが発生した
	VALIDATE_RECEIPT_TIMEOUT,		// レシートが送られていないっぽい
	VALIDATE_RECEIPT_ERROR,			// 課金サーバーのエラー
	PURCHASE_CONSUME_TIMEOUT,		// レスポンスのタイムオーバー　　ネットワークが切れているとここに来る
	PURCHASE_CONSUME_ERROR,			// 消費エラー
	PURCHASE_COMPLETE,				// 課金完了
	/// <summary>
	/// Raised when the inventory query succeeds; restoreCallBack answers it by starting receipt
	/// validation of the queued purchases.
	/// </summary>
	RESTORE_GET_COMPELTE,			// リストア情報をＧＥＴ
	RESTORE_FINISH					// リストア完了
 }
 
// 課金状態
public enum InAppPurchaseState
{
	/// <summary>
	/// purchaseCallBack returns the machine here after every reported result, success or failure.
	/// </summary>
	IDLE,					//リクエスト待ち
	SUPPORT_CHECK,			//課金機能使えるよチェック　リクエスト
	SUPPORT_CHECK_WAIT,		//課金機能使えるよチェック　エラーおよび完了待ち
	PRODUCT_CHECK,			//商品確認リクエスト
	PRODUCT_CHECK_WAIT,		//商品確認エラーおよび完了待ち
	PURCHASE_REQUEST,		//購入リクエスト
	PURCHASE_REQUEST_WAIT,	//購入リクエストエラーキャンセル、完了待ち
	VALIDATE_RECEIPT,		//レシートの検証リクエスト
	VALIDATE_RECEIPT_WAIT,	//レシートの検証待ち
	/// <summary>
	/// Reached from the server success callback, from failure status 502002, or directly when no
	/// receipt is queued.
	/// </summary>
	VALIDATE_RECEIPT_FINISH,//レシートの検証成功
	PURCHASE_CONSUME_WAIT,	//商品の消費リクエスト　完了待ち
	RESTORE_WAIT,			//リストア
	PURCHASE_FINISH			//完了
}

// 課金モデル
public class PurchaseManager:MonoBehaviour
{
	#region PublicDefine

	#endregion
	#region PrivateDefine
	// レスポンス待ちの最大時間　sec
	const float DEF_WAITING_PRODUCT_CHECK_TIME				= 15; 
	/// <summary>
	/// Like the other waits, counted down by Time.deltaTime in Update; at 60 fps, 15 seconds is
	/// about 900 frames.
	/// </summary>
	const float DEF_WAITING_PURCHASE_REQUEST_TIME			= 15; 
	const float DEF_WAITING_VALIDATE_CHECK_TIME				= 15; 
	const float DEF_WAITING_CONSUME_TIME					= 15; 
	const String DEF_PUBLIC_KEY								= "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

	#endregion
	#region Field&Prop
	// タイムオーバーへ移行までの時間
	float timeOutTimer = 0;
	/// <summary>
	/// Update does nothing while false; purchaseCallBack clears it, so each flow must set it again.
	/// </summary>
	bool IsRunning = false;
	InAppPurchaseState purchaseState = InAppPurchaseState.IDLE;
	/// <summary>
	/// Decides whether an emptied queue ends as RESTORE_FINISH or as PURCHASE_COMPLETE;
	/// startPurchase clears it and the restore entry points set it.
	/// </summary>
	bool isRestoreFlg = false;
	/// <summary>
	/// Set only by startPurchase; purchaseRequest, purchaseFinish and the cancel handler read it.
	/// </summary>
	MasterDataModel.PayItem workingTaskData; // 現在の処理対象 
	/// <summary>
	/// Receipt currently being validated and consumed, taken from the head of purchaseList; consume
	/// success removes it from that list.
	/// </summary>
	GooglePurchase gooPurchase;
	/// <summary>
	/// Single slot; setCallBackFunction replaces any previous callback rather than adding one.
	/// </summary>
	CallBackFunc cFunc;
	private static bool _isSupport = false;
	public static bool isSupport
	{
		get 
		{ 
			return	_isSupport;
		}
		private set 
		{ 
			_isSupport = value;
			Debug.Log("==SKD _isSupport="+_isSupport);
		}
	}
	
	/// <summary>
	/// Queue of store receipts filled by purchase success and inventory query events, drained one
	/// entry per successful consume.
	/// </summary>
	List<GooglePurchase> purchaseList = new List<GooglePurchase>();
	
	static PurchaseManager _Instance;
	/// <summary>
	/// Falls back to a scene search when Awake has not assigned the field yet; yields null if no
	/// such component exists.
	/// </summary>
	static PurchaseManager Instance
	{
		get { 
			if( _Instance==null )
			{
				_Instance = FindObjectOfType(typeof(PurchaseManager)) as PurchaseManager;
			}
			return _Instance; 
		}
	}
	static public PurchaseManager  get
	{
		get
		{
			Debug.Log("==SKD instance._isSupport="+_isSupport);
			return Instance;
		}
	}

	#endregion
	#region PublicMethod
	/// <summary>
	/// Only enables Update; the state is left as it is, IDLE on a fresh instance.
	/// </summary>
	static public void StartPurchaseManager()
	{
		get.IsRunning = true;
		Debug.Log("==SKD StartPurchaseManager() get.IsRunning="+get.IsRunning);
	}
	
	#endregion
	#region PrivateMethod
	public delegate void CallBackFunc(PurchaseResult result, int stoneNum,string message);
	/// <summary>
	/// The first instance keeps _Instance and does the billing init; a later copy returns early and
	/// does neither.
	/// </summary>
	void Awake()
	{
		// created check
		if( _Instance != null )
		{
			// すでにあるので撤収
			return;
		}
		// game taskを破壊させない
		DontDestroyOnLoad(this.gameObject);
		_Instance = this;
		// 課金モジュールの生成
		GoogleIAB.init(DEF_PUBLIC_KEY);
		Debug.Log("==SKD Awake() isSupport="+isSupport);
	}

	void OnDestroy()
	{
		_Instance = null;
	}
	void Start()
	{
		// Default callback that drives restores at startup; registering another callback replaces
		// it.
		setCallBackFunction(this.restoreCallBack);
	}
	/// <summary>
	/// completedTransactions always returns false, so RESTORE_GET_COMPELTE always starts receipt
	/// validation in restore mode, and RESTORE_FINISH then unregisters this callback.
	/// </summary>
	void restoreCallBack(PurchaseResult result, int stoneNum,string message)
	{
		switch( result )
		{
		case PurchaseResult.RESTORE_FINISH:
			if(isRestoreFlg)
			{
				setCallBackFunction(null);
			}
			break;
		case PurchaseResult.RESTORE_GET_COMPELTE:
			if(!completedTransactions)
			{
				isRestoreFlg=true;
				PurchaseManager.startRestoreRecipt();
			}
			break;
		case PurchaseResult.PURCHASE_COMPLETE:
			break;
		}
	}
	void OnApplicationQuit()
	{
		// 接続を切る
		GoogleIAB.unbindService();
	}
	
	/// <summary>
	/// Each request state switches to its WAIT state before issuing the call, so the call happens
	/// once; the WAIT state then counts down and reports a timeout through purchaseCallBack.
	/// </summary>
	void Update() 
	{
		if(!IsRunning)
		{
			return; 
		}
		switch( purchaseState )
		{
		case InAppPurchaseState.IDLE: // 放置
			break;
		case InAppPurchaseState.SUPPORT_CHECK:
			purchaseState = InAppPurchaseState.SUPPORT_CHECK_WAIT;
			supportCheck();
			break;
		case InAppPurchaseState.SUPPORT_CHECK_WAIT:	//待ち
			timeOutTimer-=Time.deltaTime;
			if(timeOutTimer <= 0.0f)
			{
				purchaseCallBack (PurchaseResult.SUPPORT_CHECK_TIMEOUT);
			}
			break;
		case InAppPurchaseState.PRODUCT_CHECK:
			// productCheck overwrites this with PURCHASE_REQUEST, so the purchase request follows
			// on the next frame.
			purchaseState = InAppPurchaseState.PRODUCT_CHECK_WAIT;
			productCheck();
			timeOutTimer = DEF_WAITING_PRODUCT_CHECK_TIME;
			break;
		case InAppPurchaseState.PRODUCT_CHECK_WAIT:	//待ち
			timeOutTimer -= Time.deltaTime;
			if(timeOutTimer <= 0.0f)
			{
				purchaseCallBack (PurchaseResult.PRODUCT_CHECK_TIMEOUT);
			}
			break;
		case InAppPurchaseState.PURCHASE_REQUEST:
			purchaseState = InAppPurchaseState.PURCHASE_REQUEST_WAIT;
			purchaseRequest();
			timeOutTimer = DEF_WAITING_PURCHASE_REQUEST_TIME;
			break;
		case InAppPurchaseState.PURCHASE_REQUEST_WAIT:
			timeOutTimer -= Time.deltaTime;
			if(timeOutTimer <= 0.0f)
			{       
				purchaseCallBack (PurchaseResult.PURCHASE_REQUEST_TIMEOUT);
			}
			break;
		case InAppPurchaseState.VALIDATE_RECEIPT:
			// Set before sendReceipt because sendReceipt may itself move on to
			// VALIDATE_RECEIPT_FINISH.
			purchaseState = InAppPurchaseState.VALIDATE_RECEIPT_WAIT;
			sendReceipt();
			timeOutTimer = DEF_WAITING_VALIDATE_CHECK_TIME;
			break;
		case InAppPurchaseState.VALIDATE_RECEIPT_WAIT:		//待ち
			// No countdown here; this state is left only through the payment success or failure
			// callbacks.
			break;
		case InAppPurchaseState.VALIDATE_RECEIPT_FINISH:
			// sendReceiptFinish moves to PURCHASE_CONSUME_WAIT, so it runs once.
			sendReceiptFinish();
			break;
		case InAppPurchaseState.PURCHASE_CONSUME_WAIT:	//待ち
			timeOutTimer -= Time.deltaTime;
			if(timeOutTimer <= 0.0f)
			{
				purchaseCallBack (PurchaseResult.PURCHASE_CONSUME_TIMEOUT);
			}
			break;
		case InAppPurchaseState.RESTORE_WAIT:	//待ち
			timeOutTimer -= Time.deltaTime;
			if(timeOutTimer <= 0.0f)
			{
				// A restore that times out is reported as finished rather than as an error.
				purchaseCallBack (PurchaseResult.RESTORE_FINISH);
			}
			break;
		case InAppPurchaseState.PURCHASE_FINISH:	//完了
			// Runs once, because purchaseFinish calls purchaseCallBack, which resets the state to
			// IDLE.
			purchaseFinish();
			break;
		}
	}
	// 端末が課金機能を使えるか
	void supportCheck()
	{
		GoogleIAB.init( DEF_PUBLIC_KEY );
		Debug.Log("==SKD supportCheck() isSupport="+isSupport);
	}
	// 商品チェック
	void productCheck()
	{
			purchaseState = InAppPurchaseState.PURCHASE_REQUEST;
	}
	// 購入リクエスト
	void purchaseRequest()
	{
		// 購入リクエスト
		Debug.Log("==SKD  purchaseRequest workingTaskData.product_id="+workingTaskData.product_id);
		// The outcome arrives later as purchaseSucceededEvent or purchaseFailedEvent.
		GoogleIAB.purchaseProduct(workingTaskData.product_id);
		
		Debug.Log("==SKD  purchaseRequest END");
	}
	// レシートを送る
	void sendReceipt()
	{
		Debug.Log("==SKD  sendReceipt START");

		// Reloads the saved records so validation also works after a restart, when startPurchase
		// has not run.
		loadPurchaseData();
		
		if(purchaseList.Count == 0){
			Debug.Log("==SKD recipt list 0");
			purchaseState = InAppPurchaseState.VALIDATE_RECEIPT_FINISH;
			return;
		}
		gooPurchase = purchaseList[0];
		Debug.Log("==SKD sendReceipt() gooPurchase.productId="+gooPurchase.productId);
		
		
		// A receipt with no saved record returns without changing state, leaving the machine in
		// VALIDATE_RECEIPT_WAIT.
		if(purchaseAgeDic.ContainsKey(gooPurchase.productId)==false){
			Debug.LogError("==SKD sendReceipt productId is Not Found!! productId="+gooPurchase.productId);
			return;
		}
		PurchaseAgeData purchaseAgeData = (PurchaseAgeData)purchaseAgeDic[gooPurchase.productId];

		//採番処理に投げる
		ModelManager.SetCoroutine(APIManager.Instance.Payment(gooPurchase.originalJson, gooPurchase.signature, purchaseAgeData.ageID,  
		(UserDataModel.PaymentResponseParam res)=>{
			//成功
			purchaseState = InAppPurchaseState.VALIDATE_RECEIPT_FINISH;
			Debug.Log("==SKD sendReceipt() Payment Callback");
		},failedCallBack)
		);


		
		Debug.Log("==SKD  sendReceipt END");
	}
	
	/// <summary>
	/// Any status other than 502002 ends the run with VALIDATE_RECEIPT_ERROR; the receipt stays
	/// both queued and saved.
	/// </summary>
	void failedCallBack(System.Collections.Generic.Dictionary<string, object> dic)
	{
		
		string statusCode = string.Empty;
		// Concatenation turns the boxed status, number or string, into text; a missing "status"
		// key makes the indexer throw.
		statusCode += dic["status"];
		Debug.Log ("==SKD PaymentPaymentPaymentPaymentPayment failedCallBack statusCode="+statusCode);
		switch(statusCode)
		{
		case "502002":
			//期限切れは受け取る事にする
			purchaseState = InAppPurchaseState.VALIDATE_RECEIPT_FINISH;
			break;
		default:
			string errorMessage = string.Empty;
			
			// Pairs are joined with no separator, e.g. "status : 500message : x".
			foreach (string key in dic.Keys){
				errorMessage += key + " : " + dic[key];
			}
			purchaseCallBack (PurchaseResult.VALIDATE_RECEIPT_ERROR, 0, errorMessage);
			break;
		}
	}
	// レシートを送り終わった
	void sendReceiptFinish()
	{
		Debug.Log("==SKD sendReceiptFinish() START");
		// 消費処理
		purchaseState = InAppPurchaseState.PURCHASE_CONSUME_WAIT;
		// The result arrives as consumePurchaseSucceededEvent or consumePurchaseFailedEvent.
		GoogleIAB.consumeProduct(gooPurchase.productId);
		timeOutTimer = DEF_WAITING_CONSUME_TIME;
		Debug.Log("==SKD sendReceiptFinish() END");
	}
	// 完了
	void purchaseFinish()
	{
		Debug.Log("==SKD purchaseFinish() START　product_id="+workingTaskData.product_id+" price="+workingTaskData.price);

		AdjustWrapper.Adjust.TrackEvent(AdjustWrapper.AdjustEventTypes.Payment, workingTaskData.price);

		//課金通知
		if(isRestoreFlg)
		{
			purchaseCallBack (PurchaseResult.RESTORE_FINISH);
		}else{
			//ガチャ石の合計を取る
			int stoneNum = 0;
			// Sums goods_num over every goods entry; entries of 100 and 20 give 120 stones.
			foreach(var data in workingTaskData.goods)
			{
				stoneNum += data.goods_num;
			}
			purchaseCallBack (PurchaseResult.PURCHASE_COMPLETE ,stoneNum);
		}

		// meta用購入成功コールバック
		MyMetapsUtil.TrackPurchase(workingTaskData.product_id, workingTaskData.price, "JPY");
		Debug.Log("==SKD purchaseFinish() END");
	}
	#region Receipt

	/// <summary>
	/// 課金イベントハンドラ
	/// </summary>
	void OnEnable()
	{
		// Listens to all the purchase events
		GoogleIABManager.billingSupportedEvent				+= billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent			+= billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent		+= queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent 			+= queryInventoryFailedEvent;
		GoogleIABManager.purchaseSucceededEvent 			+= purchaseSucceededEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseFailedEvent 				+= purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent 		+= consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent			+= consumePurchaseFailedEvent;
	}
	
	/// <summary>
	/// Removes every handler that OnEnable adds, so a disabled manager receives no billing events.
	/// </summary>
	void OnDisable()
	{
		// Remove all event handlers
		GoogleIABManager.billingSupportedEvent				-= billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent			-= billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent		-= queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent			-= queryInventoryFailedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent 		-= consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent			-= consumePurchaseFailedEvent;
	}
	
	void billingSupportedEvent()
	{
		isSupport = true;
		Debug.Log("==SKD billingSupportedEvent() isSupport=" + isSupport);
		// Logging and automatic signature checks are switched on only after support is confirmed.
		GoogleIAB.enableLogging( true );
		GoogleIAB.setAutoVerifySignatures( true );
	}
	
	void billingNotSupportedEvent( string error )
	{
		isSupport = false;
		Debug.Log( "==SKD billingNotSupportedEvent:  isSupport=" + isSupport + error+"\n この端末課金できない");
	}

	void purchaseCompleteAwaitingVerificationEvent( string purchaseData, string signature )
	{
		Debug.Log( "==SKD purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature );
	}
	
	
	/// 購入に成功
	void purchaseSucceededEvent( GooglePurchase purchase )
	{
		Debug.Log("==SKD  purchaseSucceededEvent 購入完了");
		// レシートを渡す

		purchaseList.Add(purchase);
		// The next Update sends the queued receipt to the server.
		purchaseState = InAppPurchaseState.VALIDATE_RECEIPT;
	}
	
	/// 購入に失敗
	/// <param name="error"></param>
	/// <param name="data"></param>	エラーコード
	/// -1005	キャンセルした
	private void purchaseFailedEvent( string error, int data )
	{
		// Only the cancel code removes the saved record; other failures keep it, so
		// startQueryInventory queries that product again.
		switch(data)
		{
		case -1005:
			Debug.Log("==SKD 購入キャンセル "+error+ data);
			deletePurchaseData(workingTaskData.product_id);

			purchaseCallBack (PurchaseResult.PURCHASE_REQUEST_CANCEL);
			break;
		default:
			Debug.Log("==SKD 購入失敗 "+error+ data);
			purchaseCallBack (PurchaseResult.PURCHASE_REQUEST_ERROR);
			break;
		}
	}
	
	
	/// <summary>
	/// 未完了トランザクション取得成功
	/// </summary>
	/// <param name="purchases"></param>
	/// <param name="skus"></param>
	private void queryInventorySucceededEvent( List<GooglePurchase> purchases, List<GoogleSkuInfo> skus )
	{
		// restoreした時のid
		int itemCount = purchases.Count;
		Debug.Log("==SKD リストアデータ"+itemCount+"件");
		// No outstanding store purchases means every saved record is stale, so all are cleared.
		if(itemCount==0)
		{
			deleteAllPurchaseData();
		}
		
		for(int i=0 ; i<itemCount;i++)
		{
			purchaseList.Add(purchases[i]);
		}
		// With restoreCallBack registered, this result starts startRestoreRecipt on the queued
		// items.
		purchaseCallBack (PurchaseResult.RESTORE_GET_COMPELTE);

	}
	
	void queryInventoryFailedEvent( string error )
	{
		purchaseCallBack (PurchaseResult.RESTORE_FINISH);
	}
	
	
	/// 消費完了リクエストの通知  ここで次の トランザクションへ
	/// <param name="purchase"></param>
	private void consumePurchaseSucceededEvent( GooglePurchase purchase )
	{
		Debug.Log("==SKD 消費完了リクエスト成功");
		
		// Deletes by gooPurchase, the item just sent, rather than by the event argument.
		deletePurchaseData(gooPurchase.productId);
		
		//配列から削除
		purchaseList.Remove(gooPurchase);
		// 次のトランザクションへ
		if(purchaseList.Count != 0)
		{
			// More receipts queued, so the loop returns to validation for the next head item.
			purchaseState = InAppPurchaseState.VALIDATE_RECEIPT;
		}else if(isRestoreFlg)
		{
			Debug.Log("==SKD 全リストアの完了");
			purchaseCallBack (PurchaseResult.RESTORE_FINISH);
		}else
		{
			// Non-restore flows end through purchaseFinish on the next frame.
			purchaseState = InAppPurchaseState.PURCHASE_FINISH;
		}
	}
	
	/// 消費完了リクエストの失敗
	/// <param name="error"></param>
	void consumePurchaseFailedEvent( string error )
	{
		Debug.Log( "==SKD consumePurchaseFailedEvent: " + error  );
		// The receipt stays in purchaseList and the saved record is kept.
		purchaseCallBack (PurchaseResult.PURCHASE_CONSUME_ERROR);
	}
	
	#endregion
	#endregion
	
	#region PublicMethodStatic
	
	/// <summary>
	/// 購入開始
	/// </summary>
	/// <param name="data"> MasterDataModel.PayItem　課金項目マスタ</param>
	static public void StartPurchase(MasterDataModel.PayItem data, int ageID)
	{
		Debug.Log("==SKD StartPurchase data.id="+data.id);
		get.startPurchase(data, ageID);
	}
	void startPurchase(MasterDataModel.PayItem data, int _ageID)
	{
		Debug.Log("==SKD startPurchase data.id="+data.id);
		// Without billing support it returns silently, with no callback.
		if(!isSupport)
		{
			return;
		}
		// ショップからリストアはないので
		isRestoreFlg = false;
		IsRunning = true;
		workingTaskData = data;
		// Saved before the store request, so a purchase cut off by quitting is found by
		// startQueryInventory on the next launch.
		addPurchaseData(_ageID, data.product_id, data.id); //このデータを用いて月額か判別するので
		purchaseState = InAppPurchaseState.PURCHASE_REQUEST;
	}

	/// <summary>
	/// 起動時の未完了のトランザクションのチェック
	/// </summary>
	static public void startQueryInventory()
	{
		// Sets restore mode but not IsRunning; startRestoreRecipt turns the loop on once the query
		// succeeds.
		get.isRestoreFlg = true;
		// このままだと購入した手順が直前に実行した購入処理のもの
		// 購入リクエストされているものがないか探す
		Debug.Log("==SKD startQueryInventory 未完了トランザクションチェック開始");
		get.loadPurchaseData();
		
		
		// Only products with saved records are queried; two saved products give a two-key array.
		if(purchaseAgeDic.Count != 0)
		{
			Debug.Log("==SKD startQueryInventory 1");
			string[] keyArray = new string[ purchaseAgeDic.Count ];
			
			int cnt = 0;
			foreach (string w in purchaseAgeDic.Keys) {
				keyArray[cnt] = w;
				cnt++;
			}
			GoogleIAB.queryInventory( keyArray );
			Debug.Log("==SKD startQueryInventory 2");
		}else{
			Debug.Log("==SKD 未完了トランザクション　なし");
			// With nothing pending, RESTORE_FINISH goes out at once; with restore mode set,
			// restoreCallBack then unregisters itself.
			get.purchaseCallBack( PurchaseResult.RESTORE_FINISH );
		}
		Debug.Log("==SKD startQueryInventory 未完了トランザクションチェック終了");
	}
	
	/// <summary>
	/// リストア開始
	/// </summary>
	static public void startRestoreRecipt()
	{
		get.IsRunning = true;
		get.isRestoreFlg = true;
		// Jumps straight to validation of whatever purchaseList already holds.
		get.purchaseState = InAppPurchaseState.VALIDATE_RECEIPT;
	}

	/// <summary>
	/// コールバックファンクションの登録
	/// </summary>
	/// <param name="CallBackFunc">Call back func.</param>
	static public void setCallBackFunction(CallBackFunc _cFunc)
	{
		get.cFunc =_cFunc;
	}
	
	/// <summary>
	/// 課金処理の成功・失敗を呼び出し元に通知
	/// </summary>
	/// <param name="result">Result.</param>
	public void purchaseCallBack(PurchaseResult result, int stoneNum=0, string message="")
	{
		// State is reset before the callback, so the callback may start a new purchase or restore
		// without it being overwritten.
		IsRunning = false;
		purchaseState = InAppPurchaseState.IDLE;
		if(cFunc!=null)
		{
			cFunc(result,stoneNum,message);
		}
	}
	#endregion
	
	#region TransactionCheck
	public static bool completedTransactions
	{
		get{
			return false;
		}
	}
	static Dictionary<string ,int> aqg;
	/// <summary>
	/// 	トランザクション情報の保存データ基礎をまかなう
	/// 	<product,productIndex>
	/// 	課金トランザクションの作成時点
	/// </summary>
	void addPurchaseData(int ageID, string productID,int productIndex)
	{
		Debug.Log("==SKD addPurchaseData productID="+productID);

		// A repeat purchase of the same product keeps the first record, including its ageID.
		if(!purchaseAgeDic.ContainsKey(productID))
		{
			PurchaseAgeData purchaseAgeData = new PurchaseAgeData( ageID,  productID,  productIndex);
			Debug.Log("==SKD addPurchaseData ageID="+ageID);
			Debug.Log("==SKD addPurchaseData productID="+productID);
			Debug.Log("==SKD addPurchaseData productIndex="+productIndex);

			purchaseAgeDic[productID] = purchaseAgeData;
			// The whole dictionary is written to device storage after each change.
			ModelManager.MasterDataModel.SaveData<Dictionary<string, PurchaseAgeData>>( Defs.DeviceSaveKey.d_purchase.ToString(), ref purchaseAgeDic);
			Debug.Log("==SKD リクエストついか productID="+productID);
		}
	}
	
	/// <summary>
	/// 消耗リクエストまで帰ってきたときの事後処理
	/// </summary>
	/// <param name="productID"></param>
	void deletePurchaseData(string productID)
	{
		// An unknown product is a no-op and triggers no save.
		if(purchaseAgeDic.ContainsKey(productID))
		{
			purchaseAgeDic.Remove(productID);
			ModelManager.MasterDataModel.SaveData<Dictionary<string, PurchaseAgeData>>( Defs.DeviceSaveKey.d_purchase.ToString(), ref purchaseAgeDic);
			Debug.Log("==SKD リクエストさくじょ"+productID);
		}
	}
	/// <summary>
	/// リストアの事後処理
	/// </summary>
	void deleteAllPurchaseData()
	{
		Debug.Log("==SKD リクエストぜんさく");
		purchaseAgeDic.Clear();
		ModelManager.MasterDataModel.SaveData<Dictionary<string, PurchaseAgeData>>( Defs.DeviceSaveKey.d_purchase.ToString(), ref purchaseAgeDic);
		
	}
	
	/// <summary>
	/// トランザクション情報の読み込み
	/// </summary>
	void loadPurchaseData()
	{
		// トランザクションチェック
		if(ModelManager.MasterDataModel.LoadData<Dictionary<string ,PurchaseAgeData> >( Defs.DeviceSaveKey.d_purchase.ToString(), ref purchaseAgeDic))
		{
			// Extra logging happens only when the load reports success and records exist.
			if(purchaseAgeDic.Count!=0)
			{
				Debug.Log("==SKD 未完了の課金トランザクションがあります");
				foreach (var item in purchaseAgeDic) {
					Debug.Log ("==SKD 未完了の課金 Key=" + item.Key);
					Debug.Log ("==SKD 未完了の課金 Val=" + item.Value);
				}
			}
		}		
	}
	
	/// <summary>
	/// Static, so records outlive instances; keyed by product id, one pending record per product.
	/// </summary>
	private static Dictionary<string ,PurchaseAgeData> purchaseAgeDic = new Dictionary<string ,PurchaseAgeData>();
	
	#endregion
} 
