/*
 * Fills the pooled doll rows of the sell screen's scroll list from the sorted node list and wires
 * each row to the Sell manager. Each UpdateItem pass maps row objects to one-based doll numbers
 * and draws the doll. It then sets the check mark from CheckedNumbers and decides whether the row
 * is clickable, based on lock state, the unsalable flag and the selection cap.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class itemDollSell : itemSellBase
{
    public override void UpdateItem(int count)
    {
        base.UpdateItem(count);

        int objectsIndex = 0;

        foreach (var obj in itemList)
        {
            // currentNumber is one-based, and dollIndex converts it to the list index.
            int currentNumber = currentObjNumber(count, objectsIndex);    //現状のドール番号

            int dollIndex = currentNumber - 1;

            // Row objects past the end of the list are hidden instead of filled.
            if (currentNumber <= _nodeListView.SortedNodeList.Count)
            {
                obj.SetActive(true);

                var iconObj = obj.GetComponent<ScrollNodeDoll>();

                UserDataModel.DollParam param = (UserDataModel.DollParam)_nodeListView.SortedNodeList[dollIndex];

                iconObj.SetDollData(
                    dollIndex, param, _nodeListView.GetNodeIcon(param.doll_id),
                    true, true,
                    _nodeListView.SortType);

                Sell.Param _data = new Sell.Param();
                _data.rarity = param.rarity;
                _data.id = param.id;
                _data.number = currentNumber;

                Button _btn = obj.GetComponent<Button>();

                // Row objects are reused as the list scrolls, so earlier listeners are removed
                // before the new one is bound.
                _btn.onClick.RemoveAllListeners();
                _btn.onClick.AddListener(() =>
                {
                    // A click on a checked row deselects it. Otherwise the row is selected, unless
                    // the cap is reached. When isMinSelect is true nothing is checked, so the
                    // deselect branch is skipped.
                    if (!_sellManager.isMinSelect && _sellManager.CheckedNumbers.Contains(currentNumber))
                    {
                        _sellManager.OnDeSelect(_data);

                        iconObj.SetCheck(false);

                        return;
                    }
                    else if (!_sellManager.isMaxSelect)
                    {
                        _sellManager.OnSelect(_data);

                        iconObj.SetCheck(true);
                    }
                });

                // Recomputes clickability when the icon's close action runs: in-use or locked
                // dolls, and every doll while at the cap, turn grey and inactive.
                iconObj.CloseAction =
                    () =>
                    {
                        bool isInteract = iconObj.checkUseOrLock() == false
                                          && _sellManager.isMaxSelect == false;

                        var color = (isInteract) ? Color.white : Color.gray;

                        iconObj.ChangeSelectColor(color);
                        iconObj.ButtonInteractable(isInteract);
                    };

                if (_sellManager.CheckedNumbers.Contains(currentNumber))
                {
                    iconObj.SetCheck(true);
                }
                else
                {
                    iconObj.SetCheck(false);
                }

                // Order matters. Lock or use state wins, then the unsalable flag, then the cap,
                // under which only checked rows stay active so they can be deselected.
                if (iconObj.checkUseOrLock())
                {
                    iconObj.ChangeSelectColor(Color.grey);
                    iconObj.ButtonInteractable(false);
                }
                else if (param.unsalable_flag == 1)
                {
                    iconObj.ChangeSelectColor(Color.grey);
                    iconObj.ButtonInteractable(false);
                }
                else if (_sellManager.isMaxSelect)
                {
                    if (!_sellManager.CheckedNumbers.Contains(currentNumber))
                    {
                        iconObj.ChangeSelectColor(Color.grey);
                        iconObj.ButtonInteractable(false);
                    }
                    else
                    {
                        iconObj.ChangeSelectColor(Color.white);
                        iconObj.ButtonInteractable(true);
                    }
                }
                else
                {
                    iconObj.ChangeSelectColor(Color.white);
                    iconObj.ButtonInteractable(true);
                }

                // Advances only for filled rows.
                objectsIndex++;
            }
            else
            {
                obj.SetActive(false);   //ドールがいないオブジェクトは無効
            }
        }
    }
}
