using UnityEngine;
using UnityEngine.Events;
using static MasterDataModel;
using static UserDataModel;

/// <summary>
/// Possesion over dialog.
/// </summary>
public class PossesionOverDialog : GeneralDialog
{
	//!< 判定をして欲しいタイプ
	public enum CheckType
	{
		None = 0,
		Stone,						//!< 宇宙石
		Material,					//!< 素材
		Chara,						//!< ドール
		Parts,						//!< パーツ
	}


	//===================================
	// Private関連
	//===================================
	private GameObject _charaOverButton;
	private GameObject _partsOverButton;


	
	//-----------------------------------
	// 初期処理
	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start()
	{
		//ヘッダーは動かさない
		SetHeaderMove( false );
		//ボタンはhideで初期表示していて、openで出現させている
		_charaOverButton = _dialog.transform.FindChild( "ButtonBox/CharaOver" ).gameObject;
		_partsOverButton = _dialog.transform.FindChild( "ButtonBox/PartsOver" ).gameObject;
		HideOverButton();
	}




	//===================================
	// 所持上限判定関連
	//===================================

	//-----------------------------------
	// 関数
	/// <summary>
	/// Closes the chara over.
	/// </summary>
	public void ClosePossesionOver()
	{
		Close ();
		HideOverButton();
	}




	//-----------------------------------
	// 関数
	/// <summary>
	/// Checks the possesion.
	/// </summary>
	/// <returns><c>true</c>, if possesion was checked, <c>false</c> otherwise.</returns>
	/// <param name="type">Type.</param>
	/// <param name="num">Number.</param>
	/// <param name="materialType">Material type.</param>
	public bool CheckPossesion( CheckType type, int num, Defs.PayType materialType = Defs.PayType.MATERIAL01 )
	{
		// Returns true only when a limit was exceeded, in which case the matching warning dialog
		// has already been opened.
		bool over = false;

		switch( type )
		{
		case CheckType.Stone:
			{
				//所持上限データ取得
				MstGameConfigs gameConfigs = ModelManager.MasterDataModel.GetGameConfig( Defs.GameConfigsId.MAGIC_STONE_LINIT );
				// The limit is exclusive: num equal to the configured value is still allowed.
				if( num > gameConfigs.config_value ) {  over = true; OpenStoneOver(); }
				break;
			}
		case CheckType.Material:
			{
				//所持上限データ取得
				MstGameConfigs gameConfigs = ModelManager.MasterDataModel.GetGameConfig( Defs.GameConfigsId.MATERIA_LINIT );
				// A single shared limit applies to every material; materialType only selects the
				// name in the warning text.
				if( num > gameConfigs.config_value ) {  over = true; OpenMaterialOver( materialType ); }
				break;
			}
		case CheckType.Chara:
			{
				// Doll capacity is base plus purchased slots; num above that sum opens the
				// sell-or-expand warning.
				if( num > ( ModelManager.UserDataModel.user_param.doll_slot + ModelManager.UserDataModel.user_param.doll_slot_ex ) ) { over = true; OpenCharaOver(); }
				break;
			}
		case CheckType.Parts:
			{
				if( num > ( ModelManager.UserDataModel.user_param.parts_slot + ModelManager.UserDataModel.user_param.parts_slot_ex ) ) { over = true; OpenPartsOver(); }
				break;
			}
		// None and unknown types never report an overflow.
		default:
			break;
		}

		return over;
	}




	//-----------------------------------
	// 上限超過分をプレゼントBOXへ送った時の表示用処理
	/// <summary>
	/// Opens the send present warning.
	/// </summary>
	public void OpenSendPresentWarning()
	{
		HideOverButton();
		// Both OK and the close path only close; no navigation follows.
		Set( "所持上限", "所持上限に達しているため\n\n所持上限を超えた報酬はプレゼントBOXへ\n\n送られました。", "閉じる", string.Empty, () => {  Close(); }, () => {}, ()=> { Close(); } );
		ShowOkButton();
		HideCloseButton();
		Open(false);
	}




	//-----------------------------------
	// 全受け取り時、全て受け取ったが一部オーバーしていた時
	/// <summary>
	/// Opens the all receive over.
	/// </summary>
	public void OpenAllReceiveOver()
	{
		HideOverButton();
		Set( "所持上限", "所持上限を超えるアイテム以外を受け取りました。", "OK", string.Empty, () =>{ Close(); }, () => {}, ()=> { Close(); } );
		ShowOkButton();
		HideCloseButton();
		Open(false);
	}



