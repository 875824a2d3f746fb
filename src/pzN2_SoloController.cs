/*
 * Drives one parts icon in the parts scroll list. setInitInfo stores the list index and parts
 * parameter, passes a partsInfo to the NodeController, and fills the icon through setSoPartsParam:
 * name, level, stars, rarity frame, shape picture, status icon, badges and background color. It
 * then asks PuzzleMenu to refresh the icon's solo state. The shape is drawn one of two ways: a
 * sprite from the shared CommonManager lists when GlobalUtility.isIconPartsSpecial() is true, or
 * otherwise a 4×4 grid of child images colored from four layout strings. isTempSet is kept in step
 * with the visibility of the icon_karioki child.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;

public class pzN2_SoloController : soloController {
	public int i_index;
	/// <summary>
	/// Cleared by setInitInfo and changed through setIsTempSet, which also shows or hides
	/// icon_karioki.
	/// </summary>
	private bool isTempSet;

	[Header("パーツアイコンレアリティ")]
	[SerializeField]
	Image _partsIconRarity;

	[SerializeField]
	Sprite[]	 _partsIconRaritySprits = new Sprite[6];

	private Sprite getParetIconRarityResouce(int index){
		if(_partsIconRaritySprits!=null && index >=0 && index <_partsIconRaritySprits.Length){
			return _partsIconRaritySprits[index];
		}
		return null;
	}

    partsInfo _info;
	private GeneralDialog infoDialog;
	/// <summary>
	/// Each layout string covers four image slots, so the four rows start at Image00, Image04,
	/// Image08 and Image12.
	/// </summary>
	private int imageXofs = 4;

	void Start() {      
        isInit = false;
	}

	public void setInitInfo(int idx, SO_PartsBaseParam so_parts)
	{
		this.isTempSet = false;
		this.i_index = idx;
		this.so_partsParam = so_parts;
		NodeController controller = this.gameObject.GetComponent<NodeController> ();
		// The index is written into _info before it is handed over, so the NodeController receives
		// this icon's list position.
		this._info.idx = idx;
		controller.NC_InitializePartsInfo (this._info, so_parts);
		this.setSoPartsParam ();
		this.isInit = true;
		GameObject pzMenu = GameObject.Find ("PuzzleMenu");
		// Runs after the display has been filled, so PuzzleMenu sees the final state of this icon.
		pzMenu.GetComponent<PuzzleMenu> ().updateIconSoloState (this.gameObject);
	}

	public void setSoPartsParam()
	{
		GameObject pzMenu = GameObject.Find ("PuzzleMenu");
		string pname = so_partsParam.s_PartsName;
		// The Name label shows the string PuzzleSortControl returns for the current sort type, not
		// the stored parts name.
		transform.Find("Mask_Text/Name").GetComponent<Text>().text = pzMenu.GetComponent<PuzzleSortControl> ().GetSortTypeStringName(so_partsParam);		

		pname = "Lv." + so_partsParam.i_nowLevel.ToString ();
		transform.Find ("Text_Level").GetComponent<Text> ().text = pname;

		// Star i is shown only when i is below i_Rare; with i_Rare 3 and five stars, the first
		// three are on and the last two are off.
		for (int i = 0; i < this.m_starList.Count; i++) {
			if (so_partsParam.i_Rare <= i) {
				this.m_starList [i].SetActive (false);
			} else {
				this.m_starList [i].SetActive (true);
			}
		}

		if (this._partsIconRarity != null) {
			this._partsIconRarity.gameObject.SetActive (true);
			this._partsIconRarity.sprite = this.getParetIconRarityResouce (so_partsParam.i_Rare);
		}

		int detailIcon;
		// In special-icon mode a nonzero i_ConnectID selects a sprite from the second-parts list
		// whose name equals the ID in decimal. If no name matches, PartsImage keeps its previous
		// sprite. Otherwise the shape index selects from the common parts icon list, and the
		// PartsIcons grid is hidden.
		if (GlobalUtility.isIconPartsSpecial ()) {
			detailIcon = GlobalUtility._getPartsDetailType(so_partsParam.shape_id, so_partsParam.i_type);
			int shapeIndex = GlobalUtility._getShapeIndex (so_partsParam.shape_id);
			int nConnect = so_partsParam.i_ConnectID;

			if (so_partsParam.i_ConnectID != 0) {
				List<Sprite> list = SingletonMonoBehaviour<CommonManager> .Instance.m_cmn_Secondpartsicon_List;
				Sprite sp = list.Find ((Sprite f) => {return(f.name == nConnect.ToString ());});
				if (sp != null) {
					this.transform.Find ("PartsImage").GetComponent<Image> ().sprite = sp;
				}
			} else {
				this.transform.Find ("PartsImage").GetComponent<Image> ().sprite = SingletonMonoBehaviour<CommonManager> .Instance.m_cmn_partsicon_List [shapeIndex];
			}
			this.transform.Find ("partsicon_color_base").GetComponent<Image> ().sprite = pzMenu.GetComponent<PartsDataLists> ().getImgRarelityIconBase (so_partsParam.i_Rare);
			this.transform.Find ("PartsIcons").gameObject.SetActive (false);
		} else {			
			// Grid mode hides the single PartsImage, if the child exists, and colors the four
			// layout rows instead.
			Transform t1= this.transform.Find ("PartsImage");
			if (t1 != null) {
				t1.gameObject.SetActive (false);
			}
			int num = 0;
			this.setLayoutStringToImage (so_partsParam.layout00, num);
			num += this.imageXofs;
			this.setLayoutStringToImage (so_partsParam.layout01, num);
			num += this.imageXofs;
			this.setLayoutStringToImage (so_partsParam.layout02, num);
			num += this.imageXofs;
			this.setLayoutStringToImage (so_partsParam.layout03, num);
		}
		// A nonzero i_ConnectID marks fixed parts. Their status icon comes from the master data
		// icon for i_masterID, while other parts index PartsIconsSpriteList by their detail type.
		bool isFixParts = false;
		if (so_partsParam.i_ConnectID != 0) {
			isFixParts = true;
		}
		if (isFixParts) {
			detailIcon = GlobalUtility._getParts2DetailListType(so_partsParam.shape_id, so_partsParam.i_type,so_partsParam.i_Rare);
		}
		else{
			detailIcon = GlobalUtility._getPartsDetailType(so_partsParam.shape_id, so_partsParam.i_type);			
		}
		if (isFixParts) {			
			this.transform.Find ("icon_status").GetComponent<Image> ().sprite =  pzIconImageManager.getIconImage(ModelManager.MasterDataModel.GetParts(so_partsParam.i_masterID).icon);
		} else {
			this.transform.Find ("icon_status").GetComponent<Image> ().sprite =  pzMenu.GetComponent<PartsDataLists> ().m_PartsIconsSpriteList [detailIcon];
		}
		// A positive i_usedID means the part is assigned to some doll, which shows the equip
		// badge.
		if (so_partsParam.i_usedID > 0) {
			this.transform.Find ("icon_equip").gameObject.SetActive (true);
		} else {
			this.transform.Find ("icon_equip").gameObject.SetActive (false);
		}
		if (so_partsParam.lockStatus) {
			this.transform.Find ("icon_lock").gameObject.SetActive (true);
		} else {
			this.transform.Find ("icon_lock").gameObject.SetActive (false);
		}
		if (this.isTempSet) {
			this.transform.Find ("icon_karioki").gameObject.SetActive (true);
		} else {
			this.transform.Find ("icon_karioki").gameObject.SetActive (false);
		}
		// The background color is taken from the PuzzleMenu node matching this parts id and list
		// index.
		this.GetComponent<Image> ().color = pzMenu.GetComponent<PuzzleMenu> ().getNode(so_partsParam.id ,i_index).nColor;


	}

	/// <summary>
	/// Reads the first four characters of layoutStr as digits and colors PartsIcons/ImageNN,
	/// starting at layoutID. A 0 gives white and any other digit gives the parts type color. For
	/// example, layoutID 4 with "0110" makes Image04 and Image07 white and Image05 and Image06
	/// colored. A shorter string or a non-digit throws from Substring or int.Parse.
	/// </summary>
	public void setLayoutStringToImage(string layoutStr, int layoutID)
	{
		for(int i = 0; i < 4; i++) {

			string imageNumStr = "PartsIcons/Image" + string.Format("{0:D2}", layoutID);
			Transform t = this.gameObject.transform.Find (imageNumStr);
			string temp = layoutStr.Substring (i, 1);
			int iconImage = int.Parse (temp);
			if (iconImage == 0) {
				t.gameObject.GetComponent<Image> ().color = Color.white;
			} else {
				Color col = GlobalUtility.getPartsTypeColor(this.so_partsParam);
				t.gameObject.GetComponent<Image> ().color = col;
			}
			layoutID++;
		}

	}

    public void OnClickItemButton() {
		Debug.Log ("OnClickItemButton");
		GameObject pzMenu = GameObject.Find ("PuzzleMenu");
		SO_DollBoardParams nowDoll = GlobalGameData.getNowSelectDoll();
		// The part is blocked only when it belongs to a doll other than the currently selected
		// one; parts already on this doll continue.
		if (so_partsParam.i_usedID > 0 && nowDoll.i_id != so_partsParam.i_usedID) {
			// 他の人形で使用中
			//使おうとしたパーツが他では使われています！
			this.infoDialog = pzMenu.GetComponent<PartsDataLists>().m_Dialog.GetComponent<GeneralDialog>();
			UnityAction action1 = delegate()
			{
				this.infoDialog.Close();
			};
			UnityAction action2 = delegate()
			{
				this.infoDialog.Close();
			};
			this.infoDialog.ShowOkButton();
			this.infoDialog.Set("パーツ組み立て", "他で使用されています。", TextAnchor.MiddleCenter, string.Empty, string.Empty, action1, action2);
			this.infoDialog.Open(false);
			return;
		}
		// The node's GameObject is created only once; later clicks reuse it.
		if (!pzMenu.GetComponent<PuzzleMenu > ().getNode (so_partsParam.id, this.i_index).isCreated) {
			pzMenu.GetComponent<PuzzleMenu> ().createGameObjectNewParts (i_index,true);
		}
		pzMenu.GetComponent<PuzzleMenu > ().setKariOki (true);
		pzMenu.GetComponent<PuzzleMenu> ().dispScrollViewStatus();		

		// After placement, the board's box info and the puzzle status are refreshed before the
		// parameter view is updated.
		MotherBoardInfo2 targetInfo = pzMenu.GetComponent<PuzzleMenu> ().getMotherBoard ().GetComponent<MotherBoardInfo2> ();
		targetInfo.setEcBoxInfo ();
		pzMenu.GetComponent<PuzzleMenu>().update_puzzleStatus();

		this.OnClickSetItemInfo ();
		// Any temporary-placement mark is cleared once the click has been handled.
		if (this.getIsTempSet ()) {
			this.setIsTempSet (false);
		}
	}
	public void OnClickSetItemInfo()
	{
		GameObject pzMenu = GameObject.Find ("PuzzleMenu");
		GameObject paramMenu = GameObject.Find ("DollParam");
		SO_DollBoardParams nowDoll = GlobalGameData.getNowSelectDoll();
		// Parts with a positive i_usedID leave the parameter view and tab unchanged.
		if (so_partsParam.i_usedID > 0 ){
			return;
		}


		pzMenu.GetComponent<PuzzleMenu> ().setDollPrefab_ShowParam (so_partsParam);
		//パーツのリストを表示させる
		paramMenu.GetComponent<DollParam> ().ClickTabParts ();

	}
	public bool getIsTempSet()
	{
		return this.isTempSet;
	}
	/// <summary>
	/// Keeps the flag and the icon_karioki visibility in step.
	/// </summary>
	public void setIsTempSet(bool bsts)
	{
		this.isTempSet = bsts;
		if (this.isTempSet) {
			this.transform.Find ("icon_karioki").gameObject.SetActive (true);
		} else {
			this.transform.Find ("icon_karioki").gameObject.SetActive (false);
		}

	}

}
