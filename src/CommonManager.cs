/*
 * Keeps one scene-wide CommonManager whose static methods all reach the singleton instance. They
 * switch on two serialized tracking objects, hold the connection parameter list, and keep the two
 * device push-notification settings in static fields. The push values start at their defaults.
 * loadPushData fills them from the saved file when it exists, and savePushData writes them back,
 * so load has to run before the values are read if saved choices are to apply.
 */
using System.Collections.Generic;
using UnityEngine;

public class CommonManager : SingletonMonoBehaviour<CommonManager> {
	const string PUSH_FILENAME = "pushSettingData";
	const int NOTICE_DEFAULT_VAL= 1;
	const int API_DEFAULT_VAL = 1;

	[SerializeField]
	GameObject metapsAnalytics;
	[SerializeField]
	GameObject adjust;
	[SerializeField]
	GameObject DebugGuiConsole;
	/// <summary>
	/// Null until SetConnectParamList stores a list; getConnectParamList returns whatever was
	/// stored last.
	/// </summary>
	SO_ConnectParamList list;

	/// <summary>
	/// Static, so the value is shared by every scene and Unity does not serialize it with the
	/// component.
	/// </summary>
	public static string StageTitle;
	public static string LastAttackCutInTexture;

	[Tooltip("パーツ形状の素材リスト(リストで使用)")]
	[SerializeField]
	public List<Sprite> m_cmn_partsicon_List = new List<Sprite>();

	[Tooltip("パーツ形状の素材リスト(リストで使用)")]
	[SerializeField]
	public List<Sprite> m_cmn_Secondpartsicon_List = new List<Sprite>();

	public static void enableMetapsAnalytics(){
		// When the serialized reference is empty, the object is looked up by name in the scene and
		// the result is cached in the field; if neither gives an object, nothing happens.
		if( SingletonMonoBehaviour<CommonManager>.instance.metapsAnalytics == null )
		{
			SingletonMonoBehaviour<CommonManager>.instance.metapsAnalytics = GameObject.Find( "MetapsAnalytics" );
		}
		if( SingletonMonoBehaviour<CommonManager>.instance.metapsAnalytics != null )
		{
			SingletonMonoBehaviour<CommonManager>.instance.metapsAnalytics.SetActive( true );
		}
	}

	public static void enableAdjust(){
		// Unlike enableMetapsAnalytics, only the serialized reference is used, with no scene
		// lookup.
		if(SingletonMonoBehaviour<CommonManager>.instance.adjust != null)
		{
			SingletonMonoBehaviour<CommonManager> .instance.adjust.SetActive(true);
		}
	}

	public static SO_ConnectParamList getConnectParamList()
	{
		return SingletonMonoBehaviour<CommonManager>.Instance.list;
	}

	public static void SetConnectParamList(SO_ConnectParamList _paramList)
	{
		SingletonMonoBehaviour<CommonManager>.instance.list = _paramList;
		// Prepare runs on the stored list right after assignment, so a list set through this
		// method is never handed out unprepared; a null argument throws here after the field has
		// already been set to null.
		SingletonMonoBehaviour<CommonManager>.instance.list.Prepare();
	}

	protected override void initOnAwake()
	{
	}



	#region 端末プッシュ通知設定
    /// <summary>　　
	/// 『あなたの番です！』通知
    /// </summary>
    [System.NonSerialized]
	public static int PushNoticeVal = NOTICE_DEFAULT_VAL;

    /// <summary>
    /// APがMAXになる前に通知
    /// </summary>
    [System.NonSerialized]
	public static int PushApVal = API_DEFAULT_VAL;

    /// <summary>
    /// 端末プッシュ通知の設定値保存
    /// </summary>
	public static void savePushData(){
		// Both current static values are packed into one object and saved under the fixed
		// PUSH_FILENAME.
		PushSettingData data = new PushSettingData( PushNoticeVal, PushApVal );
		APIManager.Instance.SaveData<PushSettingData>( PUSH_FILENAME, ref data );
	}

    /// <summary>
    /// 端末プッシュ通知の設定値読み込み
    /// </summary>
    public static void loadPushData(){
		// ファイルがなければデフォルト値になる
		if( APIManager.Instance.ExistFile( PUSH_FILENAME ) )
		{
			// The parameterless constructor gives an empty object that LoadData fills through the
			// ref argument.
			PushSettingData data = new PushSettingData();
			APIManager.Instance.LoadData<PushSettingData>( PUSH_FILENAME, ref data );
			PushNoticeVal = data.NoticeVal;
			PushApVal = data.ApVal;
		}
		else
		{
			PushNoticeVal = NOTICE_DEFAULT_VAL;
			PushApVal = API_DEFAULT_VAL;
		}
	}

    /// <summary>
    /// 端末プッシュ通知の設定値反映
    /// </summary>
    public static void RefrectPushData(){
	}
	/// <summary>
    /// プッシュの設定値保存構造体
    /// </summary>
	private class PushSettingData{
		public int NoticeVal;
		public int ApVal;

        /// <summary>
        /// コンストラクタ
        /// </summary>
		public PushSettingData(){
		}

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="_noticeVal">通知値</param>
        /// <param name="_apVal">AP値</param>
        public PushSettingData(int _noticeVal, int _apVal){
			NoticeVal = _noticeVal;
			ApVal = _apVal;
		}
	}
	#endregion
}
