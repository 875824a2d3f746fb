/*
 * Debug button handler: stores the chosen gacha number in a global, then loads the GachaMenu scene
 * behind an image loading screen.
 */
using UnityEngine;
using UnityEngine.UI;


public class DebugGachaControl : MonoBehaviour
{
	void Start()
	{
	}

	void Update()
	{   
	}

	public void OnclickButton_DebugGacha(int gNo)
	{
		GlobalGameData.i_DebugGachaID = gNo;
		SceneChangeManager.Instance.startChangeScene("GachaMenu", SceneChangeManager.LoadingType.Image);
		return;
	}
}
