/*
 * Inspector references for an enemy entry's icon, attribute, rarity, power text and leader marker.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnemyItem : MonoBehaviour
{
  [Header("アイコン")]
  public Image _Icon;
  [Header("属性")]
  public Image _Type;
  [Header("レア")]
  public Image _Rare;
  [Header("パワー")]
  public Text _Power;
  [Header("リーダー")]
  public GameObject _Leader;
}
