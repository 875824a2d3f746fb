/*
 * Wires each option button in Start so that one click triggers a full scene change. Every entry
 * except Title first stores its OptionType on UIManager's OptionManager and then loads the
 * "Option" scene with an image loading screen. The type is set before the load starts, so it is
 * already in place when the change begins. Title instead closes the open OptionManager dialog and
 * loads "TitleMenu". Because the listeners are added in Start, each instance registers them once.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionMenu : MonoBehaviour {

	public Button SettingButton;
	public Button ProfileButton;
	public Button TermChangeButton;
	public Button PaymentLogButton;
	public Button HelpButton;
	public Button InviteButton;
	public Button TermForUseButton;
	public Button ContactButton;
	public Button CreditButton;
	public Button TitleButton;


	// Use this for initialization
	void Start () {
		SettingButton.onClick.AddListener(() => {
			// The selected option type is stored before startChangeScene is called; the other
			// option buttons follow the same two-step order.
			UIManager.Instance.optionManager.optionType = OptionManager.OptionType.Setting;

			SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("Option",
				SceneChangeManager.LoadingType.Image, false, true
			);
		});
		ProfileButton.onClick.AddListener(() => {
			UIManager.Instance.optionManager.optionType = OptionManager.OptionType.Profile;
			SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("Option",
				SceneChangeManager.LoadingType.Image, false, true
			);
		});
		TermChangeButton.onClick.AddListener(() => {
			UIManager.Instance.optionManager.optionType = OptionManager.OptionType.TermChange;
			SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("Option",
				SceneChangeManager.LoadingType.Image, false, true
			);
		});
		PaymentLogButton.onClick.AddListener(() => {
			UIManager.Instance.optionManager.optionType = OptionManager.OptionType.PaymentLog;
			SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("Option",
				SceneChangeManager.LoadingType.Image, false, true
			);
		});
		HelpButton.onClick.AddListener(() => {
			UIManager.Instance.optionManager.optionType = OptionManager.OptionType.Help;
			SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("Option",
				SceneChangeManager.LoadingType.Image, false, true
			);
		});
		InviteButton.onClick.AddListener(() => {
			UIManager.Instance.optionManager.optionType = OptionManager.OptionType.Invite;
			SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("Option",
				SceneChangeManager.LoadingType.Image, false, true
			);
		});
		TermForUseButton.onClick.AddListener(() => {
			UIManager.Instance.optionManager.optionType = OptionManager.OptionType.TermForUse;
			SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("Option",
				SceneChangeManager.LoadingType.Image, false, true
			);
		});

		ContactButton.onClick.AddListener(() => {
			UIManager.Instance.optionManager.optionType = OptionManager.OptionType.Contact;
			SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("Option",
				SceneChangeManager.LoadingType.Image, false, true
			);
		});
		CreditButton.onClick.AddListener(() =>
		{
			UIManager.Instance.optionManager.optionType = OptionManager.OptionType.Credit;
			SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("Option",
				SceneChangeManager.LoadingType.Image, false, true
			);
		});
		TitleButton.onClick.AddListener(() =>
		{
			// FindObjectOfType looks up the OptionManager in the scene at click time, so its
			// dialog is closed before the title scene loads.
			Object.FindObjectOfType<OptionManager>().CloseDialog();
			SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("TitleMenu",
				SceneChangeManager.LoadingType.Image, false, true
			);
		});
	}
}
