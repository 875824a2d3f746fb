/*
 * Shows short messages in the doll dialog and plays matching voice clips, using Invoke to clear
 * the text after a delay. Combo feedback is chosen by combo count from two parallel arrays, where
 * an empty message means that count gets no feedback.
 */
using UnityEngine;
using UnityEngine.UI;

public class PuzzleDollMessageControl : MonoBehaviour {

    [SerializeField]
    public GameObject m_DollMessageDlg;

    /// <summary>
    /// Indexed by combo count; the empty entries (0, 2 and 5) show nothing. voiceList holds the
    /// matching clip IDs at the same indices.
    /// </summary>
    private string[] msgList = new string[] {
        "",
        "コンボ成立！",
        "",
        "グッドです！",
        "ベリー　グッド！",
        "",
        "エクセレントです！"
	};

    private string[] voiceList = new string[] {
        "",
        "018",
        "",
        "019",
        "020",
        "",
        "021"
    };

    private bool isMsgDisp;
    private const float alert_offtime = 1.0f;

    public void setAlertComboMessage(string msg, float offtime = alert_offtime)
    {
        m_DollMessageDlg.transform.Find("AlertMsg").GetComponent<Text>().text = msg;
        m_DollMessageDlg.SetActive(true);
        isMsgDisp   =   true;
        Invoke("endAlertComboMessage", offtime);
    }

    public void setAlertErrorMessage(string msg, float offtime = alert_offtime)
    {
        // Skips a repeat of the message already on screen, so repeated failed drops do not restart
        // its timer.
        if(m_DollMessageDlg.transform.Find("AlertMsg").GetComponent<Text>().text == msg &&
            isMsgDisp == true)
        {
            return;
        }
        m_DollMessageDlg.transform.Find("AlertMsg").GetComponent<Text>().text = msg;
        m_DollMessageDlg.SetActive(true);
        isMsgDisp   =   true;
        Invoke("endAlertComboMessage", offtime);
    }

    public void setAlertComboID(int comboID, int numCombo, float offtime = alert_offtime)
    {
        //コンボ数が配列の長さを超えてたら配列の最後のメッセージを表示
        if(numCombo >= msgList.Length)
        {
            DollVoiceCtrl.Instance.DoVoice("021");
            setAlertComboMessage(msgList[6], offtime);
            return;
        }

        // Only counts 1, 3, 4 and 6 show a message and play a voice.
        if(msgList[numCombo] != string.Empty)
        {
            DollVoiceCtrl.Instance.DoVoice(voiceList[numCombo]);
            setAlertComboMessage(msgList[numCombo], offtime);
        }

        return;
    }

	public void endAlertComboMessage()
    {
        // Clears the text and the flag but leaves the dialog object active.
        m_DollMessageDlg.transform.Find("AlertMsg").GetComponent<Text>().text = "";
        isMsgDisp   =   false;
    }


    public void attachDollImage(Sprite img)
    {
        m_DollMessageDlg.transform.Find("DollImage").GetComponent<Image>().sprite    =   img;
    }

}
