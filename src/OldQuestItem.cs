/*
 * Past-quest list entry holding a label and a button; SetQuestText only replaces the label's text.
 */
using UnityEngine;
using UnityEngine.UI;

public class OldQuestItem : MonoBehaviour
{
  [Header("クエストのテキスト")]
  public Text quest_text;
  [Header("クエストのボタン")]
  public Button quest_button;

  public void SetQuestText( string txt )
  {
    this.quest_text.text = txt;
  }
}
