using UnityEngine;

public class DoubleTap : MonoBehaviour {
	/// <summary>
	/// 初回タップがあったかどうか
	/// </summary>
	private bool isDoubleTapStart;
	
	/// <summary>
	/// シングルタップかダブルタップか時間を数えるストップウォッチ
	/// </summary>
	private float doubleTapTime;
	
	private bool _LG = false;
	
	
	
	void Start () {
	
	}
	
	
	void Update () {
	
	}
	
	/// <summary>
	/// Determines whether this instance is double tap.
	/// </summary>
	/// <returns><c>true</c> if this instance is double tap; otherwise, <c>false</c>.</returns>
	public tapState checkDoubleTap(){
		// Must be called every frame, since the wait is counted by adding Time.deltaTime.
		if(isDoubleTapStart){//1つ目のtap入力を確認するフラグtrueなら、ストップウォッチをスタート
			//カウントスタート
			doubleTapTime += Time.deltaTime;
			
			//ダブルタップ判定の間にタップが入力されたら、ダブルタップと判定する
			if(doubleTapTime<0.3f){
				if(Input.GetMouseButtonDown(0)){
					//1回目のタップからの時間が0.3秒以内に起こったらダブルタップ
					if(_LG)Debug.Log("double tap");
					
					isDoubleTapStart = false;
					doubleTapTime = 0;
					return tapState.Double;
				}
			}else{
				//一定時間たってもタップされなかったらシングルタップ
				//ストップウォッチの値は0.3f以上になっている
				if(_LG)Debug.Log("reset");
				// A single tap is reported only after the 0.3 second window runs out, so it always
				// comes at least that late.
				isDoubleTapStart = false;
				doubleTapTime = 0;
				return tapState.Single;
			}
			
		}else{
			//最初のタップを判定する
			if(Input.GetMouseButtonDown(0)){
				if(_LG)Debug.Log("down");
				
				isDoubleTapStart = true;
			}
		}
		// Returned on every frame while no decision has been made yet.
		return tapState.none;
	}
	
	/// <summary>
	///　返却用タップstate
	/// </summary>
	public enum tapState {none = 0,Single,Double};
}
