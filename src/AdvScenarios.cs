/*
 * Holds a list of scenario strings set in the Inspector, plus three hidden header strings for
 * main, side and event stories.
 */
using UnityEngine;
using System.Collections.Generic;

// シナリオデータを保存
public class AdvScenarios : MonoBehaviour
{
	public List<string> Scenarios;

	[HideInInspector]
	public string main_split = "==========Main Story==========";
	[HideInInspector]
	public string side_split = "==========Side Story==========";
	[HideInInspector]
	public string event_split = "==========Event Story==========";
}
