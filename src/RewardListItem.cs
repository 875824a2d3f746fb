/*
 * Binds one row of the point-threshold reward list to the entry at a given index. The row shows up
 * to four reward icons, the point threshold, and a mask image that appears when accept_flag is 1.
 */
using UnityEngine;
using UnityEngine.UI;
using GlobalDefine;

public class RewardListItem : InfiniteItemBase
{

    [SerializeField]
    EventReward _eventReward;

    //商品アイコン
    [SerializeField]
    CharaPartsIcon[] _rewardIcons;

    [SerializeField]
    Text _textReward;

    [SerializeField]
    Text _needPtText;

    [SerializeField]
    Sprite[] _iconSprites;

    [SerializeField]
    Image _imageGetMask;

    UserDataModel.EventPointRewardData _rewardData;
    /// <summary>
    /// _rewardIcons needs at least this many entries.
    /// </summary>
    int reward_max = 4;

    public override void UpdateItem(int count)
    {
        _needPtText.text = string.Empty;
        base.UpdateItem(count);
        setData(_eventReward.GetRewardData(count));
    }

    private void setData(UserDataModel.EventPointRewardData data)
    {
        this._rewardData = data;
        // On null only the threshold text is hidden, and the icons keep whatever they last showed.
        if (data == null)
        {
            _rewardData = null;
            _needPtText.gameObject.SetActive(false);
            return;
        }

        _needPtText.gameObject.SetActive(true);
        _imageGetMask.gameObject.SetActive(data.accept_flag == 1);

        //アイテム詳細
        for (int i = 0; i < reward_max; i++)
        {
            if (i < _rewardData.item_list.Length)
            {
                
                // These icons load without the shared cache and with an empty finish callback.
                // Unlike the exchange list, empty slots do not disable their help button.
                this._rewardIcons[i].Set(_rewardData.item_list[i].item_type, _rewardData.item_list[i].item_id,  delegate
                {
                });
                _rewardIcons[i].SetHelpButton(_rewardData.item_list[i].item_type, _rewardData.item_list[i].item_id);
                
                _rewardIcons[i].setNum(_rewardData.item_list[i].num);
                _rewardIcons[i].transform.FindChild("Frame").GetComponent<RectTransform>().sizeDelta = new Vector2(128, 128);
            }
            else
            {
                _rewardIcons[i].transform.FindChild("Frame").GetComponent<Image>().sprite = _eventReward.GetEmptySprite();
                _rewardIcons[i].transform.FindChild("Frame").GetComponent<RectTransform>().sizeDelta = new Vector2(140, 140);
                _rewardIcons[i].hideNum();
                _rewardIcons[i].ImageSetActive(false);
            }
            _rewardIcons[i].setActive(true);
        }

        // Shows the threshold as, for example, 500pt, reassigning the text only when it changed.
        if (_needPtText.text != data.threshold.ToString() + "pt")
            _needPtText.text = data.threshold.ToString() + "pt";
    }
    }
