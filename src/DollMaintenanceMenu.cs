/*
 * Drives the doll repair screen, where a row of capsule UI objects mirrors the shared repair list
 * in GlobalGameData. Each list entry holds a lock state (i_Status), a repair state
 * (i_RepairStatus), a doll id and an end time. On the first Update the list is built or read and
 * every capsule is redrawn, then two repeating timers start: one each second for normal repairs
 * and one every 0.1 s for high-speed ones. A timer finishes a repair through
 * GlobalGameData.RepairDollParam and clearRepairPod. Button handlers pick a capsule, switch to the
 * doll page, take the doll given through setSelectDollID, and write state and end time into the
 * shared entry before drawing it; index i names the same capsule in m_CapsuleList, l_RepairList
 * and m_TmpHS.
 */
using System.Collections.Generic;
using UnityEngine;

public class DollMaintenanceMenu : UIBase
{

    //タイトル名（SceneChangeManager の scenelist のアドレスと合わせる）
    string strSceneTitleList = "ドール整備画面";

    [SerializeField]
    GameObject m_UnLockDialog;

    [SerializeField]
    [Tooltip("修復カプセルのリスト")] public List<GameObject> m_CapsuleList = new List<GameObject>();

    [SerializeField]
    public List<Sprite> sprImage = new List<Sprite>();

    /// <summary>
    /// Page 0 is the capsule view and page 1 is where a doll is chosen: clicking a capsule calls
    /// UpdatePage(1), and each decide or close handler calls UpdatePage(0).
    /// </summary>
    public List<GameObject> m_PageList = new List<GameObject>();

    private string m_HighSpeedMsg = "高速修復材を使用して高速回復を行いますか？";
    private string m_UnLockMsg = "修理チェアを拡張しますか？";

    /// <summary>
    /// Read as minutes for a normal repair (AddMinutes) and as seconds for a high-speed one
    /// (AddSeconds), so 30 gives 30 minutes or 30 seconds.
    /// </summary>
    private float m_fRepairTime = 30.0f;

    /// <summary>
    /// Per-capsule seconds added to the end time on every 0.1 s tick while that capsule is in state
    /// 4; a negative value pulls the end time earlier.
    /// </summary>
    private double[] m_TmpHS;

    /// <summary>
    /// Starts at 0, the same page InitPage leaves visible, so the first UpdatePage hides the right
    /// page.
    /// </summary>
    private int m_NowPage;

    private int m_selectCapsuleID;
    /// <summary>
    /// Used as an index into l_DollList, not as a doll's i_id; the repair entry stores the i_id
    /// read at that index.
    /// </summary>
    private int m_selectDollID;

    protected override void Awake()
    {
        UIManager.Instance.commonHeader.SetBackScene("RootMenu");
        UIManager.Instance.commonHeader.SetSceneTitle(strSceneTitleList);
    }

    protected override void Start()
    {
        InitPage();
    }

    protected override void Update()
    {
        // Initialized comes from UIBase; this guard makes setup and both timers start once, on the
        // first frame after Start has shown page 0.
        if (Initialized == false)
        {
            //初期化処理　
            InitializeProc();

            Initialized = true;

            //時間のリアルタイム更新
            float interval = 1.0f;      // 繰り返し
            float delay = 0.0f;         // Invoke後の開始までの時間
            string methodName = "RepairTimeUpdate";    // 動かすメソッド名

            // InvokeRepeating finds the method by its name string, so renaming RepairTimeUpdate or
            // RepairTimeHighSpeedUpdate stops that timer with no compile error.
            InvokeRepeating(methodName, delay, interval);

            //時間のリアルタイム更新
            interval = 0.1f;      // 繰り返し
            delay = 0.0f;         // Invoke後の開始までの時間
            methodName = "RepairTimeHighSpeedUpdate";    // 動かすメソッド名

            InvokeRepeating(methodName, delay, interval);
        }
    }

