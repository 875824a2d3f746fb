using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 選択中の敵ステータス: name, attribute, HP and states of the enemy team's active doll.
/// </summary>
public class IngameSelectedEnemyStatus : MonoBehaviour
{
	[SerializeField]
	private Text _nameText;

	[SerializeField]
	private Image _attributeIcon;

	[SerializeField]
	private Sprite[] _attributeIconTable;

	[SerializeField]
	private IngamePlayerHpGauge _hpGauge;

	[SerializeField]
	private IngamePlayerStateIcones _stateIcones;

	[SerializeField]
	private Image _kaiIcon;

	private ActorPlayer actorPlayer;

	public void SetUp(SO_IngameSetting.PlayerSetting setting, ActorPlayer _actorPlayer)
	{
		actorPlayer = _actorPlayer;

		if (_nameText != null)
		{
			_nameText.text = setting.DollName;
		}

		// Attribute values start at 1 for the table index, as in IngameIconController.
		if (_attributeIcon != null && setting.Attribute != Defs.Attribute.None && (int)setting.Attribute - 1 < _attributeIconTable.Length)
		{
			_attributeIcon.sprite = _attributeIconTable[(int)setting.Attribute - 1];
		}

		if (_stateIcones != null)
		{
			_stateIcones.SetActorPlayer(actorPlayer);
		}

		UpdateHp();
	}

	/// <summary>
	/// 解放判定アイコン (expansion_flag 1 shows it)
	/// </summary>
	public void setKaiIcon(int flag)
	{
		if (_kaiIcon != null)
		{
			_kaiIcon.gameObject.SetActive(flag == 1);
		}
	}

	void Update()
	{
		UpdateHp();
	}

	private void UpdateHp()
	{
		if (actorPlayer != null && _hpGauge != null)
		{
			_hpGauge.SetHp(actorPlayer.Status.CurrentHP, actorPlayer.Status.MaxHP);
		}
	}
}
