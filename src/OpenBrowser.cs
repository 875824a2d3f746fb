using UnityEngine;

public class OpenBrowser : MonoBehaviour {

	//==============================
	// @brief : Serialize
	//====
	[SerializeField]
	private string accessUrl = string.Empty;	// Access URL

	// Use this for initialization
	void Start () {
		// The browser opens as soon as the object starts, using the accessUrl set in the
		// inspector.
		Open();
	}

	public void Open( string url ){
		Application.OpenURL( url );
	}

	public void Open(){
		Application.OpenURL( accessUrl );
	}

}
