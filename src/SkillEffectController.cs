/*
 * Animates one skill or area-bonus banner. startMoveEffect fills in the text or name image and
 * slides the banner from x 325 to x 0 with uTweenPosition. finishMoveEffect lifts it to y -62 with
 * iTween while fading it, then destroys the object. m_isMove blocks a second start on the same
 * instance.
 */
using UnityEngine;
using UnityEngine.UI;
using uTools;
using MasterDataTable;

public class SkillEffectController : MonoBehaviour {
	private int m_state = 0;
	private bool m_isMove = false;
    [SerializeField]
    [Tooltip("スキルエフェクトパーツの移動速度横")]
    public float m_MoveTweenduration_Slide = 0.5f;
    [SerializeField]
    [Tooltip("スキルエフェクトパーツの移動速度上")]
    public float m_MoveTweenduration_Up = 1.0f;
    [SerializeField]
    [Tooltip("スキルエフェクトパーツの透明度の透け速度")]
    public float m_AlphaTweenduration = 0.5f;
	/// <summary>
	/// Slide start, slide end and lift target, in local coordinates; y -92 matches the spawn
	/// position SkillEffecter assigns.
	/// </summary>
	private Vector3 vOrgPos = new Vector3(325f,-92f,0);
	private Vector3 vToPos = new Vector3(0,-92f,0);
	private Vector3 vUpPos = new Vector3(0,-62f,0);

	public void startMoveEffect(int movestate,string skillstr) {
		//移動中は受け付けない。
		if(m_isMove) return;

		// Only the IN_MOVE state starts a slide; other states are ignored and leave m_isMove
		// unset.
		if(movestate == (int)state_staitus.IN_MOVE) {
				transform.Find("Text").gameObject.GetComponent<Text>().text = skillstr;
				//セットする。位置補正
				Vector3 vFromPos = vOrgPos;
				Vector3 vEndPos  = vToPos;
	        	((uTweenPosition)GetComponent(typeof(uTweenPosition))).enabled = true;
    	    	((uTweenPosition)GetComponent(typeof(uTweenPosition))).duration = m_MoveTweenduration_Slide; //移動時間
        		((uTweenPosition)GetComponent(typeof(uTweenPosition))).from = vFromPos;
        		((uTweenPosition)GetComponent(typeof(uTweenPosition))).to = vEndPos;
	
				((uTweenPosition)GetComponent(typeof(uTweenPosition))).Play();
				m_state = movestate;
			m_isMove = true;
		}
	}

	public void startMoveEffect(int movestate, Sprite skillspr) {
		//移動中は受け付けない。
		if(m_isMove) return;

		if(movestate == (int)state_staitus.IN_MOVE) {
			transform.Find("NameImage").gameObject.GetComponent<Image>().sprite = skillspr;
			Vector3 vFromPos = vOrgPos;
			Vector3 vEndPos  = vToPos;
			((uTweenPosition)GetComponent(typeof(uTweenPosition))).enabled = true;
			((uTweenPosition)GetComponent(typeof(uTweenPosition))).duration = m_MoveTweenduration_Slide; //移動時間
			((uTweenPosition)GetComponent(typeof(uTweenPosition))).from = vFromPos;
			((uTweenPosition)GetComponent(typeof(uTweenPosition))).to = vEndPos;
			
			((uTweenPosition)GetComponent(typeof(uTweenPosition))).Play();
			m_state = movestate;
			m_isMove = true;
		}

	}

    public void finishMoveEffect()
    {
		Vector3 vFromPos = vToPos;
		Vector3 vEndPos  = vUpPos;
		// Lift and fade share a 0.4 second window: fade steps run every 0.1 s starting at 0.05 s,
		// and the object is destroyed at 0.4 s.
		float ftime = 0.4f;
		iTween.Stop(this.gameObject);
		iTween.MoveTo(this.gameObject, iTween.Hash("y",vUpPos.y,"islocal",true,
			"time",ftime,"easetype",iTween.EaseType.easeOutSine));
		//上に移動して見えなく
		this.InvokeRepeating("changeSetAlpha",0.05f,0.1f);
			m_state = (int)state_staitus.IN_UP;
    	    Invoke("DestroyMoveEffect",ftime);
    }

	private float col_alpha = 1.0f;
	public void changeSetAlpha() {
		gameObject.GetComponent<Image>().color = new Color(1,1,1,col_alpha);
		transform.Find("NameImage").GetComponent<Image>().color = new Color(1,1,1,col_alpha);
		// Alpha is applied before it is lowered, so successive ticks set 1.0, 0.85, 0.7 and 0.55.
		// It stops being lowered once it is no longer above 0.1.
		if(col_alpha > 0.1f)
			col_alpha-=0.15f;
		
	}



	public void DestroyMoveEffect() {
		// Ends the repeating fade together with the object.
		CancelInvoke("changeSetAlpha");
		GameObject.Destroy(this.gameObject);

	}
}
