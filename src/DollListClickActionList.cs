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
		ScrollNodeDoll component = base.transform.GetComponent<ScrollNodeDoll>();
		// Captured now, so OpenAction shows the doll held when bound, not a later one.
		UserDataModel.DollParam myDollData = component.DollData;
		Button component2 = base.transform.GetComponent<Button>();
		// Click handlers are not bound when the next scene is DollSell.
		if (component2 != null && SingletonMonoBehaviour<SceneChangeManager>.Instance.m_next_scene_name != "DollSell")
		{
			component2.onClick.RemoveAllListeners();
			component2.onClick.AddListener(delegate
			{
				OnClickedDollButton(component);
			});
			OnClickSound component3 = GetComponent<OnClickSound>();
			if (component3 != null)
			{
				component3.SetSound();
			}
		}
		component.OpenAction = delegate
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
			// Index must have a value; a row with no index throws here.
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
