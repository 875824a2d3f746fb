/*
 * Sets the sprite, tint and rotation of the connection-effect image from a part's type, and uses
 * the master-data icon name to tell extension parts apart. ChangeSprite is the entry point.
 * IsAttackParts and GetAttackPartsType both look up the part by its master ID and test substrings
 * of its icon name.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// PartsConnectEffectに使用するリソースを管理するクラス
/// </summary>
public class PartsConnectEffectResource : MonoBehaviour {
    [Header("【スプライト切り替え対象のImage】")]
    [SerializeField]
    private Image _PartsConnectSpriteTarget;

    /// <summary>
    /// Shown only for defence parts; ChangeSprite hides it for every other type.
    /// </summary>
    [Header("【スプライト切り替え対象のImage(防御パーツ用)】")]
    [SerializeField]
    private Image _PartsConnectSpriteTarget2;

    [Header("【格闘,射撃パーツ】")]
    [SerializeField]
    private Sprite _PartsConnectSpriteAttackShoot;
    [Header("【防御パーツ】")]
    [SerializeField]
    private Sprite _PartsConnectSpriteDefence;
    [Header("【コアパーツ】")]
    [SerializeField]
    private Sprite _PartsConnectSpriteCore;
    [Header("【拡張パーツ】")]
    [SerializeField]
    private Sprite _PartsConnectSpriteExtension;
    [Header("【着せ替えパーツ】")]
    [SerializeField]
    private Sprite _PartsConnectSpriteCostume;

    //ビュー変更
    public void ChangeSprite(SO_PartsBaseParam param)
    {
        // Each case sets only the fields it needs. The rotation and the second target are reset
        // first, so an earlier Defence or shape-2 call does not carry over to a different part type.
        _PartsConnectSpriteTarget.transform.localRotation = Quaternion.identity;
        _PartsConnectSpriteTarget2.gameObject.SetActive(false);
        switch(param.i_type)
        {
            //格闘パーツ
            case (int)SO_PartsBaseParam.PartsType.PARTS_TYPE_WRESTLE:
                // Wrestle and shoot parts share one sprite and differ only in tint; the same two
                // tints are reused for extension parts below.
                _PartsConnectSpriteTarget.sprite = _PartsConnectSpriteAttackShoot;
                _PartsConnectSpriteTarget.color = new Color32(255, 79, 0, 255);
                // Shape 2 turns the sprite a quarter turn about Z; the reset at the top of
                // ChangeSprite undoes this for the next call.
                if (param.shape_id == 2)
                {
                    _PartsConnectSpriteTarget.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 90));
                }
                break;

            //射撃パーツ
            case (int)SO_PartsBaseParam.PartsType.PARTS_TYPE_SHOOT:
                _PartsConnectSpriteTarget.sprite = _PartsConnectSpriteAttackShoot;
                _PartsConnectSpriteTarget.color = new Color32(0, 244, 255, 255);
                if (param.shape_id == 2)
                {
                    _PartsConnectSpriteTarget.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 90));
                }
                break;

            //防御パーツ
            case (int)SO_PartsBaseParam.PartsType.PARTS_TYPE_DEFENCE:
                _PartsConnectSpriteTarget.sprite = _PartsConnectSpriteDefence;
                _PartsConnectSpriteTarget.color = new Color32(0, 56, 255, 255);
                _PartsConnectSpriteTarget2.sprite = _PartsConnectSpriteDefence;
                _PartsConnectSpriteTarget2.color = new Color32(0, 56, 255, 255);
                _PartsConnectSpriteTarget2.gameObject.SetActive(true);
                break;

            //拡張パーツ
            case (int)SO_PartsBaseParam.PartsType.PARTS_TYPE_EXTENSION:
                // Costume icons take priority; any other extension part, including one whose icon
                // matches none of the keywords, gets the extension sprite.
                PARTS_PARAM _param = GetAttackPartsType(param);
                if (_param == PARTS_PARAM.PARTS_PARAM_CHANGE)
                {
                    _PartsConnectSpriteTarget.sprite = _PartsConnectSpriteCostume;
                    _PartsConnectSpriteTarget.color = new Color32(255, 46, 108, 255);
                }
                else
                {
                    _PartsConnectSpriteTarget.sprite = _PartsConnectSpriteExtension;
                    // Extension parts with an attack keyword in the icon get the wrestle tint, and
                    // all others get the shoot tint.
                    if (IsAttackParts(param))
                    {
                        _PartsConnectSpriteTarget.color = new Color32(255, 79, 0, 255);
                    }
                    else
                    {
                        GetAttackPartsType(param);
                        _PartsConnectSpriteTarget.color = new Color32(0, 244, 255, 255);
                    }
                }
                break;

            //コアパーツ
            case (int)SO_PartsBaseParam.PartsType.PARTS_TYPE_CORE:
                _PartsConnectSpriteTarget.sprite = _PartsConnectSpriteCore;
                _PartsConnectSpriteTarget.color = new Color32(255, 0, 237, 255);
                break;

            //それ以外はアタッカーの色
            default:
                // Any type not listed keeps the attack/shoot sprite but uses the core tint.
                _PartsConnectSpriteTarget.sprite = _PartsConnectSpriteAttackShoot;
                _PartsConnectSpriteTarget.color = new Color32(255, 0, 237, 255);
                break;
        }
    }

    /// <summary>
    /// Returns true when the part's icon name contains any of the three attack keywords; each call
    /// looks the part up again through ModelManager's master data.
    /// </summary>
    public bool IsAttackParts(SO_PartsBaseParam param)
    {
        MasterDataModel.MstParts m = ModelManager.MasterDataModel.GetParts(param.i_masterID);
        if(m.icon.Contains("attack_cooldown") || m.icon.Contains("attack_damageup") || m.icon.Contains("attack_evolution")) {
            return true;
        }
        return false;
    }

	/// <summary>
	/// Tests the keywords in a fixed order and returns the first match, so an icon that contains
	/// both an attack keyword and costume is reported as the attack kind; with no match the result
	/// is PARTS_PARAM_MAX.
	/// </summary>
	public PARTS_PARAM GetAttackPartsType(SO_PartsBaseParam param)
    {
        PARTS_PARAM _param = PARTS_PARAM.PARTS_PARAM_MAX;
        MasterDataModel.MstParts m = ModelManager.MasterDataModel.GetParts(param.i_masterID);

        if (m.icon.Contains("attack_cooldown"))
        {
            _param = PARTS_PARAM.PARTS_PARAM_COOLDOWN;
        }
        else if(m.icon.Contains("attack_damageup"))
        {
            _param = PARTS_PARAM.PARTS_PARAM_DAMAGEUP;
        }
        else if (m.icon.Contains("attack_evolution"))
        {
            _param = PARTS_PARAM.PARTS_PARAM_EVOLUTION;
        }
        else if(m.icon.Contains("costume"))
        {
            _param = PARTS_PARAM.PARTS_PARAM_CHANGE;
        }

        return _param;
    }

    /// <summary>
    /// PARTS_PARAM_MAX doubles as the no-match result of GetAttackPartsType.
    /// </summary>
    public enum PARTS_PARAM
    {
        PARTS_PARAM_COOLDOWN, //クールダウン
        PARTS_PARAM_DAMAGEUP, //ダメージアップ
        PARTS_PARAM_EVOLUTION, //追加効果
        PARTS_PARAM_CHANGE, //着せ替え
        PARTS_PARAM_MAX,
    }
}
