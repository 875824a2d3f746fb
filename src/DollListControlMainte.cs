/*
 * Builds the maintenance doll list. On Start it creates one ListItem copy per entry in the global
 * doll list and parents it under this object. It then sets each copy's sprite from the doll type
 * and passes it its list index and doll parameters.
 */
using UnityEngine;
using UnityEngine.UI;



public class DollListControlMainte : DollListControlBase
{

    // Use this for initialization
    protected override void Start()
    {

        setInitItems();
    }

    // Update is called once per frame
    protected override void Update()
    {

    }

    private void setInitItems()
    {
        int count = GlobalGameData.gData.m_gmdata.l_DollList.Count;
        for (int i = 0; i < count; i++)
        {

            RectTransform prefab = Instantiate<RectTransform>(ListItem);
            prefab.SetParent(transform, false);

            GameObject obj = prefab.gameObject;
            Image tmp_img = obj.GetComponent<Image>();
            tmp_img.sprite = debug_getDollSprite(GlobalGameData.gData.m_gmdata.l_DollList[i].i_dollTypeID);
            DollMainteSelect tmp_script = obj.GetComponent<DollMainteSelect>();
            // Team slot is passed as 0 and the loop index as the node index, so a later click
            // reports the doll's position in l_DollList.
            tmp_script.setTeamIndex(0, i, gameObject);
            tmp_script.setParam(GlobalGameData.gData.m_gmdata.l_DollList[i]);
        }
    }
}
