/*
 * Lets the player pick an automatic setup mode by clicking buttons named after
 * GlobalGameData.NodeListAutoType members, and stores the choice in GlobalGameData.AutoType.
 * Button colors mark the selection: white for the chosen button and gray for the rest.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class pzAutoSetupDialog : GeneralDialog
{
    #region SerializedField

    [Header("ルートメニューObject")]
    [SerializeField]
    private GameObject rootMenu;

    [Header("セットアップオブジェクトコンテナ")]
    [SerializeField]
    private List<GameObject> _autoObjectContainer = new List<GameObject>();

    #endregion


    #region private_members

    // フィルター制御されているリスト
    private List<GameObject> _filterObjects = new List<GameObject>();

    #endregion


    #region Public_Methods

    /// <summary>
    /// On open, highlights the button for the stored mode. The container is indexed by the enum
    /// value minus one, so AutoType 1 selects element 0.
    /// </summary>
    protected IEnumerator Start()
    {
		if(_autoObjectContainer != null)
			_changeAutoButtonColor(_autoObjectContainer[(int)(GlobalGameData.AutoType-1)]);
		yield break;
    }

    // ソートをオブジェクトの名前で実行するように変更
    public void OnClickAutoSetup(GameObject clickedObject)
    {
        if (rootMenu != null)
        {
            try
            {
                // enumの文字の型に変換
                GlobalGameData.NodeListAutoType autoType = (GlobalGameData.NodeListAutoType)System.Enum.Parse(typeof (GlobalGameData.NodeListAutoType), clickedObject.name);

                // Reached only if the object's name parses as an enum member. Otherwise the
                // exception is logged, and the stored mode and the colors stay unchanged.
                GlobalGameData.AutoType = autoType;
                _changeAutoButtonColor(clickedObject);
            }
            catch (System.Exception e)
            {
                Debug.LogError("対象のソート名がありません。" + e.Message);
            }
        }
    }
    #endregion

    #region Private_Methods

	/// <summary>
	/// Flips white to gray and any other color to white, separately for the image and for the child
	/// "Text" label.
	/// </summary>
	private void _changeButtonColor( GameObject target ) {
		if (target == null) return;
		Image image = target.GetComponent<Image>();
		if (image != null)
		{
			// カラー切り替え
			image.color = (image.color == Color.white) ? Color.gray : Color.white;
		}	
		
		Transform text_obj = target.transform.FindChild("Text");
		if(text_obj != null) {
			Text text = text_obj.GetComponent<Text>();
			if (text != null)
			{	
				//色変更
				text.color = (text.color   == Color.white) ?  Color.gray : Color.white;
			}
		}
		
	}
	private void _changeAutoButtonColor(GameObject target)
	{
		// Every white button in the container is grayed first, then the target is toggled. A
		// target from the container therefore ends white whether it started white (grayed, then
		// restored) or gray. Each container entry needs an Image, or the Where filter throws.
		foreach (GameObject obj in _autoObjectContainer.Where(w => w.GetComponent<Image>().color == Color.white).ToList())
		{
			_changeButtonColor(obj);
		}
		_changeButtonColor(target);
	}
    #endregion
}
