/*
 * Tracks pause requests as bit flags, one bit per reason, in two groups: menu pauses and game
 * pauses. The setters only change the next-frame flags. LateUpdate copies those into the current
 * flags, pauses or resumes actors when the combined state changes, and sets one-frame triggers for
 * each group's transitions.
 */
using UnityEngine;
using UnityEngine.Events;


/// <summary>
/// ポーズマネージャ
/// </summary>
public class PauseManager : IngameSingletonBase<PauseManager>
{
	public enum PauseReason
	{
		Menu,
	}
	private uint pauseFlag = 0x00u;         //! ポーズフラグ（現在のポーズ状態を保持）
	private uint nextPauseFlag = 0x00u;     //! ポーズフラグ（次フレームから有効になる状態を保持）

	private bool pauseTrig = false;
	private bool unpauseTrig = false;

	// ポーズ中状態の取得
	public static bool IsPause		{ get { return IngameSingletonBase<PauseManager>.Instance.pauseFlag != 0x00u;	} }

	// ポーズ状態のセット（次フレームから有効になる状態を保持）
	public static void SetPause(PauseReason reason, bool sw)
	{
		// The & 0x1F keeps the shift within 0–31, so Menu (0) maps to bit 0x1. Requests are
		// merged, so the group stays paused while any reason's bit is set.
		if (sw)		{ IngameSingletonBase<PauseManager>.Instance.nextPauseFlag |=	(1u << ((int)reason & 0x1F));	}
		else		{ IngameSingletonBase<PauseManager>.Instance.nextPauseFlag &=	~(1u << ((int)reason & 0x1F));	}
	}

	// ポーズ状態の取得（現在のポーズ状態を取得）
	public static bool GetPause(PauseReason reason)
	{
		// Reads the flags committed in the last LateUpdate, so a SetPause call does not show up
		// here until then.
		return (IngameSingletonBase<PauseManager>.Instance.pauseFlag & (1 << (int)reason)) != 0;
	}

	public static bool PauseTrig		{ get { return IngameSingletonBase<PauseManager>.Instance.pauseTrig;	} }
	public static bool UnpauseTrig		{ get { return IngameSingletonBase<PauseManager>.Instance.unpauseTrig;	} }


	//----------------------------------------------------------

	public enum GamePauseReason
	{
		PsychicDirection = 0,
		PsychicInput = 1,
		Tutorial = 2,
	}
	private uint gamePauseFlag = 0x00u;         //! ゲームポーズフラグ（現在のポーズ状態を保持）
	private uint nextGamePauseFlag = 0x00u;     //! ゲームポーズフラグ（次フレームから有効になる状態を保持）

	private bool gamePauseTrig = false;
	private bool gameUnpauseTrig = false;

	// ゲームポーズ中状態の取得
	public static bool IsGamePause { get { return IngameSingletonBase<PauseManager>.Instance.gamePauseFlag != 0x00u; } }

	// ゲームポーズ状態のセット（次フレームから有効になる状態を保持）
	public static void SetGamePause(GamePauseReason reason, bool sw)
	{
		// Tutorial (2) sets bit 0x4; clearing one reason leaves the other bits set.
		if (sw) { IngameSingletonBase<PauseManager>.Instance.nextGamePauseFlag |= (1u << ((int)reason & 0x1F)); }
		else { IngameSingletonBase<PauseManager>.Instance.nextGamePauseFlag &= ~(1u << ((int)reason & 0x1F)); }
	}

	// ゲームポーズ状態の取得（現在のゲームーポーズ状態を取得）
	public static bool GetGamePause(GamePauseReason reason)
	{
		return (IngameSingletonBase<PauseManager>.Instance.gamePauseFlag & (1 << (int)reason)) != 0;
	}

	public static bool GamePauseTrig { get { return IngameSingletonBase<PauseManager>.Instance.gamePauseTrig; } }
	public static bool GameUnpauseTrig { get { return IngameSingletonBase<PauseManager>.Instance.gameUnpauseTrig; } }

	private void LateUpdate()
	{
		// ポーズ状態の判定
		bool bPrevGamePause = IsGamePause;                          // [前回のゲームポーズ状態]を保存
		bool bPrevPause = IsPause;
		bool bPrevAllPause = bPrevPause || bPrevGamePause;
		pauseFlag = nextPauseFlag;                                  // ポーズ状態を更新
		gamePauseFlag = nextGamePauseFlag;                          // ゲームポーズ状態を更新
		// Actors are paused while either group has any reason set, and resumed only when both
		// groups are clear.
		bool bNextAllPause = (IsPause || IsGamePause); // [現在のゲームポーズ状態]を決定

		// ポーズ状態を変更する
		if (bPrevAllPause != bNextAllPause)
		{
			if (bNextAllPause)
			{
				IngameSingletonBase<ActorManager>.Instance.SetPause(true);
			}
			else
			{
				IngameSingletonBase<ActorManager>.Instance.SetPause(false);
			}
		}

		// ポーズ・アンポーズトリガの対処部
		if (bPrevPause != IsPause)
		{
			// Triggers are true only on the LateUpdate where the state flips: pauseTrig when
			// pausing begins and unpauseTrig when it ends. They are cleared on every other frame.
			pauseTrig = IsPause;
			unpauseTrig = bPrevPause;
		}
		else
		{
			pauseTrig = false;
			unpauseTrig = false;
		}

		if (bPrevGamePause != IsGamePause)
		{
			// The game group uses the same edge detection, independent of the menu group.
			gamePauseTrig = IsGamePause;
			gameUnpauseTrig = bPrevGamePause;
		}
		else
		{
			gamePauseTrig = false;
			gameUnpauseTrig = false;
		}
	}

}
