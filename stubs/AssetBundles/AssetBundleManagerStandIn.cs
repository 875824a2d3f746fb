// Stand-in for Unity's AssetBundleManager sample (the manager, and the asset and level load operations that src/AssetBundles/AssetBundleManager.cs builds on): a bundle is a folder on this machine, read through the engine's AssetBundle, so an asset is the file shipped there or a blank placeholder. It is compiled with the game because its operations derive from the game's own AssetBundleLoadOperation classes and it hands out the game's LoadedAssetBundle.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace AssetBundles
{
	/// <summary>
	/// Loads one asset once its bundle is loaded.
	/// </summary>
	public class AssetBundleLoadAssetOperationFull : AssetBundleLoadAssetOperation
	{
		protected string m_AssetBundleName;
		protected string m_AssetName;
		protected string m_DownloadingError;
		protected System.Type m_Type;
		protected AssetBundleRequest m_Request = null;

		public AssetBundleLoadAssetOperationFull(string bundleName, string assetName, System.Type type)
		{
			m_AssetBundleName = bundleName;
			m_AssetName = assetName;
			m_Type = type;
		}

		public override T GetAsset<T>()
		{
			if (m_Request == null || !m_Request.isDone)
				return null;
			T asset = m_Request.asset as T;
			// The manifest bundle holds one manifest. A folder has none, so a blank one (no bundles,
			// no dependencies) stands for it.
			if (asset == null && typeof(T) == typeof(AssetBundleManifest))
				asset = new AssetBundleManifest { name = m_AssetName } as T;
			return asset;
		}

		// Returns true while more Update calls are needed.
		public override bool Update()
		{
			if (m_Request != null)
				return false;

			LoadedAssetBundle bundle = AssetBundleManager.GetLoadedAssetBundle(m_AssetBundleName, out m_DownloadingError);
			if (bundle != null)
			{
				m_Request = bundle.m_AssetBundle.LoadAssetAsync(m_AssetName, AssetBundleManager.ShippedAssetType(m_AssetBundleName, m_Type));
				return false;
			}
			return true;
		}

		public override bool IsDone()
		{
			// A bundle that failed to load ends the operation with no asset.
			if (m_Request == null && m_DownloadingError != null)
				return true;
			return m_Request != null && m_Request.isDone;
		}
	}

	/// <summary>
	/// Loads a scene of a bundle once the bundle is loaded; the scene loads through the engine's
	/// SceneManager, so the loaded scene's name is set.
	/// </summary>
	public class AssetBundleLoadLevelOperation : AssetBundleLoadOperation
	{
		protected string m_AssetBundleName;
		protected string m_LevelName;
		protected bool m_IsAdditive;
		protected string m_DownloadingError;
		protected AsyncOperation m_Request;

		public AssetBundleLoadLevelOperation(string assetbundleName, string levelName, bool isAdditive)
		{
			m_AssetBundleName = assetbundleName;
			m_LevelName = levelName;
			m_IsAdditive = isAdditive;
		}

		public override bool Update()
		{
			if (m_Request != null)
				return false;

			LoadedAssetBundle bundle = AssetBundleManager.GetLoadedAssetBundle(m_AssetBundleName, out m_DownloadingError);
			if (bundle != null)
			{
				m_Request = SceneManager.LoadSceneAsync(m_LevelName, m_IsAdditive ? LoadSceneMode.Additive : LoadSceneMode.Single);
				return false;
			}
			return true;
		}

		public override bool IsDone()
		{
			if (m_Request == null && m_DownloadingError != null)
				return true;
			return m_Request != null && m_Request.isDone;
		}
	}

	/// <summary>
	/// Keeps the loaded bundles with their reference counts and drives the load operations, one
	/// step a frame, from the "AssetBundleManager" object it makes for itself.
	/// </summary>
	public class AssetBundleManager : MonoBehaviour
	{
		static AssetBundleManifest m_AssetBundleManifest = null;
		static Dictionary<string, LoadedAssetBundle> m_LoadedAssetBundles = new Dictionary<string, LoadedAssetBundle>();
		static Dictionary<string, string> m_DownloadingErrors = new Dictionary<string, string>();
		static List<AssetBundleLoadOperation> m_InProgressOperations = new List<AssetBundleLoadOperation>();
		static AssetBundleManager m_Host;

		/// <summary>
		/// The folder of bundles on this machine; a bundle "a/b" is the folder "a/b" in it.
		/// </summary>
		public static string BaseDownloadingURL { get; set; }

		public static AssetBundleManifest AssetBundleManifestObject
		{
			get { return m_AssetBundleManifest; }
			set { m_AssetBundleManifest = value; }
		}

		public static bool IsInitialized
		{
			get { return m_AssetBundleManifest != null; }
		}

		/// <summary>
		/// What the game's bundles hold where it asks only for a ScriptableObject: a bundle name (or
		/// a folder of bundles, ending in "/") and the type of the asset in it.
		/// </summary>
		static readonly KeyValuePair<string, string>[] ShippedScriptableObjects =
		{
			new KeyValuePair<string, string>("addition", "SO_ConnectParamList"),
			new KeyValuePair<string, string>("ingame/chara/character_common", "PlayerCommonDataHolder"),
			new KeyValuePair<string, string>("ingame/chara/", "PlayerDataHolder"),
			new KeyValuePair<string, string>("ingame/stage/", "StageDataHolder"),
			new KeyValuePair<string, string>("ingame/param/ingame_param", "SO_IngameParam"),
			new KeyValuePair<string, string>("ingame/effect/effect_resource", "SO_IngameEffectResource"),
			new KeyValuePair<string, string>("ingame/tutorial/tutorial_data", "SO_TutorialData"),
		};

		/// <summary>
		/// The type of the asset as shipped: a request for a plain ScriptableObject gets the
		/// ScriptableObject type its bundle holds (the first entry that matches), anything else
		/// the type asked for.
		/// </summary>
		public static System.Type ShippedAssetType(string assetBundleName, System.Type type)
		{
			if (type != typeof(ScriptableObject))
				return type;
			foreach (KeyValuePair<string, string> entry in ShippedScriptableObjects)
			{
				bool match = entry.Key.EndsWith("/") ? assetBundleName.StartsWith(entry.Key) : assetBundleName == entry.Key;
				if (!match)
					continue;
				System.Type shipped = typeof(AssetBundleManager).Assembly.GetType(entry.Value);
				return shipped != null ? shipped : type;
			}
			return type;
		}

		static string ManifestBundleName
		{
			get { return Application.platform == RuntimePlatform.IPhonePlayer ? "iOS" : "Android"; }
		}

		/// <summary>
		/// Points at the bundles of this machine: the setting GAME_ASSETBUNDLE_PATH, else
		/// StreamingAssets/AssetBundles. A folder set beforehand (by the host or a test) is kept.
		/// </summary>
		public static void SetDevelopmentAssetBundleServer()
		{
			if (!string.IsNullOrEmpty(BaseDownloadingURL))
				return;
			string path = Environment.GetEnvironmentVariable("GAME_ASSETBUNDLE_PATH");
			if (string.IsNullOrEmpty(path))
				path = Path.Combine(Application.streamingAssetsPath, "AssetBundles");
			BaseDownloadingURL = path;
		}

		/// <summary>
		/// Starts loading the manifest. retry forgets an earlier failure of the manifest bundle.
		/// </summary>
		public static AssetBundleLoadManifestOperation Initialize(bool retry)
		{
			EnsureHost();
			string manifestBundleName = ManifestBundleName;
			if (retry)
				m_DownloadingErrors.Remove(manifestBundleName);
			LoadAssetBundle(manifestBundleName);
			var operation = new AssetBundleLoadManifestOperation(manifestBundleName, "AssetBundleManifest", typeof(AssetBundleManifest));
			m_InProgressOperations.Add(operation);
			return operation;
		}

		/// <summary>
		/// Null when the bundle is not loaded or failed to load (error tells which).
		/// </summary>
		public static LoadedAssetBundle GetLoadedAssetBundle(string assetBundleName, out string error)
		{
			if (m_DownloadingErrors.TryGetValue(assetBundleName, out error))
				return null;
			LoadedAssetBundle bundle = null;
			m_LoadedAssetBundles.TryGetValue(assetBundleName, out bundle);
			return bundle;
		}

		/// <summary>
		/// Loads the bundle (or counts one more use of it) and starts loading the asset from it.
		/// retry forgets an earlier failure of that bundle.
		/// </summary>
		public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, System.Type type, bool retry)
		{
			EnsureHost();
			if (retry)
				m_DownloadingErrors.Remove(assetBundleName);
			LoadAssetBundle(assetBundleName);
			var operation = new AssetBundleLoadAssetOperationFull(assetBundleName, assetName, type);
			m_InProgressOperations.Add(operation);
			return operation;
		}

		public static AssetBundleLoadOperation LoadLevelAsync(string assetBundleName, string levelName, bool isAdditive)
		{
			EnsureHost();
			LoadAssetBundle(assetBundleName);
			var operation = new AssetBundleLoadLevelOperation(assetBundleName, levelName, isAdditive);
			m_InProgressOperations.Add(operation);
			return operation;
		}

		/// <summary>
		/// One use fewer; the bundle is unloaded when no use is left.
		/// </summary>
		public static void UnloadAssetBundle(string assetBundleName)
		{
			string error;
			LoadedAssetBundle bundle = GetLoadedAssetBundle(assetBundleName, out error);
			if (bundle == null)
				return;
			if (--bundle.m_ReferencedCount == 0)
			{
				bundle.m_AssetBundle.Unload(false);
				m_LoadedAssetBundles.Remove(assetBundleName);
			}
		}

		/// <summary>
		/// Forgets every failed bundle, so the next request loads it again.
		/// </summary>
		public static void ErrorReset()
		{
			m_DownloadingErrors.Clear();
		}

		/// <summary>
		/// Unloads every bundle and forgets the manifest and the operations in progress.
		/// </summary>
		public static void Reset()
		{
			foreach (LoadedAssetBundle bundle in m_LoadedAssetBundles.Values)
				bundle.m_AssetBundle.Unload(true);
			m_LoadedAssetBundles.Clear();
			m_DownloadingErrors.Clear();
			m_InProgressOperations.Clear();
			m_AssetBundleManifest = null;
		}

		static void EnsureHost()
		{
			if (m_Host != null)
				return;
			GameObject go = new GameObject("AssetBundleManager", typeof(AssetBundleManager));
			DontDestroyOnLoad(go);
			m_Host = go.GetComponent<AssetBundleManager>();
		}

		static void LoadAssetBundle(string assetBundleName)
		{
			LoadedAssetBundle bundle = null;
			if (m_LoadedAssetBundles.TryGetValue(assetBundleName, out bundle))
			{
				bundle.m_ReferencedCount++;
				return;
			}
			if (m_DownloadingErrors.ContainsKey(assetBundleName))
				return;

			SetDevelopmentAssetBundleServer();
			AssetBundle assetBundle = AssetBundle.LoadFromFile(Path.Combine(BaseDownloadingURL, assetBundleName));
			if (assetBundle == null)
			{
				m_DownloadingErrors[assetBundleName] = "Failed to load asset bundle " + assetBundleName;
				return;
			}
			m_LoadedAssetBundles.Add(assetBundleName, new LoadedAssetBundle(assetBundle));
		}

		void Update()
		{
			// An operation that needs no more updates leaves the list.
			for (int i = 0; i < m_InProgressOperations.Count;)
			{
				if (!m_InProgressOperations[i].Update())
					m_InProgressOperations.RemoveAt(i);
				else
					i++;
			}
		}
	}
}
