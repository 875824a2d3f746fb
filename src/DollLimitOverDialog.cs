/*
 * Fills the dialog's ten doll slots from a doll list. The leading slots get each doll's data and
 * the icon from _dollListView, the remaining slots are emptied, and dolls past the tenth are not
 * shown.
 */
using System.Collections.Generic;
using UnityEngine;

public class DollLimitOverDialog : GeneralDialog {
    [SerializeField] DollListView _dollListView;

    [SerializeField] List<ScrollNodeDoll> _dollNodes = new List<ScrollNodeDoll>(10);

    // 作成済みドールリストのデータをセットする
    public void SetCompositionDolls(IList<UserDataModel.DollParam> targetDolls) {
        // _dollNodes needs at least ten entries.
        for (int i = 0; i < 10; i++) {
            ScrollNodeDoll dollNode = _dollNodes[i];
            if (i < targetDolls.Count) {
                dollNode.SetDollData(null, targetDolls[i], _dollListView.GetDollIcon(targetDolls[i].doll_id), false, false, Defs.NodeListSortType.Total, 0);
                continue;
            }
            dollNode.SetEmpty();
        }
    }
}
