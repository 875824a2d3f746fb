/*
 * Shows a skip confirmation over the adventure. Opening it pauses all tweens and sets
 * Time.timeScale to 0 after 0.4 s. Every way of closing it restores time and tweens, and
 * confirming also calls the adventure's skip. show_skip_dialog makes AdvOption ignore menu toggles
 * while the dialog is open.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AdvSkipDialog : MonoBehaviour {
	private Adventure _compAdventurePartMenu;
	public GeneralDialog _SkipDialog;
	public bool show_skip_dialog;

	private void Awake () {
		_compAdventurePartMenu = GameObject.FindObjectOfType<Adventure>();
	}

	// ダイアログを閉じる
	public void HideDialog() {
		// Cancelling the pending freeze keeps a close within 0.4 s from stopping time after the
		// dialog is gone.
		CancelInvoke ("SkipAnimationFinish");
		Time.timeScale = 1;
		_compAdventurePartMenu.ResumeAllTween();
	}

	// スキップダイアログを表示
	public void ShowDialog() {
		// Does nothing in the "RootMenu" scene.
		if (SceneChangeManager.LoadedSceneName == "RootMenu") {
			return;
		}

		_compAdventurePartMenu.PauseAllTween ();
			_SkipDialog.Set("スキップ確認", "シーンをスキップしますか？", "スキップする", "キャンセル", () => {
			HideDialog ();
			show_skip_dialog = false;
			_compAdventurePartMenu.OnClickedSkipButton ();
			_SkipDialog.SetExecuting (false);
			_SkipDialog.Close ();
		}, () => {
			HideDialog ();
			show_skip_dialog = false;
			_SkipDialog.SetExecuting (false);
			_SkipDialog.Close ();
		}, () => {
			HideDialog ();
			show_skip_dialog = false;
			_SkipDialog.SetExecuting (false);
			_SkipDialog.Close ();
		});
		_SkipDialog.Open (false);

		show_skip_dialog = true;

		// Invoke runs on scaled time, which is still 1 at this point, so the freeze fires 0.4 s
		// after opening.
		Invoke ("SkipAnimationFinish", 0.4f);
	}

	public void SkipAnimationFinish() {
		Time.timeScale = 0;
	}

	public void OnClickCancelButton() {
		if(!_compAdventurePartMenu.OptionMenuEnable()) {
			return;
		}
		HideDialog();
	}

	public void OnClickOKButton() {
		if(!_compAdventurePartMenu.OptionMenuEnable()) {
			return;
		}
		HideDialog ();
		_compAdventurePartMenu.OnClickedSkipButton();
	}
}
