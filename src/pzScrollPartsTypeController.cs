/*
 * Builds the parts-type button list once PuzzleMenu reports that it is initialized. Update polls
 * isInitial while nmode is 0, builds the list once, then sets nmode to 1. setScrollItem groups
 * parts by GlobalUtility.getPartsTypeString, filtered by PuzzleSortControl.m_FilterPartsTypeID,
 * where -1 passes every part. The first part of each string gets a new dvPartsTypeIconControl
 * button, and later parts raise that button's count. resetScrollItem destroys the buttons and
 * rebuilds them.
 */
using UnityEngine;
using System.Collections.Generic;

public class pzScrollPartsTypeController : MonoBehaviour
{
	[SerializeField]
	private GameObject menuRoot;
	/// <summary>
	/// ダミーを設置する 
	/// </summary>
	[SerializeField]
	private RectTransform prefab;

    partsInfo _info;

    PuzzleMenu pzMenu;

	List<GameObject> m_PartsTypeList = new List<GameObject> ();


	int nmode;  //0 初期状態, 1 実行中

	void Start () {
        // Cached here because Update relies on it for the isInitial check.
        pzMenu = menuRoot.GetComponent<PuzzleMenu>();
	}
		
	
	// Update is called once per frame
	void Update ()
	{
		switch (nmode) {
		case 0:
			if (this.pzMenu.isInitial ()) {
				this.setScrollItem ();
				nmode = 1;
			}
			break;
		default:
			break;
		}
	}


	private void setScrollItem()
	{

		int    nParts_type = this.menuRoot.GetComponent<PuzzleSortControl> ().m_FilterPartsTypeID;
		int    partsMax = GlobalGameData.gData.m_gmdata.l_PartsList.Count;
		string strCode;
		bool   bBool = true;
		bool   bBool2 = false;
		for (int i = 0; i < partsMax; i++) {
			bBool = true;
			strCode=GlobalUtility.getPartsTypeString (GlobalGameData.gData.m_gmdata.l_PartsList [i]);
			int shape_id = GlobalGameData.gData.m_gmdata.l_PartsList [i].shape_id;

			bBool2 = false;
			// A filter of -1 keeps every part; any other value keeps only parts whose i_type
			// equals it, so filter 2 keeps type 2 only.
			if (nParts_type == -1) {
				bBool2 = true;
			}else if (nParts_type == GlobalGameData.gData.m_gmdata.l_PartsList [i].i_type) {
				bBool2 = true;
			}

			if (bBool2) {
				// A linear search finds an existing button with the same type string. For example,
				// parts of types A, B and A produce two buttons, with A's count at 2.
				for (int j = 0; j < m_PartsTypeList.Count; j++) {
					if (strCode == m_PartsTypeList [j].GetComponent<dvPartsTypeIconControl> ().getPartsTypeStr ()) {
						m_PartsTypeList [j].GetComponent<dvPartsTypeIconControl> ().addTypeNum();
						bBool = false;
						break;
					}
				}
				if (bBool) {
					RectTransform rNo2 = Instantiate (prefab);
					rNo2.SetParent (this.transform, false);
					GameObject obj = rNo2.gameObject;
					dvPartsTypeIconControl pNo2 = obj.GetComponent<dvPartsTypeIconControl> ();
					// The new button receives the index of the first part of its type, that part's
					// shape_id and a starting count of 1.
					pNo2.InitializePartsType (i, strCode,shape_id, 1);
					m_PartsTypeList.Add (obj);
				}
			}

		}

	}
	/// <summary>
	/// Destroys every button and empties the list. nmode stays 1, so only resetScrollItem rebuilds
	/// afterwards.
	/// </summary>
	public void DeleteScrollItemALL()
	{
		List<GameObject>  dvList = this.m_PartsTypeList;
		int ncount = dvList.Count;
		int i;
		for (i = 0; i < ncount; i++) {
			DestroyImmediate (dvList [i]);
		}
		this.m_PartsTypeList.Clear ();
	}
	public void resetScrollItem()
	{
		DeleteScrollItemALL ();
		this.setScrollItem ();
	}
}
