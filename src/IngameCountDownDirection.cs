/*
 * Hides its object at start. Play looks up the Animator and starts the CountDown state. Update
 * hides the object again once that state has played to its end.
 */
using System.Collections;
using UnityEngine;

public class IngameCountDownDirection : MonoBehaviour {
	private Animator DirectionAnimator;

	public void Play() {
		DirectionAnimator = GetComponent<Animator>();
		DirectionAnimator.Play("CountDown");
	}

	// Use this for initialization
	private IEnumerator Start () {
		gameObject.SetActive(false);
		yield break;
	}
	
	// Update is called once per frame
	void Update () {
		if (DirectionAnimator != null) {
			AnimatorStateInfo info = DirectionAnimator.GetCurrentAnimatorStateInfo(0);

			if (info.IsName("CountDown") && info.normalizedTime >= 1.0f) {
				gameObject.SetActive(false);
			}
		}
	}
}
