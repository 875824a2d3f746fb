/*
 * Generic message wrappers: SendDataPack adds a user token and version to an outgoing payload,
 * while DataPack and ArrayDataPack hold a returned status, message and payload.
 */
using UnityEngine;
//-----------------------------------------------------------------------------
/**
 *  送信用データのパック
 */
public class SendDataPack<Type> {
	
	public string userToken; //ユーザートークン

	public string version; //バージョン

	// 本データ
	public Type data;
}

//-----------------------------------------------------------------------------
/**
 *  通信後のデータパック
 */
public class DataPack<Type> {
	/**
	 *	ステータス	
	 */
	public int status;

	/**
	 *	メッセージ	
	 */
	public string message;

    /**
     *	データ	
     */
    public Type data;
}

/// <summary>
/// Same shape as DataPack, but the payload is an array and the message field is named msg.
/// </summary>
public class ArrayDataPack<Type> 
{
	/**
	 *	ステータス	
	 */
	public int status;
	

	/**
	 *	メッセージ	
	 */
	public string msg;
	
	
	/**
     *	データ	
	 */
	public Type[] data;
}
