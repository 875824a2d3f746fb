/*
 * Builds the ally team's icon column and keeps the scaling and input state for those icons.
 * CreateIcon makes num icons from the prefab and places them in a column. It links each icon back
 * to this controller with its index, loads its character from the same entry in charaTable and
 * marks icon 0 as active. The other methods send changes to every icon, and TouchingIndex stays -1
 * while no icon is touched and after ResetInput.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 味方チームのアイコン列: creates one IngameIconController per member, marks the active member,
/// and holds which icon is being touched (only one at a time).
/// </summary>
public class IngamePlayerTeamIconController : MonoBehaviour
{
	[SerializeField]
	private GameObject _iconPrefab;

	[SerializeField]
	private RectTransform _iconRoot;

	/// <summary>アイコンの間隔 (icon i sits at i * _iconSpacing)</summary>
	[SerializeField]
	private Vector2 _iconSpacing = new Vector2(0.0f, -150.0f);

	[SerializeField]
	private float _activeScale = 1.0f;

	[SerializeField]
	private float _inactiveScale = 0.8f;

	private List<IngameIconController> icons = new List<IngameIconController>();

	/// <summary>タッチ中のアイコン番号 (-1: なし)</summary>
	public int TouchingIndex { get; set; }

	void Awake()
	{
		TouchingIndex = -1;
	}

	/// <summary>
	/// アイコン生成
	/// </summary>
	public void CreateIcon(int num, SO_IngameSetting.PlayerSetting[] charaTable)
	{
		// If _iconRoot is not set, the icons are parented to this object.
		Transform root = _iconRoot != null ? _iconRoot : transform;
		for (int i = 0; i < num; ++i)
		{
			GameObject obj = Instantiate(_iconPrefab) as GameObject;
			obj.name = "Icon" + i;
			obj.transform.SetParent(root);
			obj.transform.localScale = Vector3.one;
			RectTransform rect = obj.transform as RectTransform;
			if (rect != null)
			{
				// Icons are offset from one another: with the default spacing, icon 2 sits at (0,
				// -300).
				rect.anchoredPosition = _iconSpacing * i;
			}

			IngameIconController icon = obj.GetComponent<IngameIconController>();
			icon.ParentController = this;
			icon.IconIndex = i;
			// charaTable must have at least num entries, because entry i gives icon i its
			// character.
			SO_IngameSetting.PlayerSetting setting = charaTable[i];
			icon.SetCharacter(setting.CharID, setting.TexID, setting.Rarity, setting.Attribute, setting.DollMasterID);
			icons.Add(icon);
		}

		SelectActivePlayer(0);
	}

	/// <summary>
	/// 操作キャラのアイコンを大きく
	/// </summary>
	public void SelectActivePlayer(int index)
	{
		for (int i = 0; i < icons.Count; ++i)
		{
			// Only the icon at index gets _activeScale; if index matches no icon, all icons get
			// _inactiveScale.
			icons[i].transform.localScale = Vector3.one * (i == index ? _activeScale : _inactiveScale);
		}
	}

	public void SetAutoMode(bool sw)
	{
		for (int i = 0; i < icons.Count; ++i)
		{
			icons[i].SetAutoMode(sw);
		}
	}

	/// <summary>
	/// 入力を取り消す
	/// </summary>
	public void ResetInput()
	{
		for (int i = 0; i < icons.Count; ++i)
		{
			icons[i].ResetInput();
		}
		TouchingIndex = -1;
	}

	public IngameIconController GetIconController(int index)
	{
		// The index follows the creation order used in CreateIcon.
		return icons[index];
	}

	public Transform GetIconTransform(int index)
	{
		return icons[index].transform;
	}
}
