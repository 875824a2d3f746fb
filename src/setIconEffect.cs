using UnityEngine;

public class setIconEffect : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	//グループ化解除アニメーション再生後に
	//オブジェクトを削除する
	public void EndOfEffect(){
		DestroyObject (this.gameObject);
	}
}
