/*
 * Plain holder pairing a display name, a board doll asset and skill ints.
 */
using System.Collections.Generic;

/// <summary>
/// データベースにあるドールからレース専用のドールを構成する専用の入れ物
/// </summary>
public class DollRaceParams {
	public string name;
	public SO_DollBoardParams doll;
	public List<int> skills = new List<int>();
}
