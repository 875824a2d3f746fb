/*
 * Fills a help dialog with master data for either a doll or a part, chosen by an integer type, and
 * then shows it. ShowHelp first hides every rarity marker, the type icon, the category label and
 * both content groups. It then hands the id to ShowDollHelp or ShowPartsHelp, which turn on only
 * the pieces they fill and finally activate HelpWindowDialog. Both paths write the six shared stat
 * Text fields through SetParamValue, so those fields hold whichever entry was shown last.
 * OnClickClose hides the dialog again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using static MasterDataModel;

public class HelpWindow : MonoBehaviour
{
    [Header("簡易説明画面の親")]
    public RectTransform HelpWindowBase;
    [Header("簡易説明画面のウインドウ")]
    public RectTransform HelpWindowDialog;
    [Header("ドールの名前")]
    public Text _DollName;
    [Header("パーツの名前")]
    public Text _PartsName;
    [SerializeField]
    private Text _PartsDesc;
    /// <summary>
    /// Read-only access to the serialized description Text; ShowPartsHelp writes the part's
    /// description through it.
    /// </summary>
    public Text PartsDesc
    {
        get
        {
            return this._PartsDesc;
        }
    }
    [Header("パーツ画像")] public Image _PartsImage;

    //レア度
    [Header("ドールのレア度")] public GameObject[] DollRares;   //各レベルのレアボタン
    [Header("パーツのレア度")] public GameObject[] PartsRares;   //各レベルのレアボタン

    //対象
    [Header("ドール")] public GameObject Doll;
    [Header("パーツ")] public GameObject Parts;
    /// <summary>
    /// Indexed directly by a doll's type value, so it needs an entry for every type value the
    /// master data uses.
    /// </summary>
    [Header("属性のアイコン群")] public UnityEngine.Sprite[] types;

    // ドーレスパラメータ
    [Header("ドールの属性アイコン")] public Image _DOLL_TYPE;
    [Header("パーツのカテゴリ")] public Text _PARTS_CATEGORY; // 部位

    // 共通パラメータ
    [Header("HP")] public Text _HP;
    [Header("AB")] public Text _AB;
    [Header("SP")] public Text _SP;
    [Header("AT")] public Text _AT;
    [Header("SH")] public Text _SH;
    [Header("DF")] public Text _DF;

    //--------ここから各関数-------


    public void ShowHelp(int type, int id, Action finish=null)
    {
        //非表示
        this.DollRares[0].SetActive(false);
        // Resets the window to a neutral state so markers switched on by an earlier call do not
        // remain; indexes 0 to 3 are touched, so both rarity arrays need at least four entries.
        this.DollRares[1].SetActive(false);
        this.DollRares[2].SetActive(false);
        this.DollRares[3].SetActive(false);
        this.PartsRares[0].SetActive(false);
        this.PartsRares[1].SetActive(false);
        this.PartsRares[2].SetActive(false);
        this.PartsRares[3].SetActive(false);
        this._DOLL_TYPE.gameObject.SetActive(false);
        this._PARTS_CATEGORY.gameObject.SetActive(false);
        this.Doll.SetActive(false);
        this.Parts.SetActive(false);

        // Type 0 and unknown values leave everything hidden and never call finish, and
        // HelpWindowDialog keeps whatever visibility it had. Types 1 and 2 call finish only after
        // the dialog has been filled and shown.
        switch (type)
        {
            case 0:
                //空の場合
                break;
            case 1:
                this.ShowDollHelp(id);
                if (finish != null)
                    finish();
                break;
            case 2:
                this.ShowPartsHelp(id);
                if (finish != null)
                    finish();
                break;
            default:
                break;
        }
    }
    private void ShowDollHelp(int _id)
    {
        MstDoll dollData = ModelManager.MasterDataModel.GetDoll(_id);

        // rarity is a 1-based index here: rarity 1 turns on DollRares[0], so it must lie between 1
        // and the array length.
        this.DollRares[dollData.rarity - 1].SetActive(true);
        // With variation_name empty only basic_name is shown; otherwise both are joined by one
        // space, variation name first.
        this._DollName.text = (string.IsNullOrEmpty(dollData.variation_name)) ? dollData.basic_name : dollData.variation_name +" "+ dollData.basic_name;   //ドーレスのバレエーション名＋ドーレス基本名
        this._DOLL_TYPE.sprite = this.types[dollData.type];
        this._DOLL_TYPE.gameObject.SetActive(true);
        this.Doll.SetActive(true);
        SetParamValue(this._HP, dollData.hp.ToString());
        SetParamValue(this._AB, dollData.ability.ToString());
        SetParamValue(this._SP, dollData.base_speed.ToString());
        SetParamValue(this._AT, dollData.base_melee.ToString());
        SetParamValue(this._SH, dollData.base_shot.ToString());
        SetParamValue(this._DF, dollData.base_defence.ToString());
        this.HelpWindowDialog.gameObject.SetActive(true);
    }

    //パーツ表示処理(必要なデータのみ引数として渡す)
    private void ShowPartsHelp(int _id)
    {
        //マクスデータからパーツデータを取得
        MstParts _MstParts = ModelManager.MasterDataModel.GetParts(_id);

        this.PartsRares[_MstParts.rarity - 1].SetActive(true);

        this._PartsName.text = _MstParts.name;
        this.PartsDesc.text = _MstParts.description;
        this._PARTS_CATEGORY.text = GlobalGameData.GetPartsTypeName(_MstParts.type);
        this._PARTS_CATEGORY.gameObject.SetActive(true);
        this.Parts.SetActive(true);
        SetParamValue(this._HP, _MstParts.hp.ToString());
        SetParamValue(this._AB, _MstParts.ability.ToString());
        SetParamValue(this._SP, _MstParts.speed.ToString());
        SetParamValue(this._AT, _MstParts.melee.ToString());
        SetParamValue(this._SH, _MstParts.shot.ToString());
        SetParamValue(this._DF, _MstParts.defence.ToString());

        Sprite _sprite = null;

        //アイコン
        this._PartsImage.gameObject.SetActive(false);
        // The icon was hidden just above so a sprite from an earlier part does not stay on screen
        // when no new one is found. A nonzero connector_id selects the sprite whose name is its
        // decimal text, e.g. connector_id 12 matches a sprite named "12"; otherwise the shape type
        // is mapped to an index into the general icon list.
        if (_MstParts.connector_id != 0)
        {
            var partslist = SingletonMonoBehaviour<CommonManager>.Instance.m_cmn_Secondpartsicon_List;
            _sprite = partslist.Find(f => f.name == _MstParts.connector_id.ToString());
        }
        else {
            var _index = GlobalUtility._getShapeIndex(_MstParts.shape_type);
            _sprite = SingletonMonoBehaviour<CommonManager>.Instance.m_cmn_partsicon_List[_index];
        }

        // When the lookup yields null the image stays hidden, while the rest of the dialog is
        // still shown.
        if (_sprite != null)
        {
            this._PartsImage.sprite = _sprite;
            this._PartsImage.gameObject.SetActive(true);
        }

        this.HelpWindowDialog.gameObject.SetActive(true);
    }

    //パネル閉じるボタン
    public void OnClickClose()
    {
        // Hides only the dialog; HelpWindowBase is left as it is.
        this.HelpWindowDialog.gameObject.SetActive(false);
        return;
    }
    private void SetParamValue(Text target, string val)
    {
        // Right-aligns the value in a field six characters wide, so "120" becomes three spaces
        // followed by "120"; longer strings are kept whole.
        target.text = string.Format("{0, 6}", val);
    }
}
