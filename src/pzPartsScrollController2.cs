/*
 * Builds the parts scroll list once from GlobalGameData's parts list. Items are grouped into rows
 * made from prefab_dvNode3, and each row has nPartsMax slots named pz_Solo00, pz_Solo01 and so on.
 * A new pzN2_SoloController item is initialized and parented under each slot. dvNode6List collects
 * the slots and dvNodeList the items; both are appended together, so the same index in each refers
 * to the same part. bCreateList stops updateScrollItems from rebuilding until deleteScrollItems
 * destroys every child and clears both lists.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class pzPartsScrollController2 : MonoBehaviour {

	private const bool bTest = false; 

	[SerializeField]
	private GameObject pzMenu;

	/// <summary>
	/// ダミーを設置する 
	/// </summary>
	[SerializeField]
	private RectTransform prefab_dvNode3;

	/// <summary>
	/// ダミーにくっつける
	/// </summary>
	[SerializeField]
	private RectTransform prefab_dvNodeParts;

	bool                 bCreateList;



	public List<GameObject> dvNodeList = new List<GameObject> ();
	public  List<GameObject> dvNode6List = new List<GameObject> ();
	private int          nmode;

	private int nPartsMax = 2;
	private	float fPartsXoffset = 52.0f;
	private string child_ObjName = "pz_Solo";

	void Start () {
		// With two parts per row, the list is shifted right by fPartsXoffset (52) when it starts.
		if (nPartsMax == 2) {
			Vector3 posLocal = this.transform.localPosition;
			posLocal.x += this.fPartsXoffset;
			this.transform.localPosition = posLocal;
		}

		nmode = 0;

	}
		



	public void updateScrollItems()
	{
		if (!bCreateList) {
			
			setScrollItems ();

		}	
	}

	private void setScrollItems()
	{

		int i = 0;  //パーツ数
		int j = 0;  //調整数
		bool bCheckend = false;


		// With three parts and two per row: row one gets parts 0 and 1, and row two gets part 2.
		// Slot pz_Solo01 is then hidden and bCheckend ends the outer loop. With four parts, the
		// inner for loop never runs and the outer while ends on its own condition. An empty list
		// creates no rows but still sets bCreateList.
		while (i < GlobalGameData.gData.m_gmdata.l_PartsList.Count) {
			RectTransform obj = Instantiate (prefab_dvNode3);	
			obj.SetParent (this.transform, false);

			j = 0;
			while (j < nPartsMax) {
				string   child_Name = this.child_ObjName + string.Format ("{0:D2}", j); 
				Transform t = obj.transform.Find (child_Name);
				dvNode6List.Add (t.gameObject);

				RectTransform subPartsObj = (RectTransform)Instantiate (prefab_dvNodeParts);
				if (subPartsObj == null) {
					Debug.Log ("subParts がnull???");
				} else {
					pzN2_SoloController soloController = subPartsObj.gameObject.GetComponent<pzN2_SoloController> ();
					if (soloController == null) {
						Debug.Log ("pzN2_SoloController がnull???");
					}
				}
				// The item is initialized with i, its position in l_PartsList, before being
				// parented under the slot.
				subPartsObj.gameObject.GetComponent <pzN2_SoloController>().setInitInfo (i, GlobalGameData.gData.m_gmdata.l_PartsList [i]);
				subPartsObj.transform.localPosition = Vector3.zero;
				subPartsObj.SetParent (t, false);
				dvNodeList.Add (subPartsObj.gameObject);

				i++;
				if (i >= GlobalGameData.gData.m_gmdata.l_PartsList.Count) {
					for (int k = j + 1; k < nPartsMax; k++) {
						child_Name = this.child_ObjName + string.Format ("{0:D2}", k); 
						t = obj.transform.Find (child_Name);
						t.gameObject.SetActive (false);
						bCheckend = true;

					}
					break;
				}
				bCheckend = false;
				j++;

			}
			if (bCheckend) {
				break;
			}

		}
		bCreateList = true;
	}

	public void deleteParts()
	{


	}

	public void resetDeleteNumberItems()
	{
	}

	/// <summary>
	/// Children are destroyed from the last index down, so the indices still to be visited stay
	/// valid while DestroyImmediate removes objects.
	/// </summary>
	public void deleteScrollItems()
	{
		int childCount=this.gameObject.transform.childCount;

		for(int i=childCount-1;i>=0;i--){
			Transform t=this.gameObject.transform.GetChild(i);
			if (t != null) {		
				DestroyImmediate (t.gameObject);
			}
		}
		dvNodeList.Clear ();
		dvNode6List.Clear ();
		// Clearing the flag lets the next updateScrollItems call rebuild the list.
		bCreateList = false;
	}
	public bool isCreateList()
	{
		return this.bCreateList;
	}
}
