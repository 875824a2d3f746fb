/*
 * Provides debug buttons that move the Encyclopedia between its doll list, doll detail and
 * relation map. Update shows only the buttons that make sense in the current state. Each press
 * handler checks the state again before calling the matching transition, so a press in the wrong
 * state does nothing.
 */
using UnityEngine;

public class EncyclopediaDebugBtns : MonoBehaviour
{
	// Inspector
	[SerializeField] private Encyclopedia _EncPedia;
	[SerializeField] private GameObject _BtnGotoList;
	[SerializeField] private GameObject _BtnGotoDetail;
	[SerializeField] private GameObject _BtnGotoMap;

	// Properties
	public Encyclopedia EncPedia { get { return _EncPedia; } }
	public GameObject BtnGotoList { get { return _BtnGotoList; } }
	public GameObject BtnGotoDetail { get { return _BtnGotoDetail; } }
	public GameObject BtnGotoMap { get { return _BtnGotoMap; } }

	void Update()
	{
		switch (EncPedia.CurrentState)
        {
			case Encyclopedia.DisplayStates.DollList:

				BtnGotoDetail.SetActive(true);
				BtnGotoList.SetActive(false);
				BtnGotoMap.SetActive(false);

				break;
			// Detail is the only state that offers both ways out, to the list and to the map.
			case Encyclopedia.DisplayStates.DollDetail:

				BtnGotoDetail.SetActive(false);
				BtnGotoList.SetActive(true);
				BtnGotoMap.SetActive(true);

				break;
			case Encyclopedia.DisplayStates.RelationMap:

				BtnGotoDetail.SetActive(true);
				BtnGotoList.SetActive(false);
				BtnGotoMap.SetActive(false);

				break;
			default:

				// Any other state leaves the buttons exactly as they were.
				break;
		}
	}

	public void OnPressBtnGotoList()
    {
		if(EncPedia.CurrentState == Encyclopedia.DisplayStates.DollDetail)
        {

			EncPedia.DollDetailToList();

        }
	}

	public void OnPressBtnGotoDetail()
    {
		if (EncPedia.CurrentState == Encyclopedia.DisplayStates.DollList)
		{
			// Both paths into the detail pass 0, so a debug press always opens the same doll's
			// detail.
			EncPedia.ListToDollDetail(0);
		}
		else if(EncPedia.CurrentState == Encyclopedia.DisplayStates.RelationMap)
        {
			EncPedia.RelationMapToDollDetail(0);
		}
	}

	public void OnPressBtnGotoRelation()
    {
		if(EncPedia.CurrentState == Encyclopedia.DisplayStates.DollDetail)
        {
			EncPedia.DollDetailToRelationMap();
        }
	}
}
