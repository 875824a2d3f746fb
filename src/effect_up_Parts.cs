/*
 * Plays a slide-and-fade on this UI element with its uTweenPosition and uTweenAlpha, restoring the
 * settings captured in Awake before each run. effectStart moves from fPos to tPos, and
 * effectRevStart slides back from tPos to fPos with the same alpha fade. effectEnd hides the
 * object. effect_up_Ctrl calls these on its effect_line and effect_Arrow children.
 */
using UnityEngine;


public class effect_up_Parts : MonoBehaviour {
	
    /// <summary>
    /// Snapshot of both tweens' inspector settings. Awake reads both components without a null
    /// check, so both must exist, even though the start methods test for null.
    /// </summary>
    private uTools.EaseType pos_easeType;
    private uTools.LoopStyle pos_loopStype;
    private float pos_delay;
    private float pos_duration;
	private Vector3 fPos;
	private Vector3 tPos;
	
    private uTools.EaseType col_easeType;
    private uTools.LoopStyle col_loopStype;
    private float col_delay;
    private float col_duration;

	// Use this for initialization
	void Awake () {

	    Transform chg = transform;

		// Positionの初期設定
		pos_easeType = chg.GetComponent<uTools.uTweenPosition>().easeType;
        pos_loopStype = chg.GetComponent<uTools.uTweenPosition>().loopStyle;
        pos_delay = chg.GetComponent<uTools.uTweenPosition>().delay;
        pos_duration = chg.GetComponent<uTools.uTweenPosition>().duration;
		fPos = chg.GetComponent<uTools.uTweenPosition>().from;
        tPos = chg.GetComponent<uTools.uTweenPosition>().to;

        col_easeType = chg.GetComponent<uTools.uTweenAlpha>().easeType;
        col_loopStype = chg.GetComponent<uTools.uTweenAlpha>().loopStyle;
        col_delay = chg.GetComponent<uTools.uTweenAlpha>().delay;
        col_duration = chg.GetComponent<uTools.uTweenAlpha>().duration;
    }


	public void effectStart()
	{
		Transform chg = transform;

		//一度画像を表示させる
		chg.gameObject.SetActive (true);


		//  アニメーション
		uTools.uTweenPosition tweenp = chg.GetComponent<uTools.uTweenPosition>();
		if(tweenp != null){
			
			tweenp.Reset();

			tweenp.easeType = pos_easeType;
			tweenp.loopStyle = pos_loopStype;
			tweenp.delay = pos_delay;
			tweenp.duration = pos_duration;

			tweenp.from = fPos;
			tweenp.to = tPos;
			// Places the element at the start point right away, before the tween's first update.
			chg.localPosition = tweenp.from;

			tweenp.enabled = true;
            tweenp.Play(uTools.PlayDirection.Forward);
			
		}	

		  //  アルファ
		uTools.uTweenAlpha tweena = chg.GetComponent<uTools.uTweenAlpha>();
		if(tweena != null){
			// Sets the Image to white at the tween's from alpha so the fade begins there. Any
			// other tint on the Image is replaced.
			chg.GetComponent<UnityEngine.UI.Image>().color = new	Color(1f, 1f, 1f, tweena.from);

			tweena.Reset();
		
			tweena.enabled = true;
			tweena.easeType = col_easeType;
			tweena.loopStyle = col_loopStype;
			tweena.delay = col_delay;
			tweena.duration = col_duration;
			tweena.Play(uTools.PlayDirection.Forward);
		}

	}

	public void effectRevStart()
	{
		Transform chg = transform;

		//一度画像を表示させる
		chg.gameObject.SetActive (true);


		//  アニメーション
		uTools.uTweenPosition tweenp = chg.GetComponent<uTools.uTweenPosition>();
		if(tweenp != null){
			
			tweenp.Reset();

			tweenp.easeType = pos_easeType;
			tweenp.loopStyle = pos_loopStype;
			tweenp.delay = pos_delay;
			tweenp.duration = pos_duration;

			// Ends are swapped so the element slides back from tPos to fPos, while the alpha plays
			// its usual forward fade.
			tweenp.from = tPos;
			tweenp.to = fPos;
			chg.localPosition = tPos;

			tweenp.enabled = true;
            tweenp.Play(uTools.PlayDirection.Forward);
			
		}	

		  //  アルファ
		uTools.uTweenAlpha tweena = chg.GetComponent<uTools.uTweenAlpha>();
		if(tweena != null){
			chg.GetComponent<UnityEngine.UI.Image>().color = new	Color(1f, 1f, 1f, tweena.from);

			tweena.Reset();
		
			tweena.enabled = true;
			tweena.easeType = col_easeType;
			tweena.loopStyle = col_loopStype;
			tweena.delay = col_delay;
			tweena.duration = col_duration;
			tweena.Play(uTools.PlayDirection.Forward);
		}
	}


	/// <summary>
	/// Deactivating the object hides it and stops its tweens from updating. The next start method
	/// reactivates it.
	/// </summary>
	public void effectEnd()
	{
		Transform chg = transform;

		//一度画像を非表示にさせる
		chg.gameObject.SetActive (false);
	}




}
