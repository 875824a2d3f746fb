/// <summary>
/// スキルエフェクトの表示待ち１件分
/// </summary>
public struct msgQueueInfo
{
	public int infoType;	// 0:スキルエフェクト 1:エリアボーナス
	public int infoID;		// コンボID または エリアボーナスID
}
