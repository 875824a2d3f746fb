using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// HPゲージ: fills an image by the HP rate; IngameHpGaugeBlink and IngameHpGaugeColor read HpRate.
/// </summary>
public class IngamePlayerHpGauge : MonoBehaviour
{
	[SerializeField]
	private Image _gaugeImage;

	/// <summary>残りHPの割合(0〜1)</summary>
	public float HpRate { get; private set; }

	void Awake()
	{
		HpRate = 1.0f;
	}

	public void SetHp(int current, int max)
	{
		HpRate = max > 0 ? Mathf.Clamp01((float)current / max) : 0.0f;
		if (_gaugeImage != null)
		{
			_gaugeImage.fillAmount = HpRate;
		}
	}
}
