/*
 * Root menu screen: saves the global game data before scene changes, toggles a debug panel that
 * lists the player's data, and opens a sample dialog. It also offers debug commands that edit or
 * reset GlobalGameData.gData in memory.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ゲーム開始時の最初の画面　様々な画面遷移を行う
/// </summary>
public class RootMenu : UIBase
{
	private string storagePath;

	[SerializeField] private GameObject m_UserDataInfo;


	/// <summary>
	/// Left empty, so the base Awake does not run for this menu.
	/// </summary>
	protected override void Awake()
	{

	}

	// Use this for initialization
	protected override void Start()
	{
		m_UserDataInfo.SetActive(false);
		// Only logged here; persistentDataPath is the platform's writable data folder.
		storagePath = Application.persistentDataPath + "/storage";
		Debug.Log("storagepath:" + storagePath);

		return;
	}

	// Update is called once per frame
	protected override void Update()
	{

		return;
	}

	/// <summary>
	/// シーン遷移を行います。
	/// </summary>
	/// <param name="sceneName"></param>
	public void OnclickButtonChangeScene( string sceneName )
	{
		// Saving first keeps in-memory changes, including the debug additions below, from being
		// lost on the scene change.
		GameDataManager.Save( GlobalGameData.gData );
		SceneChangeManager.Instance.startChangeScene( sceneName, SceneChangeManager.LoadingType.Image, false, true );
	}

	/// <summary>
	/// 情報を表示します。デバッグ用
	/// </summary>
	public void OnclickButton_SecretTopBar()
	{
		// The text is rebuilt each time the panel opens, so it shows current values; while the
		// panel is open, further clicks do nothing.
		if( m_UserDataInfo.activeSelf == false )
		{
			Transform trans = m_UserDataInfo.transform.Find( "TextInfo" );
			trans.gameObject.GetComponent< Text >().text = debugUserDataInfo();
			m_UserDataInfo.SetActive( true );
		}
	}

	public void OnclickButton_CloseUserDataInfo()
	{
		m_UserDataInfo.SetActive( false );
	}


////////////////////////////////////////////////////////////

	public void OnclickButton_debugTestDialog( string strMessage )
	{
		/* ここから */

		/* ダイアログの掲示例 */
		/* 開くダイアログの条件を定義して引数に渡す */
		UIManager.OpenDialog( 0, strMessage, new DialogCallBack( pressButton =>
		{
			/* ダイアログで何ボタンが選択されたか判定ロジック */
			if( pressButton == 1 )
			{
				// The callback gets the number of the pressed button; only 1 is logged.
				Debug.Log( "OK 押した" );
			}
		} ), true );
		/* ここまでUIManagerの使い方 */
	}

	///デバッグ用メニューのデバッグコマンド////////////////////////////////////////////

	/// <summary>
	/// debugお金プラス
	/// </summary>
	public void debugMoneyPlus()
	{
		// These debug commands change memory only; they persist only when GameDataManager.Save
		// next runs, as in OnclickButtonChangeScene.
		GlobalGameData.gData.m_gmdata.i_money += 1000;
	}

	/// <summary>
	/// ついんでデバッグ素材プラス
	/// </summary>
	public void debugSozaiPlus()
	{
		// Adds 100 to each of the five material counters.
		GlobalGameData.gData.m_gmdata.i_sozai00 += 100;
		GlobalGameData.gData.m_gmdata.i_sozai01 += 100;
		GlobalGameData.gData.m_gmdata.i_sozai02 += 100;
		GlobalGameData.gData.m_gmdata.i_sozai03 += 100;
		GlobalGameData.gData.m_gmdata.i_sozai04 += 100;
	}

	/// <summary>
	/// ついんでデバッグ課金石プラス
	/// </summary>
	public void debugKakinPlus()
	{
		GlobalGameData.gData.m_gmdata.i_crystal += 100;
	}

	public void debugInitSaveData()
	{
		
		// Replaces the whole data object and then its play data, and saves at once so the reset
		// persists.
		GlobalGameData.gData = new SV_GameData();
		GlobalGameData.gData.m_gmdata = new SO_GamePlayData();
		GameDataManager.Save( GlobalGameData.gData );
	}


	public string debugUserDataInfo()
	{
		// One line per value; the materials block shows i_sozai01 to i_sozai04.
		string ret =
			"ユーザID:" + GlobalGameData.gData.m_gmdata.i_userID.ToString ()
			+ "\n名前:" + GlobalGameData.gData.m_gmdata.s_name
			+ "\nレベル:" + GlobalGameData.gData.m_gmdata.i_nowLevel.ToString() + "/" + GlobalGameData.gData.m_gmdata.i_maxLevel.ToString()
			+ "\n所持金:" + GlobalGameData.gData.m_gmdata.i_money.ToString()
			+ "\n課金水晶:" + GlobalGameData.gData.m_gmdata.i_crystal.ToString()
			+ "\n\nネジ:" + GlobalGameData.gData.m_gmdata.i_sozai01.ToString ()
			+ "\nコイル:" + GlobalGameData.gData.m_gmdata.i_sozai02.ToString ()
			+ "\nレアメタル:" + GlobalGameData.gData.m_gmdata.i_sozai03.ToString ()
			+ "\n水晶:" + GlobalGameData.gData.m_gmdata.i_sozai04.ToString ()

			+ "\n\n限界突破資材:" + GlobalGameData.gData.m_gmdata.i_exToppa.ToString ()
			+ "\n高速回復剤:" + GlobalGameData.gData.m_gmdata.i_exHealing.ToString ()
			+ "\n闇チケット:" + GlobalGameData.gData.m_gmdata.i_DarkTichket.ToString () + "\n"
			;

		return ret;
	}
}
