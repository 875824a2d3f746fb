using System;
using System.Collections.Generic;

/// <summary>
/// チーム編成１チーム分の情報
/// </summary>
[Serializable]
public class raceTeamInfo
{
	public int			i_teamID;								// チームID
	public List<int>	l_runnersID = new List<int>();			// 走者のドールリストのインデックス（空きは-1）
}
