/*
 * Holds one entry of a doll list: which team and slot it stands for, the doll list index looked up
 * for that slot, and whether it may be selected. setTeamIndex must run before
 * OnclickButton_PuzzleDollSelect, since it stores the parent that receives the chosen index.
 * OnclickButton_TeamEdit_Select switches the child objects "DollSolo" and "Btn_Empty" and, on
 * clearing, writes -1 to the global team slot.
 */
using UnityEngine;
using UnityEngine.UI;

public class DollNodeData : MonoBehaviour {

	[SerializeField]
	public Text ButtonText;
	[SerializeField]
	public Image IconImage;

	GameObject ContentParentObj;
	protected int nodeIndex;
	/// <summary>
	/// -1 stands for no team slot assigned, and the clearing branch below resets both fields to it.
	/// </summary>
	public int myTeamID = -1;
	public int myTeamIndex = -1;

	private bool m_isSelectable = true;					// ドール選択に使用可能

	void Start () {
	}

	void Update () {
	}

	//リスト生成時に、自分がどのチームの何番目かを登録する
	public void setTeamIndex(int teamID, int id, GameObject parentObj)
	{
		myTeamID = teamID;
		myTeamIndex = id;

		// チームが存在しているidならplayerDollDatabaseのidを取得する
		nodeIndex = GlobalGameData.GetDollListIndex_ForTeamID(myTeamID, myTeamIndex);

		// 親オブジェクトを記憶する
		ContentParentObj = parentObj;
	}

	// ドールリストのIDの
	public int getIndex(){
		Debug.Log("getIndex:"+nodeIndex);
		return nodeIndex;
	}

	// ドール選択に使用可能(制限解除)
	public void setIsSelectable(bool bset){
		m_isSelectable = bset;
	}

	public bool getIsSelectable(){
		return m_isSelectable;
	}

	//ド−ルリスト用の関数群
	public void OnclickButton_SelectDoll()
	{
	}

	//パズル選択用の関数群
	public void OnclickButton_PuzzleDollSelect()
	{
		// ContentParentObj is set only by setTeamIndex, and its DollListControlBase component
		// receives the stored nodeIndex.
		ContentParentObj.GetComponent<DollListControlBase>().setSelectDollID(nodeIndex);
	}

	//チーム編成用の関数群
	public void OnclickButton_TeamEdit_Select(bool bset)
	{
		if(bset){
			transform.Find("DollSolo").gameObject.SetActive(true);
			transform.Find("Btn_Empty").gameObject.SetActive(false);
		}else{
			//dolldata削除
			if(myTeamID != -1){
				// The global slot is written only when this node holds an assigned team, so an
				// empty node clears nothing.
				GlobalGameData.SetTeamRunnersID(myTeamID, myTeamIndex, -1);
			}
			myTeamID = -1;
			myTeamIndex = -1;
			transform.Find("DollSolo").gameObject.SetActive(false);
			transform.Find("Btn_Empty").gameObject.SetActive(true);
		}
	}



}
