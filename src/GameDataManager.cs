using UnityEngine;

/// <summary>
/// 永続化して保存するUserData
/// </summary>
public class SV_GameData {
	//----インスペクタ----
	public SO_GamePlayData m_gmdata;

}

/// <summary>
/// プレイヤーデータの管理
/// </summary>
public class GameDataManager {
	
	/// <summary>
	/// Used only to build the path; Save and Load do not touch the file.
	/// </summary>
	static string fileName = "SKD_RaceGameData02"; // 適当に決める
	
	/// <summary>
	/// 保存（現在は何もしない）
	/// </summary>
	/// <param name="gameData">Game data.</param>
	public static void Save(SV_GameData gameData){
	}
	
	/// <summary>
	/// 読み込み（現在は常にnullを返す）
	/// </summary>
	/// <returns>The load.</returns>
	public static SV_GameData Load(){
		return null;
	}
	
	private static string GetFilePath()
	{
		return Application.persistentDataPath + "/" + fileName;
	}
}
