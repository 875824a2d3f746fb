/*
 * Shows a limit-over count as two digit images taken from _numbers by digit value, and hides
 * itself for counts of zero or less. The tens image hides when its digit is zero, while the ones
 * image always shows: 7 shows 7, 12 shows 1 and 2, and 10 shows 1 and 0.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DollLimitOverCount : MonoBehaviour
{
	[Header("10の位")]
	[SerializeField]
	private Image _tenDigit;

	[Header("1の位")]
	[SerializeField]
	private Image _oneDigit;

	[SerializeField]
	[Header("ドールの限界突破数画像")]
	private List<Sprite> _numbers = new List<Sprite>();

	public void SetDigitSprite(int count)
	{
		if (count <= 0)
		{
			base.gameObject.SetActive(false);
			return;
		}
		base.gameObject.SetActive(true);
		_setDigitSprite(_tenDigit, count / 10);
		_setDigitSprite(_oneDigit, count % 10, true);
	}

	private void _setDigitSprite(Image digitObj, int digit, bool isZeroDigit = false)
	{
		bool flag = digit > 0 || isZeroDigit;
		digitObj.gameObject.SetActive(flag);
		if (flag)
		{
			digitObj.sprite = _numbers[digit];
		}
	}
}
