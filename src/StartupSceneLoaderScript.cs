/*
 * Waits each frame until MainSystem.Loaded, then changes to the statically set scene name, or else
 * to the inspector field; it logs an error if both are empty.
 */
using UnityEngine;
using System.Collections;

public class StartupSceneLoaderScript : MonoBehaviour {

    public string m_next_scene_name = string.Empty;

    /// <summary>
    /// Static, so a name set before this scene loads overrides m_next_scene_name.
    /// </summary>
    static private string static_next_scene_name = string.Empty;

    static public void setStartupSceneName(string scene_name)
    {
        static_next_scene_name = scene_name;
    }

	// Use this for initialization
	IEnumerator Start () 
    {
        // 初期化終了待ち
        while( !MainSystem.Loaded )
        {
            yield return null;
        }

        string scene_name = string.IsNullOrEmpty(static_next_scene_name) ? this.m_next_scene_name : static_next_scene_name;
		if (!string.IsNullOrEmpty(scene_name))
		{
			SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene(scene_name, SceneChangeManager.LoadingType.None, false, true);
		}
		else
		{
			DebugOutput.LogOutput (Debug.LogError, this, "No Next Scene Name");
		}
	}
}
