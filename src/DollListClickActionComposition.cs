/*
 * Click handler for a row in the doll composition list; a click hands the row to
 * DollComposition.CheckComposition. CloseAction greys out and disables the row when its doll is in
 * use or locked or ten dolls are already chosen, and re-enables it otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class DollListClickActionComposition : MonoBehaviour, INodeClickAction
{
	[SerializeField]
	private DollComposition _dollComposition;

	private ScrollNodeDoll _scrollNode;

	private void Start()
	{
		SetButtonAction();
	}

	private void Awake()
	{
		_scrollNode = base.transform.GetComponent<ScrollNodeDoll>();
		_scrollNode.CloseAction = delegate
		{
			bool active = !_scrollNode.checkUseOrLock() && _dollComposition.CompositionDollIds.Count < 10;
			_buttonActivate(active);
		};
	}

	public void SetButtonAction()
	{
		// Binding is skipped until the composition, the row and its doll data are all present.
		// RemoveAllListeners keeps repeated binding from stacking handlers.
		if (!(_dollComposition == null) && !(_scrollNode == null) && _scrollNode.DollData != null)
		{
			Button button = GetComponent<Button>();
			if (button != null)
			{
				button.onClick.RemoveAllListeners();
				button.onClick.AddListener(delegate
				{
					_dollComposition.CheckComposition(_scrollNode);
				});
				OnClickSound clickSound = GetComponent<OnClickSound>();
				if (clickSound != null)
				{
					clickSound.SetSound();
				}
			}
		}
	}

	private void _buttonActivate(bool isActive)
	{
		Color empty = ((!isActive) ? Color.gray : Color.white);
		_scrollNode.ChangeSelectColor(empty, string.Empty);
		_scrollNode.ButtonInteractable(isActive);
	}
}
