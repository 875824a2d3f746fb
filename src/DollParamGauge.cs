/*
 * Draws one labelled stat bar and, when a comparison value is given, a plus or minus layer with an
 * up or down icon and the size of the change. SetGauge resets those layers, fills the main bar
 * against a fixed scale and then picks the higher, lower or equal case. SetGaugeTitle does the
 * same text and icon work without touching any bar.
 */
using UnityEngine;
using UnityEngine.UI;

public class DollParamGauge : MonoBehaviour 
{
	[Header("ゲージのタイトル")]
	public Text DollTitle;

	[Header("ゲージの値")]
	public Text DollValue;

	[Header("ドールのゲージ")]
	public Image DollGauge;

	[Header("プラスのゲージ")]
	public Image PlusValue;

	[Header("マイナスのゲージ")]
	public Image MinusValue;

	[Header("マイナスのゲージの背景")]
	public Image GaugeMinusBG;

	[Header("上昇下降のアイコン")]
	public Image UpDownIcon;

	[Header("上昇下降の値")]
	public Text UpDownValue;

	[Header("上昇下降のスプライト")]
	public Sprite[] UpDowns;

	/// <summary>
	/// Every gauge is scaled against this value instead of the max argument.
	/// </summary>
	private float debug_max = 5000f;

	/// <summary>
	/// ドールの現在の値
	/// </summary>
	[HideInInspector]
	public int DollNowValue;

	/// <summary>
	/// ドールの最大値
	/// </summary>
	[HideInInspector]
	public int DollMaxValue;

	/// <summary>
	/// ドールの値の差分
	/// </summary>
	[HideInInspector]
	public int DollDiffValue;

	/// <summary>
	/// Expects a nine-character "#RRGGBBAA" string; for example "#ffaa00ff" gives r 255, g 170, b
	/// 0, a 255.
	/// </summary>
	protected Color HexToColor(string hex)
	{
		byte r = byte.Parse(hex.Substring(1,2), System.Globalization.NumberStyles.HexNumber);
		byte g = byte.Parse(hex.Substring(3,2), System.Globalization.NumberStyles.HexNumber);
		byte b = byte.Parse(hex.Substring(5,2), System.Globalization.NumberStyles.HexNumber);
		byte a = byte.Parse(hex.Substring(7,2), System.Globalization.NumberStyles.HexNumber);
		return new Color32(r,g,b,a);
	}

	/// <summary>
	/// ゲージのタイトルの設定
	/// </summary>
	public void SetGaugeTitle(string title, float now, float diff = -1)
	{
		float upDownValue = 0;

		DollTitle.text = title;
		DollValue.text = "" + now;

		// A diff of -1 means no comparison; the icon is then left as it was.
		if (diff != -1) {
			if (now < diff) {
							upDownValue = diff - now;
							UpDownIcon.sprite = UpDowns [0];
							UpDownValue.color = HexToColor("#ffaa00ff");
							UpDownIcon.gameObject.SetActive (true);
							UpDownValue.text = "" + upDownValue;
			} else if (now > diff) {
							upDownValue = now - diff;
							UpDownIcon.sprite = UpDowns [1];
							UpDownValue.color = HexToColor("#00b8f0ff");
							UpDownIcon.gameObject.SetActive (true);
							UpDownValue.text = "" + upDownValue;
			} else {
					UpDownIcon.gameObject.SetActive (false);
			}

		}
	}

	public void SetGauge(string title, float now, float max, float diff = -1)
	{
		// Because max is replaced by 5000, a now of 1250 fills the bar to 0.25 whatever max the
		// caller passed.
		max = debug_max;

		// All comparison layers are hidden first, so a call without diff clears leftovers from an
		// earlier call.
		PlusValue.gameObject.SetActive (false);
		MinusValue.gameObject.SetActive (false);
		UpDownIcon.gameObject.SetActive (false);

		float upDownValue = 0;

		DollTitle.text = title;
		DollValue.text = "" + now;

		if (max > 0)
		{
			DollGauge.fillAmount = now / max;
		}

		// For example, with now 1000 and diff 1500, the bar fills to 0.2, the plus layer to 0.3,
		// the text shows 1500, and the up value is 500.
		if (diff != -1) {
			if (now < diff) {

				upDownValue = diff - now;
				// diffの方が多い時

				PlusValue.fillAmount = diff / max;
				PlusValue.gameObject.SetActive (true);

				UpDownIcon.sprite = UpDowns [0];
				UpDownValue.color = HexToColor("#ffaa00ff");
				UpDownIcon.gameObject.SetActive (true);
				UpDownValue.text = "" + upDownValue;

				DollValue.text = "" + diff;

			} else if (now > diff) {

				// For example, with now 1500 and diff 1000, the bar fills to 0.3, the minus layer
				// to 0.8 and its background to 0.7, with a change of 500.
				upDownValue = now - diff;
				// nowの方が多い時
				
				MinusValue.fillAmount = (1 - (diff / max));
				GaugeMinusBG.fillAmount = 1-DollGauge.fillAmount;
				MinusValue.gameObject.SetActive (true);

				UpDownIcon.sprite = UpDowns [1];
				UpDownValue.color = HexToColor("#00b8f0ff");
				UpDownIcon.gameObject.SetActive (true);
				UpDownValue.text = "" + upDownValue;

				// In both cases the value text shows diff rather than now.
				DollValue.text = "" + diff;

			} else {
				PlusValue.gameObject.SetActive (false);
				MinusValue.gameObject.SetActive (false);
				UpDownIcon.gameObject.SetActive (false);
			}
			
		}

	}
}
