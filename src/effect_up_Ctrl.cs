/*
 * Button handlers for an effect built from three children found by name. effect_line and
 * effect_Arrow each run an effect_up_Parts. EffectImage's uTweenColor is set up here in code. A
 * renamed child makes Find return null, and the handler then throws.
 */
using UnityEngine;

public class effect_up_Ctrl : MonoBehaviour {

	private uTools.EaseType pos_easeType;
    private uTools.LoopStyle pos_loopStype;
    private float pos_delay;
    private float pos_duration;

    private uTools.EaseType col_easeType;
    private uTools.LoopStyle col_loopStype;
    private float col_delay;
    private float col_duration;

    private uTools.EaseType arw_pos_easeType;
    private uTools.LoopStyle arw_pos_loopStype;
    private float arw_pos_delay;
    private float arw_pos_duration;

    private uTools.EaseType arw_col_easeType;
    private uTools.LoopStyle arw_col_loopStype;
    private float arw_col_delay;
    private float arw_col_duration;

    // Use this for initialization
	void Start () {
	
	}

	/// <summary>
	/// Plays both parts forward and pulses EffectImage between opaque white and half-transparent
	/// yellow. The PingPong loop at 0.15 s keeps it flashing until effectEnd hides it.
	/// </summary>
	public void OnclickButton_effectStart()
	{
		Transform chg = transform.Find ("effect_line");
		chg.GetComponent<effect_up_Parts>().effectStart();

		chg = transform.Find ("effect_Arrow");
		chg.GetComponent<effect_up_Parts>().effectStart();

		chg = transform.Find ("EffectImage");
		chg.gameObject.SetActive (true);
		chg.GetComponent<uTools.uTweenColor>().enabled = true;
		chg.GetComponent<uTools.uTweenColor>().Reset();
		chg.GetComponent<uTools.uTweenColor>().loopStyle = uTools.LoopStyle.PingPong;
		chg.GetComponent<uTools.uTweenColor>().from = new Color(1f, 1f, 1f, 1f);
		chg.GetComponent<uTools.uTweenColor>().to = new Color(1f, 1f, 0.5f, 0.5f);
		chg.GetComponent<uTools.uTweenColor>().duration  = 0.15f;
		chg.GetComponent<uTools.uTweenColor>().Play(uTools.PlayDirection.Forward);
	}

	/// <summary>
	/// Runs only effect_line in reverse, leaving effect_Arrow as it is. The EffectImage flash
	/// starts from the yellow color instead of white.
	/// </summary>
	public void OnclickButton_effectRevStart()
	{
		Transform chg = transform.Find ("effect_line");
		chg.GetComponent<effect_up_Parts>().effectRevStart();

		chg = transform.Find ("EffectImage");
		chg.gameObject.SetActive (true);
		chg.GetComponent<uTools.uTweenColor>().enabled = true;
		chg.GetComponent<uTools.uTweenColor>().Reset();
		chg.GetComponent<uTools.uTweenColor>().loopStyle = uTools.LoopStyle.PingPong;
		chg.GetComponent<uTools.uTweenColor>().from = new Color(1f, 1f, 0.5f, 0.5f);
		chg.GetComponent<uTools.uTweenColor>().to = new Color(1f, 1f, 1f, 1f);
		chg.GetComponent<uTools.uTweenColor>().duration  = 0.15f;
		chg.GetComponent<uTools.uTweenColor>().Play(uTools.PlayDirection.Forward);
	}


    /// <summary>
    /// Ends both parts, which hides them, then hides EffectImage so its looping flash no longer
    /// shows.
    /// </summary>
    public void OnclickButton_effectEnd()
	{
		Transform chg = transform.Find ("effect_line");
		chg.GetComponent<effect_up_Parts>().effectEnd();

		chg = transform.Find ("effect_Arrow");
		chg.GetComponent<effect_up_Parts>().effectEnd();

		chg = transform.Find ("EffectImage");
		chg.gameObject.SetActive (false);
	}
}
