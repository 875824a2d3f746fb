/*
 * Caches character face sprites by prefab name in static tables shared across the game. Callers
 * queue names with addReadList, then FaceLoad runs on the single live instance and loads each
 * queued name in order through LoadAssetBundleManager, storing the sprite under that name.
 * getFaceIcon returns the stored sprite, or null for an unknown name. Awake keeps the first
 * instance and destroys later ones, and destroying the kept instance empties both tables.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// フェイスアイコンのデータ管理
/// </summary>
public class faceIconManager : MonoBehaviour
{
	private	class	faceIconData
	{
		public	Sprite	faceImg;
		public	string	Name;
		public	bool	isCreate;

		public faceIconData(string _name)
		{
			faceImg = null;
			Name = _name;
			isCreate = false;
		}
	}

    /// <summary>
    /// Static, so cached sprites outlive scene loads until the kept instance is destroyed.
    /// </summary>
    private static Dictionary<string, faceIconData> faceDataTables = new Dictionary<string, faceIconData>();

    private static List<string> faceReadTables = new List<string>();
    private static faceIconManager _instance = null;
    public static faceIconManager Instance { get { return _instance; } }

    //================================================================================
    //================================================================================
    private void Awake() {
        // A second manager destroys its own GameObject, so the first one stays the instance.
        if (_instance != null) {
            Destroy(gameObject);
            return;
        }
        _instance = this;
    }

    private void OnDestroy()
    {
        if (_instance != this) return;
        _instance = null;
        faceDataTables.Clear();
        faceReadTables.Clear();
    }

    public static void addReadList(string _prefabName)
    {
        faceReadTables.Add(_prefabName);
    }

    public static void clearReadList()
    {
        faceReadTables.Clear();
    }
		public Coroutine FaceLoad()
		{
			return SetCoroutine(LoadAssetBundles());
		}
    //初期化の最後にでも呼んでください　たぶん
    private IEnumerator LoadAssetBundles()
	{
		int loadedCount = 0;
		// Names are loaded one after another; the read list is not emptied here, so a later
		// FaceLoad loads them again unless clearReadList is called.
		foreach (string faceName in faceReadTables)
		{	
			yield return StartCoroutine( LoadAssetBundleManager.Instance.LoadCharaIcon(faceName, 
				(Sprite res) => 
			{
				// A repeated name replaces its earlier entry.
				faceDataTables[faceName] = new faceIconData(faceName);
				faceDataTables[faceName].faceImg = res;
				loadedCount++;
			}));
		}
    }

    //================================================================================
    //================================================================================
    public static Sprite getFaceIcon(string facename)
    {
        if (faceDataTables.ContainsKey(facename))
        {
			faceIconData tmp_face = faceDataTables [facename];
			return tmp_face.faceImg;
        }
        return null;
    }

	//================================================================================
	//================================================================================
	public static Coroutine SetCoroutine (IEnumerator _routine) {
		// Starts the routine on the kept instance so static callers can run coroutines; this needs
		// Awake to have set _instance.
		return _instance.StartCoroutine (_routine);
	}
}
