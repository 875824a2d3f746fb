/*
 * Records which button of a retry/cancel dialog was pressed, so that polling code can read the
 * outcome. activate(true) resets the result to StillUnknown and shows the dialog object. Each
 * button handler stores its result and then hides the dialog. Callers poll
 * isWaitingSomethingPressed until it turns false, then check isResultRetry or isResultCancel.
 */
using UnityEngine;
using UnityEngine.UI;

public class RetryCancelDialogManager : SingletonMonoBehaviour<RetryCancelDialogManager>
{
    public GameObject ref_RetryCancelDialog;

    public enum PressedButtonResultType {
        StillUnknown,
        Retry,
        Cancel
    }

    private PressedButtonResultType m_type = PressedButtonResultType.StillUnknown;
    
    private PressedButtonResultType currentResultType() { return m_type; }

    protected override void initOnAwake( ) {
    }
    
    public void OnPressedRetryButton() {
        setResult( PressedButtonResultType.Retry );
        activate( false );
    }

    public void OnPressedCancelButton() {
        setResult( PressedButtonResultType.Cancel );
        activate( false );
    }

    private void setResult( PressedButtonResultType type ) {
        m_type = type;
    }

    private void resetParams() {
        m_type = PressedButtonResultType.StillUnknown;
    }

    public bool isResultRetry() {
        return m_type == PressedButtonResultType.Retry;
    }

    public bool isResultCancel() {
        return m_type == PressedButtonResultType.Cancel;
    }

    public bool isWaitingSomethingPressed() {
        return m_type == PressedButtonResultType.StillUnknown;
    }
    
    /// <summary>
    /// Only showing the dialog resets the result, so after it closes the last answer stays readable
    /// until the next activate(true).
    /// </summary>
    public void activate( bool flag ) {
        if( flag ) {
            resetParams();
        }
        ref_RetryCancelDialog.SetActive( flag );
    }
}
