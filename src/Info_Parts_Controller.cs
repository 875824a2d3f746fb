/*
 * Fills a part info panel from a SO_PartsBaseParam: icon by type, lock marker, name, level and up
 * to five rarity stars. Each element is found by a fixed child path under this transform.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Info_Parts_Controller : MonoBehaviour
{
	private const string str_text_color = "#1cff43";

	private const string str_text_attack_type00 = "炎帝の剣";

	private const string str_text_attack_type01 = "グラビティプレス";

	[SerializeField]
	[Tooltip("パーツの形状のカラーアイコンリスト")]
	public List<Sprite> m_PartsImageColorIconList = new List<Sprite>();

	public void setParameters(SO_PartsBaseParam so_parts)
	{
		Transform transform = base.transform;
		Transform child = transform.Find("Img_Icon");
		// i_type indexes the icon list directly, so the list needs an entry for every type value.
		child.gameObject.GetComponent<Image>().sprite = this.m_PartsImageColorIconList[so_parts.i_type];
		child = transform.Find("Img_Lock");
		if (so_parts.lockStatus)
		{
			child.gameObject.SetActive(true);
		}
		else
		{
			child.gameObject.SetActive(false);
		}
		child = transform.Find("Text_PartsName");
		child.gameObject.GetComponent<Text>().text = "パーツ名：" + so_parts.s_PartsName;
		child = transform.Find("Text_Level");
		// Both levels are zero-padded to two digits; e.g. 3 and 20 give 03/20.
		child.gameObject.GetComponent<Text>().text = string.Concat(new string[]
		{
			"レベル：",
			string.Format("{0:D2}", so_parts.i_nowLevel),
			"/",
			string.Format("{0:D2}", so_parts.i_maxLevel)
		});
		// Stars star00 to star04 are shown while their index is below i_Rare; a rarity of 3 lights
		// star00 to star02, and any value of 5 or more shows all five.
		for (int i = 0; i < 5; i++)
		{
			string str = "Stars/star" + string.Format("{0:D2}", i);
			if (so_parts.i_Rare > i)
			{
				transform.Find(str).gameObject.SetActive(true);
			}
			else
			{
				transform.Find(str).gameObject.SetActive(false);
			}
		}
	}
}
