/*
 * Opens an external community app on Android, or a web page in the browser when that app cannot be
 * found. The static officialCommunityHandler finds the scene's instance lazily. Through the
 * Android Java bridge, it then asks the package manager for the app's launch intent. If there is
 * no intent, or the lookup throws, it opens the fallback page; otherwise it starts a VIEW intent
 * with a custom URI from the current activity. Both paths pass BackScheme as the return target.
 */
using UnityEngine;

public class CommunityBridge : MonoBehaviour {
	private const string GAME_PAGE_ID = "shinkukandoll";
	private const string BackScheme = "skd://run/:";

	/// <summary>
	/// Found with FindObjectOfType on first access, so a CommunityBridge must exist in a loaded
	/// scene before officialCommunityHandler is called.
	/// </summary>
	private static CommunityBridge _instance;
	private static CommunityBridge instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType<CommunityBridge>();
			}
			return _instance;
		}
	}

	private void OpenOfficialCommunity_android() {
		using (AndroidJavaClass plugin = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		using (AndroidJavaObject context = plugin.GetStatic<AndroidJavaObject>("currentActivity"))
		using (AndroidJavaObject pm = context.Call<AndroidJavaObject>("getPackageManager"))
		{
			AndroidJavaObject intentLaunch = null;
			// Any exception from the lookup leaves intentLaunch null, so it is handled the same
			// way as an app that is not installed.
			try {
				intentLaunch = pm.Call<AndroidJavaObject>("getLaunchIntentForPackage", "com.kayac.nakamap");
			} catch(System.Exception) {
				//何かしらの例外時は黙る
			}
			if (intentLaunch == null) {
				//ランチインテントが取れなかったら、取れなかったことを知らせるようにする
				Application.OpenURL("https://web.lobi.co/special/community-lp/shinkukandoll?backScheme="+ BackScheme);
				return;
			}
			// The launch intent only serves as a presence check; it is disposed at once to release
			// the Java reference.
			intentLaunch.Dispose();

			using (AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent"))
			using (AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri"))
			{
				// setAction and setData return the same Intent, so their results can be ignored;
				// the configured intentObject is what gets started.
				intentObject.Call<AndroidJavaObject>("setAction", "android.intent.action.VIEW");
				intentObject.Call<AndroidJavaObject>("setData", uriClass.CallStatic<AndroidJavaObject>("parse", "lobi://game_community?gameId=shinkukandoll&backScheme="+ BackScheme));
				context.Call("startActivity", intentObject);
			}
		}
	}

	public static void officialCommunityHandler() {
		instance.OpenOfficialCommunity_android();
	}
}
