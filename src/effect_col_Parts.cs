/*
 * Replays this object's uTweenColor using settings captured in Awake. It can fade forward from the
 * from color to the to color, fade towards rColor instead, or end with a fade back. bTween marks a
 * running effect, bRev records which start ran, and bchg tracks the two-call end sequence.
 */
using UnityEngine;


public class effect_col_Parts : MonoBehaviour {

	/// <summary>
	/// Copies of the tween's inspector values, put back on every replay because the start and end
	/// methods overwrite from and to.
	/// </summary>
	private uTools.EaseType col_easeType;
    private uTools.LoopStyle col_loopStype;
    private float col_delay;
    private float col_duration;
	private Color fcol;
	private Color tcol;

	[SerializeField,Tooltip("反転エフェクト用")]
	private Color rColor;

	private bool bRev = false;
	private bool bTween = false;
	//ループで使用する
	private int bchg = 0;

	// Use this for initialization
	void Awake () {

		Transform chg = transform;

		uTools.uTweenColor tweena = chg.GetComponent<uTools.uTweenColor>();
		if(tweena != null){
	        col_easeType = tweena.easeType ;
	        col_loopStype = tweena.loopStyle ;
	        col_delay = tweena.delay ;
	        col_duration = tweena.duration ;
	
			fcol = tweena.from;
			tcol = tweena.to;

			// Disabled so that nothing plays until a start method runs.
			tweena.enabled = false;
			bTween = false;
		}
	}


	public void effectStart()
	{
		// Ignores a restart while an effect runs. Only the second effectEnd call clears bTween,
		// and effectRevStart has no such check.
		if(bTween){return;}

		Transform chg = transform;

		//色
		uTools.uTweenColor tweena = chg.GetComponent<uTools.uTweenColor>();
		if(tweena != null){
			tweena.Reset();

			tweena.from = fcol;
			tweena.to = tcol;
			tweena.enabled = true;
			tweena.easeType = col_easeType;
			tweena.loopStyle = col_loopStype;
			tweena.delay = col_delay;
			tweena.duration = col_duration;
			tweena.Play(uTools.PlayDirection.Forward);

			bchg =0;
			bRev = false;
			bTween = true;

		}

	}

	public void effectRevStart()
	{
		Transform chg = transform;

		//色
		uTools.uTweenColor tweena = chg.GetComponent<uTools.uTweenColor>();
		if(tweena != null){
			tweena.Reset();

			tweena.from = fcol;
			tweena.to = rColor;
			tweena.enabled = true;
			tweena.easeType = col_easeType;
			tweena.loopStyle = col_loopStype;
			tweena.delay = col_delay;
			tweena.duration = col_duration;
			tweena.Play(uTools.PlayDirection.Forward);

			bchg =0;
			bRev = true;
			bTween = true;
		}

	}



	public void effectEnd()
	{
		Transform chg = transform;
		
		//色
		uTools.uTweenColor tweena = chg.GetComponent<uTools.uTweenColor>();
		if(tweena != null){

			// The first call tweens from the color the last start aimed at back to fcol and sets
			// bchg to 1. A second call stops the tween and lets effectStart run again.
			if( bchg == 0){

				tweena.Reset();

				if(bRev){
					tweena.from = rColor;
					tweena.to = fcol;
				}else{
					tweena.from = tcol;
					tweena.to = fcol;
				}

				tweena.enabled = true;
				tweena.easeType = col_easeType;
				tweena.loopStyle = col_loopStype;
				tweena.delay = col_delay;
				tweena.duration = col_duration;
				tweena.Play(uTools.PlayDirection.Forward);

				bchg = 1;
				
			}else if(bchg == 1){
				tweena.enabled = false;
				bTween = false;
			}
			
		}
	}




}
