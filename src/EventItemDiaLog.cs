/*
 * Pops up a dialog for one event point reward. It shows the point threshold, fills the reward
 * slots from the reward data, and scales in with iTween. On close it scales to zero and destroys
 * itself. The reward data must be set through the GetEventPointRewardData setter before Start
 * runs, because Start reads it straight away.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using UnityEngine.UI;

public class EventItemDiaLog : MonoBehaviour {


    [Header("イベントポイント")]
    [SerializeField]
    private Text _eventPointTitle;
    
    [Header("イベント報酬Object")]
    [SerializeField]
    private System.Collections.Generic.List<GameObject> _eventRewardItemDisplay;
    [SerializeField]
    [Header("イベント報酬アイコン")]
    private System.Collections.Generic.List<GameObject> _eventRewardItemIcon;
    [SerializeField]
    [Header("イベント報酬個数")]
    private System.Collections.Generic.List<GameObject> _eventRewardText;

    private UserDataModel.EventPointRewardData _eventPointRewardData;

    private float _showSpeed = 0.4f;

    public UserDataModel.EventPointRewardData GetEventPointRewardData
    {
        set { _eventPointRewardData = value; }
    }


    /// <summary>
    /// start
    /// </summary>
    /// <returns></returns>
    IEnumerator Start () {
        // The component stays disabled while the text and slots are filled, and is re-enabled
        // after the scale-in tween has been started.
        this.enabled = false;

        //　画面情報書き込み
        _eventPointTitle.text = _eventPointRewardData.threshold + "pt";

        ShowStageRewards();

        // 演出
        iTween.ScaleTo(gameObject, iTween.Hash("x", 1, "y", 1, "time", _showSpeed)); 
        this.enabled = true;
        yield break;
    }

    /// <summary>
    /// 報酬アイテム表示
    /// </summary>
    private void ShowStageRewards()
    {
        if (_eventPointRewardData.item_list != null)
        {
            // Slots are filled up to the smaller of the slot count and the item count; null items
            // leave their slot untouched. The three lists are indexed together, so each needs at
            // least as many entries as _eventRewardItemDisplay.
            for (int i = 0; i < _eventRewardItemDisplay.Count; i++)
            {
                if (_eventPointRewardData.item_list.Length <= i)
                {
                    break;
                }
                UserDataModel.EventPointItemData eventItemData = _eventPointRewardData.item_list[i];
                if (eventItemData == null)
                {
                    continue;
                }
                
                _eventRewardItemIcon[i].SetActive(true);
                _eventRewardText[i].SetActive(true);

                RewardItem rewardItem = _eventRewardItemDisplay[i].GetComponent<RewardItem>();
                rewardItem._CharaPartsIcon.Set(eventItemData.item_type, eventItemData.item_id);
                rewardItem._status.text = eventItemData.num.ToString();
            }
        }
    }

    // ダイアログ終了時
    public void EventItemDiaLogEnd()
    {
        // When the shrink completes, iTween calls the Destroy method below by name, which removes
        // the dialog's GameObject.
        iTween.ScaleTo(gameObject, iTween.Hash("x", 0, "y", 0, "time", _showSpeed, "oncomplete", "Destroy")); 
    }
    void Destroy()
    {
        Destroy(gameObject);
    }
}
