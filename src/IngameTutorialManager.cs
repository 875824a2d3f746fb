/*
 * Runs scripted in-battle tutorials: the tutorial number selects an event list, and callers report
 * gameplay triggers through TutorialStartCheck. When the next event's trigger matches, the game is
 * paused, either at once or after a delay. Per-team action bitmasks are then rebuilt from that
 * event, and Update steps through its messages as a small state machine. A message advances on a
 * tap in Update, or through OnClick when the tutorial UI reports a tap on the highlighted icon.
 * After the last message the pause, touch guard and highlights are released, and other systems
 * query the bitmasks through IsForbid and CheckActionFlag.
 */
using UnityEngine;
using uTools;

/// <summary>
/// チュートリアル管理用クラス
/// </summary>
public class IngameTutorialManager : IngameSingletonBase<IngameTutorialManager>
{
	/// <summary>
	/// チュートリアル状態
	/// </summary>
	private enum State
	{
		None,			// 初期化
		MessageStart,	// メッセージ開始
		Message,		// メッセージ展開中
		Wait,			// ユーザー操作待ち
	}

	private int tutorialNo = -1;							// チュートリアル番号
	private bool isTutorialBattle = false;					// チュートリアルバトル中か
	private bool isTutorialPause = false;					// ポーズ要求出したか
	private bool tutorialReserve = false;					// ポーズ要求遅延処理用フラグ
	private float tutorialReserveTimer;						// ポーズ要求遅延処理用タイマー
	/// <summary>
	/// Index of the next event in eventData to be triggered; StartTutorial increments it.
	/// </summary>
	private int progress;									// チュートリアル進行度
	private int eventProgress;								// チュートリアルイベント進行度
	private int lastAttackIndex = -1;						// チュートリアル呼び出しの原因となった攻撃者のインデックス

	private State currentState;								// 現在のチュートリアル状態
	private SO_TutorialEventData eventData;					// チュートリアルイベントデータへの参照
	private SO_TutorialEventData.TutorialMessageData[] currentMessageData;	// 現在進行中のイベントデータへの参照
	/// <summary>
	/// One bitmask per team, indexed by IngameDefs.Team; each TutorialActionFlag value selects one
	/// bit.
	/// </summary>
	private uint[] actionFlag;								// 行動制限フラグ
	private float[] actionForbidTimer;						// 行動禁止タイマー

