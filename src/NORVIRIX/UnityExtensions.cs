/*
 * Groups extension methods on Unity and .NET types. They cover Transform cleanup and layering, a
 * capped power-of-two rounding, an inclusive range test, and 2D and per-axis 3D vector rotation.
 * They also provide exact color comparison, path and extension string helpers, MD5 hex hashing, a
 * non-overwriting dictionary merge and a numeric curve slope. The 3D rotations all reduce to
 * RotateRadian on a pair of components, and the MD5 helpers all go through one shared
 * MD5CryptoServiceProvider.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Linq;

namespace NORVIRIX{
    /// <summary>
    /// Unityの拡張メソッドたちです。
    /// </summary>
    public static class UnityExtensions
    {
        #region [ transform ]
        /// <summary>
        /// 子階層をすべて削除します。
        /// </summary>
        /// <param name="_t">子階層をすべて削除したいTransform</param>
        public static void DestroyAllChildren( this Transform _t )
        {
            // The count is read once and the loop runs backwards; Object.Destroy defers the actual
            // destruction, so childCount and child indexes do not change while the loop runs.
            int childCount = _t.childCount;
            for ( int i = childCount - 1 ; i >= 0 ; i-- )
            {
                UnityEngine.Object.Destroy( _t.GetChild( i ).gameObject );
            }
        }

        /// <summary>
        /// 引数の階層下層のレイヤーをすべて指定のレイヤーにします。
        /// </summary>
        /// <param name="_t">階層下のレイヤーをすべて指定のレイヤーにしたいTransform</param>
        /// <param name="_layer">指定のレイヤー</param>
        public static void SetLayerRecursive( this Transform _t, int _layer )
        {
            // Depth-first: the root is set before its children, and every descendant ends on
            // _layer.
            _t.gameObject.layer = _layer;
            for ( int i = 0; i < _t.childCount; i++ )
            {
                _t.GetChild( i ).SetLayerRecursive( _layer );
            }
        }
        #endregion




        #region [ int ]
        /// <summary>
        /// 指定値以上で最小の2のべき乗を返します（上限4096）。
        /// </summary>
        /// <param name="_src">基準値</param>
        /// <returns>2のべき乗</returns>
        public static int GetUpperPowerOf2( this int _src )
        {
            // Doubles from 1 until reaching _src, stopping early at 4096: 5 gives 8, 100 gives
            // 128, 4096 gives 4096, 5000 gives 4096, and 0 or any negative value gives 1.
            int res = 1;
            while ( res < _src )
            {
                res *= 2;
                if ( res >= 4096 )
                {// 4096で十分
                    break;
                }
            }
            return res;
        }
        #endregion




        #region [ float ]
        /// <summary>
        /// 指定された範囲が最小値から最大値の間にあるかをチェックします。
        /// </summary>
        /// <param name="_one">チェックしたい数値</param>
        /// <param name="_min">最小値</param>
        /// <param name="_max">最大値</param>
        /// <returns>引数で渡した数値が最小値から最大値の間に収まっていたらtrue, その他はfalseを返します。</returns>
        public static bool IsInRange( this float _one, float _min, float _max )
        {
            // Both ends are inclusive, so IsInRange(2f, 2f, 5f) and IsInRange(5f, 2f, 5f) are
            // true; min equal to max is allowed, min above max throws.
            if ( _min > _max )
            {
                throw new ArgumentOutOfRangeException( "_min", "指定範囲の最小値が最大値より大きいです。" );
            }

            if ( _one < _min )
            {
                return  false;
            }

            if ( _one > _max )
            {
                return false;
            }

            return true;
        }
        #endregion




        #region [ vector 2 ]
        /// <summary>
        /// ベクトルを指定した度数法での角度で回転させます。
        /// </summary>
        /// <param name="_src">回転元のベクトル</param>
        /// <param name="_angle">度数法での角度</param>
        /// <returns>回転後のベクトル</returns>
        public static Vector2 RotateDegree( this Vector2 _src, float _angle )
        {
            return _src.RotateRadian( _angle * Mathf.Deg2Rad );
        }

        /// <summary>
        /// ベクトルを指定した弧度法での角度で回転させます。
        /// </summary>
        /// <param name="_src">回転元のベクトル</param>
        /// <param name="_angle">弧度法での角度</param>
        /// <returns>回転後のベクトル</returns>
        public static Vector2 RotateRadian( this Vector2 _src, float _angle )
        {
            // Standard 2D rotation matrix, counterclockwise for positive angles in a y-up frame:
            // (1, 0) rotated by pi/2 gives about (0, 1), with tiny float error left in the zero
            // component.
            float sin = Mathf.Sin( _angle );
            float cos = Mathf.Cos( _angle );

            return new Vector2(
                _src.x * cos - _src.y * sin,
                _src.x * sin + _src.y * cos
            );
        }
        #endregion




        #region [ vector3 ]
        // degree rotate
        /// <summary>
        /// 指定した度数法での角度回転させます。
        /// </summary>
        /// <param name="_src">回転元のベクトル</param>
        /// <param name="_angle">度数法での角度</param>
        /// <returns>回転後のベクトル</returns>
        public static Vector3 RotateDegreeX( this Vector3 _src, float _angle )
        {
            // Rotates in the y-z plane with x kept: (0, 1, 0) by 90 degrees becomes about (0, 0,
            // 1).
            Vector2 v2 = new Vector2( _src.y, _src.z );
            v2 = v2.RotateDegree( _angle );
            return new Vector3( _src.x, v2.x, v2.y );
        }

        /// <summary>
        /// 指定した度数法での角度回転させます。
        /// </summary>
        /// <param name="_src">回転元のベクトル</param>
        /// <param name="_angle">度数法での角度</param>
        /// <returns>回転後のベクトル</returns>
        public static Vector3 RotateDegreeY( this Vector3 _src, float _angle )
        {
            // The pair is (z, x), so z turns toward x: (0, 0, 1) by 90 degrees gives v2 of about
            // (0, 1) and a result of about (1, 0, 0).
            Vector2 v2 = new Vector2( _src.z, _src.x );
            v2 = v2.RotateDegree( _angle );
            return new Vector3( v2.y, _src.y, v2.x );
        }

        /// <summary>
        /// 指定した度数法での角度回転させます。
        /// </summary>
        /// <param name="_src">回転元のベクトル</param>
        /// <param name="_angle">度数法での角度</param>
        /// <returns>回転後のベクトル</returns>
        public static Vector3 RotateDegreeZ( this Vector3 _src, float _angle )
        {
            // Rotates in the x-y plane with z kept: (1, 0, 0) by 90 degrees becomes about (0, 1,
            // 0).
            Vector2 v2 = new Vector2( _src.x, _src.y );
            v2 = v2.RotateDegree( _angle );
            return new Vector3( v2.x, v2.y, _src.z );
        }





        // radian rotate
        /// <summary>
        /// 指定した弧度法での角度回転させます。
        /// </summary>
        /// <param name="_src">回転元のベクトル</param>
        /// <param name="_angle">弧度法での角度</param>
        /// <returns>回転後のベクトル</returns>
        public static Vector3 RotateRadianX( this Vector3 _src, float _angle )
        {
            // Same component pairing as RotateDegreeX, with the angle already in radians.
            Vector2 v2 = new Vector2( _src.y, _src.z );
            v2 = v2.RotateRadian( _angle );
            return new Vector3( _src.x, v2.x, v2.y );
        }

        /// <summary>
        /// 指定した弧度法での角度回転させます。
        /// </summary>
        /// <param name="_src">回転元のベクトル</param>
        /// <param name="_angle">弧度法での角度</param>
        /// <returns>回転後のベクトル</returns>
        public static Vector3 RotateRadianY( this Vector3 _src, float _angle )
        {
            // Same (z, x) pairing as RotateDegreeY, so a positive angle turns z toward x.
            Vector2 v2 = new Vector2( _src.z, _src.x );
            v2 = v2.RotateRadian( _angle );
            return new Vector3( v2.y, _src.y, v2.x );
        }

        /// <summary>
        /// 指定した弧度法での角度回転させます。
        /// </summary>
        /// <param name="_src">回転元のベクトル</param>
        /// <param name="_angle">弧度法での角度</param>
        /// <returns>回転後のベクトル</returns>
        public static Vector3 RotateRadianZ( this Vector3 _src, float _angle )
        {
            // Same as RotateDegreeZ without the degree conversion.
            Vector2 v2 = new Vector2( _src.x, _src.y );
            v2 = v2.RotateRadian( _angle );
            return new Vector3( v2.x, v2.y, _src.z );
        }


        /// <summary>
        /// xz平面に射影したベクトルを返却する
        /// </summary>
        /// <param name="_src">XZ平面に射影したいベクトル</param>
        /// <returns>射影後のベクトル</returns>
        public static Vector3 XZProjection(this Vector3 _src)
        {
            // Only y is zeroed; the length is not preserved, so normalise afterwards if a
            // direction is needed.
            return new Vector3(_src.x, 0, _src.z);
        }

        /// <summary>
        /// Vector3のXYのみを返す
        /// </summary>
        /// <param name="_src">Vector3型</param>
        /// <returns>Vector2型</returns>
        public static Vector2 XY(this Vector3 _src)
        {
            return new Vector2(_src.x, _src.y);
        }
        #endregion




        #region [ color ] 
        /// <summary>
        /// 各要素の値が完全に等しいかを判定します。
        /// </summary>
        /// <param name="_left">左辺</param>
        /// <param name="_right">右辺</param>
        /// <returns>等しくなればtrue</returns>
        public static bool EqualsColor( this Color _left, Color _right )
        {
            // Compares the float channels with == and no tolerance, so colors that differ only by
            // rounding error compare unequal.
            return ( _left.r == _right.r &&
                     _left.g == _right.g &&
                     _left.b == _right.b &&
                     _left.a == _right.a );
        }

        /// <summary>
        /// αを0にします。
        /// </summary>
        /// <param name="_c">適応したい元の色</param>
        /// <returns>結果</returns>
        public static Color AlphaZero(this Color _c)
        {
            return new Color(_c.r, _c.g, _c.b, 0);
        }
        #endregion




        #region [ color 32 ] 
        /// <summary>
        /// 各要素の値が完全に等しいかを判定します。
        /// </summary>
        /// <param name="_left">左辺</param>
        /// <param name="_right">右辺</param>
        /// <returns>等しくなればtrue</returns>
        public static bool EqualsColor( this Color32 _left, Color32 _right )
        {
            // Color32 channels are bytes, so this is an exact per-channel comparison of values
            // from 0 to 255.
            return ( _left.r == _right.r &&
                     _left.g == _right.g &&
                     _left.b == _right.b &&
                     _left.a == _right.a );
        }
        #endregion




        #region [ String ] 
        /// <summary>
        /// 拡張子の取得
        /// </summary>
        /// <param name="_src">対象</param>
        /// <returns>拡張子（ドットを含む）</returns>
        public static string GetExtension( this string _src )
        {
            // Takes everything from the last dot onward, dot included: "name.tar.gz" gives ".gz",
            // and a string with no dot gives an empty string.
            int idx = _src.LastIndexOf( '.' );
            if ( idx != -1 )
            { return _src.Substring( idx ); }
            return string.Empty;
        }

        /// <summary>
        /// 拡張子削除
        /// </summary>
        /// <param name="_src">対象</param>
        /// <returns>対象から拡張子部分を削除したもの</returns>
        public static string RemoveExtension( this string _src )
        {
            // Cuts from the last dot: "name.tar.gz" gives "name.tar"; a string without a dot comes
            // back unchanged.
            int idx = _src.LastIndexOf( '.' );
            if ( idx != -1 )
            { return _src.Remove( idx ); }
            return _src;
        }

        /// <summary>
        /// パス部分の削除
        /// ファイル名だけに
        /// </summary>
        /// <param name="_src">対象</param>
        /// <returns>ファイル名のみになったもの</returns>
        public static string RemovePaths( this string _src )
        {
            // Uses whichever of / and \ comes last, so mixed separators work: "a/b\c.txt" gives
            // "c.txt", and a trailing separator yields an empty string.
            int idx = Mathf.Max( _src.LastIndexOf( '/' ), _src.LastIndexOf( '\\' ) );
            if ( idx == -1 )
            { return _src; }
            return _src.Substring( idx + 1 );
        }

        /// <summary>
        /// 一番最後に指定された / か \ までのテキストを抽出します。
        /// </summary>
        /// <param name="_src">対象</param>
        /// <returns>最後の区切り文字より前の部分</returns>
        public static string GetUpperDirectory( this string _src )
        {
            // "a/b/c.txt" gives "a/b"; with no separator the input is returned as is rather than
            // as an empty string.
            int i = Mathf.Max( _src.LastIndexOf( '/' ), _src.LastIndexOf( '\\' ) );
            if ( i == -1 )
            { return _src; }

            return _src.Substring( 0, i );
        }

        /// <summary>
        /// 引数の文字列のMD5を計算し、大文字の16進数表記にして返します。
        /// </summary>
        /// <param name="_src">元の文字列</param>
        /// <returns>MD5チェックサムを16進数で表したもの</returns>
        public static string ComputeMD5String( this string _src )
        {
            var chksumBytes = ComputeMD5Bytes( _src );
            // BitConverter.ToString writes uppercase byte pairs joined by dashes; removing the
            // dashes leaves 32 hex characters for the 16-byte digest.
            return BitConverter.ToString(chksumBytes).Replace("-", string.Empty);
        }

        /// <summary>
        /// バイト型の配列のMD5を計算し、大文字の16進数表記にして返します。
        /// </summary>
        /// <param name="_src">元のバイト列</param>
        /// <returns>MD5チェックサムを16進数で表したもの</returns>
        public static string ComputeMD5String( this byte[] _src )
        {
            // Same formatting as the string overload, applied to the raw bytes.
            var chksumBytes = ComputeMD5Bytes( _src );           
            return BitConverter.ToString( chksumBytes ).Replace( "-", string.Empty );
        }




        /// <summary>
        /// MD5 オブジェクト
        /// </summary>
        private static MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();

        /// <summary>
        /// 指定された文字列を UTF8 方式でエンコードした上で、そのチェックサムを返します。
        /// </summary>
        /// <param name="_src">対象文字列</param>
        public static byte[] ComputeMD5Bytes( this string _src )
        {
            // The text is encoded as UTF-8 first, so the digest matches other tools that hash the
            // same UTF-8 bytes.
            byte[] data_256_byte           = Encoding.UTF8.GetBytes( _src );
            return ComputeMD5Bytes( data_256_byte );
        }

        /// <summary>
        /// 指定されたバイト列のチェックサムを返します。
        /// </summary>
        /// <param name="_src">対象バイト列</param>
        public static byte[] ComputeMD5Bytes( this byte[] _src )
        {
            // Uses the single static md5 instance shared by every overload.
            return md5.ComputeHash( _src );
        }
        #endregion




        #region [ dictionary ] 
        /// <summary>
        /// 辞書の要素を結合します。
        /// キーが重複した要素は無視します。
        /// </summary>
        /// <param name="_src">対象</param>
        /// <param name="_add">追加する辞書</param>
        public static void Merge<T1, T2>( this Dictionary<T1, T2> _src, Dictionary<T1, T2> _add )
        {
            // Keys already in _src keep their existing values; only new keys from _add are added,
            // and each skipped key is logged. _add itself is left unchanged.
            foreach ( KeyValuePair<T1, T2> pair in _add )
            {
                if ( _src.ContainsKey( pair.Key ) == false )
                {
                    _src.Add( pair.Key, pair.Value );
                }
                else
                {
                    Debug.Log( "キー重複のため無視：" + pair.Key + ", " + pair.Value );
                }
            }
        }
        #endregion




        #region [ AnimationCurve ] 
        public static float GetDxDt(this AnimationCurve _curve, float _time, float _deltaT = 0.01f)
        {
            // Central difference over a window of 2 * _deltaT: for a curve with value 2t, (2(t +
            // 0.01) - 2(t - 0.01)) / 0.02 gives slope 2. Near the first or last key, Evaluate
            // follows the curve's wrap modes, which shapes the result there.
            return (_curve.Evaluate(_time +_deltaT) - _curve.Evaluate(_time - _deltaT)) / (2 * _deltaT);
        }
        #endregion
    }
}
