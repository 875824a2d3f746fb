/*
 * Runs a notice as a coroutine state machine stepped once per frame. It fades the CanvasGroup in,
 * holds for three seconds, fades out, then invokes NextEvent and deactivates itself. A left mouse
 * click on any frame ends the sequence at once. Start zeroes the alpha before the base Start runs.
 */
using System.Collections;
using UnityEngine;

public class NoticeWindow : AutoSequenceWindow
{
	[SerializeField]
	private CanvasGroup Group;

	private float Timer;

	enum STATE
	{
		Start = 0,
		Open,
		Wait,
		Close,
		End,
	}

	protected override IEnumerator Sequence()
	{
		var State = STATE.Start;

		while( State != STATE.End )
		{
			// Checked before the switch, so a click skips any fade or wait left but still reaches
			// NextEvent.
			if ( Input.GetMouseButtonDown( 0 ) == true )
			{
				State = STATE.End;
			}

			switch( State )
			{
				case STATE.Start:

					State = STATE.Open;
					break;

				case STATE.Open:

					if ( Group.alpha < 0.99f )
					{
						Group.alpha += Time.deltaTime;
					}
					else
					{
						Group.alpha = 1.0f;
						Timer = 3.0f;

						State = STATE.Wait;
					}

					break;

				case STATE.Wait:

					if ( Timer > 0.0f )
					{
						Timer -= Time.deltaTime;
					}
					else
					{
						State = STATE.Close;
					}

					break;

				case STATE.Close:

					if ( Group.alpha > 0.01f )
					{
						Group.alpha -= Time.deltaTime;
					}
					else
					{
						Group.alpha = 0.0f;
						Timer = 1.0f;

						State = STATE.End;
					}

					break;
			}

			yield return null;
		}

		Group.alpha = 0.0f;

		NextEvent.Invoke();

		this.gameObject.SetActive( false );
	}

	protected override void Start()
	{
		Group.alpha = 0.0f;

		base.Start();
	}
}
