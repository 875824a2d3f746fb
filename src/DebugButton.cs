/*
 * Holds handlers for two debug buttons: one deletes all save data through ModelManager.APIManager,
 * and one starts LoadAssetBundleManager's cache-clear coroutine on this component.
 */
using UnityEngine;

public class DebugButton : MonoBehaviour
{
    void Awake()
    {
        GameObject commonObject = GameObject.Find("Common");
        // GameObject.Find sees only active objects, so without an active object named Common the
        // button object disables itself.
        if (commonObject == null)
        {
            // タイトル以外でシーンを再生するとオブジェクトを無効化する
            gameObject.SetActive(false);
        }
    }



    /// <summary>
    /// セーブデータ全削除ボタン
    /// </summary>
    public void DeleteAllSaveData()
    {
        Debug.Log("DeleteAllSaveData");
        ModelManager.APIManager.DeleteAllSaveData();
    }
    /// <summary>
    /// データキャッシュ削除ボタン
    /// </summary>
    public void AssetBundleCachClear()
    {
        Debug.Log("AssetBundleCachClear");
        StartCoroutine(SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.CachClear());
    }
}
