/*
 * Runs the doll list scene. Awake sets the header, finds the list and parameter views, and wires
 * the scene-change buttons; the composition button caches the selected doll under "userDoll"
 * before leaving. Start loads the doll list and then the parts list, shows a tutorial or wires the
 * sell button according to tutorial flags, and waits for the list view to initialize. It then
 * registers an action that selects the first doll after filtering, builds the sorted list and ends
 * the loading screen.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DollList : MonoBehaviour
{
	private Transform _dollList;

	private Transform _paramView;

	[SerializeField]
	private GameObject _tutorial;

	[SerializeField]
	private GameObject _tutorial4;

	[SerializeField]
	[Header("【シーン切替ボタン】")]
	private Button _assembly;

	[SerializeField]
	private Button _glow;

	[SerializeField]
	private Button _composition;

	[SerializeField]
	private Button _teamEdit;

	private IEnumerator Start()
	{
		yield return ModelManager.SetCoroutine(APIManager.Instance.GetDollList(delegate
		{
		}));
		yield return ModelManager.SetCoroutine(APIManager.Instance.GetPartsList(delegate
		{
		}));
		// Before the puzzle tutorial ends, or during the second tutorial, the change-scene button
		// is hidden and a tutorial object is shown. Otherwise the button leads to the sell scene.
		if (TutorialManager.checkEndTutorial(TutorialFlg.PUZZLE))
		{
			if (!TutorialManager.checkEndTutorial(TutorialFlg.SECOND) && TutorialManager.SecondTutorial)
			{
				_dollList.FindChild("Menu/ChangeScene").gameObject.SetActive(false);
				_tutorial4.SetActive(true);
			}
			else
			{
				_dollList.FindChild("Menu/ChangeScene").GetComponent<Button>().onClick.AddListener(delegate
				{
					SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("DollSell", SceneChangeManager.LoadingType.Image);
				});
			}
		}
		else
		{
			_dollList.FindChild("Menu/ChangeScene").gameObject.SetActive(false);
			_tutorial.SetActive(true);
		}
		DollListView dollListView = _dollList.GetComponent<DollListView>();
		// The after-filter action and the sorted list need the list view ready, so this polls each
		// frame until it is.
		while (!dollListView.Initialized)
		{
			yield return null;
		}
		// Selects the first doll after filtering and shows its parameters, or hides the parameter
		// view when the filtered list is empty.
		dollListView.SetAfterFilterAction(delegate
		{
			UserDataModel.DollParam dollParam = (UserDataModel.DollParam)dollListView.SortedNodeList.FirstOrDefault();
			if (dollParam != null)
			{
				GlobalGameData.setNowSelectDollID(dollParam.id);
				_paramView.gameObject.SetActive(true);
				_paramView.GetComponent<DollParam>().ShowDollParam(dollParam);
				dollListView.OnSelect(0);
			}
			else
			{
				_paramView.gameObject.SetActive(false);
			}
		});
		dollListView.CreateSortedDataList(dollListView.SortType);
		SingletonMonoBehaviour<SceneChangeManager>.Instance.EndNowLoading();
	}

	private void Update()
	{
	}

	private void Awake()
	{
		if (UIManager.Instance != null)
		{
			UIManager.Instance.commonHeader.SetSceneTitle("ドール一覧");
			UIManager.Instance.commonHeader.SetBackScene("RootMenu");
		}
		// Awake runs before Start, so these lookups are in place by the time Start uses them.
		_dollList = base.transform.FindChild("UI/DollListView");
		_paramView = base.transform.FindChild("UI/DollParam");
		_assembly.onClick.AddListener(delegate
		{
			SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("PuzzleMenu", SceneChangeManager.LoadingType.Image);
		});
		_glow.onClick.AddListener(delegate
		{
			SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("DollPowerupMenu", SceneChangeManager.LoadingType.Image);
		});
		_composition.onClick.AddListener(delegate
		{
			DollListView dollListView = _dollList.GetComponent<DollListView>();
			if (dollListView != null)
			{
				// Nothing happens when no doll is selected.
				UserDataModel.DollParam dollParam = (UserDataModel.DollParam)dollListView.GetSelectedNodeData();
				if (dollParam != null)
				{
					SingletonMonoBehaviour<CacheManager>.Instance.SetGroupCache("userDoll", dollParam);
					SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("DollComposition", SceneChangeManager.LoadingType.Image);
				}
			}
		});
		_teamEdit.onClick.AddListener(delegate
		{
			// Reserves this scene as the back target before moving to team editing.
			UIManager.Instance.commonHeader.ReserveBackScene("DollList");
			SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("DollTeamEdit", SceneChangeManager.LoadingType.Image);
		});
	}
}
