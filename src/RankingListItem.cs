/*
 * Fills one reused row of an event ranking list. UpdateItem asks the EventReward owner for the
 * entry at the row index, and setData writes its rank medal, two rank digits, name, score, doll
 * icon, rarity frame and expansion mark into the row's UI.
 */
using UnityEngine;
using UnityEngine.UI;
using static MasterDataModel;

public class RankingListItem : InfiniteItemBase 
{
	[SerializeField] EventReward _eventReward = null;
	[SerializeField] Sprite[] _dollIconFreams = new Sprite[5];
	[SerializeField] Sprite[] _rankings = new Sprite[4];
	[SerializeField] Sprite[] _rankingNum = new Sprite[10];
	[SerializeField] GameObject _rewardIcons = null;
	[SerializeField] Text _userName = null;
	[SerializeField] Text _scor = null;
	[SerializeField] Image _imageTitleBackGround = null;
	[SerializeField] Sprite _rankingBackGround1 = null;
	[SerializeField] Sprite _rankingBackGround2 = null;
	[SerializeField] Image _dollIconFream = null;
	[SerializeField] Image _dollIcon = null;
	[SerializeField] Image _dollKaiIcon = null;
	[SerializeField] Image _ranking = null;
	[SerializeField] Image _rankingNum1 = null;
	[SerializeField] Image _rankingNum2 = null;

	private UserDataModel.EventRankingData _rankingData;

	public override void UpdateItem(int count) 
	{
		base.UpdateItem(count);
		setData(_eventReward.GetRankingData(count));
	}

	void setData(UserDataModel.EventRankingData data)
	{
		// The row keeps the null entry and leaves its UI unchanged when there is no data.
		_rankingData = data;
		if(data == null){ return; }
		if(_eventReward.CheckRankin(data) == true)
		{
            _imageTitleBackGround.sprite = _rankingBackGround2;
		}
		else
		{
            _imageTitleBackGround.sprite = _rankingBackGround1;
		}

		// Only ranks 1 to 3 get a medal sprite, because _rankings has 4 slots and slot 0 is never
		// used.
		if(_rankingData.rank > 0 && _rankingData.rank < _rankings.Length)
		{
			_ranking.gameObject.SetActive(true);
			_ranking.sprite = _rankings[_rankingData.rank];
		}
		else
		{
			_ranking.gameObject.SetActive(false);
		}

		// Two digit sprites: rank 47 gives tens 4 and ones 7. A rank of 100 or more fails the tens
		// check and leaves the previous tens sprite in place.
		var tens = _rankingData.rank / 10;
		if(tens >= 0 && tens < 10)
		{
			_rankingNum1.sprite = _rankingNum[tens];
		}

		var ones = _rankingData.rank % 10;
		if(ones >= 0 && ones < 10)
		{
			_rankingNum2.sprite = _rankingNum[ones];
		}


        _userName.text = data.name;
		_scor.text = data.total_ep + string.Empty;

		_dollIcon.sprite = _eventReward.GetNodeIcon(data.doll_id);
		var doll = ModelManager.MasterDataModel.GetDoll(data.doll_id);
		if(doll != null)
		{
			// The frame is picked by rarity from five sprites; a rarity outside 0 to 4 keeps the
			// old frame.
			if(doll.rarity >= 0 && doll.rarity < _dollIconFreams.Length)
			{
				_dollIconFream.sprite = _dollIconFreams[doll.rarity];
			}

			if(_dollKaiIcon != null)
			{
				if(doll.expansion_flag == 1)
				{
					_dollKaiIcon.gameObject.SetActive(true);
				}
				else
				{
					_dollKaiIcon.gameObject.SetActive(false);
				}
			}
		}
	}

}
