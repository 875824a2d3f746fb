using UnityEngine;
using System.Collections;
using UnityEngine.Events;

/// <summary>
/// 自動シーケンスコンポーネント.
/// 各splash画面について、アニメーションさせつつ時間を待ち、次のシーケンスへ移行させます.
/// 各splash画面のCanvasにアタッチして利用します.
/// </summary>
public class AutoSequenceWindow : MonoBehaviour
{
	[SerializeField]
	protected bool PlayOnAwake;
	
	[SerializeField]
	protected UnityEvent NextEvent; // シーケンス終了時のイベント(このスクリプトが付いているキャンバスを非表示にしたりすると良いかも.)


	/// <summary>
	/// シーケンスを開始させます.
	/// </summary>
	public void StartSequence()
	{
		// StartCoroutine fails on an inactive object, so the object is turned on first.
		if ( gameObject.activeInHierarchy == false )
		{
			// 非表示の場合は表示させます.
			gameObject.SetActive( true );
		}
		this.StartCoroutine( Sequence() );
	}


	/// <summary>
	/// シーケンス中. 
	/// シーケンス中にキレイな形で終了させたい場合はここを継承してうまいことやってください。
	/// </summary>
	/// <returns>シーケンスの返り値としての<see cref="T:System.Collections.IEnumerator"/></returns>
	protected virtual IEnumerator Sequence()
	{
		// 1秒待ちます
		yield return new WaitForSeconds( 1.0f );

		// The base sequence waits one second and then runs NextEvent once.
		this.NextEvent.Invoke();
	}


	/// <summary>
	/// [Unity Message] 開始時のイベント
	/// </summary>
	protected virtual void Start ()
	{
		// Despite its name, the flag is read in Start, so the sequence begins one step after
		// Awake.
		if ( this.PlayOnAwake == true )
		{
			this.StartSequence();
		}
	}
}
