/*
 * Shows a stat chart built from four child images, each scaled on two axes so that power, speed,
 * technique and IQ set their extents. It also flashes its colour through a uTweenColor on the same
 * object. Awake caches the tween's inspector settings, disables the tween and collapses the chart
 * to zero. effectStartMesh and effectEndMesh then run a two-stage colour effect, orange to white
 * and then white to green, after which a caller-supplied callback runs.
 */
using UnityEngine;
using uTools;

public class MeshTriangleController : MonoBehaviour
{

    public GameObject tri_00 = null;
    public GameObject tri_01 = null;
    public GameObject tri_02 = null;
    public GameObject tri_03 = null;

    private Color cGren = new Color(60f / 255f, 180f / 255f, 60f / 255f, 1.0f);
    private Color cOran = new Color(255f / 255f, 180f / 255f, 0f / 255f, 1.0f);
    

    private uTweenColor ucol;
    private EaseType col_easeType;
    private LoopStyle col_loopStype;
    private float col_delay;
    private float col_duration;
    private Color fcol, tcol;

    /// <summary>
    /// Effect stage: 0 after effectStartMesh, and 1 once effectEndMesh has started the
    /// white-to-green tween.
    /// </summary>
    private int nmode = 0;
    
    private System.Action mCallBack = null;

    void Awake()
    {
        Transform trans = this.transform;

        ucol = trans.GetComponent<uTweenColor>();
        if (ucol != null)
        {
            col_easeType = ucol.easeType;
            col_loopStype = ucol.loopStyle;
            col_delay = ucol.delay;
            col_duration = ucol.duration;
            fcol = ucol.from;
            tcol = ucol.to;
            // Disabling the tween keeps it from playing until an effect call enables it again.
            ucol.enabled = false;
        }

        checkTriMesh();
        updateMeshParam(0.0f, 0.0f, 0.0f, 0.0f);
    }

    /// <summary>
    /// Each triangle takes one stat on y and another on x: tri_00 power and IQ, tri_01 power and
    /// speed, tri_02 technique and IQ, tri_03 technique and speed. Only the named axes change, and
    /// z keeps its current value. Zero on every stat shrinks all four to nothing.
    /// </summary>
    public void updateMeshParam(float fPow, float fSpd, float fTec, float fIQ)
    {
        checkTriMesh();

        Vector3 curS;

        curS = tri_00.transform.localScale;
        curS.y = fPow;
        tri_00.gameObject.transform.localScale = curS;

        curS = tri_01.transform.localScale;
        curS.y = fPow;
        tri_01.gameObject.transform.localScale = curS;
        curS = tri_01.transform.localScale;
        curS.x = fSpd;
        tri_01.gameObject.transform.localScale = curS;

        curS = tri_03.transform.localScale;
        curS.x = fSpd;
        tri_03.gameObject.transform.localScale = curS;

        curS = tri_02.transform.localScale;
        curS.y = fTec;
        tri_02.gameObject.transform.localScale = curS;

        curS = tri_03.transform.localScale;
        curS.y = fTec;
        tri_03.gameObject.transform.localScale = curS;

        curS = tri_00.transform.localScale;
        curS.x = fIQ;
        tri_00.gameObject.transform.localScale = curS;

        curS = tri_02.transform.localScale;
        curS.x = fIQ;
        tri_02.gameObject.transform.localScale = curS;
    }

    // チェック
    void checkTriMesh()
    {
        // Each missing reference is looked up by child name; a child that does not exist makes
        // .gameObject throw on the null Transform.
        if (!tri_00) { tri_00 = transform.Find("Img_tri_00").gameObject; }
        if (!tri_01) { tri_01 = transform.Find("Img_tri_01").gameObject; }
        if (!tri_02) { tri_02 = transform.Find("Img_tri_02").gameObject; }
        if (!tri_03) { tri_03 = transform.Find("Img_tri_03").gameObject; }
    }

    /// <summary>
    /// Stores the callback, resets the stage to 0 and restarts the tween from orange to white with
    /// the cached settings. Without a uTweenColor, only the callback is stored.
    /// </summary>
    public void effectStartMesh(System.Action callback)
    {
        mCallBack = callback;

        if (ucol != null)
        {
            ucol.Reset();
            ucol.from = this.cOran;
            ucol.to = Color.white;
            ucol.enabled = true;
            ucol.easeType = col_easeType;
            ucol.loopStyle = col_loopStype;
            ucol.delay = col_delay;
            ucol.duration = col_duration;
            ucol.Play(uTools.PlayDirection.Forward);
            nmode = 0;
        }
    }

    /// <summary>
    /// Needs two calls to finish. The first call, in stage 0, plays white to green and moves to
    /// stage 1; the next call returns to stage 0 and invokes the callback. With no callback stored,
    /// the stage stays at 1, and without a uTweenColor the first branch does nothing.
    /// </summary>
    public void effectEndMesh()
    {
        if (nmode == 0)
        {
            if (ucol != null)
            {
                ucol.Reset();
                ucol.from = Color.white;
                ucol.to = this.cGren;
                ucol.enabled = true;
                ucol.easeType = col_easeType;
                ucol.loopStyle = col_loopStype;
                ucol.delay = col_delay;
                ucol.duration = col_duration;
                ucol.Play(uTools.PlayDirection.Forward);
                nmode = 1;
            }
                
        }
        else
        {
            if (mCallBack != null)
            {
                nmode = 0;
                mCallBack();
            }

        }
    }
}
