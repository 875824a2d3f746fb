/*
 * Slides a plate between its starting local position and x = 0 (same y, z = 0) using
 * uTweenPosition. m_Move records which end the plate is at, and the serialized m_LR chooses which
 * end counts as the first move. m_isMove ignores clicks while a tween runs. onFinishUTweenMove,
 * called at tween end, turns the button arrow 180° about y, clears m_isMove and runs the optional
 * callback.
 */
using UnityEngine;
using uTools;
using UnityEngine.UI;

public class pzPlateScrollMove : MonoBehaviour
{
	[SerializeField]
	private int m_LR;
	private bool m_isMove;
	private int m_Move;
	private float m_MoveSpeed = 0.325f;

	private Vector3 orgPos;
	private System.Action actEndCallback;

	void Start ()
	{
		// orgPos is captured in Start, so a move requested before Start would tween around the
		// zero vector.
		orgPos = this.transform.localPosition;
	}
		
	// Update is called once per frame
	void Update ()
	{
	}

	/// <summary>
	/// The direction comes from m_LR and m_Move, not from the argument. The callback is stored
	/// after the tween starts, which still works because it is read only when the move finishes.
	/// The callback is replaced even if the click is ignored mid-move.
	/// </summary>
	public void setMoveAction(System.Action callback = null)
	{
		this.onClickMoveButton (0);
		this.actEndCallback = callback;
	}

	public void onClickMoveButton(int LR)
	{
		if (this.m_isMove) {
			return;
		}
		// With m_LR 0 and orgPos (300, 10, 0), the first move goes to (0, 10, 0) and the next one
		// returns. With m_LR 1 the two legs are reversed.
		if (this.m_Move == 0) {
			if (this.m_LR == 0) {
				this.transform.GetComponent<uTweenPosition> ().from = this.orgPos;
				this.transform.GetComponent<uTweenPosition> ().to = new Vector3(0,this.orgPos.y,0);
			} else {
				this.transform.GetComponent<uTweenPosition> ().from = new Vector3(0,this.orgPos.y,0);
				this.transform.GetComponent<uTweenPosition> ().to = this.orgPos;
			}

			this.transform.GetComponent<uTweenPosition> ().Reset ();
			this.transform.GetComponent<uTweenPosition> ().duration = this.m_MoveSpeed;
			this.transform.GetComponent<uTweenPosition> ().enabled = true;
			this.transform.GetComponent<uTweenPosition> ().Play ();
			this.m_Move = 1;
			this.m_isMove = true;
		}
		else if(this.m_Move == 1) {

			if (this.m_LR == 0) {
				this.transform.GetComponent<uTweenPosition> ().from = new Vector3(0,this.orgPos.y,0);
				this.transform.GetComponent<uTweenPosition> ().to = this.orgPos;
			} else {

				this.transform.GetComponent<uTweenPosition> ().from = this.orgPos;
				this.transform.GetComponent<uTweenPosition> ().to = new Vector3(0,this.orgPos.y,0);
			}

			this.transform.GetComponent<uTweenPosition> ().Reset ();
			this.transform.GetComponent<uTweenPosition> ().duration = this.m_MoveSpeed;
			this.transform.GetComponent<uTweenPosition> ().enabled = true;
			this.transform.GetComponent<uTweenPosition> ().Play ();
			this.m_isMove = true;
			this.m_Move = 0;
		}
	}
		
	public void onFinishUTweenMove(int LR)
	{
		Vector3 angle;
		angle = this.transform.Find("Button_Move/Image").localEulerAngles;
		// Adding 180 to y turns the arrow around after every finished move.
		angle.y = angle.y + 180.0f;
		this.transform.Find ("Button_Move/Image").localEulerAngles = angle;
		this.transform.GetComponent<uTweenPosition> ().enabled = false;
		this.m_isMove = false;
		if(this.actEndCallback != null){
			this.actEndCallback.Invoke();
		}
	}

	/// <summary>
	/// Lets outside code block clicks, or release a block, without running a tween.
	/// </summary>
	public void setisMoveState(bool bmv)
	{
		this.m_isMove = bmv;
	}

}
