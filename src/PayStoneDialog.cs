/*
 * A single dialog sells three things for chips: a full AP refill, a larger doll slot allowance and
 * a larger parts slot allowance. Each public Open* method first calls OpenRoutine, which stores
 * the completion callback and caches the game-config dictionary, and then shows a confirm prompt.
 * The confirm button runs a Check* step that compares the player's values with the cached configs.
 * On failure the step swaps in an error message on the same open dialog; on success it starts the
 * server request coroutine. When the response arrives, the stored callback fires and a result
 * message replaces the content, so the Check* steps depend on an Open* call having filled
 * _gameConfigs.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using static MasterDataModel;
using static UserDataModel;

/// <summary>
/// PayStoneDialog.cs
/// </summary>
public class PayStoneDialog : GeneralDialog
{
	public enum PayStoneItemType
	{
		None = 0,
		ApRecover,				//!< APの回復
		CharaPossession,		//!< ドールの所持枠拡張
		PartsPossession,        //!< パーツの所持枠拡張
	}

	//===================================
	// Private関連
	//===================================
	private Dictionary<int,MstGameConfigs> _gameConfigs;
	/// <summary>
	/// Set by OpenRoutine and cleared by CompleteCallBack after it runs, so one purchase fires it
	/// at most once.
	/// </summary>
	private UnityAction _compCallBack; //!< 購入完了時のコールバック


	
	//-----------------------------------
	// 初期処理
	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start()
	{
		//ヘッダーは動かさない
		SetHeaderMove( false );
	}



	//-----------------------------------
	/// <summary>
	/// ChangeScene this instance.
	/// </summary>
	public void ChangeScene( string scene = "")
	{
		// The dialog closes whether or not a scene is given; a null scene throws at Length, so
		// callers that only want to close should pass the default empty string.
		ClosePayStone();
		if( scene.Length > 0)
		{
			//画面遷移
			SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene(scene, SceneChangeManager.LoadingType.Image, false, true);
		}
	}



	//-----------------------------------
	/// <summary>
	/// Closes the pay stone.
	/// </summary>
	public void ClosePayStone()
	{
		//ポップアップ消す
		Close ();
	}
	


	//-----------------------------------
	/// <summary>
	/// Opens the routine.
	/// </summary>
	/// <param name="compCallback">Comp callback.</param>
	private void OpenRoutine( UnityAction compCallback )
	{
		// A newer Open* call overwrites a callback still pending from an earlier open.
		_compCallBack = compCallback;
		//ゲーム概要設定を取得しておく
		_gameConfigs = ModelManager.MasterDataModel.GetGameConfigs();
	}



	//-----------------------------------
	/// <summary>
	/// Completes the call back.
	/// </summary>
	private void CompleteCallBack()
	{
		// Open* methods default the callback to null, so this guard makes a purchase without a
		// callback a no-op here.
		if( _compCallBack != null )
		{
			//購入完了時のコールバックを投げる
			_compCallBack();
			_compCallBack = null;
		}
	}



	//===================================
	// ドール所持枠購入関連
	//===================================

	//-----------------------------------
	/// <summary>
	/// Opens the chara possession.
	/// </summary>
	/// <param name="compCallback">Comp callback.</param>
	public void OpenCharaPossession( UnityAction compCallback = null )
	{
		OpenRoutine( compCallback );
		// The shown capacity is base plus extension, e.g. doll_slot 50 and doll_slot_ex 10 shows
		// 60.
		int charaNum = ModelManager.UserDataModel.user_param.doll_slot + ModelManager.UserDataModel.user_param.doll_slot_ex;
		// Config key 2 is shown as the chip cost and key 5 as the slots added; CheckChara compares
		// against the same key 2. The purchase button's callback runs CheckChara, and the other
		// two callbacks only close.
		Set( "ドール所持枠拡張", "ドールの所持枠を拡張します\n\n現在のドール所持枠：" + charaNum + "枠\n\n消費チップ：" + _gameConfigs[2].config_value + "個　→　拡張される枠数：" + _gameConfigs[5].config_value + "枠", "購入", "キャンセル",
		       () => { CheckChara();},
		       () => { ClosePayStone();},
		       () => { ClosePayStone();} );
		//閉じるボタンはこの表示では非表示
		HideCloseButton();
		ShowYesNoButton();

		Open(false);
	}
	
	
	//-----------------------------------
	/// <summary>
	/// Checks the chara.
	/// </summary>
	private void CheckChara()
	{
		//チップが足りなければメッセージを表示
		if( ModelManager.UserDataModel.user_param.magic_stone < _gameConfigs[2].config_value )
		{
			// The content is replaced inside the dialog that is already open. The OK-side action
			// closes it and opens the chip purchase dialog.
			Set( "チップ不足", "チップ不足のため、購入できませんでした。\n\nチップはチップ所持数横のボタンで購入できます。", "購入する", string.Empty,
			    () => {    ClosePayStone();
				           UIManager.Instance.dialogPurchase.OpenPurchase();
			       }, () => {}, () => {} );
			ShowOkButton();
			//Okボタンしか出ないはず
			return;
		}
		//ドールの拡張枠が上限枠をこえていたら購入できない
		if( ModelManager.UserDataModel.user_param.doll_slot_ex >= _gameConfigs[100].config_value )
		{
			// Only the extension count is compared with config key 100, not the total capacity.
			// For example, doll_slot_ex 40 against a limit of 40 is refused even when chips
			// suffice.
			HideAllButton();
			int charaNum = ModelManager.UserDataModel.user_param.doll_slot + ModelManager.UserDataModel.user_param.doll_slot_ex;
			Set( "所持枠上限", "ドールが上限のため購入できませんでした。\n\n現在のドール所持枠：" + charaNum + "枠\n", "OK", string.Empty,
			    () => {  ClosePayStone();}, () => {}, () => {} );
			ShowOkButton();
			return;
		}
		// The chip check runs before the cap check, so a player who is both short of chips and at
		// the cap sees the chip message.
		ExtensionChara();
	}



	//-----------------------------------
	/// <summary>
	/// Extensions the chara.
	/// </summary>
	private void ExtensionChara()
	{
		// The coroutine runs on this MonoBehaviour. The result lambda runs only when ExpandSlot
		// calls it, and the local magic_stone value is not changed here.
		StartCoroutine( APIManager.Instance.ExpandSlot( Defs.ExpandType.Chara, (UserDataModel.ExpandSlotResponse response) =>
		               {
			//購入完了時のコールバックを投げる
			CompleteCallBack();
			//閉じるボタンはこの表示では非表示
			HideCloseButton();
			//ボタン全非表示
			HideAllButton();
			//メッセージセットして表示
			Set( "購入完了", "ドール所持枠を拡張しました。\n\nドール所持枠：" + response.before_limit + "枠　→　" + response.current_limit + "枠", "OK", string.Empty,
			    () => {    ClosePayStone();}, () => {}, () => { ClosePayStone();} );
			ShowOkButton();
		} ) );
	}



	//===================================
	// パーツ所持枠購入関連
	//===================================

	//-----------------------------------
	/// <summary>
	/// Opens the parts possession.
	/// </summary>
	/// <param name="compCallback">Comp callback.</param>
	public void OpenPartsPossession( UnityAction compCallback = null )
	{
		OpenRoutine( compCallback );
		int partsNum = ModelManager.UserDataModel.user_param.parts_slot + ModelManager.UserDataModel.user_param.parts_slot_ex;
		// The parts flow mirrors the doll flow with config keys 3 (cost) and 6 (slots added).
		// CheckParts uses key 3 again and key 101 for the cap.
		Set( "パーツ所持枠拡張", "パーツの所持枠を拡張します\n\n現在のパーツ所持枠：" + partsNum + "枠\n\n消費チップ：" + _gameConfigs[3].config_value.ToString() + "個　→　拡張される枠数：" + _gameConfigs[6].config_value.ToString() + "枠", "購入", "キャンセル",
		       () => { CheckParts();},
		       () => { ClosePayStone();},
		       () => { ClosePayStone();} );
		//閉じるボタンはこの表示では非表示
		HideCloseButton();
		ShowYesNoButton();
		
		Open(false);
	}
	
	
	//-----------------------------------
	/// <summary>
	/// Checks the parts.
	/// </summary>
	private void CheckParts()
	{
		//チップが足りなければメッセージを表示
		if( ModelManager.UserDataModel.user_param.magic_stone < _gameConfigs[3].config_value )
		{
			Set( "チップ不足", "チップ不足のため、購入できませんでした。\n\nチップはチップ所持数横のボタンで購入できます。", "購入する", string.Empty,
			    () => {  ClosePayStone();
				         UIManager.Instance.dialogPurchase.OpenPurchase();
			         }, () => {}, () => {} );
			ShowOkButton();
			//Okボタンしか出ないはず
			return;
		}
		//パーツ拡張枠が上限枠をこえていたら購入できない
		if( ModelManager.UserDataModel.user_param.parts_slot_ex >= _gameConfigs[101].config_value )
		{
			// parts_slot_ex alone is measured against config key 101.
			HideAllButton();
			int partsNum = ModelManager.UserDataModel.user_param.parts_slot + ModelManager.UserDataModel.user_param.parts_slot_ex;
			Set( "所持枠上限", "パーツが上限のため購入できませんでした。\n\n現在のパーツ所持枠：" + partsNum + "枠\n", "OK", string.Empty,
			    () => {  ClosePayStone();}, () => {}, () => {} );
			ShowOkButton();
			return;
		}

		ExtensionParts();
	}



	//-----------------------------------
	/// <summary>
	/// Extensions the parts.
	/// </summary>
	private void ExtensionParts()
	{
		// The message uses before_limit and current_limit from the server response rather than
		// recomputing them locally.
		StartCoroutine( APIManager.Instance.ExpandSlot( Defs.ExpandType.Parts, (UserDataModel.ExpandSlotResponse responce) => 
		               {
			//購入完了時のコールバックを投げる
			CompleteCallBack();
			//閉じるボタンはこの表示では非表示
			HideCloseButton();
			//ボタン全非表示
			HideAllButton();
			//メッセージセットして表示
			Set( "購入完了", "パーツ所持枠を拡張しました。\n\nパーツ所持枠：" + responce.before_limit + "枠　→　" + responce.current_limit + "枠", "OK", string.Empty,
			    () => {  ClosePayStone();}, () => {}, () => {ClosePayStone();});
			ShowOkButton();
			
		} ) );
	}



	//===================================
	// AP回復関連
	//===================================

	//-----------------------------------
	/// <summary>
	/// Opens the ap recover.
	/// </summary>
	/// <param name="compCallback">Comp callback.</param>
	public void OpenApRecover( UnityAction compCallback = null )
	{
		OpenRoutine( compCallback );
		// Config key 1 is the AP refill cost, and CheckApStone checks magic_stone against that
		// same key.
		Set( "AP回復", "チップを消費してAPを全快します。\n\n消費チップ:" + _gameConfigs[1].config_value + "\n", "回復する", "キャンセル",
		       () => { CheckAp();},
		       () => { ClosePayStone();},
		       () => { ClosePayStone();} );
		//閉じるボタンはこの表示では非表示
		HideCloseButton();
		ShowYesNoButton();

		Open(false);
	}



	//-----------------------------------
	/// <summary>
	/// Checks the ap.
	/// </summary>
	private void CheckAp()
	{
		// With no user_param, the method returns silently and the confirm prompt stays as it was.
		if( ModelManager.UserDataModel.user_param == null )
		{
			return;
		}
		int nowAp = ModelManager.UserDataModel.user_param.ap;
		int nowMaxAp = ModelManager.UserDataModel.user_param.max_ap;
		//APが全快じゃないと購入できない
		if( nowAp >= nowMaxAp )
		{
			// Full AP means ap >= max_ap; for example 120/120 is refused, while 119/120 continues
			// to the chip check.
			HideAllButton();
			//閉じるボタン以外ないはず
			Set( "AP上限", "APが全快しているため、回復できません。\n", string.Empty, string.Empty, () => {}, () => {}, () => {ClosePayStone();} );
			ShowCloseButton();
			return;
		}

		// AP fullness is checked before chips, so a player at full AP with no chips sees the AP
		// message.
		CheckApStone();
	}

	//-----------------------------------
	/// <summary>
	/// Checks the ap stone.
	/// </summary>
	private void CheckApStone()
	{
		//チップが足りなければメッセージを表示
		if( ModelManager.UserDataModel.user_param.magic_stone < _gameConfigs[1].config_value )
		{
			// The close button is shown along with OK, and both the OK action and the close action
			// dismiss this dialog.
			Set( "チップ不足", "チップ不足のため、回復できません。\nチップ所持数横のボタンで購入できます。\n\n消費チップ:" + _gameConfigs[1].config_value + "個", "購入する", string.Empty,
			    () => {   ClosePayStone();
				          UIManager.Instance.dialogPurchase.OpenPurchase();
			          }, () => {}, () => {ClosePayStone();} );
			ShowCloseButton();
			ShowOkButton();
			return;
		}

		RecoveryAp();
	}



	//-----------------------------------
	/// <summary>
	/// Recoverys the ap.
	/// </summary>
	private void RecoveryAp()
	{
		// The same null and fullness guards run again right before the request is sent.
		if( ModelManager.UserDataModel.user_param == null )
		{
			return;
		}
		int nowAp = ModelManager.UserDataModel.user_param.ap;
		int nowMaxAp = ModelManager.UserDataModel.user_param.max_ap;
		//APが全快していれば回復できない
		if( nowAp >= nowMaxAp )
		{
			HideAllButton();
			//閉じるボタン以外ないはず
			Set( "AP上限", "APが全快しているため、回復できません。\n", "課金ショップへ", string.Empty, () => {}, () => {}, () => {ClosePayStone();} );
			ShowCloseButton();
			return;
		}

		// The message shows max_ap/max_ap as the new value, taken from the response rather than
		// from local state.
		StartCoroutine( APIManager.Instance.RecoveryAp( (UserDataModel.RecoveryApResponse responce) =>
		               {
			//購入完了時のコールバックを投げる
			CompleteCallBack();
			//閉じるボタンはこの表示では非表示
			HideCloseButton();
			//ボタン全非表示
			HideAllButton();
			//メッセージセットして表示
			Set( "購入完了", "APを全快しました。\nAP：" + responce.before_recovery_ap + "/" + responce.max_ap + "　→　" + responce.max_ap + "/" + responce.max_ap, "OK", string.Empty,
			    () => {    ClosePayStone();}, () => {}, () => {ClosePayStone();} );
			ShowOkButton();
			// Only the AP path refreshes the common header; the slot expansion paths do not call
			// it.
			UIManager.Instance.commonHeader.SetUserStatus();
		} ) );
	}
}
