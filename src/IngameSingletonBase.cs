using UnityEngine;

/// <summary>
/// MonoBehaviourを継承し、シーン毎に新規作成を行っていくクラスのシングルトンクラス
/// </summary>
/// <typeparam name="T"></typeparam>
public class IngameSingletonBase<T> : MonoBehaviour where T : MonoBehaviour
{
    /// <summary>
    /// シングルトンインスタンス
    /// </summary>
    private static T instance;

    /// <summary>
    /// インスタンスアクセサ
    /// </summary>
    public static T Instance { get { return instance; } }

    /// <summary>
    /// ロード済み判定
    /// </summary>
    public static bool Loaded { get { return instance != null; } }

	/// <summary>
    /// Awake
    /// </summary>
    protected virtual void Awake()
    {
        // When a second copy awakes, it destroys its own GameObject, and the first instance stays
        // registered.
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }
        // Instance and Loaded stay null or false until some object of this type has run Awake in
        // the current scene.
        instance = this as T;

    }

    /// <summary>
    /// OnDestroy
    /// </summary>
    protected virtual void OnDestroy()
    {
        // Clearing on destroy lets the next scene's copy register itself in its own Awake.
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// OnApplicationQuit
    /// </summary>
    void OnApplicationQuit ()
    {
        instance = null;
    }

}