    /*-------------------------------------------------------------------*/
    // 初期化
    /*-------------------------------------------------------------------*/
    public void InitializeProc()
    {
        //修復リスト作成
        if (GlobalGameData.gData.m_gmdata.l_RepairList.Count <= 0)
        {
            // Six entries are made only when the saved list is empty. The first two (i < 2) start
            // unlocked, and all start in repair state 2, the idle state clearRepairPod also
            // returns to.
            for (int i = 0; i < 6; i++)
            {
                SO_RepairCapsuleData data = new SO_RepairCapsuleData();
                GlobalGameData.gData.m_gmdata.l_RepairList.Add(data);

                if (i < 2)
                {
                    data.i_Status = 1;
                }
                else
                {
                    data.i_Status = 0;
                }

                data.i_RepairStatus = 2;
            }
        }

        //解放表示
        bool flag = false;
        // Loops over capsules but reads l_RepairList[i], so the repair list must hold at least as
        // many entries as there are capsules. Only the first locked capsule shows its unlock
        // button, while every locked one has its select button disabled. Example: statuses
        // 1,1,0,0,0,0 show Btn_UnLock on capsule 2 and disable selection on capsules 2 to 5.
        for (int i = 0; i < m_CapsuleList.Count; i++)
        {
            switch (GlobalGameData.gData.m_gmdata.l_RepairList[i].i_Status)
            {
                case 0:
                    if (flag == false)
                    {
                        Transform child = m_CapsuleList[i].transform.Find("Btn_UnLock");
                        child.gameObject.SetActive(true);
                        flag = true;
                    }
                    {
                        Transform child = m_CapsuleList[i].transform.Find("Btn_Select");
                        child.gameObject.GetComponent<UnityEngine.UI.Button>().interactable = false;
                    }
                    break;
                case 1:
                    break;
            }
        }

        //修復中表示
        for (int i = 0; i < GlobalGameData.gData.m_gmdata.l_RepairList.Count; i++)
        {
            // State 3 is a running normal repair. Its doll is looked up by i_id with Find, not by
            // list index as in OnclickButton_DecideNormal.
            if (GlobalGameData.gData.m_gmdata.l_RepairList[i].i_RepairStatus == 3)
            {
                int dollID = GlobalGameData.gData.m_gmdata.l_RepairList[i].i_DollID;
                SO_DollBoardParams DollData = GlobalGameData.gData.m_gmdata.l_DollList.Find(d => d.i_id == dollID);

                //ドール表示
                {
                    Transform child = m_CapsuleList[i].transform.Find("DollImage");
                    UnityEngine.UI.Image img = child.gameObject.GetComponent<UnityEngine.UI.Image>();
                    img.sprite = debug_getDollSprite(DollData.i_dollTypeID);
                    child.gameObject.SetActive(true);
                }

                //高速の表示
                {
                    Transform child = m_CapsuleList[i].transform.Find("Btn_HighSpeed");
                    child.gameObject.SetActive(true);
                }

                //HPバー表示
                {
                    Transform child = m_CapsuleList[i].transform.Find("HPBarBase");
                    child.gameObject.SetActive(true);
                }
                {
                    Transform child = m_CapsuleList[i].transform.Find("HPBarBase/HP_Now");
                    // The HP ratio scales the bar on x only; for example, 30 of 120 HP gives 0.25.
                    float hp = ((float)DollData.i_Hp) / ((float)DollData.i_HpMax);
                    child.localScale = new Vector3(hp, 1, 1);
                }

                //残り時間表示
                {
                    Transform child = m_CapsuleList[i].transform.Find("TimeTextBase");
                    child.gameObject.SetActive(true);
                }
                {
                    Transform child = m_CapsuleList[i].transform.Find("TimeTextBase/Text");
                    // Shows the end time as a clock time until the first RepairTimeUpdate tick,
                    // which runs with no delay, replaces it with the time left.
                    child.gameObject.GetComponent<UnityEngine.UI.Text>().text = GlobalGameData.gData.m_gmdata.l_RepairList[i].tmRepair.ToString("HH:mm:ss");
                }
            }
        }
        //高速タイマーリスト初期化
        m_TmpHS = new double[GlobalGameData.gData.m_gmdata.l_RepairList.Count];
        // Zeroing means that a capsule already in state 4 when the screen opens gets no extra
        // step. Its end time then moves only when OnclickBUtton_SelectHighSpeed sets a new step.
        for (int i = 0; i < GlobalGameData.gData.m_gmdata.l_RepairList.Count; i++)
        {
            m_TmpHS[i] = 0.0;
        }
    }

