/*
 * Polls the puzzle menu every 0.1 seconds to show or hide the cancel and all-out buttons and to
 * request the delete button. Start finds the object named "PuzzleMenu" once and schedules
 * checkButtonState. Each poll reads the temp folder, the completed folder and the current
 * selection from that shared PuzzleMenu.
 */
using UnityEngine;

public class ButtonControl : MonoBehaviour
{
	[SerializeField]
	public GameObject btn_back;

	[SerializeField]
	public GameObject btn_finish;

	[SerializeField]
	public GameObject btn_allout;

	[SerializeField]
	public GameObject btn_rot;

	[SerializeField]
	public GameObject btn_set;

	[SerializeField]
	public GameObject btn_cancel;

	[SerializeField]
	public GameObject btn_pup;

	[SerializeField]
	public GameObject btn_exit;

	[SerializeField]
	[Tooltip("一時退避(仮置き)ボタン")]
	public GameObject btn_karioki;

	private PuzzleMenu pzObj;

	private bool isDBDelete = true;

	private void Start()
	{
		GameObject gameObject = GameObject.Find("PuzzleMenu");
		this.pzObj = gameObject.GetComponent<PuzzleMenu>();
		float repeatRate = 0.1f;
		float time = 0f;
		string methodName = "checkButtonState";
		// The first call runs at once (delay 0), then every 0.1 seconds until it is cancelled or
		// the object is destroyed.
		base.InvokeRepeating(methodName, time, repeatRate);
	}

	public void checkButtonState()
	{
		// The delete button is requested only when a part waits in the temp folder, Fire1 is not
		// held, and the first temp child lies outside the temp area; vertical scrolling is
		// switched off at the same time.
		if (this.pzObj.folder_temp.transform.childCount > 0 && !Input.GetButton("Fire1") && this.pzObj.IsOutCheckTempArea(this.pzObj.folder_temp.transform.GetChild(0)) && this.isDBDelete)
		{
			this.pzObj.setDeleteButton();
			if (this.pzObj.IsYScroll)
			{
				this.pzObj.IsYScroll = false;
			}
		}
		if (this.pzObj.getNowSelect() != null)
		{
			this.btn_cancel.SetActive(true);
			this.btn_allout.SetActive(true);
		}
		else
		{
			if (this.pzObj.folder_temp.transform.childCount > 0)
			{
				this.btn_cancel.SetActive(true);
				this.btn_allout.SetActive(true);
			}
			else
			{
				this.btn_cancel.SetActive(false);
				this.btn_allout.SetActive(false);
			}
			// With no selection, all-out is turned back on when the completed folder holds parts,
			// so it can be visible while cancel is hidden.
			if (this.pzObj.getNowSelect() == null && this.pzObj.folder_comp.transform.childCount > 0)
			{
				this.btn_allout.gameObject.SetActive(true);
			}
		}
	}
}
