/*
 * Runs the present list screen: loads presents from the server page by page into _presentData, and
 * drives the infinite scroll, the empty message and the accept-all button from that array. Start
 * loads the first page. Rows request the next page through OnUpdateItem when the last loaded row
 * is shown, until _get_all is set. A single claim calls RemovePresent and then
 * OnCompletedGetPresent, while claim-all results replace the whole list through
 * OnCompletedGetPresentAll.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PresentMenu : MonoBehaviour
{
	private const int Material01Icon = 0;

	private const int Material02Icon = 1;

	private const int Material03Icon = 2;

	private const int Material04Icon = 3;

	private const int MoneyIcon = 4;

	private const int TicketIcon = 5;

	private const int StoneIcon = 6;

	[SerializeField]
	private InfiniteScroll _infiniteScroll;

	[SerializeField]
	private GameObject _scrollBar;

	[SerializeField]
	private GameObject _noticeText;

	[SerializeField]
	private GameObject _noPresentsText;

	[SerializeField]
	private Button _acceptButton;

	[SerializeField]
	private PresentDetailDialog _presentDetailDialog;

	[SerializeField]
	private PresentAcceptAllDialog _presentAcceptAllDialog;

	[SerializeField]
	private PresentResultDialog _presentResultDialog;

	[SerializeField]
	private PresentWarningDialog _presentWarningDialog;

	private UserDataModel.PresentParam[] _presentData;

	/// <summary>
	/// Set once a page returns something other than ten presents, or after a claim-all; while true,
	/// no more pages are requested.
	/// </summary>
	private bool _get_all;

	/// <summary>
	/// Start index of the next page request; it moves up by ten per page and down by one per
	/// removed present.
	/// </summary>
	private int _next_index = 1;

	private void Awake()
	{
		if (UIManager.Instance != null)
		{
			UIManager.Instance.commonHeader.SetSceneTitle("プレゼント");
			UIManager.Instance.commonHeader.SetBackScene("RootMenu");
		}
		if (this._scrollBar)
		{
			this._scrollBar.SetActive(false);
		}
		if (this._noticeText)
		{
			this._noticeText.SetActive(false);
		}
		if (this._noPresentsText)
		{
			this._noPresentsText.SetActive(false);
		}
		if (this._acceptButton)
		{
			this._acceptButton.gameObject.SetActive(false);
		}
	}

	private IEnumerator Start()
	{
		yield return ModelManager.SetCoroutine(this.getPresentList(1));
		yield break;
	}

	/// <summary>
	/// Returns null for positions outside the loaded array, including before the first load.
	/// </summary>
	public UserDataModel.PresentParam GetPresentData(int count)
	{
		if (this._presentData == null || count < 0 || count >= this._presentData.Length)
		{
			return null;
		}
		return this._presentData[count];
	}

	public void RemovePresent(int present_id)
	{
		// Drops every present with that ID and lowers _next_index by one, e.g. from 11 to 10.
		this._presentData = (from x in this._presentData
		where x.present_id != present_id
		select x).ToArray<UserDataModel.PresentParam>();
		this._next_index--;
	}

	public void UpdatePresentList(UserDataModel.PresentParam[] presents, bool reset)
	{
		if (reset)
		{
			this._infiniteScroll.DeleteItems();
			this._presentData = null;
		}
		// Notes whether the list was empty before this update; only then is the scroll rebuilt,
		// otherwise it is only resized.
		bool flag = this._presentData == null || this._presentData.Length == 0;
		// A null array is stored as empty, so _presentData is non-null after any update.
		this._presentData = ((presents != null) ? presents : new UserDataModel.PresentParam[0]);
		if (this._presentData.Length > 0)
		{
			if (flag)
			{
				if (this._scrollBar != null)
				{
					this._scrollBar.SetActive(true);
				}
				this._infiniteScroll.InitItems(this._presentData.Length, null);
				if (this._noticeText)
				{
					this._noticeText.SetActive(true);
				}
				if (this._noPresentsText)
				{
					this._noPresentsText.SetActive(false);
				}
				if (this._acceptButton)
				{
					this._acceptButton.gameObject.SetActive(true);
				}
			}
			else
			{
				this._infiniteScroll.Resize(this._presentData.Length);
			}
		}
		else
		{
			if (this._scrollBar != null)
			{
				this._scrollBar.SetActive(false);
			}
			// An empty list clears the scroll items, hides the bar, notice and accept button, and
			// shows the no-presents text.
			this._infiniteScroll.DeleteItems();
			if (this._noticeText)
			{
				this._noticeText.SetActive(false);
			}
			if (this._noPresentsText)
			{
				this._noPresentsText.SetActive(true);
			}
			if (this._acceptButton)
			{
				this._acceptButton.gameObject.SetActive(false);
			}
		}
	}

	public void OpenDialog(UserDataModel.PresentParam data)
	{
		this._presentDetailDialog.SetPresentData(data);
		this._presentDetailDialog.Open(false);
	}

	private IEnumerator getPresentList(int index)
	{
		UIManager.Instance.setVisibleConnectingScreen(true);
		// Starts from the presents already loaded, so each new page is appended to them.
		UserDataModel.PresentParam[] presents = this._presentData ?? new UserDataModel.PresentParam[0];
		int size = presents.Length;
		int doubleIndex = index;
		bool removed = false;
		while (true)
		{
			UserDataModel.GetPresentListResponse response = null;
			yield return ModelManager.SetCoroutine(APIManager.Instance.GetPresentList(doubleIndex, delegate(UserDataModel.GetPresentListResponse res)
			{
				response = res;
			}));
			// Merges the page into a copy and skips any ID already held, so overlapping pages add
			// no duplicates.
			List<UserDataModel.PresentParam> originalPresents = presents.ToList<UserDataModel.PresentParam>();
			if (response.presents != null)
			{
				UserDataModel.PresentParam[] array = response.presents;
				for (int i = 0; i < array.Length; i++)
				{
					UserDataModel.PresentParam newPresent = array[i];
					if (originalPresents.Find((UserDataModel.PresentParam x) => x.present_id == newPresent.present_id) == null)
					{
						originalPresents.Add(newPresent);
					}
				}
			}
			// On the first pass presents still has the starting length, so this test holds and the
			// loop ends after one page.
			if (size + 2 >= presents.Length)
			{
				removed = true;
			}
			presents = originalPresents.ToArray();
			// Only a page of exactly ten leaves paging open; e.g. a page of 7, or no page, sets
			// _get_all.
			this._get_all = (response.presents == null || response.presents.Length != 10);
			if (this._get_all)
			{
				removed = true;
			}
			// Pages are ten wide: index 1, then 11, then 21.
			doubleIndex += 10;
			if (removed)
			{
				this._next_index = doubleIndex;
				// Passing false keeps the existing scroll items unless the list was empty.
				this.UpdatePresentList(presents, false);
				UIManager.Instance.setVisibleConnectingScreen(false);
				yield break;
			}
		}
	}

	public void OnCompletedGetPresent(UserDataModel.PresentParam response)
	{
		// A destroyed component tests false, so replies that arrive after the screen is gone do
		// nothing.
		if (!this)
		{
			return;
		}
		this._presentResultDialog.Open(false);
		// Redraws from the data that RemovePresent has already reduced.
		this.UpdatePresentList(this._presentData, false);
	}

	public void OnCompletedGetPresentAll(UserDataModel.GetPresentAllResponse response)
	{
		if (!this)
		{
			return;
		}
		// If presents are left in the response, the warning dialog opens; otherwise the result
		// dialog does. The list is then rebuilt from those leftovers, and paging stops.
		if (response.presents.Length > 0)
		{
			this._presentWarningDialog.Open();
		}
		else
		{
			this._presentResultDialog.Open(false);
		}
		this._get_all = true;
		this.UpdatePresentList(response.presents, true);
	}

	public void OnClick_AcceptButton()
	{
		this._presentAcceptAllDialog.Open(false);
	}

	public void OnUpdateItem(int count)
	{
		if (this._get_all)
		{
			return;
		}
		// Loads the next page when the row just updated is the last loaded one, e.g. row 9 of 10.
		if (this._presentData.Length == count + 1)
		{
			ModelManager.SetCoroutine(this.getPresentList(this._next_index));
		}
	}
}