    public void setSelectDollID(int id)
    {
        m_selectDollID = id;
    }

    public void InitPage()
    {
        for (int i = 0; i < m_PageList.Count; i++)
        {
            m_PageList[i].SetActive(false);
        }

        // Needs at least one page in m_PageList.
        m_PageList[0].SetActive(true);
    }

    public void UpdatePage(int newpg)
    {
        // The old page is hidden by the stored index before it is replaced. newpg must be a valid
        // index into m_PageList.
        m_PageList[m_NowPage].SetActive(false);
        m_NowPage = newpg;
        m_PageList[m_NowPage].SetActive(true);
    }

    public void UnLockCapsule()
    {
        bool flag = false;
        // The flag makes only the first locked capsule unlock, setting it to status 1 and repair
        // state 2. The unlock button then moves to the next capsule in the list. Example: statuses
        // 1,1,0,0 make capsule 2 usable and show the button on capsule 3.
        for (int i = 0; i < m_CapsuleList.Count; i++)
        {
            switch (GlobalGameData.gData.m_gmdata.l_RepairList[i].i_Status)
            {
                case 0:
                    if (flag == false)
                    {
                        GlobalGameData.gData.m_gmdata.l_RepairList[i].i_Status = 1;
                        GlobalGameData.gData.m_gmdata.l_RepairList[i].i_RepairStatus = 2;

                        Transform child = m_CapsuleList[i].transform.Find("Btn_Select");
                        child.gameObject.GetComponent<UnityEngine.UI.Button>().interactable = true;

                        child = m_CapsuleList[i].transform.Find("Btn_UnLock");
                        child.gameObject.SetActive(false);
                        flag = true;

                        if (i + 1 < m_CapsuleList.Count)
                        {
                            child = m_CapsuleList[i + 1].transform.Find("Btn_UnLock");
                            child.gameObject.SetActive(true);
                        }
                    }
                    break;
                case 1:
                    break;
            }
        }
    }

    public void RepairTimeUpdate()
    {
        System.DateTime nowtm = GlobalGameData.GetDateTimeNow();

        for (int i = 0; i < GlobalGameData.gData.m_gmdata.l_RepairList.Count; i++)
        {
            SO_RepairCapsuleData DollData = GlobalGameData.gData.m_gmdata.l_RepairList[i];

            switch (DollData.i_RepairStatus)
            {
                case 3:
                    // Once the clock reaches the end time, the doll is repaired and the capsule
                    // cleared. Before that, the time left is redrawn, but only when the text
                    // object's own activeSelf flag is set, whatever its parents' state.
                    if (nowtm >= DollData.tmRepair)
                    {
                        GlobalGameData.RepairDollParam(DollData.i_DollID);

                        clearRepairPod(i);
                    }
                    else
                    {
                        Transform child = m_CapsuleList[i].transform.Find("TimeTextBase/Text");

                        if (child.gameObject.activeSelf)
                        {
                            string nowLeft = GlobalGameData.GetLeftTime(nowtm, DollData.tmRepair);
                            child.gameObject.GetComponent<UnityEngine.UI.Text>().text = nowLeft;
                        }
                    }
                    break;
                default:
                    break;
            }
        }
    }

    public void RepairTimeHighSpeedUpdate()
    {
        System.DateTime nowtm = GlobalGameData.GetDateTimeNow();

        for (int i = 0; i < GlobalGameData.gData.m_gmdata.l_RepairList.Count; i++)
        {
            SO_RepairCapsuleData DollData = GlobalGameData.gData.m_gmdata.l_RepairList[i];

            switch (DollData.i_RepairStatus)
            {
                case 4:
                    //修復終了時間加算
                    System.DateTime newtm = DollData.tmRepair.AddSeconds(m_TmpHS[i]);
                    DollData.tmRepair = newtm;

                    if (nowtm >= DollData.tmRepair)
                    {
                        GlobalGameData.RepairDollParam(DollData.i_DollID);

                        clearRepairPod(i);
                    }
                    else
                    {
                        Transform child = m_CapsuleList[i].transform.Find("TimeTextBase/Text");

                        if (child.gameObject.activeSelf)
                        {
                            string nowLeft = GlobalGameData.GetLeftTime(nowtm, DollData.tmRepair);
                            child.gameObject.GetComponent<UnityEngine.UI.Text>().text = nowLeft;
                        }
                    }
                    break;
                default:
                    break;
            }
        }
    }

