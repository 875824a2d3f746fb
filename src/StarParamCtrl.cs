/*
 * Shows a rarity as stars: children Star0, Star1 and so on are checked in order until one is
 * missing, and the first rare of them are turned on.
 */
using UnityEngine;
using UnityEngine.UI;


public class StarParamCtrl : MonoBehaviour {

	/// <summary>
    /// スターレアリティ設定
    /// </summary>	
	public void setStarRare (int rare) {
        Transform childObj;
        for (var i = 0; ; i++)
        {
            childObj = transform.Find("Star" + i);
            if (childObj == null)
            {
                // 見つからなくなったら終了
                break;
            }
            // For example, rare 2 turns on Star0 and Star1 and turns off every later star.
            if(rare > i)
            {
                childObj.gameObject.SetActive (true);
            }
            else
            {
                childObj.gameObject.SetActive (false);
            }
        }
	}
}
