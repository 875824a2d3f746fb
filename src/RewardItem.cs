/*
 * Shows one reward in the reward dialog. A help button opens an info popup for the icon's type and
 * id, and RearityEffectSet plays the appearance animation and effect matching the item's rarity.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 報酬ダイアログ内のUI
/// </summary>
public class RewardItem : MonoBehaviour 
{
	[Header("CharaPartsIcon")]
	public CharaPartsIcon _CharaPartsIcon;
	[Header("画像")]
	public Image _image;
	[Header("アイコン")]
	public Image _icon;
	[Header("ステータス")]
	public Text _status;
	[Header("ステータス")]
	public GameObject _new;
	// エフェクトオブジェクト(ノーマル)
	[SerializeField]
	private GameObject NormalEffect;
	// エフェクトオブジェクト(レア演出)
	[SerializeField]
	private GameObject RareEffect;
	// 出現アニメーション
	[SerializeField]
	private Animation SetAnimation;
	// アニメーションクリップ
	[SerializeField]
	private AnimationClip[] animations;

	// レアリティ
	private int _ItemRarity;
	public int ItemRarity
	{
		get { return _ItemRarity; }
		set {}
	}

	/// <summary>
	/// 情報ダイアログを表示
	/// </summary>
	public void OnClickHelp()
	{
		// Anchors the help popup at the current mouse position.
		UIManager.Instance.ShowHelp(Input.mousePosition, _CharaPartsIcon.Type, _CharaPartsIcon.Id);
	}

	/// <summary>
	/// レアリティ毎の演出を設定
	/// </summary>
	public void RearityEffectSet(int type , int id){
		// Dolls and parts above rarity 2 get animations[1] with RareEffect; others get
		// animations[0] with NormalEffect. A missing master record plays nothing, and other
		// product types always use the normal pair; a rarity 3 part takes the rare path.
		switch ((Defs.ProductType)type) {
		case Defs.ProductType.DOLL:
			MasterDataModel.MstDoll tmpDoll=ModelManager.MasterDataModel.GetDoll(id);
			if (tmpDoll != null) {
				if (tmpDoll.rarity>2) {
					SetAnimation.Play (animations [1].name);
					RareEffect.SetActive(true);
				} else {
					SetAnimation.Play (animations [0].name);
					NormalEffect.SetActive(true);
				}
			}
			break;
		case Defs.ProductType.PARTS:
			MasterDataModel.MstParts tmpParts = ModelManager.MasterDataModel.GetParts (id);
			if (tmpParts != null) {
				if (tmpParts.rarity > 2) {
					SetAnimation.Play (animations [1].name);
					RareEffect.SetActive(true);
				} else {
					SetAnimation.Play (animations [0].name);
					NormalEffect.SetActive(true);
				}
			}
			break;
		default:
			SetAnimation.Play (animations [0].name);
			NormalEffect.SetActive(true);
			break;
		}
	}
}
