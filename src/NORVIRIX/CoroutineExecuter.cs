/*
 * Runs one coroutine through ExecCRAndDie and removes its own component when that ends, or at once
 * through StopCRs.
 */
using UnityEngine;
using System.Collections;

namespace NORVIRIX
{
	public class CoroutineExecuter : MonoBehaviour
	{
		public CoroutineExecuter()
		{
		}

		//Coroutineの実行＆実行完了後に破棄して進行を止める
		public IEnumerator ExecCRAndDie( IEnumerator _routine )
		{
			yield return StartCoroutine( _routine );		
			Destroy( this );
		}
		
		// 強制的に破棄して進行を止める
		public void StopCRs()
		{
			StopAllCoroutines();
			Destroy( this );
		}
	}
}
