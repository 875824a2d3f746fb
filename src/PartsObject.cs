/*
 * One selectable part entry. PartsSet shows a name and one of the serialized icons and stores the
 * mod id, and TouchButton toggles a highlight frame that ResetParts turns off.
 */
using UnityEngine;
using UnityEngine.UI;

public class PartsObject : MonoBehaviour {
    [SerializeField]
    private Sprite[] PartsIcons = new Sprite[5];

    [SerializeField]
    private Image PartsIcon;

    [SerializeField]
    private Text PartsName;

	[SerializeField]
    private GameObject ConnectFirst;

    [SerializeField]
    private GameObject Connect;

    [SerializeField]
    private GameObject PartsFrame;

    [HideInInspector]
    public int mod_id;

    [HideInInspector]
    public bool TouchFlag;

    public void PartsSet(int partsIcon, int set_mod_id, string partsName)
    {
        this.PartsName.text = partsName;
        this.mod_id = set_mod_id;
        // partsIcon must be a valid index into PartsIcons.
        this.PartsIcon.sprite = PartsIcons[partsIcon];
    }

    public void ResetParts() {
        this.TouchFlag = false;
        this.PartsFrame.SetActive(this.TouchFlag);
    }

    public void TouchButton() {
        this.TouchFlag = !this.TouchFlag;
        this.PartsFrame.SetActive(this.TouchFlag);
    }

    /// <summary>
    /// Only i of 0 changes anything: it shows ConnectFirst and hides Connect.
    /// </summary>
    public void SetConnect(int i) {
    	if (i == 0) {
    		this.ConnectFirst.SetActive(true);
	    	this.Connect.SetActive(false);
    	}
    }
}
