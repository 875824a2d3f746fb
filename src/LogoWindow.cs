/*
 * Shows a logo for one second, fades its CanvasGroup out, then fires NextEvent and hides itself; a
 * left click skips straight to the end.
 */
using UnityEngine;

public class LogoWindow : AutoSequenceWindow
{
	// ロゴ画像...
	[SerializeField]
	private CanvasGroup Group;

	// 内部カウンタ
	private float Timer;

	private enum STATE{
		Start,
		Wait,
		Close,
		End,
	};

	protected override System.Collections.IEnumerator Sequence()
	{
		//当座の処理
		STATE state = STATE.Start;

		while( state != STATE.End )
		{
			// Checked before the switch, so a click in any state leaves the loop on this frame
			// without further fading.
			if ( Input.GetMouseButtonDown( 0 ) )
			{
				state = STATE.End;
			}

			switch( state )
			{
				case STATE.Start:
					//1秒間表示
					Timer = 1.0f;
					state = STATE.Wait;
					break;

				case STATE.Wait:
					if( Timer > 0.0f )
					{
						Timer -= Time.deltaTime;   //カウント時間を減らしていく
					}
					else
					{
						state = STATE.Close; // 終わり
					}
					break;

				case STATE.Close:
					// Alpha drops by deltaTime each frame, so from 1 the fade takes about one
					// second.
					if( Group.alpha > 0.01f )
					{
						Group.alpha -= Time.deltaTime;
					}
					else
					{
						state = STATE.End;
					}
					break;
			}

			yield return null;
		}

		Group.alpha = 0;
		NextEvent.Invoke();

		gameObject.SetActive(false);

		yield break;
	}

	protected override void Start()
	{
		base.Start();
	}
}
