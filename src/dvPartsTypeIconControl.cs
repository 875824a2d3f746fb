/*
 * Controls one parts-type button in a sorting menu: it shows the parts' shape and a count, and
 * toggles a type filter on the PuzzleSortControl found on dvMenu. InitializePartsType draws the
 * shape either as a 4x4 grid of colored cells or, when GlobalUtility.isIconPartsSpecial is true,
 * as a single sprite. addTypeNum raises the count shown on the button.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class dvPartsTypeIconControl : UIBase {

	[Tooltip("ルートのGameObject")]
	[SerializeField] public GameObject dvMenu = null;
	private int m_typeNum = 0;
	private bool m_isSelect = true;
	private string m_PartsType = null;
	private int m_shapeID = 0;
	private string numTextPath = "Button/NumBaseImage/NumText";

	[Tooltip("パーツの形状を示す素材のGameObjectのリスト")]
	[SerializeField] public List<GameObject> partsIconList = new List<GameObject>();

	public void InitializePartsType(int idx,string ptType,int shapeID,int menuType){
		m_PartsType = ptType;
		m_shapeID = shapeID;
		m_typeNum = 1;
		transform.Find(numTextPath).GetComponent<Text>().text = string.Format("{0:D2}",m_typeNum);

		if(GlobalUtility.isIconPartsSpecial() == false)
		{
			int idxP = 0;
			int idxC = 0;
			// ptType is read as four rows of four digit characters with one skipped character
			// after each row, so it needs at least 19 characters. '0' cells are white and any
			// other digit green; a non-digit makes int.Parse throw, and partsIconList needs 16
			// entries.
			for(int iY = 0 ; iY < 4 ; iY++){
				for(int iX = 0 ; iX < 4 ; iX++){
					string chkS = ptType.Substring(idxP, 1);
					int chk = int.Parse(chkS);
					idxP++;
					
					
					if(chk == 0) {
						partsIconList[idxC].GetComponent<Image>().color = Color.white;	
					}else{
						partsIconList[idxC].GetComponent<Image>().color = Color.green;	
					}
					idxC++;
				}
				idxP++;
			}
		}
		else
		{
			int rdShapeID = GlobalGameData.gData.m_gmdata.l_PartsList[idx].shape_id;
			
			
			Transform trT = transform.Find("Button/PartsIcons");
			(trT).gameObject.SetActive(false);			
			
			// The sprite comes from PartsDataLists' mini image list at the index _getShapeIndex
			// returns, tinted dark grey (35/255 per channel).
			trT = transform.Find("Image");
			GlobalUtility._getShapeIndex(shapeID);
			(trT).gameObject.GetComponent<Image>().sprite = dvMenu.GetComponent<PartsDataLists>().m_PartsImageMiniList[GlobalUtility._getShapeIndex(shapeID)];
			(trT).gameObject.GetComponent<Image>().color = new Color((float)(35.0f/255.0f),(float)(35.0f/255.0f),(float)(35.0f/255.0f));
			(trT).gameObject.SetActive(true);
		}
	}
	
	public void addTypeNum(){
		m_typeNum++;
		// D2 zero-pads: 1 shows "01", 12 shows "12", and 100 shows "100".
		transform.Find(numTextPath).GetComponent<Text>().text = string.Format("{0:D2}",m_typeNum);
	}
	
	public string getPartsTypeStr(){
		return m_PartsType;
	}

	public void OnclickButtonPartsSelected( int menuType ){
		// m_isSelect starts true, so the first click deselects: the filter for this type is turned
		// off and the button tweens from white to grey over 0.1 s. The next click reverses both.
		m_isSelect = !m_isSelect;
		if( m_isSelect ){
			dvMenu.GetComponent<PuzzleSortControl>().OnclickButton_PickupByType( m_PartsType, true );
			gameObject.GetComponent<uTools.uTweenColor>().enabled = true;
			gameObject.GetComponent<uTools.uTweenColor>().Reset();
			gameObject.GetComponent<uTools.uTweenColor>().from = new Color(0.5f, 0.5f, 0.5f, 1.0f);
			gameObject.GetComponent<uTools.uTweenColor>().to = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			gameObject.GetComponent<uTools.uTweenColor>().duration = 0.1f;
		}else{
			dvMenu.GetComponent<PuzzleSortControl>().OnclickButton_PickupByType( m_PartsType, false );
			gameObject.GetComponent<uTools.uTweenColor>().enabled = true;
			gameObject.GetComponent<uTools.uTweenColor>().Reset();
			gameObject.GetComponent<uTools.uTweenColor>().from = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			gameObject.GetComponent<uTools.uTweenColor>().to = new Color(0.5f, 0.5f, 0.5f, 1.0f);
			gameObject.GetComponent<uTools.uTweenColor>().duration = 0.1f;
		}

	}

}
