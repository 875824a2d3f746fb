/*
 * Fills a scroll list with quest entries cloned from the ListItem template, parented to this
 * object and set up through each clone's town_node_Controller. createScrollItem rebuilds only when
 * given a quest whose id differs from the one shown, destroying the old clones first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DialogScrollController : MonoBehaviour{

	[SerializeField] private RectTransform		ListItem = null;
	[SerializeField] private GameObject			ParentRootObj = null;

	private bool bCreateList = false;
	
	private SO_MasterQuestBaseData	m_MasterQuest;
	List<GameObject> m_ItemLists = new List<GameObject>();

	void Start () {
		setScrollItems();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void createScrollItem(SO_MasterQuestBaseData QuestData){
		if(m_MasterQuest == null || m_MasterQuest.id != QuestData.id){
			m_MasterQuest = QuestData;
			if(m_ItemLists.Count > 0){
				for(int i = 0 ; i < m_ItemLists.Count ; i++){
					Destroy(m_ItemLists[i]);
				}
				m_ItemLists.Clear();
			}
			SO_MasterQuestBaseData masterQuest = m_MasterQuest;
			// The loop body runs once per call, adding a single item named "Quest_" followed by
			// the quest id.
			while(true){
				GameObject listItem = Instantiate((UnityEngine.Object)ListItem.gameObject, Vector3.zero, Quaternion.identity) as GameObject;
				listItem.transform.SetParent(this.transform);
				listItem.name = "Quest_" + masterQuest.id;
				
				
				listItem.GetComponent<town_node_Controller>().InitializeQuestItem( masterQuest );
				
				// Position and scale are reset after parenting so the clone sits at the parent's
				// origin at unit scale.
				listItem.transform.localPosition = Vector3.zero;
				listItem.transform.localScale = Vector3.one;
				
				m_ItemLists.Add(listItem);
				if (masterQuest.nextQuestID == 0 || masterQuest.nextQuestID == -1){
					break;
				}
				break;
			}
		}
		// Set even when the same quest is passed again, which makes setScrollItems return early.
		bCreateList = true;
	}

	void setScrollItems(){
		if (ListItem == null) {
			return;
		}
		if (bCreateList) {
			return;
		}
		bCreateList = true;
		
	}


}
