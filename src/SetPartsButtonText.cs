/*
 * At startup, labels a button's child "Text" with the name of the part type set in partsTypeID.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetPartsButtonText  : MonoBehaviour {
	[Header("DefsのPartsTypeの値をセットする")]
	public int partsTypeID;
	void Start () {
		transform.Find("Text").GetComponent<Text>().text = GlobalGameData.GetPartsTypeName(partsTypeID);
		return;
	}
}