	//-----------------------------------
	// チップ上限オーバー時表示用処理
	/// <summary>
	/// Opens the stone over.
	/// </summary>
	public void OpenStoneOver()
	{
		HideOverButton();
		Set( "所持上限", "チップの所持数が所持上限を超えています。\n\n所持中のチップを消費してください。", "ガチャを見る", string.Empty, () =>
		    {
			    //閉じてガチャへ
				Close();
				// Closed before the scene change so the warning does not persist over the gacha
				// scene.
				SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("Gacha", SceneChangeManager.LoadingType.Image, false, true);
			}, () => {}, ()=> { Close(); } );
		ShowOkButton();
		ShowCloseButton();
		Open(false);
	}



	//-----------------------------------
	//マテリアル上限オーバー時表示用処理
	/// <summary>
	/// Opens the material over.
	/// </summary>
	/// <param name="materialType">Material type.</param>
	public void OpenMaterialOver( Defs.PayType materialType )
	{
		HideOverButton();
		// Falls back to the generic word when the pay type is not one of the four materials.
		string materialName = "資材";
		//資材は今はEnumで定義されているのでswitch使って分岐
		switch( materialType )
		{
		case Defs.PayType.MATERIAL01: materialName = "ネジ"; break;
		case Defs.PayType.MATERIAL02: materialName = "コイル"; break;
		case Defs.PayType.MATERIAL03: materialName = "レアメタル"; break;
		case Defs.PayType.MATERIAL04: materialName = "水晶"; break;
		default:
			break;
		}
		Set( "所持上限", materialName + "の所持数が所持上限を超えています。\n\n所持中の" + materialName + "を消費してください。", "資材ガチャを見る", string.Empty, () =>
		    {
				//閉じて資材ガチャへ
				Close();
				SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("Gacha", SceneChangeManager.LoadingType.Image, false, true);
			}, () => {}, ()=> { Close(); } );
		ShowCloseButton();
		ShowOkButton();
		Open(false);
	}



	//===================================
	// ドール上限オーバー時表示用処理
	//===================================

	//-----------------------------------
	/// <summary>
	/// Opens the chara over.
	/// </summary>
	public void OpenCharaOver()
	{
		//hideでちょい前に消したボタン表示させてから
		HideOverButton();
		// The Yes and No callbacks are empty because the extra CharaOver buttons, wired to
		// OnCharaSell and OnCharaPossession, carry these actions.
		Set( "所持上限", "ドールの所持数が所持上限を超えています。\n\nドールを売却するか、\n\nドール所持枠を拡張してください。", "ドール売却", "ドール枠購入", () => {}, () => {}, ()=> { Close(); } );
		ShowCharaOverButton();
		ShowCloseButton();

		Open(false);
	}



	//-----------------------------------
	/// <summary>
	/// Raises the chara sell event.
	/// </summary>
	public void OnCharaSell()
	{
		//閉じてドール売却画面へ
		SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("DollSell", SceneChangeManager.LoadingType.Image, false, true);
		// Closed after starting the scene change; the change itself runs asynchronously through
		// the manager.
		Close();
	}



	//-----------------------------------
	/// <summary>
	/// Raises the chara possession event.
	/// </summary>
	public void OnCharaPossession()
	{
		//ドールストック購入へ
		Close();
		// The pay-stone dialog is a separate instance, so closing this one does not affect it.
		UIManager.Instance.dialogPayStone.OpenCharaPossession();
		Close();
	}



	//===================================
	// パーツ上限オーバー時表示用処理
	//===================================

	//-----------------------------------
	/// <summary>
	/// Opens the parts over.
	/// </summary>
	public void OpenPartsOver()
	{
		//hideでちょい前に消したボタン表示させてから
		HideOverButton();
		// Same layout as the doll case but with the PartsOver button group shown instead.
		Set( "所持上限", "パーツの所持数が所持上限を超えています。\n\nパーツを売却するか、\n\nパーツ所持枠を拡張してください。", "パーツ売却", "パーツ枠購入", () => {}, () => {}, ()=> { Close(); } );
		ShowPartsOverButton();
		ShowCloseButton();
		
		Open(false);
	}



