/*
 * Event banner entry whose lock state greys the banner, disables its button and shows a lock icon,
 * and whose time label is prefixed to match that state.
 */
using UnityEngine;
using UnityEngine.UI;

public class EventQuestItem : MonoBehaviour
{
  [Header("バナー")]
  public Image banner;
  [Header("タイトル")]
  public Text title;
  [Header("残り時間")]
  public Text limit;
  [Header("所持ポイントタイトル")]
  public Text PointTitle;
  [Header("所持ポイント値")]
  public Text PointValue;
  [Header("ボタン")]
  public Button button;
  [Header("ロックされていたときに表示するアイコン")]
  public Image locked_icon;

  // イベント情報
  bool ItemLock;

  /// <summary>
  /// 残り時間があれば表示する
  /// </summary>
  public void SetQuestText( string text = "" ) {
    // An empty string leaves the label as it was; otherwise the prefix reads "あと" while locked
    // (time until start) and "残り" when unlocked (time remaining).
    if ( text.Length > 0 ) {
      if ( ItemLock ) {
        text = "あと" + text;
      } else {
        text = "残り" + text;
      }
      if (limit.text != text)
      {
        limit.text = text;
        limit.gameObject.SetActive(true);
      }
    }
  }

  public void SetLock( bool isLock = false ) {
    // Acts only on a change; since ItemLock starts false, an initial SetLock(false) leaves the
    // prefab's button, icon and colour untouched.
    if ( ItemLock != isLock ) {
      ItemLock = isLock;
      button.interactable = !isLock;
      locked_icon.gameObject.SetActive(ItemLock);
      if( ItemLock ) {
        banner.color = new Color(0.5f, 0.5f, 0.5f);
      } else {
        banner.color = Color.white;
      }
    }
  }
}
