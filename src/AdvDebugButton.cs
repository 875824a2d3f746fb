/*
 * Debug panel handlers that jump to the adv, CommunicationTest and town scenes, cycle through
 * tutorial labels and start the matching tutorial flag, and show client against server AP timing.
 * Start deactivates the panel's GameObject as soon as it runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class AdvDebugButton : MonoBehaviour {

	[SerializeField]
	private Text loadtext;

	/// <summary>
	/// The position of a label in this array is the bit shift OnClickedStartTutorial uses: index 3
	/// starts flag value 8.
	/// </summary>
	string[] str = new string[]{"プロローグ","ドール一覧","組み立て","ドール強化","ドール編成","パーツ一覧","タウン","インゲーム","限界突破"};
	int index;

	[SerializeField]
	private Text APDebugParamText;

	private void Start()
	{
		bool next_flag = false;

		gameObject.SetActive(next_flag);
	}

	public void OnClickGotoAdv()
	{
		UserDataModel.StoryData data = new UserDataModel.StoryData ();
		data.scene_name = string.Empty;
		data.archive_flag = true;
		// The StoryData is stored in the group cache before the scene change starts.
		SingletonMonoBehaviour<CacheManager>.Instance.SetGroupCache("StoryData", data);
		SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene ("adv", SceneChangeManager.LoadingType.Image, true);
	}

	public void OnClickGotoCommunicationTest()
	{
		SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene ("CommunicationTest", SceneChangeManager.LoadingType.Image);
	}

	public void OnClickGotoTown()
	{
		SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene ("town", SceneChangeManager.LoadingType.Image);
	}

	public void OnClickedNextPageButton()
	{
		// Wraps around: with nine labels, index 8 steps back to 0.
		index ++;
		index %= str.Length;
		loadtext.text = "チュートリアル\n"+str[index];
	}

	public void OnClickedStartTutorial()
	{
		TutorialManager.startTutorial ((TutorialADVFlg)(1<<index));
	}

	public void OnClickedAPCheck()
	{
		// The callback logs the full response as JSON and shows the locally held ap_time next to
		// the server's value and last login.
		ModelManager.SetCoroutine (APIManager.Instance.GetUserData (false, (UserDataModel.UserDataResponse user_res)=>
			{
				Debug.Log(LitJson.JsonMapper.ToJson(user_res));
				APDebugParamText.text = "Client: "+ModelManager.UserDataModel.user_param.ap_time+"\r\nServer:"+user_res.user_param.ap_time+"\r\nLastLogin:"+user_res.user_param.last_login_time;
			}));
	}
}
