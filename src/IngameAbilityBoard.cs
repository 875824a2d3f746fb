/*
 * Queues ability messages per team and shows them as a vertical stack of text items on a board
 * that scales open and closed. AddStr enqueues data and forces OPENING. Update does nothing while
 * uninitialized or paused; otherwise it grows the board over FadeTime, then in OPENED dequeues at
 * most one entry per frame, either into a new item or appended to the last item. Items are
 * destroyed when they expire, when a team change leaves three items, or when the stack runs past
 * 170 units down, and LineUp restacks the rest. Once queue and list are both empty, the board
 * shrinks back to CLOSED.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class IngameAbilityBoard : MonoBehaviour
{
	public enum BOARD_STATE
	{
		OPENING,
		OPENED,
		CLOSING,
		CLOSED,
	}

	public bool IsInitialized { get; private set; }
	public BOARD_STATE BoardState { get; private set; }

	[SerializeField]
	private GameObject BaseAbilityBoardItem = null;

	[SerializeField]
	private Transform ItemsParentTransform = null;

	[SerializeField]
	private Image ImageWhite = null;

	[SerializeField]
	private float FadeTime = 0.5f;
	private float FadeTimer = 0.0f;

	/// <summary>
	/// Pending messages in arrival order, consumed only in the OPENED state.
	/// </summary>
	private Queue<IngameAbilityBoardData> BoardData = new Queue<IngameAbilityBoardData>();
	/// <summary>
	/// Items ordered from top (index 0) to bottom; GetLastPos and LineUp both rely on this order
	/// for vertical offsets.
	/// </summary>
	private List<IngameAbilityBoardItem> BoadItemList = new List<IngameAbilityBoardItem>();

	public void AddStr(int _teamIndex, string str)
	{
		BoardData.Enqueue(new IngameAbilityBoardData(_teamIndex, str));

		// From CLOSED the fade timer is zero, so the full grow animation plays. From OPENED the
		// timer was left at or beyond FadeTime, so the next frame returns straight to OPENED.
		BoardState = BOARD_STATE.OPENING;
	}

	/// <summary>
	/// Sums the heights of all item text areas downward, giving the spot just below the last item;
	/// e.g. items 60 and 80 tall yield (0, -140, 0), and an empty list yields the origin.
	/// </summary>
	public Vector3 GetLastPos()
	{
		float height = 0;

		for (int i = 0; i < BoadItemList.Count; i++)
		{
			height -= BoadItemList[i].TextAreaSize.y;
		}

		return new Vector3(0, height, 0);
	}

	public void CreateItem(IngameAbilityBoardData _data, Vector3 _pos, float _lifeTime)
	{
		// SetParent keeps the world transform by default, so scale and position are reassigned in
		// the parent's local space afterwards.
		var AbilityObj = Instantiate(BaseAbilityBoardItem);
		AbilityObj.transform.SetParent(ItemsParentTransform);
		AbilityObj.transform.localScale = Vector3.one;
		AbilityObj.transform.localPosition = _pos;

		BoadItemList.Add(AbilityObj.GetComponent<IngameAbilityBoardItem>());
		// The item's own Start waits for the positive life time that SetUp supplies before it
		// begins typing.
		BoadItemList.Last().SetUp(_data, _lifeTime);
	}

	/// <summary>
	/// Restacks every item from y = 0, each placed lower by the total height of the items above it,
	/// matching the offsets GetLastPos returns.
	/// </summary>
	public void LineUp()
	{
		float height = 0;

		for (int i = 0; i < BoadItemList.Count ; i++)
		{
			BoadItemList[i].transform.localPosition = new Vector3(0, height, 0);
			height -= BoadItemList[i].TextAreaSize.y;
		}
	}

	/// <summary>
	/// Starts collapsed and CLOSED; IsInitialized keeps Update idle until this has run.
	/// </summary>
	private IEnumerator Start()
	{
		transform.localScale = Vector3.zero;
		BoardState = BOARD_STATE.CLOSED;
		IsInitialized = true;
		yield break;
	}

	private void Update()
	{
		if (IsInitialized == false)
		{
			return;
		}

		if (IngameSingletonBase<PauseManager>.Instance != null)
		{
			if (PauseManager.IsPause || PauseManager.IsGamePause)
			{
				return;
			}
		}

		bool changeLineUp = false;

		switch (BoardState)
		{
			case BOARD_STATE.OPENING:

				FadeTimer += Time.deltaTime;

				if (FadeTimer < FadeTime)
				{
					// Linear growth; e.g. with FadeTime 0.5 and 0.25 s elapsed, the board is at
					// half scale.
					transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, FadeTimer / FadeTime);
				}
				else
				{
					ImageWhite.enabled = false;
					transform.localScale = Vector3.one;
					BoardState = BOARD_STATE.OPENED;
				}

				break;

			case BOARD_STATE.OPENED:

				if (BoardData.Count > 0 && BoadItemList.Count == 0)
				{
					CreateItem(BoardData.Dequeue(), GetLastPos(), 3.0f);
					changeLineUp = true;
				}
				else if (BoardData.Count > 0 && BoadItemList[BoadItemList.Count - 1].IsAnimating == false)
				{
					// Later entries wait until the last item has finished typing; a same-team
					// entry is appended to it, renewing its life time, while another team starts a
					// new item.
					var _newData = BoardData.Dequeue();
					if (_newData.TeamIndex == BoadItemList[BoadItemList.Count - 1].TeamIndex)
					{
						BoadItemList[BoadItemList.Count - 1].Add(_newData, 3.0f);
					}
					else
					{
						CreateItem(_newData, GetLastPos(), 3.0f);
						// On a team change, a third item pushes out the oldest one.
						if (BoadItemList.Count > 2)
						{
							Destroy(BoadItemList[0].gameObject);
							BoadItemList.RemoveAt(0);
							changeLineUp = true;
						}
					}
				}
				else if (BoardData.Count == 0 && BoadItemList.Count == 0)
				{
					// Closing starts only after every queued entry was shown and every item
					// expired and was destroyed.
					FadeTimer = 0.0f;
					BoardState = BOARD_STATE.CLOSING;
				}

				// Drops the top item when the stacked text reaches past 170 units down; an empty
				// list puts the last position at zero, so this never fires then.
				if (GetLastPos().y < -170)
				{
					Destroy(BoadItemList[0].gameObject);
					BoadItemList.RemoveAt(0);
					changeLineUp = true;
				}

				// Only the first expired item is removed per frame; the break stops the loop from
				// continuing over indices shifted by RemoveAt.
				for (int i = 0; i < BoadItemList.Count; i++)
				{
					if (BoadItemList[i].IsAlive == false)
					{
						Destroy(BoadItemList[i].gameObject);
						BoadItemList.RemoveAt(i);
						changeLineUp = true;
						break;
					}
				}

				if (changeLineUp == true)
				{
					LineUp();
				}

				break;

			case BOARD_STATE.CLOSING:

				FadeTimer += Time.deltaTime;

				if (FadeTimer < FadeTime)
				{
					transform.localScale = Vector3.Lerp(Vector3.one, Vector3.zero, FadeTimer / FadeTime);
				}
				else
				{
					transform.localScale = Vector3.zero;
					FadeTimer = 0.0f;
					ImageWhite.enabled = true;
					BoardState = BOARD_STATE.CLOSED;
				}

				break;
		}
	}
}

/// <summary>
/// Team index and ability text passed from AddStr to the board items.
/// </summary>
public class IngameAbilityBoardData
{
	public IngameAbilityBoardData(int _teamIndex, string _abilityEffect)
	{
		TeamIndex = _teamIndex;
		AbilityEffect = _abilityEffect;
	}

	private int _TeamIndex;

	public int TeamIndex 
	{
		get 
		{
			return _TeamIndex;
		}
		private set 
		{
			_TeamIndex = value;
		}
	}

	private string _AbilityEffect;

	public string AbilityEffect
	{
		get
		{
			return _AbilityEffect;
		}
		private set
		{
			_AbilityEffect = value;
		}
	}
}
