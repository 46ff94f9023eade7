/*
 * Converts a uint to and from four little-endian bytes whatever the host byte order, and compares
 * byte arrays by content.
 */
using System;
using System.Linq;

namespace Renvirix.Utils
{
    /// <summary>
    /// バイト列の変換と比較を提供します。
    /// </summary>
    public static class ByteUtil
    {
        /// <summary>
        /// 符号なし整数をリトルエンディアンの4バイトに変換します。
        /// </summary>
        public static byte[] UintToLittleEndian(uint value)
        {
            // GetBytes follows the host order, so on a big-endian host the array is reversed;
            // either way 1 becomes 01 00 00 00.
            byte[] bytes = BitConverter.GetBytes(value);

            if (!BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }

            return bytes;
        }

        /// <summary>
        /// リトルエンディアンの4バイトを符号なし整数に変換します。
        /// </summary>
        public static uint LittleEndianToUint(byte[] bytes)
        {
            // The clone is reversed so the caller's array is never changed; an array shorter than
            // four bytes makes ToUInt32 throw.
            byte[] copy = (byte[])bytes.Clone();

            if (!BitConverter.IsLittleEndian)
            {
                Array.Reverse(copy);
            }

            return BitConverter.ToUInt32(copy, 0);
        }

        /// <summary>
        /// 2つのバイト列の内容が等しいか調べます。
        /// </summary>
        public static bool IsEqual(byte[] left, byte[] right)
        {
            return left.SequenceEqual(right);
        }
    }
}
