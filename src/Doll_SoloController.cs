/*
 * Controls one doll icon in a doll list. setDollDataIndex binds it to a position in the global
 * doll list and records that doll's id and base parameters. When the object is active, it fills
 * the base colour, maker logo, face and type images from the parent's DollIconImageList and the
 * faceIconManager cache. The same parent receives the node index on a puzzle select click.
 * resetNodeIndex re-derives the position from the stored doll id.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class Doll_SoloController : MonoBehaviour
{
    protected int nodeIndex;
    protected SO_DollBoardParams m_dolldata;
    private int m_dollID;
    private	GameObject	ContentParentObj;

    private bool m_isCreate = false;

    public int myTeamID = -1;
    public int myTeamIndex = -1;

    private bool m_isSelectable = true;

    public void setDollDataIndex(int teamID, int dollListIndex, GameObject parentObj)
    {
        myTeamID = teamID;
        myTeamIndex = dollListIndex;

        nodeIndex = dollListIndex;
        m_dollID = GlobalGameData.gData.m_gmdata.l_DollList[nodeIndex].i_id;
        m_dolldata = GlobalGameData.SearchBaseDollParam(m_dollID);

        // The parent is recorded only when the loaded scene is DollListMenu or
        // DollMaintenanceMenu, and both branches store the same object.
        if (SceneChangeManager.LoadedSceneName == "DollListMenu")
        {
			ContentParentObj = parentObj;
		}
        else if (SceneChangeManager.LoadedSceneName == "DollMaintenanceMenu")
        {
			ContentParentObj = parentObj;
		}

        // Icons are filled only while this object is active, because Unity cannot start a
        // coroutine on an inactive object; an inactive node keeps m_isCreate false.
        if (gameObject.activeSelf)
        {
            string name = GlobalGameData.gData.m_gmdata.l_DollList[nodeIndex].s_prefabName;
            StartCoroutine(LoadFaceData(name));
        }
    }

    private System.Collections.IEnumerator LoadFaceData(string facename)
    {
        // Runs synchronously; the face sprite is read from the faceIconManager cache and is null
        // if that prefab name was not loaded.
        callbackLoadFaceData(faceIconManager.getFaceIcon(facename));
        yield break;
    }
    
    private void callbackLoadFaceData(Sprite sprImg)
    {
        // Child images are found by name, and the parent's DollIconImageList supplies colour, logo
        // and type by nodeIndex.
        transform.Find("BaseImage").GetComponent<Image>().color = ContentParentObj.GetComponent<DollIconImageList>().getDollIcon_BaseColor(nodeIndex);
		transform.Find ("Logo").GetComponent<Image> ().sprite = ContentParentObj.GetComponent<DollIconImageList> ().getDollIcon_MakerLogo (nodeIndex);
		transform.Find ("CharaIcon").GetComponent<Image> ().sprite = sprImg;
		transform.Find ("Type").GetComponent<Image> ().sprite = ContentParentObj.GetComponent<DollIconImageList> ().getDollIcon_SKDType (nodeIndex);

        // Marks the node as filled, which getIsCreate reports.
        m_isCreate = true;
    }

    public int getIndex()
    {
        return nodeIndex;
    }


    public void setIsSelectable(bool bset)
    {
        m_isSelectable = bset;
    }

    public bool getIsSelectable()
    {
        return m_isSelectable;
    }

    public bool getIsCreate()
    {
        return m_isCreate;
    }


	//	ボタンクリック
	public	void OnclickButton_SelectDoll()
	{
    }

    public void OnclickButton_PuzzleDollSelect()
    {
        ContentParentObj.GetComponent<DollListControlBase>().setSelectDollID(nodeIndex);
    }

    public void OnPushDown()
    {
    }

    public void OnPushUp()
    {

    }

    public void OnLongTap_DollSelect()
    {
    }

    public void setDollForTeamEdit()
    {
    }


    public void setInitInfo(int idx, SO_PartsBaseParam so_parts)
    {
    }

    public void resetNodeIndex()
    {
        // Linear search by doll id; if the id is no longer in the list, nodeIndex keeps its old
        // value.
        for ( int i = 0; i < GlobalGameData.gData.m_gmdata.l_DollList.Count; i++ )
        {
            if (m_dollID == GlobalGameData.gData.m_gmdata.l_DollList[i].i_id )
            {
                nodeIndex = i;
                break;
            }
        }
    }
}
