using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 敵チームの簡易ステータス: one small icon per enemy doll, greyed once it is down; the active one
/// is marked.
/// </summary>
public class IngameSimpleEnemyStatus : MonoBehaviour
{
	[SerializeField]
	private Image _charaIcon;

	[SerializeField]
	private GameObject _activeMark;

	private ActorPlayer actorPlayer;

	public void SetActorPlayer(ActorPlayer _actorPlayer)
	{
		actorPlayer = _actorPlayer;

		if (_charaIcon != null && actorPlayer != null)
		{
			var data = IngameResourceManager.GetCharacter(actorPlayer.MyCharacterID, actorPlayer.MyTextureID);
			if (data != null)
			{
				_charaIcon.sprite = data.IconSprite;
			}
		}
	}

	/// <summary>選択中の印</summary>
	public void SetActive(bool sw)
	{
		if (_activeMark != null)
		{
			_activeMark.SetActive(sw);
		}
	}

	void Update()
	{
		if (actorPlayer != null && _charaIcon != null)
		{
			_charaIcon.color = actorPlayer.Status.IsAlive ? Color.white : Color.gray;
		}
	}
}
