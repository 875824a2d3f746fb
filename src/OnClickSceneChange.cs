/*
 * Makes a Button start a scene change to the scene named in sceneName, using an image loading
 * screen. Awake registers the click listener when the name is non-empty. SetAction replaces every
 * listener with one action.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class OnClickSceneChange: MonoBehaviour {

	[SerializeField]
	public string sceneName;
	
	private Button _Btn;
	/// <summary>
	/// Caches the Button on first access so GetComponent runs only once.
	/// </summary>
	private Button Btn{ 

		get{
			if ( _Btn == null )
				_Btn = GetComponent<Button>();
			return _Btn;
		}
	}
	
	private string _scene_name;
	
	void Awake(){
		SetScene( sceneName );
	}
	/**
	 * Set Scene name and set Event for button by SetAction
	 */
	public void SetScene( string sceneName ){
		_scene_name = sceneName;
		// An empty name leaves the button's existing listeners untouched.
		if ( sceneName.Length > 0 )
			SetAction( startChangeScene );
	}

	private void startChangeScene() {
		SceneChangeManager.Instance.startChangeScene( _scene_name, SceneChangeManager.LoadingType.Image, false, true );
	}
	/**
	 * switch click action  
	 */
	public void SetAction ( UnityAction _action ){
		Debug.Log("<color=orange>SetAction:" + _action + "</color>");
		RemoveAction();
		Btn.onClick.AddListener (_action );
	}
	
	/**
	 * remove button action 
	 */
	public void RemoveAction(){
		// RemoveAllListeners clears every listener added from code, so an OnClickSound on the same
		// object has SetSound called after the clear.
		Btn.onClick.RemoveAllListeners ();
		//音をつけた場合はサウンドを設定する
        var sound = GetComponent<OnClickSound>();
        if (sound != null)
        {
            sound.SetSound();
        }
	}
}