	//-----------------------------------
	/// <summary>
	/// Raises the parts sell event.
	/// </summary>
	public void OnPartsSell()
	{
		//閉じてパーツ売却画面へ
		SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("PartsSell", SceneChangeManager.LoadingType.Image, false, true);
		Close();
	}



	//-----------------------------------
	/// <summary>
	/// Raises the parts possession event.
	/// </summary>
	public void OnPartsPossession()
	{
		//パーツストック購入へ
		UIManager.Instance.dialogPayStone.OpenPartsPossession();
		Close();
	}



	//-----------------------------------
	/// <summary>
	/// Checks the ap cost over.
	/// </summary>
	/// <param name="apCost">Ap cost.</param>
	public void CheckApCostOver( int apCost, string actionName = "バトル", System.Action successAction = null )
	{
		// A cost above max AP can never be paid even by refilling, so that case gets its own
		// message before the current-AP check.
		if( ModelManager.UserDataModel.user_param.max_ap < apCost )
		{
			OpenApMaxOver( actionName );
		}
		else if( !ModelManager.UserDataModel.user_param.CheckConsumptionAp( apCost ) )
		{
			OpenApCostOver( actionName );
		}
		else
		{
			if( successAction != null )
			{
				// The action runs only when the AP can be consumed; otherwise a warning dialog is
				// shown instead.
				successAction();
			}
		}
	}



	//-----------------------------------
	/// <summary>
	/// Opens the ap max over.
	/// </summary>
	/// <param name="actionName">Action name.</param>
	public void OpenApMaxOver( string actionName )
	{
		HideOverButton();

		UnityAction okAction = () => 
		{
			Close();
		};
		
		Set( actionName + "に参加できません", 
		    actionName + "の消費APが所持AP最大値を\r\n超えているため、<color=red>" + actionName + "に参加できません</color>。\r\n<color=#43c7b9>ユーザランク上昇</color>で、所持AP最大値が増え、\r\nこの" + actionName + "に参加できるようになります。", 
		    "閉じる", string.Empty, okAction, () => {}, () => { Close(); } );
		ShowOkButton();
		ShowCloseButton();
		Open(false);
	}



	//-----------------------------------
	/// <summary>
	/// Opens the ap cost over.
	/// </summary>
	/// <param name="actionName">Action name.</param>
	public void OpenApCostOver( string actionName )
	{
		HideOverButton();

		// Time until a full refill, shown as hours and minutes in the message.
		UserParam.RecoveryAp recoveryAp = ModelManager.UserDataModel.user_param.GetRecoveryTimeAp( 1 );

		UnityAction closeAction = () => 
		{
			Close();
		};
		
		Set( "AP不足", 
		    "APが不足しているため" + actionName + "を開始できません。\r\nAPは時間経過で自動回復します。\r\n\r\n<color=#43c7b9>全回復まで" + "　" + recoveryAp.hour + "時間" + recoveryAp.minute + "分</color>\r\n\r\n<color=red>チップを使って今すぐ回復できます。</color>", 
		    "今すぐ回復", "閉じる", () => 
		    {    Close();
				 // Hands off to the AP refill flow in the pay-stone dialog after this warning
				 // closes.
				 UIManager.Instance.dialogPayStone.OpenApRecover();
		    }, () => { Close(); }, closeAction );
		ShowYesNoButton();
		ShowCloseButton();
		Open(false);
	}



	//-----------------------------------
	/// <summary>
	/// Shows the parts over button.
	/// </summary>
	private void ShowPartsOverButton()
	{
		// Only one overflow button group is visible at a time.
		_charaOverButton.SetActive( false );
		_partsOverButton.SetActive( true );
	}

	

	//-----------------------------------
	/// <summary>
	/// Shows the chara over button.
	/// </summary>
	private void ShowCharaOverButton()
	{
		_charaOverButton.SetActive( true );
		_partsOverButton.SetActive( false );
	}
	


	//-----------------------------------
	/// <summary>
	/// Hides the over button.
	/// </summary>
	private void HideOverButton()
	{
		// Clears the standard buttons and both overflow groups so each Open starts from a blank
		// button layout.
		HideAllButton();
		_charaOverButton.SetActive( false );
		_partsOverButton.SetActive( false );
	}
}
