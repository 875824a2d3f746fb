/*
 * Polls in Update until the PuzzleMenu on menuRoot reports that it is initialized. It then builds
 * one list node for each entry in the global parts list, exactly once; nmode moves from 0 to 1 and
 * isInit becomes true. Each node shows a name, type and level label, plus five layout rows.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/*
 * スクロールビューのコントローラクラス
 * スクロールビューの一覧を動的に生成して表示する
 */
public class scrollController : MonoBehaviour {
	//生成するスクロールビュー用のプレハブ
	[SerializeField] private GameObject menuRoot;
	[SerializeField] private RectTransform prefab;
	public List<GameObject> m_NodeList = new List<GameObject>();

	private bool isInit;
	private int numList;
	private partsInfo _info;

	private PuzzleMenu pzMenu;
	private int nmode;

	// Use this for initialization
	void Start () {
		isInit = false;
		pzMenu = menuRoot.GetComponent<PuzzleMenu> ();
	}

	// Update is called once per frame
	void Update () {
		// Mode 0 waits for the menu; mode 1 means the list is already built and nothing more is
		// done.
		switch (nmode)
		{
		case 0:
			if (pzMenu.isInitial ()) {
				setScrollPartsItem();
                nmode = 1;
                isInit = true;
            }
			break;
		case 1:
			break;
		}
	}

	//生成したスクロール
	private void setScrollPartsItem (){
		numList = GlobalGameData.gData.m_gmdata.l_PartsList.Count;

		//表示するリストと同数分のスクロールバーを生成するループ
		for(int i=0; i<numList; i++){

            RectTransform item = Instantiate(prefab);
			item.SetParent (transform,false);
			GameObject nodeObj = item.gameObject;
			NodeController nodeCtrl = nodeObj.GetComponent<NodeController>();
			if (nodeCtrl == null) {
				Debug.Log ("NodeCtrler is null :" + i);
			} else {
				// Only nodes that have a NodeController are added to m_NodeList, so an index into
				// it can drift from the parts-list index when some are missing.
				m_NodeList.Add (nodeObj);

				_info.idx = i;
				nodeCtrl.NC_InitializePartsInfo( _info, GlobalGameData.gData.m_gmdata.l_PartsList[i] );
			}

			//表示する名、シェープサイズ、レベルなどを生成する
			Transform trans = null;
			trans = item.transform.Find("Button/Text1");
			string st = GlobalGameData.gData.m_gmdata.l_PartsList[i].s_PartsName + "\n"
				+ "(" + GlobalGameData.GetPartsTypeName(GlobalGameData.gData.m_gmdata.l_PartsList[i].i_type) + ")";
			// Levels are padded to two digits with D2, so level 3 of 10 reads "LV.03/10".
			string str = st + "\n" + "LV."
					+ string.Format("{0:D2}", GlobalGameData.gData.m_gmdata.l_PartsList[i].i_nowLevel) + "/" 
					+ string.Format("{0:D2}", GlobalGameData.gData.m_gmdata.l_PartsList[i].i_maxLevel);
			trans.gameObject.GetComponent<Text>().text = str;

			trans = item.transform.Find("Button/Text2");
			// stringには、改行だらけの文字列を格納していく。
			str = GlobalGameData.gData.m_gmdata.l_PartsList[i].layout00 + "\n"
				+ GlobalGameData.gData.m_gmdata.l_PartsList[i].layout01 + "\n"
					+ GlobalGameData.gData.m_gmdata.l_PartsList[i].layout02 + "\n"
						+ GlobalGameData.gData.m_gmdata.l_PartsList[i].layout03 + "\n"
							+ GlobalGameData.gData.m_gmdata.l_PartsList[i].layout04;
				
			trans.gameObject.GetComponent<Text>().text = str;
		}
	}


	//====================================
	public GameObject getNodeList(int idx){
		// Returns null for an index at or past the end of m_NodeList.
		if (idx >= m_NodeList.Count) {
			return null;
		}
		return m_NodeList [idx];
	}

	public bool getIsInit(){
		return isInit;
	}
}
