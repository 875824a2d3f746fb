/*
 * Writes three integers into three Text labels as zero-padded strings and toggles a tutorial
 * object.
 */
using UnityEngine;
using UnityEngine.UI;

public class IngameTimeText : MonoBehaviour
{
	[SerializeField]
	private Text		MinutesText;
	[SerializeField]
	private Text		SecondText;
	[SerializeField]
	private Text		MilliSecondText;
	[SerializeField]
	private RectTransform TutorialTrans;


	/// <summary>
	/// "00" pads to two digits, so 5 becomes "05", while 123 stays "123".
	/// </summary>
	public void UpdateView(int _minutes, int _second, int _milliSecond)
	{
		MinutesText.text		= _minutes.ToString("00");

		SecondText.text			= _second.ToString("00");

		MilliSecondText.text	= _milliSecond.ToString("00");
	}

	public void SetTutorial(bool sw){
		TutorialTrans.gameObject.SetActive (sw);
	}
}
