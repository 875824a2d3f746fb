/*
 * Reads a 32-bit int from a byte array at a cursor and moves the cursor past it, so repeated calls
 * walk consecutive values.
 */
using UnityEngine;
using System;

namespace NORVIRIX{
    public static class BitUtility{
        /// <summary>バイト列から int 型のデータを取得します。</summary>
        /// <param name="_b">対象のバイト列</param>
        /// <param name="_IndexPointer">読み込み位置（読み込み後に4進む）</param>
        /// <returns>取得した値</returns>
        public static int BytesToInt(byte[] _b, ref int _IndexPointer)
        {
            // BitConverter uses the machine's byte order; with fewer than four bytes left it
            // throws before the cursor moves.
            int ret_val = BitConverter.ToInt32(_b, _IndexPointer);
            _IndexPointer += 4;
            return ret_val;
        }
    }
}
