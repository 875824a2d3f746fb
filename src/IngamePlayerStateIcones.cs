/*
 * Turns the racer's current ailments into a row of status icons, one icon for each group of
 * ailments. The icons are refreshed when an actor is set and then on every frame. Most groups are
 * a range of ailment values, and an icon shows if any value in its range is active. Invincible and
 * Regenerate are single values. The IconKind order is the index into _icons.
 */
using UnityEngine;

/// <summary>
/// 状態アイコン: one icon per group of ailments, shown while any ailment of that group is on the
/// racer.
/// </summary>
public class IngamePlayerStateIcones : MonoBehaviour
{
	/// <summary>アイコンの種類 (the order of _icons)</summary>
	private enum IconKind
	{
		Reinforce,		// 強化
		Weaken,			// 弱体
		Forbid,			// 封印
		Invincible,		// 無敵
		Resist,			// 耐性
		ReduceCoolTime,	// CTダウン
		Regenerate,		// HP回復
	}

	[SerializeField]
	private GameObject[] _icons;

	private ActorPlayer actorPlayer;

	public void SetActorPlayer(ActorPlayer _actorPlayer)
	{
		actorPlayer = _actorPlayer;
		UpdateIcons();
	}

	void Update()
	{
		UpdateIcons();
	}

	private void UpdateIcons()
	{
		if (actorPlayer == null)
		{
			return;
		}

		StatusAilments ailments = actorPlayer.Status.Ailments;
		SetIcon(IconKind.Reinforce, CheckRange(ailments, IngameDefs.StatusAilments.ReinforceStart, IngameDefs.StatusAilments.ReinforceEnd));
		SetIcon(IconKind.Weaken, CheckRange(ailments, IngameDefs.StatusAilments.WeakenStart, IngameDefs.StatusAilments.WeakenEnd));
		SetIcon(IconKind.Forbid, CheckRange(ailments, IngameDefs.StatusAilments.ForbidStart, IngameDefs.StatusAilments.ForbidEnd));
		SetIcon(IconKind.Invincible, ailments.CheckStatusAilments(IngameDefs.StatusAilments.Invincible));
		SetIcon(IconKind.Resist, CheckRange(ailments, IngameDefs.StatusAilments.ResistStart, IngameDefs.StatusAilments.ResistEnd));
		SetIcon(IconKind.ReduceCoolTime, CheckRange(ailments, IngameDefs.StatusAilments.ReduceCoolTimeStart, IngameDefs.StatusAilments.ReduceCoolTimeEnd));
		SetIcon(IconKind.Regenerate, ailments.CheckStatusAilments(IngameDefs.StatusAilments.Regenerate));
	}

	private static bool CheckRange(StatusAilments ailments, IngameDefs.StatusAilments start, IngameDefs.StatusAilments end)
	{
		// The range includes start but not end; any single active value in it is enough for the
		// icon to show.
		for (int i = (int)start; i < (int)end; ++i)
		{
			if (ailments.CheckStatusAilments((IngameDefs.StatusAilments)i))
			{
				return true;
			}
		}
		return false;
	}

	private void SetIcon(IconKind kind, bool sw)
	{
		int index = (int)kind;
		// Missing or null icon entries are skipped, and SetActive is called only when the state
		// actually changes.
		if (index < _icons.Length && _icons[index] != null && _icons[index].activeSelf != sw)
		{
			_icons[index].SetActive(sw);
		}
	}
}
