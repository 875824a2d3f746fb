/*
 * Binds one row of an exchange list to the event-point exchange entry at a given index. The row
 * shows up to four reward icons, the point cost and the remaining exchange count. Its button runs
 * a chain of steps: check points and the event's display window, ask for confirmation, call the
 * exchange API, then show a result dialog and redraw the row. EventReward supplies the data, the
 * sprites, the error messages and the shared dialog used at every step.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using GlobalDefine;

public class RewardExchangeListItem : InfiniteItemBase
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
    Text _changeCountValue;

    [SerializeField]
    Button _changeButton;

    [SerializeField]
    Sprite[] _iconSprites;

    [SerializeField]
    Image _imageGetMask;

    [SerializeField]
    GameObject _ChangeLimitBG;

    UserDataModel.EventPointChangeData _changeData;

    //演出用イベント表示時刻
    TimeSpan show_start_ts;
    TimeSpan show_end_ts;

    /// <summary>
    /// ItemCount keeps the row index so the row can redraw itself after an exchange. limit and text
    /// are rebuilt on each setData.
    /// </summary>
    int limit = 0;
    int ItemCount = 0;
    string text = string.Empty;
    /// <summary>
    /// Fixed slot count. _rewardIcons must hold at least this many icons, and entries in item_list
    /// beyond this count are not shown.
    /// </summary>
    int reward_max = 4;
    /// <summary>
    /// The texts are cleared first so that a reused row cannot keep showing the previous entry's
    /// values when setData returns early.
    /// </summary>
    public override void UpdateItem(int count)
    {
        _needPtText.text = string.Empty;
        _changeCountValue.text = string.Empty;
        ItemCount = count;
        base.UpdateItem(count);
        setData(_eventReward.GetExchangeRewardData(count));
    }

    private void setData(UserDataModel.EventPointChangeData data)
    {
        this._changeData = data;
        // A null entry hides every icon and the cost text.
        if (data == null)
        {
            _changeData = null;
            //アイテム
            for (int i = 0; i < this._rewardIcons.Length; i++)
            {
                this._rewardIcons[i].gameObject.SetActive(false);
            }

            _needPtText.gameObject.SetActive(false);
            return;
        }

        // The mask is cleared here and turned back on below only when no exchanges remain.
        _imageGetMask.gameObject.SetActive(false);

            //アイテム詳細
        for (int i = 0; i < reward_max; i++)
        {
            if (i < _changeData.item_list.Length)
            {
                int _curIndex = i;
                // Frame and Frame/Image are cleared and hidden before Set. The finish callback
                // then shows each child only if it received a sprite, so a reused row never shows
                // the previous entry's icon while the new one loads.
                Image iconFrame = _rewardIcons[_curIndex].transform.FindChild("Frame").GetComponent<Image>();
                Image iconImage = _rewardIcons[_curIndex].transform.FindChild("Frame/Image").GetComponent<Image>();
                iconFrame.gameObject.SetActive(false);
                iconImage.gameObject.SetActive(false);
                iconFrame.sprite = null;
                iconImage.sprite = null;

                _rewardIcons[i].Set(_changeData.item_list [i].item_type, _changeData.item_list [i].item_id, () =>
                {
                    iconFrame.gameObject.SetActive(iconFrame.sprite != null);
                    iconImage.gameObject.SetActive(iconImage.sprite != null);
                }, true);

                _rewardIcons[i].SetHelpButton(_changeData.item_list[i].item_type, _changeData.item_list[i].item_id);
                
                _rewardIcons[i].setNum(_changeData.item_list [i].num);
                // Filled slots use a 128 frame size and empty placeholder slots use 140.
                _rewardIcons[i].transform.FindChild("Frame").GetComponent<RectTransform>().sizeDelta = new Vector2(128, 128);
            }
            else
            {
                // Unused slots show the event's empty sprite, with no count, no image and a
                // disabled help button.
                _rewardIcons[i].transform.FindChild("Frame").GetComponent<Image>().sprite = _eventReward.GetEmptySprite();
                _rewardIcons[i].transform.FindChild("Frame").GetComponent<RectTransform>().sizeDelta = new Vector2(140, 140);
                _rewardIcons[i].hideNum();
                _rewardIcons[i].ImageSetActive(false);
                _rewardIcons[i].DisableHelpButton();
            }
            _rewardIcons[i].setActive(true);
        }

        _needPtText.gameObject.SetActive(true);
        // The text is reassigned only when it differs.
        if (_needPtText.text != data.change_ep.ToString() + "pt")
            _needPtText.text = data.change_ep.ToString() + "pt";

        // A change_limit of 0 hides the limit background. Otherwise remaining = change_limit -
        // change_count: with limit 5 and count 3 the row reads 残り2回, and at count 5 the text turns
        // red and the mask appears.
        if (data.change_limit == 0)
        {
            _ChangeLimitBG.SetActive(false);
            limit = 0;
            text = "残り" + limit + "回";
        }
        else
        {
            _ChangeLimitBG.SetActive(true);
            limit = data.change_limit - data.change_count;

            if (limit == 0) 
            {
                text = "<color=red>残り" + limit + "回</color>";
                _imageGetMask.gameObject.SetActive(true);
            }
            else
            {
                text = "残り" + limit + "回";
            }
        }

        if (_changeCountValue.text != text)
            _changeCountValue.text = text;

        //交換ボタン
        var CurrentChangeData = _changeData;
        // Old listeners are removed first because the row is reused. The lambda captures this
        // binding's entry, so the dialog opens for the entry the row showed when it was bound.
        _changeButton.onClick.RemoveAllListeners();
        _changeButton.onClick.AddListener(() =>
        {
            SoundManager.PlaySE(SeNo.se001);
            ShowChangeDialog(CurrentChangeData);
        });
    }

    /// <summary>
    /// 交換ダイアログ表示
    /// </summary>
    /// <param name="data"></param>
    private void ShowChangeDialog(UserDataModel.EventPointChangeData data)
    {
        // Two checks come before the dialog. The response's use_ep must cover change_ep, and the
        // current local time must lie strictly between show_start_date and show_end_date, both of
        // which must have values.
        UserDataModel.EventpointRewardResponse Response = _eventReward.GetEventpointRewardResponse();

        //ポイントが足りてる
        if (Response.use_ep >= data.change_ep)
        {
            //演出用イベント表示時刻
            show_start_ts = _eventReward._CurrentEventLocaleData.show_start_date.Value - DateTime.Now;
            show_end_ts = _eventReward._CurrentEventLocaleData.show_end_date.Value - DateTime.Now;

            // 表示可能時間内か
            if (show_start_ts.TotalSeconds < 0 && 0 < show_end_ts.TotalSeconds)
            {
                DoChangeDialog(data);
            }
            else
            {
                _eventReward.ShowErrorMessage("交換の期間外です。");
            }
        }
        else
        {
            _eventReward.ShowErrorMessage("ポイントが不足しています。");
        }

    }

    private void DoChangeDialog(UserDataModel.EventPointChangeData data)
    {
        ChangeGeneralDialog dialog = _eventReward.GetChangeGeneralDialog();

        // On confirm: show the connecting overlay and call the exchange API. On response, hide the
        // overlay and let EventReward apply the result, then switch tab, show the result dialog
        // and redraw this row from ItemCount.
        UnityAction unityActionYes = () =>
        {
            UIManager.Instance.setVisibleConnectingScreen(true);
            var current_data = data;
            StartCoroutine(APIManager.Instance.ChangeEventpoint(_eventReward._CurrentEventLocaleData.ep_id, data.change_id, (res) =>
            {
                UIManager.Instance.setVisibleConnectingScreen(false);
                _eventReward.SetRewardRespons(res, () =>
                {
                    _eventReward.OnClickTab2();
                    FinishChangeDialog(current_data);
                    UpdateItem(ItemCount);
                    // Uses data as captured when the dialog opened. With change_limit 3 and
                    // change_count 2 the remainder before this exchange is 1, so the scroll is
                    // resized.
                    if (data.change_limit > 0 && (data.change_limit - data.change_count) <= 1)
                    {
                        _eventReward.ResizeExchangeRewardScroll();
                    }
                });
            }));
        };

        UnityAction unityActionNo = () =>
        {
            _eventReward.GetChangeGeneralDialog().Close();
        };

        dialog.Set("ポイントを交換する", string.Empty, "はい", string.Empty, unityActionYes, () => _eventReward.GetChangeGeneralDialog().Close(), unityActionNo);

        // The dialog is shared with FinishChangeDialog, so every button, text and reward setting
        // is applied again on each open.
        _eventReward.GetChangeGeneralDialog().HideAllButton();
        _eventReward.GetChangeGeneralDialog().ShowYesNoButton();
        _eventReward.GetChangeGeneralDialog().SetChangeTitle("ポイントと報酬を交換しますか？");
        _eventReward.GetChangeGeneralDialog().SetChangeReward(data);
        _eventReward.GetChangeGeneralDialog().ShowPtText(true);
        _eventReward.GetChangeGeneralDialog().ShowNoticeText(false);

        _eventReward.GetChangeGeneralDialog().Open();
    }


    /// <summary>
    /// Reconfigures the same shared dialog as a result notice with a single OK button. The yes, no
    /// and close callbacks all just close it.
    /// </summary>
    private void FinishChangeDialog(UserDataModel.EventPointChangeData data)
    {
        ChangeGeneralDialog dialog = _eventReward.GetChangeGeneralDialog();

        UnityAction unityActionYes = () =>
        {
            _eventReward.GetChangeGeneralDialog().Close();
        };

        UnityAction unityActionNo = () =>
        {
            _eventReward.GetChangeGeneralDialog().Close();
        };

        dialog.Set("報酬獲得", string.Empty, "OK", string.Empty, unityActionYes, () => _eventReward.GetChangeGeneralDialog().Close(), unityActionNo);

        _eventReward.GetChangeGeneralDialog().HideAllButton();
        _eventReward.GetChangeGeneralDialog().ShowOkButton();
        _eventReward.GetChangeGeneralDialog().SetChangeTitle("ポイントと交換しました。");
        _eventReward.GetChangeGeneralDialog().SetChangeReward(data);
        _eventReward.GetChangeGeneralDialog().ShowPtText(false);
        _eventReward.GetChangeGeneralDialog().ShowNoticeText(true);

        _eventReward.GetChangeGeneralDialog().Open();
    }
}
