/*
 * Shows one parts shape type as a button. The button has a 4×4 grid of partsIconList images
 * colored from a type string, plus a two-digit count of the parts sharing that type. Each click
 * toggles the selection, calls PuzzleSortControl.OnclickButton_PickupByType with the type and the
 * new state, and restarts a 0.1-second uTweenColor between gray and white.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Events;
using uTools;

public class pzPartsTypeIconControl : UIBase
{
	[SerializeField]
	[Tooltip("ルートのGameObject")]
	public GameObject pzMenu;

	private int m_typeNum;
	private string m_PartsType;
	[SerializeField]
	[Tooltip("パーツの形状を示す素材のGameObjectのリスト")]
	protected List<GameObject> partsIconList = new List<GameObject> ();

	/// <summary>
	/// Starts selected, so the first click deselects: it passes false to the sort control and fades
	/// toward gray.
	/// </summary>
	private bool m_isSelect = true;
	private string numTextPath = "Button/NumBaseImage/NumText";

	/// <summary>
	/// ptType is read as four groups of four digits, with one extra character skipped after each
	/// group, so group i occupies characters 5i to 5i+3. A 0 digit gives white and any other digit
	/// gives green. partsIconList needs sixteen entries.
	/// </summary>
	public void InitializePartsType(int idx, string ptType)
	{
		this.m_PartsType = ptType;
		// The count starts at 1 for the first part of this type. addTypeNum raises it for each
		// further match, and D2 pads it, so 3 shows as "03".
		this.m_typeNum = 1;
		this.transform.Find (this.numTextPath).GetComponent<Text> ().text = string.Format ("{0:D2}", this.m_typeNum);

		int n = 0;
		int v = 0;
		for (int i = 0; i < 4; i++) {
			for (int j = 0; j < 4; j++) {
				string temp = ptType.Substring (n, 1);
				int iconImage = int.Parse (temp);
				n++;
				if (iconImage == 0) {
					this.partsIconList [v].GetComponent<UnityEngine.UI.Image> ().color = Color.white;
				} else {
					this.partsIconList [v].GetComponent<UnityEngine.UI.Image> ().color = Color.green;
				}
				v++;
			}
			n++;
		}

	}

	public void addTypeNum()
	{
		this.m_typeNum++;
		this.transform.Find (this.numTextPath).GetComponent<Text> ().text = string.Format ("{0:D2}", this.m_typeNum);
	}

	public string getPartsTypeStr()
	{
		return this.m_PartsType;
	}
	public void OnclickButtonPartsSelected()
	{

		this.m_isSelect = !this.m_isSelect;
		if (this.m_isSelect) {
			Debug.Log ("PartsSelected PULL");
			this.pzMenu.GetComponent<PuzzleSortControl> ().OnclickButton_PickupByType (this.m_PartsType, true);
			this.gameObject.GetComponent<uTweenColor> ().enabled = true;
			// Reset comes before from, to and duration are set, and each branch sets all three, so
			// every click starts a fresh tween in the new direction.
			this.gameObject.GetComponent<uTweenColor> ().Reset ();
			this.gameObject.GetComponent<uTweenColor> ().from = new Color(0.5f,0.5f,0.5f,1.0f);
			this.gameObject.GetComponent<uTweenColor> ().to = new Color(1.0f,1.0f,1.0f,1.0f);
			this.gameObject.GetComponent<uTweenColor> ().duration = 0.1f;
		} else {
			Debug.Log ("PartsSelected PUSH");
			this.pzMenu.GetComponent<PuzzleSortControl> ().OnclickButton_PickupByType (this.m_PartsType, false);
			this.gameObject.GetComponent<uTweenColor> ().enabled = true;
			this.gameObject.GetComponent<uTweenColor> ().Reset ();
			this.gameObject.GetComponent<uTweenColor> ().from = new Color(1.0f,1.0f,1.0f,1.0f);
			this.gameObject.GetComponent<uTweenColor> ().to = new Color(0.5f,0.5f,0.5f,1.0f);
			this.gameObject.GetComponent<uTweenColor> ().duration = 0.1f;
		}
	}
}
