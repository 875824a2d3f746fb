/*
 * Fills each recycled list entry on page count with its part data, and hides entries whose index
 * reaches PuzzleMenu's part count.
 */
using UnityEngine;

public class pzInfinitItemMulti : InfiniteItemMultiBase {
	
	public GameObject rootMenu;
	
	public override void UpdateItem (int count)
	{
		base.UpdateItem(count);
		
		int i = 0;
		foreach (GameObject obj in itemList) {
			int dataID = currentObjNumber(count, i) - 1;
			if( dataID < rootMenu.GetComponent<PuzzleMenu>().getNumParts() ) {
				obj.SetActive(true);
				Transform child = obj.transform.Find("pzN2_Solo");
				child.gameObject.GetComponent<pzN2_SoloController>().setInitInfo( dataID, rootMenu.GetComponent<PuzzleMenu>().getParts( dataID ) );
			} else {
				obj.SetActive(false);
			}
			i++;
		}
	}
	
	/// <summary>
	/// One-based: page 2 with 4 entries gives entry 0 number 9, so data index 8.
	/// </summary>
	int currentObjNumber (int count, int itemNumber)
	{
		int no = (count * itemList.Count) + ((itemNumber+1));
		return no;
	}
}
