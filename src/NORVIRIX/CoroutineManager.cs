/*
 * Lets code outside MonoBehaviour run coroutines by lazily creating one hidden GameObject, kept
 * across scene loads, that carries a CoroutineManager. StartCR runs a routine on that component.
 * StartCR_Stoppable adds a new CoroutineExecuter to the same object, so the returned executer can
 * be stopped alone.
 */
using UnityEngine;
using System.Collections;

namespace NORVIRIX
{
	/// ================================================================================
	/// @class		:CoroutineManager
	/// @breaf		:MonoBehaviourを継承しないクラスでもStartCoroutineを使えるようにする
	/// ================================================================================
	public class CoroutineManager : MonoBehaviour
	{
		private static CoroutineManager __instance = null;
		private static GameObject __GObj = null;

		private static CoroutineManager instance{
			get{
				if( __instance == null ){
					GameObject TgtGObj = new GameObject( "_CoroutineManager" );
					DontDestroyOnLoad( TgtGObj );
					__instance = TgtGObj.AddComponent<CoroutineManager>();
				}
				return __instance;
			}
		}

		/// <summary>
		/// Clearing the static lets the instance getter build a new host on the next call.
		/// </summary>
		private void OnDestroy()
		{
			__instance = null;
		}
		
		private static GameObject GObj{
			get{
				if( __GObj == null ){
					__GObj = instance.gameObject;
				}
				return __GObj;
			}
		}

		public static Coroutine StartCR ( IEnumerator _routine )
		{
			return instance.StartCoroutine( _routine );
		}
		public static CoroutineExecuter StartCR_Stoppable( IEnumerator _routine )
		{
			CoroutineExecuter StopExecuter = GObj.AddComponent<CoroutineExecuter>();
			StopExecuter.StartCoroutine( StopExecuter.ExecCRAndDie( _routine ) );	// 停止コルーチンが終わったら以下の CoroutineExecuter は削除される
			return StopExecuter;
		}
	}
}
