/*
 * Blinks the HP gauge image while the gauge's HP rate is at or below HpRateThreshold, and restores
 * full alpha once the rate rises above it.
 */
using UnityEngine;
using UnityEngine.UI;

public class IngameHpGaugeBlink : MonoBehaviour
{
	[SerializeField]
	private float HpRateThreshold;           // HP残りゲージがこの割合以下になると、点滅を開始する。

	[SerializeField]
	private float BlinkSpeed = 2.0f;         // 点滅速度

	[SerializeField]
	private IngamePlayerHpGauge HpGauge;

	[SerializeField]
	private Image HpGaugeImage;
	
	
	private bool IsBlinking;                // 点滅中フラグ
	
	private float Timer;                    // 点滅状態制御用のタイマー
	
	// Use this for initialization
	void Start () {
		IsBlinking = false;
	}
	
	// Update is called once per frame
	void Update () {
		if (IsBlinking)
		{
			// 点滅中は、HpGaugeImageのアルファ値を徐々に変化させる
			HpGaugeImage.color = new Color(HpGaugeImage.color.r,
			                           HpGaugeImage.color.g,
			                           HpGaugeImage.color.b,
			                           Mathf.Abs(Mathf.Cos(Timer)));
			
			// アルファ値の変換に使用したタイマーをさらに時間経過させる
			Timer += (Time.deltaTime * BlinkSpeed);
			// Alpha is |cos(Timer)|, which repeats every PI, so wrapping Timer keeps it small
			// without a visible jump. With BlinkSpeed 2, one fade out and back in takes about 1.57
			// seconds.
			if (Timer > Mathf.PI) { Timer -= Mathf.PI; }
			
			if (HpGauge.HpRate > HpRateThreshold)
			{
				// HP値が回復したら、点滅状態を正常状態に戻す
				HpGaugeImage.color = new Color(HpGaugeImage.color.r,
				                           HpGaugeImage.color.g,
				                           HpGaugeImage.color.b,
				                           1.0f);
				IsBlinking = false;
			}
		}
		else
		{
			// 点滅状態を開始させる条件は、HPゲージ残量が閾値以下
			if (HpGauge.HpRate <= HpRateThreshold)
			{
				// Restarting at 0 starts each blink at full alpha.
				Timer = 0.0f;
				IsBlinking = true;
			}
		}
	}
}
