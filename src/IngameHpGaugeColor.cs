/*
 * Each frame recolors the HP gauge image by evaluating separate red, green and blue curves at the
 * gauge's HP rate, leaving the image's current alpha unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class IngameHpGaugeColor : MonoBehaviour
{
	[SerializeField]
	private AnimationCurve Red;

	[SerializeField]
	private AnimationCurve Green;

	[SerializeField]
	private AnimationCurve Blue;

	[SerializeField]
	private IngamePlayerHpGauge HpGauge;

	[SerializeField]
	private Image HpGaugeImage;

	// Update is called once per frame
	void Update () {
		float r = Red.Evaluate(HpGauge.HpRate);
		float g = Green.Evaluate(HpGauge.HpRate);
		float b = Blue.Evaluate(HpGauge.HpRate);

		HpGaugeImage.color = new Color(r, g, b, HpGaugeImage.color.a);
	}
}
