/*
 * Pops up a text label, raises it in two steps and fades it out, then destroys its own object.
 * SetDrawText sets the start position, text and colour, then starts StartTextMove, which chains
 * two NORVIRIX.Fade.FloatFade runs with a wait between them.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// ドロップした際に出てくるTEXTの制御クラス
/// コールバックにGX4.Fadeを使用しています
/// </summary>
public class PuzzleDrawText : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup     DrawTextGroup;
    [SerializeField]
    private Text            DrawText;
    [SerializeField]
    private Text            DrawTextUiAdditive;
    [Header("上昇するまで")]
    [SerializeField]
    private float           popUpTime;
    [SerializeField]
    private float           popUpPosY;
    [Header("上昇後の待ち時間")]
    [SerializeField]
    private float           waitTime;
    [Header("フェードするまで")]
    [SerializeField]
    private float           movePosTime;
    [SerializeField]
    private float           movePosY;

    private Vector3         DrawPos;
    private Color           DrawColor;

    void Awake()
    {
        DrawPos                = Vector3.zero;
        base.transform.localPosition = Vector3.zero;
        DrawText.text          = string.Empty;
        DrawTextUiAdditive.text = string.Empty;
        DrawColor              = DrawText.color;
    }

    /// <summary>
    /// Phase one raises the label by popUpPosY over popUpTime. After waitTime, phase two raises it
    /// movePosY further while the canvas group fades. The int casts move it in whole units.
    /// </summary>
    IEnumerator StartTextMove()
    {
        float   posY            = 0.0f;

        yield return StartCoroutine(
            NORVIRIX.Fade.FloatFade( _f =>
                {
                    posY = 
                        (int)Mathf.Lerp( 0, popUpPosY, _f);
                    base.transform.localPosition = new Vector3(DrawPos.x, (DrawPos.y + posY), 0.0f);
                }, popUpTime, true ));

        yield return new WaitForSeconds(waitTime);

        yield return StartCoroutine(
            NORVIRIX.Fade.FloatFade( _f =>
            {
                posY = 
                    (int)Mathf.Lerp(0, movePosY, _f);
                base.transform.localPosition = new Vector3(DrawPos.x, (DrawPos.y + popUpPosY + posY), 0.0f);
                // Mathf.Lerp clamps its input, so the alpha falls from 1 to 0 as _f goes from 0 to
                // 1.
                float    d_f = Mathf.Lerp( 0.0f, 1.0f, _f);
                DrawTextGroup.alpha = 1.0f - d_f;
            }, movePosTime, true ));

        Destroy(this.gameObject);
        yield break;
    }

    /// <summary>
    /// 描画するテキストを渡す
    /// </summary>
    /// <param name="_text"></param>
    public void SetDrawText(string _text, Vector3 _pos, Color _color)
    {
        //初期座標を渡す
        DrawPos = _pos;
        // Starting below the target by both rises makes the label finish exactly at _pos. Example:
        // with _pos.y 100, popUpPosY 20 and movePosY 30, it starts at 50, rises to 70, then rises
        // to 100.
        DrawPos.y -= ( movePosY + popUpPosY );
        base.transform.localPosition = DrawPos;

        //色の指定があれば色とテキストを修正
        if(_text.Contains("color"))
        {
            // A tag such as "<color=#FF0000>Hit</color>" is first stripped to "#FF0000>Hit". The
            // characters before the first '>' become the colour string, and removing "#FF0000>"
            // leaves "Hit". The Contains test matches "color" anywhere in the text.
            string  _delete_data = _text.Replace("<color=", string.Empty);
            _delete_data = _delete_data.Replace("</color>", string.Empty);
            string data  = string.Empty;
            foreach(char c in _delete_data)
            {
                if (c.ToString() == ">")
                {
                    break;
                }
                //文字列をつなげて渡す
                data += c.ToString();
            }

            _delete_data = _delete_data.Replace(data + ">", string.Empty);
            // A failed parse is only logged; the text is still shown.
            if(!ColorUtility.TryParseHtmlString(data, out DrawColor))
            {
                Debug.Log("color:try parse html Error");
            }
           

            this.DrawText.text  =  _delete_data;
            this.DrawTextUiAdditive.text = _delete_data;
        }
        else
        {
            //通常
            DrawColor = _color;

            DrawText.text   = _text;
            DrawTextUiAdditive.text = _text;
        }

        this.DrawText.color = DrawColor;
        // The additive copy takes the new colour but keeps its own alpha.
        this.DrawTextUiAdditive.color = 
           new Color( DrawColor.r, DrawColor.g, DrawColor.b, DrawTextUiAdditive.color.a);
        //テキストの移動開始
        StartCoroutine(StartTextMove());
    }
}
