using System;
using UnityEngine;

/// <summary>
/// プッシュモジュール
/// </summary>
public class Push : SingletonMonoBehaviour<Push> {

	/// <summary>
	/// ローカルプッシュ種類
	/// </summary>
	public enum LocalPushType{
		APschedule				= 0,	//ＡＰ満タン
	}

    bool noUse = false;

	/// <summary>
	/// Names are indexed by LocalPushType value, so APschedule (0) maps to "APschedule". Keep the
	/// order in step with the enum.
	/// </summary>
	string[] localPushType		= {"APschedule"};
	/// <summary>
	/// Held only in memory and starts true. Calling SetLocalPushEnable with no argument turns it
	/// off.
	/// </summary>
	bool localPushStateMirror	= true;

	protected override void initOnAwake(){
	}

	/// <summary>
	/// ローカルプッシュを全て消す
	/// </summary>
	public void ClearLocalPush(LocalPushType _type){
	}

	/// <summary>
	/// ローカルプッシュのリクエストを登録する
	/// </summary>
	/// <param name="_message"> 通知メッセージ</param>
	/// <param name="_date">通知する時刻</param>
	/// <param name="_type">通知タイプ</param>
	public void SetLocalPush(string _message, DateTime _date, LocalPushType _type = LocalPushType.APschedule)
	{
	}

	/// <summary>
	/// ローカルプッシュの有効化
	/// </summary>
	/// <param name="_enable">If set to <c>true</c> _enable.</param>
	public void SetLocalPushEnable(bool _enable=false){
		localPushStateMirror = _enable;
	}

	/// <summary>
	/// ローカルプッシュの有効/無効状態取得
	/// </summary>
	public bool GetLocalPushEnable(){
        return localPushStateMirror;
	}

	/// <summary>
	/// グローバルプッシュの有効化
	/// </summary>
	/// <param name="_enable">If set to <c>true</c> _enable.</param>
	public void SetGrobalPushEnable(bool _enable=false){
	}

	/// <summary>
	/// グローバルプッシュの有効/無効状態取得
	/// </summary>
	public bool GetGrobalPushEnable(){
        // Always returns false.
        bool isEnabled=false;

		return isEnabled;
	}




}
