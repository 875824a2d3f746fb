/*
 * Click handler for a row in the plain doll list. A click selects the row in the list view,
 * updates its status, shows the doll in the parameter window and records it as the selected doll.
 * The click is not bound while the next scene is DollSell.
 */
using UnityEngine;
using UnityEngine.UI;

public class DollListClickActionList : MonoBehaviour, INodeClickAction
{
	[SerializeField]
	private DollListView _listView;

	public DollParam modParamWindow;

	private void Start()
	{
		SetButtonAction();
	}

	public void SetButtonAction()
	{
		ScrollNodeDoll scrollNode = base.transform.GetComponent<ScrollNodeDoll>();
		UserDataModel.DollParam myDollData = scrollNode.DollData;
		Button button = base.transform.GetComponent<Button>();
		if (button != null && SingletonMonoBehaviour<SceneChangeManager>.Instance.m_next_scene_name != "DollSell")
		{
			button.onClick.RemoveAllListeners();
			button.onClick.AddListener(delegate
			{
				OnClickedDollButton(scrollNode);
			});
			OnClickSound clickSound = GetComponent<OnClickSound>();
			if (clickSound != null)
			{
				clickSound.SetSound();
			}
		}
		// OpenAction uses the doll read when this method ran, so the method must be called again
		// after the row gets new data.
		scrollNode.OpenAction = delegate
		{
			if (modParamWindow != null)
			{
				modParamWindow.ShowDollParam(myDollData);
			}
		};
	}

	private void OnClickedDollButton(ScrollNodeDoll _myDoll)
	{
		if (_listView != null)
		{
			// Index is read with .Value, so the row must have an index set.
			_listView.OnSelect(_myDoll.Index.Value);
			_listView.setNewStatus(_myDoll.Index.Value);
		}
		_myDoll.SetStatusIconActivate();
		if (modParamWindow != null)
		{
			modParamWindow.ShowDollParam(_myDoll.DollData);
		}
		GlobalGameData.setNowSelectDollID(_myDoll.DollData.id);
	}
}
