/*
 * Tracks registered Coroutine handles grouped by an integer line, each under a random uint key.
 * Enumerators yield frame by frame until one line, or every line, has no entries left. Waiting
 * ends only through unregistering: a coroutine that has finished but is still registered keeps the
 * wait going. Callers pair RegistCoroutine with UnRegistCoroutine, using the returned key and the
 * same line, or drop everything with ClearAllRegistedCoroutines.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


namespace NORVIRIX{
    /// <summary>
    /// コルーチンに予約して待つよ！
    /// 必要に応じて予約キャンセルするよ！
    /// </summary>
    public class CoroutineWaiter
    {
        #region [ private ]
        /// <summary>
        /// 予約しているコルーチン
        /// （キーは順序）
        /// </summary>
        private Dictionary<int, Dictionary<uint, Coroutine>> Coroutines = new Dictionary<int, Dictionary<uint, Coroutine>>();


        /// <summary>
        /// 指定した階層のコルーチンを返す
        /// </summary>
        /// <param name="_routineLine"></param>
        private Coroutine GetPrimalCoroutine(int _routineLine)
        {
            // コルーチンがなかったら帰るよ
            if (Coroutines[_routineLine].Keys.Count == 0)
            { return null; }


            // 登録のキーのうち最初の番号を取得するよ
            uint num = 0;
            // Dictionary order is not specified, so the first key is whichever the enumeration
            // yields; callers only use it to see whether the line still holds something. The
            // indexer needs the line to exist, which GetCoroutine checks first.
            foreach (uint _num in Coroutines[_routineLine].Keys)
            {
                num = _num;
                break;
            }


            // 番号のが持つコルーチンを返すよ
            return Coroutines[_routineLine][num];
        }
        #endregion




        #region [ debug ]
        /// <summary>
        /// Set by the named constructor; when true, registrations, removals and waits are logged
        /// with DebugName.
        /// </summary>
        private bool IsDebug = false;
        private string DebugName = string.Empty;
        #endregion




        #region [ create ]

        /// <summary>
        /// インスタンスを生成します。
        /// </summary>
        public CoroutineWaiter()
        {
            DebugName = string.Empty;
            IsDebug = false;
        }

        /// <summary>
        /// インスタンスをデバッグ名を指定して生成します。
        /// </summary>
        /// <param name="_name">デバッグ名</param>
        public CoroutineWaiter(string _name)
        {
            DebugName = _name;
            IsDebug = true;
        }
        #endregion




        #region [ regist ]

        /// <summary>
        /// コルーチンの管理用ハッシュキー値を生成します。
        /// </summary>
        /// <returns>管理用キー</returns>
        public static uint MakeHash32()
        {
            // Random.Range with int arguments excludes the maximum, so keys fall in 0 to
            // 2147483646.
            return ( uint )UnityEngine.Random.Range( 0, 2147483647 );
        }

        /// <summary>
        /// コルーチンを登録します。
        /// </summary>
        /// <param name="_routineLine">コルーチンを優先的に実行したい数値（小さい方が優先度高い）</param>
        /// <param name="_routine">コルーチン</param>
        /// <returns>管理用ハッシュキー</returns>
        public uint RegistCoroutine(int _routineLine, Coroutine _routine )
        {
            // A key that repeats within the same line makes Dictionary.Add below throw an
            // ArgumentException.
            uint key = MakeHash32();
            if ( IsDebug == true )
            {
                Debug.Log( "CoroutineWaiter " + DebugName + " added:" + key );
            }
            // Lines are created on first use and stay in place, possibly empty, after later
            // removals.
            if ( Coroutines.ContainsKey( _routineLine ) == false )
            {
                Coroutines.Add( _routineLine, new Dictionary<uint, Coroutine>() );
            }

            Coroutines[ _routineLine ].Add( key, _routine );

            return key;
        }

        /// <summary>
        /// コルーチンの登録を解除します。
        /// </summary>
        /// <param name="_routineLine">コルーチンを優先的に実行したい数値（小さい方が優先度高い）</param>
        /// <param name="_hashKey">管理用ハッシュキー</param>
        public void UnRegistCoroutine( int _routineLine, uint _hashKey )
        {
            if ( Coroutines.ContainsKey( _routineLine ) == false )
            {
                // Only a missing line is reported; removing an unknown key from an existing line
                // does nothing.
                Debug.LogWarning( "CoroutineWaiter " + DebugName + " remove failed:" + _hashKey );
                return;
            }

            if ( IsDebug == true )
            {
                Debug.Log( "CoroutineWaiter " + DebugName + " removed succesfully:" + _hashKey );
            }
            Coroutines[ _routineLine ].Remove( _hashKey );
        }

        /// <summary>
        /// 予約済みのコルーチンをすべて解除します。
        /// </summary>
        public void ClearAllRegistedCoroutines()
        {
            // Running waits see the emptied state on their next check and end after their
            // confirming frame.
            Coroutines.Clear();
        }
        #endregion




        #region [ func ]

        /// <summary>
        /// コルーチンを指定の階層分待たせる
        /// 実行すると、待機が解除された時の IEnumerator を返す。
        /// </summary>
        /// <param name="_routineLine">コルーチンを優先的に実行したい数値（小さい方が優先度高い）</param>
        /// <returns>待ち終わったら終わる</returns>
        public IEnumerator WaitCoroutine( int _routineLine )
        {
            if ( IsDebug == true )
            {
                Debug.Log( DebugName + " Waiting:" );
            }
            // Each pass yields one frame. When the line looks empty, the loop waits one more frame
            // and finishes only if the line is still empty, so a registration made in that gap
            // keeps it waiting. For example, an entry removed during frame 5 is seen gone at frame
            // 6, and the wait ends at frame 7 if nothing new arrived. A line holding only a null
            // Coroutine counts as empty.
            while ( true )
            {
                // 指定行のコルーチンを取得
                Coroutine _c = GetCoroutine( _routineLine );

                // あらへんかったら
                if ( _c == null )
                {
                    // 1F後にもっかい判定してみて
                    yield return null;
                    if ( GetCoroutine( _routineLine ) == null )
                    {
                        yield break;
                    }
                }
                // 1F待つよ！
                yield return null;
            }
        }

        /// <summary>
        /// すべてのコルーチンの終了を待ちます。
        /// </summary>
        /// <returns>IEnumeratorクラス</returns>
        public IEnumerator WaitCoroutine_All()
        {
            // Same two-check rule as WaitCoroutine, applied across all lines at once.
            while ( true )
            {
                // 指定行のコルーチンを取得
                Coroutine _c = GetAnyCoroutine();

                // あらへんかったら
                if ( _c == null )
                {
                    // 1F後にもっかい判定してみて
                    yield return null;
                    if ( GetAnyCoroutine() == null )
                    {
                        yield break;
                    }
                }
                // 1F待つよ！
                yield return null;
            }
        }
        #endregion


        #region [ get ]
        /// <summary>
        /// 指定した階層に予約されている Coroutine を1つ返します。
        /// </summary>
        private Coroutine GetCoroutine(int _routineLine)
        {
            // Guards the indexer in GetPrimalCoroutine, which would throw for a line never
            // registered.
            if (Coroutines.ContainsKey(_routineLine) == true)
            {// 指定行の取得
                return GetPrimalCoroutine(_routineLine);
            }
            return null;
        }

        /// <summary>
        /// 予約されている Coroutine を1つ返します。
        /// </summary>
        private Coroutine GetAnyCoroutine()
        {
            // Returns the first non-null handle from any line, or null when every line is empty or
            // holds only nulls.
            foreach (int i in Coroutines.Keys)
            {
                Coroutine ret = GetCoroutine(i);
                if (ret != null)
                {
                    return ret;
                }
            }
            return null;
        }
        #endregion
    }
}