	/// <summary>
	/// 行動を許可するか、禁止するかのチェック
	/// </summary>
	/// <param name="team">味方か、敵か</param>
	/// <param name="forbid">チェックする行動</param>
	/// <returns>すべての行動の禁止フラグか、forbidの行動禁止フラグが立っているときにtrueを返す</returns>
	private bool IsForbidInternal(int team, IngameDefs.TutorialActionFlag forbid)
	{
		if (isTutorialBattle == false)
		{
			return false;
		}

		// Bit 0 is tested together with the requested bit, so a mask of 1 makes every query true,
		// while a mask of 1 << forbid blocks only that action.
		if (((actionFlag[team] & (1 << (int)forbid | 1)) != 0))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// 行動を許可するか、禁止するかのチェック
	/// </summary>
	/// <param name="team">味方か、敵か</param>
	/// <param name="forbid">チェックする行動</param>
	/// <returns>すべての行動の禁止フラグか、forbidの行動禁止フラグが立っているときにtrueを返す</returns>
	public static bool IsForbid(int team, IngameDefs.TutorialActionFlag forbid)
	{
		return Instance.IsForbidInternal(team, forbid);
	}

	/// <summary>
	/// 行動フラグのチェック
	/// </summary>
	/// <param name="team">味方か、敵か</param>
	/// <param name="flag">行動制限フラグ</param>
	private bool CheckActionFlagInternal(int team, IngameDefs.TutorialActionFlag flag)
	{
		if (isTutorialBattle == false)
		{
			return false;
		}

		// Unlike IsForbidInternal, only the exact bit is tested, without bit 0.
		return ((actionFlag[team] & (1 << (int)flag)) != 0);
	}

	public static bool CheckActionFlag(int team, IngameDefs.TutorialActionFlag flag)
	{
		return Instance.CheckActionFlagInternal(team, flag);
	}

	private void SetActionFlag(int team, IngameDefs.TutorialActionFlag flag, bool sw)
	{
		if (sw)
		{
			// The value is masked to 0–31, so it always maps to a bit of the 32-bit mask.
			actionFlag[team] |= 1u << ((int)flag & 31);
		}
		else
		{
			actionFlag[team] &= ~(1u << ((int)flag & 31));
		}
	}

	/// <summary>
	/// チュートリアル初期化処理（Private）
	/// </summary>
	/// <param name="no">チュートリアル番号</param>
	private void InitializeInternal(int no)
	{
		// A negative number, the default of Initialize, turns the checks off; they then return
		// false or do nothing.
		if (no < 0)
		{
			isTutorialBattle = false;
			return;
		}

		isTutorialBattle = true;
		tutorialNo = no;
		progress = 0;
		eventProgress = 0;
		// Both teams start with ForbidAll set, so actions stay blocked until the first
		// StartTutorial rewrites the masks.
		actionFlag = new uint[(int)IngameDefs.Team.Length];
		actionForbidTimer = new float[(int)IngameDefs.Team.Length];
		SetActionFlag((int)IngameDefs.Team.Player , IngameDefs.TutorialActionFlag.ForbidAll , true);
		SetActionFlag((int)IngameDefs.Team.CPU    , IngameDefs.TutorialActionFlag.ForbidAll , true);

		switch (tutorialNo)
		{
		case 0:
			eventData = IngameResourceManager.TutorialResource.Battle1Event;
			break;
		case 1:
			eventData = IngameResourceManager.TutorialResource.Battle2Event;
			break;
		case 2:
			eventData = IngameResourceManager.TutorialResource.Battle3Event;
			break;
		case 3:
			// Tutorial 3 allocates the arrays but leaves checks disabled, so no events run for it.
			isTutorialBattle = false;
			break;
		}
	}

	public static void Initialize(int no = -1)
	{
		Instance.InitializeInternal(no);
	}

	private void TutorialStartCheckInternal(IngameDefs.TutorialStartTrig trig , float delay , int attackIndex)
	{
		if (isTutorialBattle == false)
		{
			return;
		}

		//	ポーズ予約中は何もしない
		if (tutorialReserve == true)
		{
			return;
		}

		// progress indexes the next event, so once the last event has started there is nothing
		// left to check.
		if (progress >= eventData.EventData.Length)
		{
			return;
		}
		SO_TutorialEventData.TutorialTriggerSetting trigData = eventData.EventData[progress].TrigData;

		if (trigData.Trig == trig)
		{
			// A TimeCheck trigger also waits until the game timer reaches TrigTime; other trigger
			// kinds fire on a match alone.
			if (trig != IngameDefs.TutorialStartTrig.TimeCheck || inGameController.Instance.GameTimerFromStart >= trigData.TrigTime)
			{
				// Kept for SetUI, which uses it to place the cool-time highlight.
				lastAttackIndex  = attackIndex;

				if (delay <= 0)
				{
					StartTutorial();
				}
				else
				{
					tutorialReserve      = true;
					// Counted down in Update only while the game is unpaused.
					tutorialReserveTimer = delay;
				}

			}
		}
	}

	private void StartTutorial( )
	{
		IngameUIManager.Instance.TutorialUI.SetTouchGuard(true);

		//	ポーズします
		PauseManager.SetGamePause(PauseManager.GamePauseReason.Tutorial, true);
		isTutorialPause = true;

		// Clearing both masks drops the initial ForbidAll, so only this event's lists decide what
		// stays blocked.
		actionFlag[(int)IngameDefs.Team.Player] = 0;
		actionFlag[(int)IngameDefs.Team.CPU   ] = 0;

		SO_TutorialEventData.TutorialTriggerSetting trigData = eventData.EventData[progress].TrigData;

		//	プレイヤーの行動制限
		if (trigData.PlayerForbidAction != null)
		{
			for (int i = 0; i < trigData.PlayerForbidAction.Length; ++i)
			{
				SetActionFlag((int)IngameDefs.Team.Player , trigData.PlayerForbidAction[i] , true);
			}
		}

		//	敵の行動制限
		if (trigData.EnemyForbidAction != null)
		{
			for (int i = 0; i < trigData.EnemyForbidAction.Length; ++i)
			{
				SetActionFlag((int)IngameDefs.Team.CPU    , trigData.EnemyForbidAction[i] , true);
			}
		}

		//	サイキック最大
		if (CheckActionFlag((int)IngameDefs.Team.Player  , IngameDefs.TutorialActionFlag.PsychicPowerMax) == true)
		{
			// Checked after the masks are rebuilt, so the event's own player list decides whether
			// psychic power is filled to maximum.
			ActorManager.Instance.GetActivePlayer((int)IngameDefs.Team.Player).Status.CurrentPsychicPower
			= ActorManager.Instance.GetActivePlayer((int)IngameDefs.Team.Player).Status.MaxPsychicPower;
		}

		//	敵攻撃停止タイマー
		if (CheckActionFlag((int)IngameDefs.Team.CPU, IngameDefs.TutorialActionFlag.ForbidAttackTimer_08) == true)
		{
			// Enemy attacks stay blocked for 0.8 seconds of unpaused time; Update clears the bit
			// when the timer runs out.
			actionForbidTimer[(int)IngameDefs.Team.CPU] = 0.8f;
		}

		IngamePlayerTeamIconController icons = IngameUIManager.Instance.GetPlayerTeamIconController();
		for (int i = 0; i < ActorManager.Instance.GetTeam((int)IngameDefs.Team.Player).MemberCount; ++i)
		{
			IngameIconController icon = icons.GetIconController(i);
			icon.ClearInput();
		}

		//	初回メッセージ取得
		currentMessageData = eventData.EventData[progress].MessageData;
		eventProgress      = 0;
		currentState       = State.MessageStart;
		// Incremented last, after this event's data has been read with the old index.
		progress ++;
	}

	/// <summary>
	/// チュートリアルを始められる条件を見る
	/// 外部からはこれを呼ぶ
	/// </summary>
	public static bool TutorialStartCheck(IngameDefs.TutorialStartTrig trig, float delay = 0.0f, int attackIndex = 0)
	{
		// The check runs first, so a start or reservation made by this very call is already
		// reflected in the returned value.
		Instance.TutorialStartCheckInternal(trig, delay , attackIndex);
		return Instance.isTutorialPause || Instance.tutorialReserve;	// チュートリアル中(予約含む)か
	}

	private void Update()
	{
		// This block runs before the pause check below, so the message state machine keeps working
		// during the tutorial pause.
		if (isTutorialPause == true)
		{
			switch (currentState)
			{
				case State.None:
					break;
				case State.MessageStart:
					// The tap icon is shown only for messages that advance by tapping.
					IngameUIManager.Instance.TutorialUI.SetMessage(
						currentMessageData[eventProgress].Message ,
						currentMessageData[eventProgress].Trig == IngameDefs.TutorialProgressTrig.Tap);
					IngameUIManager.Instance.TutorialUI.SetUI(currentMessageData[eventProgress].DispUI , lastAttackIndex);
					currentState = State.Message;
					break;
				case State.Message:
					// A click during typing reveals the whole message. GetMouseButtonDown is true
					// only in the frame of the press, and the Wait case runs in a later frame, so
					// the same click cannot also advance the step.
					if ( IngameUIManager.Instance.TutorialUI.IsMessageEnd() == true)
					{
						currentState = State.Wait;
					}
					else if (Input.GetMouseButtonDown(0) == true)
					{
						IngameUIManager.Instance.TutorialUI.ShowMessageAll();
						currentState = State.Wait;
					}

					if (currentState == State.Wait)
					{
						switch (currentMessageData[eventProgress].Trig)
						{
						case IngameDefs.TutorialProgressTrig.UsePsychic:
							// Psychic and member-change steps place a touch plane over the player
							// or the CPU-indexed icon; they then advance only through OnClick.
							IngameUIManager.Instance.TutorialUI.SetTouchPlane(true, (int)IngameDefs.MemberNoTbl.Player);
							break;
						case IngameDefs.TutorialProgressTrig.ChangeMember:
							IngameUIManager.Instance.TutorialUI.SetTouchPlane(true, (int)IngameDefs.MemberNoTbl.CPU);
							break;
						default:
							break;
						}
					}
					break;
				case State.Wait:
					// Only Tap steps advance here; ChangeMember and UsePsychic wait for OnClick.
					switch (currentMessageData[eventProgress].Trig)
					{
						case IngameDefs.TutorialProgressTrig.Tap:
							if ( Input.GetMouseButtonDown(0) )
							{
								eventProgress++;
								// After the last message the tutorial pause, highlights and touch
								// guard are released and the state returns to None.
								if (eventProgress >= currentMessageData.Length)
								{
									IngameUIManager.Instance.TutorialUI.ClearMessage();
									IngameUIManager.Instance.TutorialUI.ClearUI();
									PauseManager.SetGamePause(PauseManager.GamePauseReason.Tutorial, false);
									IngameUIManager.Instance.TutorialUI.SetTouchGuard(false);
									currentState = State.None;
								}
								else
								{
									currentState = State.MessageStart;
								}
							}
							break;
						case IngameDefs.TutorialProgressTrig.ChangeMember:
							break;
						case IngameDefs.TutorialProgressTrig.UsePsychic:
							break;
						default:
							break;
					}
					break;
			}
		}

		// The timers below count Time.deltaTime only while unpaused, so delays are measured in
		// game time.
		if ( PauseManager.IsGamePause == true || PauseManager.IsPause == true )
		{
			return;
		}

		//	敵攻撃停止タイマー制御
		if (CheckActionFlag((int)IngameDefs.Team.CPU, IngameDefs.TutorialActionFlag.ForbidAttackTimer_08) == true)
		{
			actionForbidTimer[(int)IngameDefs.Team.CPU] -= Time.deltaTime;
			if (actionForbidTimer[(int)IngameDefs.Team.CPU] <= 0)
			{
				SetActionFlag((int)IngameDefs.Team.CPU, IngameDefs.TutorialActionFlag.ForbidAttackTimer_08, false);
			}
		}

		if (tutorialReserve == true)
		{
			tutorialReserveTimer -= Time.deltaTime;
			if (tutorialReserveTimer <= 0)
			{
				// StartTutorial pauses the game, so from the next frame both timers stop.
				StartTutorial();
				tutorialReserve = false;
			}
		}
	}
	/// <summary>
	/// Called by IngameTutorialUI when a short tap lands on the touch plane. It acts only on
	/// ChangeMember and UsePsychic steps: it issues that action on the player's behalf, then
	/// advances exactly as a Tap step does in Update.
	/// </summary>
	public void OnClick()
	{
		if (currentState == State.Wait)
		{
			switch (currentMessageData[eventProgress].Trig)
			{
				case IngameDefs.TutorialProgressTrig.Tap:
					// Tap steps are advanced by Update instead.
					break;
				case IngameDefs.TutorialProgressTrig.ChangeMember:
				case IngameDefs.TutorialProgressTrig.UsePsychic:
					IngameUIManager.Instance.TutorialUI.SetTouchPlane(false, (int)IngameDefs.MemberNoTbl.Player);

					if (currentMessageData[eventProgress].Trig == IngameDefs.TutorialProgressTrig.UsePsychic)
					{
						inGameController.Instance.UsePsychicReq(0, 0);
					}
					else if (currentMessageData[eventProgress].Trig == IngameDefs.TutorialProgressTrig.ChangeMember)
					{
						inGameController.Instance.ChangePlayerReq(0, 1);
					}

					eventProgress++;
					if (eventProgress >= currentMessageData.Length)
					{
						IngameUIManager.Instance.TutorialUI.ClearMessage();
						IngameUIManager.Instance.TutorialUI.ClearUI();
						PauseManager.SetGamePause(PauseManager.GamePauseReason.Tutorial, false);
						IngameUIManager.Instance.TutorialUI.SetTouchGuard(false);
						currentState = State.None;
					}
					else
					{
						currentState = State.MessageStart;
					}
					break;
				default:
					break;
			}
		}
	}
}