    public void OnclickBUtton_SelectUnLock(int id)
    {

        // In the callback, pressButton 2 confirms and 3 does nothing. Confirming unlocks the first
        // locked capsule and shows m_UnLockDialog, which OnclickButton_CloseUnLock hides again.
        UIManager.OpenDialog(1,
        m_UnLockMsg,
        (pressButton) =>
        {
        // ここでボタンの種類ごとの処理
        if (pressButton == 2)
            {
                UnLockCapsule();

                m_UnLockDialog.SetActive(true);
            }
            if (pressButton == 3)
            {
            }
            return;
        },
        true
        );
    }

    public void OnclickBUtton_SelectHighSpeed(int id)
    {

        UIManager.OpenDialog(1,
        m_HighSpeedMsg,
        (pressButton) =>
        {
        // ここでボタンの種類ごとの処理
        if (pressButton == 2)
            {
                System.DateTime nowtm = GlobalGameData.GetDateTimeNow();

                //秒の計算
                System.TimeSpan Lefttm = nowtm - GlobalGameData.gData.m_gmdata.l_RepairList[id].tmRepair;

                m_TmpHS[id] = Lefttm.TotalSeconds / 10.0;

                // Switching to state 4 hands the capsule from the 1 s timer to the 0.1 s timer,
                // since each timer handles only its own state.
                GlobalGameData.gData.m_gmdata.l_RepairList[id].i_RepairStatus = 4;
            }
            if (pressButton == 3)
            {
            }
            return;
        },
        true
        );
    }

    public void OnclickBUtton_DollSelect(int id)
    {
        // Remembers the capsule for the decide handlers, which run after a doll is chosen on page
        // 1.
        m_selectCapsuleID = id;

        UpdatePage(1);
    }

    public void OnclickButton_ChangeScene(string sceneName)
    {
        ///シーン変更　第二引数でロードタイプ指定
        SceneChangeManager.Instance.startChangeScene(sceneName, SceneChangeManager.LoadingType.Image, false, true);
    }

    public void OnclickButton_CloseUnLock()
    {
        m_UnLockDialog.SetActive(false);
    }

    public void OnclickButton_CloseDialog()
    {
        UpdatePage(0);
    }

    public void OnclickButton_DecideNormal()
    {
        // Writes the shared entry first, so the time text below reads the new end time.
        SetRepairStatus();

        // Same index as SetRepairStatus uses, so the drawn doll matches the stored i_id.
        SO_DollBoardParams DollData = GlobalGameData.gData.m_gmdata.l_DollList[m_selectDollID];

        //ドール表示
        {
            Transform child = m_CapsuleList[m_selectCapsuleID].transform.Find("DollImage");
            UnityEngine.UI.Image img = child.gameObject.GetComponent<UnityEngine.UI.Image>();
            img.sprite = debug_getDollSprite(DollData.i_dollTypeID);
            child.gameObject.SetActive(true);
        }

        //高速の表示
        {
            Transform child = m_CapsuleList[m_selectCapsuleID].transform.Find("Btn_HighSpeed");
            child.gameObject.SetActive(true);
        }

        //HPバー表示
        {
            Transform child = m_CapsuleList[m_selectCapsuleID].transform.Find("HPBarBase");
            child.gameObject.SetActive(true);
        }
        {
            Transform child = m_CapsuleList[m_selectCapsuleID].transform.Find("HPBarBase/HP_Now");
            float hp = ((float)DollData.i_Hp) / ((float)DollData.i_HpMax);
            child.localScale = new Vector3(hp, 1, 1);
        }

        //残り時間表示
        {
            Transform child = m_CapsuleList[m_selectCapsuleID].transform.Find("TimeTextBase");
            child.gameObject.SetActive(true);
        }
        {
            Transform child = m_CapsuleList[m_selectCapsuleID].transform.Find("TimeTextBase/Text");
            child.gameObject.GetComponent<UnityEngine.UI.Text>().text = GlobalGameData.gData.m_gmdata.l_RepairList[m_selectCapsuleID].tmRepair.ToString("HH:mm:ss");
        }

        UpdatePage(0);
    }

