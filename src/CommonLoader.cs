/*
 * Adds the "common" scene if CommonManager is missing, then destroys itself.
 */
using UnityEngine;

public class CommonLoader : MonoBehaviour {
	void Awake()
	{
		if(CommonManager.Instance == null){
			Application.LoadLevelAdditive("common");
		}
		Destroy(gameObject);
	}
}
