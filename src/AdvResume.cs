/*
 * Flips a resume flag and forwards the press to the option menu's hide toggle.
 */
using UnityEngine;

public class AdvResume : MonoBehaviour {
	public AdvOption _AdvOption;
	public bool resume_enable;

	public void ResumeButton() {
		resume_enable = !resume_enable;
		_AdvOption.ClickHideButton ();
	}
}
