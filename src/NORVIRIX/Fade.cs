/*
 * Provides easing curves and coroutine-driven fades. EaseFunc maps an Easing value to a curve over
 * 0–1, and the Lerp overloads pass t through that curve before Unity's clamping Lerp. The fades
 * call a supplied action each frame with progress rising from 0 and always end with exactly 1.
 * FloatFade keeps no state, while FloatFade_Stoppable uses the instance's flags and time scale.
 */
using UnityEngine;
using System;
using System.Collections;

namespace NORVIRIX
{
	/// ================================================================================
	/// @class		:Fade
	/// @breaf		:イージング関数によるフェード機能
	/// @concept 	:Easing関数をEnumで提供。FadeFloatで操作したい値とイージング関数をセットにして全フェード機能を実装。
	/// ================================================================================
	[Serializable]
	public class Fade
	{
		public Fade()
		{
			_stop = false;
			_isFading = false;
			InstanceFadeTimeScale = 1.0f;		
		}
		#region ----static----
		public static float FadeTimeScale = 1.0f;

		//ステートレスフェード処理の定義
		public static IEnumerator FloatFade( Action<float> _TargetAction, float _Time, bool _isUnscaledTime = false )
		{
			// Progress is sent before elapsed time grows, so the first call gets 0. When _Time is
			// 0 or less, the loop is skipped and only the final 1 is sent.
			float _elapsedTime = 0.0f;
			while ( _elapsedTime < _Time ) {
				_TargetAction.Invoke( ( _elapsedTime / _Time ) );
				yield return null;
				_elapsedTime += _isUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
			}
			_TargetAction.Invoke( 1.0f );
		}
		#endregion


		#region ----Easeファンクション----
		public static Func<float,float> EaseFunc( Easing _easeMode )
		{
			switch( _easeMode )
			{
			case Easing.Linear:	return ( x =>{ return x;										} );
			case Easing.QuadOut:return ( x =>{ return -x * (x - 2);								} );
			case Easing.QuadIn:	return ( x =>{ return x*x;										} );
			case Easing.QuadInOut: return( x => { 
				// For example, x 0.25 doubles to 0.5 and gives 0.125, while x 0.75 doubles to 1.5,
				// the decrement makes it 0.5, and the second line gives 0.875.
				if( ( x *= 2 ) < 1 ) return x * x / 2;
				return -((--x) * ( x - 2 ) - 1) / 2;
			} );
			case Easing.SinOut:	return ( x =>{ return Mathf.Sin( x* Mathf.PI/2 );				} );
			case Easing.SinIn:	return ( x =>{ return -Mathf.Cos( x* Mathf.PI/2 ) + 1;			} );
			case Easing.SinInOut:return ( x =>{ return -0.5f * (Mathf.Cos(Mathf.PI*x)-1);		} );
			case Easing.CubicOut: return( x => { return --x*x*x+1; } );
			case Easing.CubicIn: return( x => { return x*x*x; } );
			case Easing.CubicInOut: return( x => { if( ( x *= 2 ) < 1 ) return x * x * x / 2;
				return ( x -= 2 ) * x * x /2 + 1; 
			} );
			case Easing.CircuOut: return( x => { return Mathf.Sqrt(1-(--x)*x); } );
			case Easing.CircuIn: return( x => { return -(Mathf.Sqrt(1-x*x)-1); } );
			case Easing.CircuInOut: return( x => { return ( (x*=2)<1? -(Mathf.Sqrt(1-x*x)-1)/2 : (Mathf.Sqrt(1-(x-=2)*x)+1)/2); } );
			default:	return ( x =>{ return x;}	);
			}
		}
		#endregion

		#region ---- static Lerp補間関数 ----
		public static float Lerp( float _from, float _to, float _t, Easing _ease ){
			return Mathf.Lerp(_from, _to, EaseFunc(_ease).Invoke(_t));
		}

		//角度版Lerp
		public static float LerpDegree( float _from, float _to, float _t, Easing _ease )
		{
			// Angles more than 180 apart are unwrapped so the lerp takes the short way. From 350
			// to 10, dif is -340, _to becomes 370, and t 0.5 gives 360, which lies outside 0–360.
			// At t exactly 1 the original _to is returned.
			float dif = _to - _from;
			if( Mathf.Abs( dif ) < 180.0f ){
				return Mathf.Lerp( _from, _to, EaseFunc( _ease ).Invoke( _t ) );
			}else{
				if( _t == 1.0f ){
					return _to;
				}
				
				if( dif > 0 ){
					while( (_to - _from) > 0 ){
						_to -= 360f;
					}
				}else{
					while( (_to - _from) < 0 ){
						_to += 360f;
					}
				}
				return Mathf.Lerp(_from, _to, EaseFunc(_ease).Invoke(_t));
			}
		}
		public static Vector2 Lerp( Vector2 _from, Vector2 _to, float _t, Easing _ease ){
			return Vector2.Lerp( _from, _to, EaseFunc( _ease ).Invoke( _t ) );
		}
		public static Vector3 Lerp( Vector3 _from, Vector3 _to, float _t, Easing _ease ){
			return Vector3.Lerp( _from, _to, EaseFunc( _ease ).Invoke( _t ) );
		}
		public static Vector4 Lerp( Vector4 _from, Vector4 _to, float _t, Easing _ease ){
			return Vector4.Lerp( _from, _to, EaseFunc( _ease ).Invoke( _t ) );
		}
		public static Quaternion Lerp( Quaternion _from, Quaternion _to, float _t, Easing _ease ){
			return Quaternion.Lerp( _from, _to, EaseFunc( _ease ).Invoke( _t ) );
		}
		public static Color Lerp( Color _from, Color _to, float _t, Easing _ease ){
			return Color.Lerp( _from, _to, EaseFunc( _ease ).Invoke( _t ) );
		}
		#endregion
		
		
		#region ----インスタンス用フェード関数----
		public bool IsFading{ get{ return _isFading; }}
		public float InstanceFadeTimeScale{ get ; set; }
		public IEnumerator FloatFade_Stoppable( Action<float> _TargetAction, float _Time, bool _isUnscaledTime = false )
		{
			_stop = false;
			_isFading = true;
			float _elapsedTime = 0.0f;
			while ( _elapsedTime < _Time ) {
				_TargetAction.Invoke( ( _elapsedTime / _Time ) );
				yield return null;
				// A stop is seen only after the yield, one frame later, and skips the final call
				// with 1. The flags belong to the instance, so fades started on one Fade share
				// them.
				if( _stop ){	_isFading = false;	yield break;	}
				// A time scale of 2 ends a 1-second fade in about half a second; 0 never ends it
				// unless stopped.
				_elapsedTime += ( _isUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime ) * InstanceFadeTimeScale;
			}
			_TargetAction.Invoke( 1.0f );
			_isFading = false;
		}
		public void StopCurrentFade(){	_stop = true;		}
		
		private bool _stop;
		private bool _isFading;
		#endregion
	}
}