    public void OnclickButton_DecideHighSpeed()
    {
        // Unlike the normal path, only the doll image is drawn. The high-speed button is hidden,
        // since this capsule already runs in state 4.
        SetHighRepairStatus();

        //ドール表示
        {
            Transform child = m_CapsuleList[m_selectCapsuleID].transform.Find("DollImage");
            UnityEngine.UI.Image img = child.gameObject.GetComponent<UnityEngine.UI.Image>();
            img.sprite = debug_getDollSprite(GlobalGameData.gData.m_gmdata.l_DollList[m_selectDollID].i_dollTypeID);
            child.gameObject.SetActive(true);
        }

        //高速の表示
        {
            Transform child = m_CapsuleList[m_selectCapsuleID].transform.Find("Btn_HighSpeed");
            child.gameObject.SetActive(false);
        }

        UpdatePage(0);
    }

    public void SetRepairStatus()
    {
        GlobalGameData.gData.m_gmdata.l_RepairList[m_selectCapsuleID].i_RepairStatus = 3;

        System.DateTime tm = GlobalGameData.GetDateTimeNow();

        // A normal repair ends m_fRepairTime minutes from now, 30 minutes by default.
        GlobalGameData.gData.m_gmdata.l_RepairList[m_selectCapsuleID].tmRepair = tm.AddMinutes(m_fRepairTime);

        GlobalGameData.gData.m_gmdata.l_RepairList[m_selectCapsuleID].i_DollID = GlobalGameData.gData.m_gmdata.l_DollList[m_selectDollID].i_id;
    }


    public void SetHighRepairStatus()
    {
        GlobalGameData.gData.m_gmdata.l_RepairList[m_selectCapsuleID].i_RepairStatus = 4;

        System.DateTime tm = GlobalGameData.GetDateTimeNow();

        GlobalGameData.gData.m_gmdata.l_RepairList[m_selectCapsuleID].tmRepair = tm.AddSeconds(m_fRepairTime);

        //秒の計算
        System.TimeSpan Lefttm = tm - GlobalGameData.gData.m_gmdata.l_RepairList[m_selectCapsuleID].tmRepair;

        m_TmpHS[m_selectCapsuleID] = Lefttm.TotalSeconds / 10.0;
        GlobalGameData.gData.m_gmdata.l_RepairList[m_selectCapsuleID].i_DollID = GlobalGameData.gData.m_gmdata.l_DollList[m_selectDollID].i_id;
    }


    public void clearRepairPod(int idx)
    {
        SO_RepairCapsuleData DollData = GlobalGameData.gData.m_gmdata.l_RepairList[idx];

        // Only the repair state is reset. i_DollID and tmRepair stay as they were, and both timers
        // skip state 2.
        DollData.i_RepairStatus = 2;

        //ドール表示
        {
            Transform child = m_CapsuleList[idx].transform.Find("DollImage");
            child.gameObject.SetActive(false);
        }

        //高速の表示
        {
            Transform child = m_CapsuleList[idx].transform.Find("Btn_HighSpeed");
            child.gameObject.SetActive(false);
        }

        //HPバー表示
        {
            Transform child = m_CapsuleList[idx].transform.Find("HPBarBase");
            child.gameObject.SetActive(false);
        }

        //残り時間表示
        {
            Transform child = m_CapsuleList[idx].transform.Find("TimeTextBase");
            child.gameObject.SetActive(false);
        }
    }

    public Sprite debug_getDollSprite(int idx)
    {
        // Keeps the last decimal digit by subtracting the tens: 23 loses 20 and leaves 3, while 18
        // leaves 8, which the cap below turns into 6.
        int tens =  idx / 10;
        tens = tens * 10;
        idx = idx - tens;

        if (idx > 6)
        {
            idx				=	6;	//黒のドール
        }

        return sprImage[idx];
    }

}
