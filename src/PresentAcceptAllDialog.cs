/*
 * Confirmation dialog for claiming every present. Yes closes it, shows the connecting screen and
 * requests all presents, handing the response to the linked PresentMenu; the other handlers only
 * close it. Each handler does nothing while EventSystemUtil.CheckTapAvailable returns false.
 */
using UnityEngine;

public class PresentAcceptAllDialog : GeneralDialog
{
    // ===========================================================
    [SerializeField]
    private PresentMenu _presentMenu;

    // ============================ Button-Event ============================

    public void OnClick_ButtonYes()
    {
        if (!EventSystemUtil.CheckTapAvailable()) { return; }

        this.Close();

        UIManager.Instance.setVisibleConnectingScreen(true);
        ModelManager.SetCoroutine(APIManager.Instance.GetPresentAll((UserDataModel.GetPresentAllResponse res) =>
        {
            // The connecting screen is hidden before PresentMenu handles the result.
            UIManager.Instance.setVisibleConnectingScreen(false);
            this._presentMenu.OnCompletedGetPresentAll(res);
        }));
    }

    public void OnClick_ButtonNo()
    {
        if (!EventSystemUtil.CheckTapAvailable()) { return; }
        this.Close();
    }

    public void OnClick_ButtonClose()
    {
        if (!EventSystemUtil.CheckTapAvailable()) { return; }
        this.Close();
    }
    public void OnClick_BackGround()
    {
        if (!EventSystemUtil.CheckTapAvailable()) { return; }
        this.Close();
    }
}
