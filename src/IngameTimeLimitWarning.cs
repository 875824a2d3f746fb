/*
 * Shows a countdown warning panel driven by the in-game controller's GameTimer. Start hides the
 * panel and sets IsInitialized only once GameTimer is at least 1, so Update does nothing before
 * that. Below ToTheEndThreshold, Update shows the floored seconds every frame, plays a sound on
 * each whole-second change and slides the panel in once. Above it, each OnceTimeThreshold entry
 * fires once as the timer drops below it, and the newly crossed value drives an IN, WAIT, OUT
 * slide. IngameUIManager's timer is faded out while the panel shows and faded back in before it
 * slides away.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class IngameTimeLimitWarning : MonoBehaviour
{
	[SerializeField]
	private Image		BgImage;
	[SerializeField]
	private GraphicsText		TimeGraphicsText;

	[SerializeField]
	private float		ViewTime;
	[SerializeField]
	private float		FadeSpeed;
	[SerializeField]
	private Vector2		FadeInPos;
	[SerializeField]
	private Vector2		FadeOutPos;
	
	//時間換算かける最大値を下記の値にする(エンドレス用)
	[SerializeField]
	private int			MaxThreshold;

	[SerializeField]
	private int			ToTheEndThreshold;

	[SerializeField]
	private int[]		OnceTimeThreshold;

	//ゴールファンファーレに行くまでの間鳴らし続けるフラグ
	private bool		ToTheEndFlag;

	private RectTransform	MyRectTransform;

	private float		FadeTimer;
	private float		ViewTimer;

	private bool		OnceTimeFade;

	/// <summary>
	/// One flag per OnceTimeThreshold entry, at the same index; set when that threshold fires.
	/// </summary>
	private List<bool>	OnceTimeFlagList = new List<bool>();
	
	private FADE_STATE FadeState;

	//f数字が変化した時に効果音を鳴らす用の変数
	int		PrevCount = -1;

	public bool IsInitialized { get; private set; }

	enum FADE_STATE
	{
		IN,
		WAIT,
		OUT
	}

	void SetUpFlagList()
	{
		OnceTimeFlagList.Clear();

		for (int i = 0; i < OnceTimeThreshold.Length; i++)
		{
			OnceTimeFlagList.Add(false);
		}
	}

	// Use this for initialization
	IEnumerator Start ()
	{
		SetUpFlagList();
		MyRectTransform	= GetComponent<RectTransform>();

		while (IngameSingletonBase<inGameController>.Instance.GameTimer < 1.0f)
		{
			yield return null;
		}

		BgImage.gameObject.SetActive(false);
		TimeGraphicsText.gameObject.SetActive(false);

		IsInitialized = true;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (IsInitialized == false)
		{
			return;
		}

		float nowTimer = IngameSingletonBase<inGameController>.Instance.GameTimer;

		if (nowTimer < 0.0f)
		{
			nowTimer	= 0.0f;
		}

		//残り秒数
		if (nowTimer < ToTheEndThreshold)
		{
			//残り秒数が変化してたら効果音を鳴らす
			if (PrevCount != (int)nowTimer)
			{
				PrevCount = (int)nowTimer;
				// For example, 2.7 seconds gives PrevCount 2 and se284, while 0.4 gives 0 and
				// se283.
				if (PrevCount > 0) SoundManager.PlaySE(SeNo.se284);
				else SoundManager.PlaySE(SeNo.se283);
			}

			TimeGraphicsText.UpdateView(Mathf.Floor(nowTimer).ToString("00"));


			// FadeTimer is shared with the one-time fade; once it reaches FadeSpeed the slide-in
			// is not repeated.
			if (FadeTimer < FadeSpeed)
			{
				if (FadeTimer <= 0.0f)
				{
					IngameSingletonBase<IngameUIManager>.Instance.FadeOutTimer(FadeTimer);

					BgImage.gameObject.SetActive(true);
					TimeGraphicsText.gameObject.SetActive(true);
				}

				//カウントのフェードイン処理
				FadeTimer += Time.deltaTime;
				// With FadeSpeed 0.5 and FadeTimer 0.25 the panel sits halfway between FadeOutPos
				// and FadeInPos.
				MyRectTransform.anchoredPosition = Vector2.Lerp(FadeOutPos, FadeInPos, FadeTimer / FadeSpeed);

				if (FadeTimer >= FadeSpeed)
				{
					IngameSingletonBase<IngameUIManager>.Instance.TimerOff();
				}
			}
		}
		else
		{
			// -1 means no threshold was crossed this frame.
			int readyTimer	= -1;

			for (int i = 0; i < OnceTimeThreshold.Length; i++)
			{
				//最大数を超えている場合はスルーする
				if (OnceTimeThreshold[i] >= MaxThreshold && MaxThreshold > 0)
				{
					continue;
				}

				// If the timer rises above a threshold again, its flag is cleared so it can fire
				// on the next crossing.
				if (nowTimer < OnceTimeThreshold[i] && OnceTimeFlagList[i] == false)
				{
					OnceTimeFlagList[i]	= true;

					// When several thresholds are crossed in one frame, the smallest is shown;
					// e.g. 60 and 30 both crossed shows 30.
					if (readyTimer < 0 || OnceTimeThreshold[i] < readyTimer)
					{
						readyTimer	= OnceTimeThreshold[i];
					}
				}
				else if (nowTimer > OnceTimeThreshold[i] && OnceTimeFlagList[i] == true)
				{
					OnceTimeFlagList[i]	= false;
				}
			}

			// A threshold of 0 never shows here.
			if (readyTimer > 0 )
			{
				TimeGraphicsText.UpdateView(readyTimer.ToString("00"));

				BgImage.gameObject.SetActive(true);

				TimeGraphicsText.gameObject.SetActive(true);
				IngameSingletonBase<IngameUIManager>.Instance.FadeOutTimer(FadeSpeed);

				OnceTimeFade	= true;
				FadeState	= FADE_STATE.IN;
				ViewTimer	= 0.0f;
			}
		}

		if (OnceTimeFade)
		{
			switch(FadeState)
			{
				case FADE_STATE.IN:
					// FadeSpeed below 0.01 snaps to position instead of lerping.
					if (FadeSpeed < 0.01f)
					{
						MyRectTransform.anchoredPosition = FadeInPos;

						FadeState	= FADE_STATE.WAIT;
					}
					else
					{
						if (FadeTimer < FadeSpeed)
						{
							FadeTimer += Time.deltaTime;
							MyRectTransform.anchoredPosition = Vector2.Lerp(FadeOutPos, FadeInPos, FadeTimer / FadeSpeed);
						}
						else
						{
							SoundManager.PlaySE(SeNo.se282);

							FadeTimer = 0.0f;
							FadeState	= FADE_STATE.WAIT;
						}
					}
					break;

				case FADE_STATE.WAIT:
					// The panel stays fully in place for ViewTime seconds.
					if (ViewTimer < ViewTime)
					{
						ViewTimer += Time.deltaTime;
					}
					else
					{
						FadeTimer = 0.0f;

						IngameSingletonBase<IngameUIManager>.Instance.FadeInTimer(FadeSpeed);

						FadeState = FADE_STATE.OUT;
					}
					break;

				case FADE_STATE.OUT:
					if (FadeSpeed < 0.01f)
					{
						MyRectTransform.anchoredPosition = FadeInPos;
						BgImage.gameObject.SetActive(false);
						TimeGraphicsText.gameObject.SetActive(false);

						OnceTimeFade = false;
					}
					else
					{
						if (FadeTimer < FadeSpeed)
						{
							FadeTimer += Time.deltaTime;
							MyRectTransform.anchoredPosition = Vector2.Lerp(FadeInPos, FadeOutPos, FadeTimer / FadeSpeed);
						}
						else
						{
							FadeTimer = 0.0f;
							BgImage.gameObject.SetActive(false);
							TimeGraphicsText.gameObject.SetActive(false);

							OnceTimeFade = false;
						}
					}
					break;
			}
		}
	}
}
