/*
 * Shows tap feedback for the first touch only. Start clones a tap particle prefab five times into
 * a pool and keeps the prefab itself inactive. Update advances every pooled system and the hold
 * effect by unscaled delta time, so effects keep playing when Time.timeScale is zero. On a touch
 * Began it plays the next pooled system round-robin and restarts the hold effect at the world
 * point; on Moved only the hold effect follows the finger. setEnable stops both simulation and
 * touch handling.
 */
using UnityEngine;
using System.Collections.Generic;


public class TouchEffect : MonoBehaviour {

	public static TouchEffect instance;


	public bool isEnable{get;private set;}

	[SerializeField]
	private Camera targetCamera;


	private const int MAX_PARTICLE_NUM = 5;

	[SerializeField]
	private GameObject tapEf_prefab;
	[SerializeField]
	ParticleSystem HoldEf;

	int indexNum = 0;

	List<ParticleSystem> pList = new List<ParticleSystem>();

	void Awake(){
		// A second instance destroys its own GameObject and the first remains registered.
		if (instance != null) {
			Object.Destroy (gameObject);
		} else {
			instance = this;
		}
	}

	void OnDestroy(){
		if (instance == this) {
			instance = null;
		}
	}

	// Use this for initialization
	void Start () {

		isEnable = true;


		// Children are used only when the serialized references are left empty.
		if (tapEf_prefab == null) {
			tapEf_prefab = transform.FindChild ("ef_al_tap").gameObject;
		}
		if (targetCamera == null) {
			targetCamera = transform.FindChild ("tapEfCamera").GetComponent<Camera> ();
		}
		if (HoldEf == null) {
			HoldEf = transform.FindChild ("holdEffect").GetComponent<ParticleSystem> ();
		}

		tapEf_prefab.SetActive (false);

		for (int i = 0; i < MAX_PARTICLE_NUM; i++) {
			
			// Clones are activated but stopped, so they appear only when played from Update.
			GameObject tmp = Object.Instantiate<GameObject> (tapEf_prefab) ;
			tmp.transform.SetParent(this.transform);
			tmp.gameObject.SetActive(true);
			ParticleSystem tmpP = tmp.GetComponent<ParticleSystem> ();
			tmpP.Stop ();

			pList.Add (tmpP);
		}
		tapEf_prefab.gameObject.SetActive (false);
	
	}
	
	// Update is called once per frame
	void Update () {

		if (!isEnable) {
			return;
		}

		for (int i = 0; i < pList.Count; i++) {
			// Arguments are delta time, include children, and no restart, which advances the
			// existing state.
			pList [i].Simulate (Time.unscaledDeltaTime, true, false);
		}
		HoldEf.Simulate (Time.unscaledDeltaTime, true, false);

		Vector3 clickpoint;
		clickpoint = new Vector3 ();
		clickpoint.z = 0;

		bool isClick = false;
		bool isClickRepeat = false;

		// Simulation above still runs with no touch, so effects already playing finish.
		if (Input.touchCount == 0)return;
		Touch wkTouch = Input.touches [0]; // touch0 is fixed. because other touches ignored.

		if (wkTouch.phase == TouchPhase.Began) {
			clickpoint.x = wkTouch.position.x;
			clickpoint.y = wkTouch.position.y;
			isClick = true;
		}

		if (wkTouch.phase == TouchPhase.Moved) {
			clickpoint.x = wkTouch.position.x;
			clickpoint.y = wkTouch.position.y;
			isClickRepeat = true;
		}


		if (isClick) {
			
			// convert screen to world ( camera to pos)
			Vector3 worldPoint = targetCamera.ScreenToWorldPoint(clickpoint);

			//// TapEffect ////


			// Start ParticleSystem here.

			ParticleSystem tapEf = pList[indexNum];
			indexNum ++;
			// Wraps the pool index: after the fifth tap it returns to 0, so the sixth tap restarts
			// the oldest effect.
			indexNum %= MAX_PARTICLE_NUM;

			tapEf.transform.position = worldPoint;
			tapEf.Stop();
			tapEf.Play();

			//// HoldEffect ////

			HoldEf.Stop();
			HoldEf.transform.position = worldPoint;
			HoldEf.Play();

		} else if(isClickRepeat) {
			// convert screen to world ( camera to pos)
			Vector3 worldPoint2 = targetCamera.ScreenToWorldPoint(clickpoint);
			HoldEf.transform.position = worldPoint2;
		}

	}

	public void setEnable( bool _isEnable)
	{
		isEnable = _isEnable;
	}
}
