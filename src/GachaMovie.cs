/*
 * Plays one of four gacha movies picked at random (Random.Range with ints excludes 5), then after
 * two seconds changes to the Gacha scene without pushing the stack.
 */
using UnityEngine;

public class GachaMovie : MovieBase {

	// Use this for initialization
	void Start () {

		Debug.Log("==SKD GachaMovie Start gacha_0" + UnityEngine.Random.Range(1, 5).ToString() + ".mp4");
	
		PlayMovie("gacha_0" + UnityEngine.Random.Range(1, 5).ToString() + ".mp4");
		
		Invoke("changeScene", 2.0f);

	}

	void changeScene()
	{
		SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("Gacha", SceneChangeManager.LoadingType.Image, pushStack: false);
	}
}
