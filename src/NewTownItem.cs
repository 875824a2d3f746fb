/*
 * Inspector references for a level-select line: colour images plus parents that stretch and rotate
 * it.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewTownItem: MonoBehaviour
{
  // レベル選択ラインの関係
  public Image Line;                    // ラインの色
  public Image LineBG;                  // ライン背景の色
  public RectTransform SlideArea;       // ライン伸びる方向の親
  public RectTransform RotateParent;    // ライン伸びる先方向更新の親
}
