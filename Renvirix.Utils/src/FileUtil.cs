/*
 * Small file helpers: formats byte counts with binary units, deletes files and reports success
 * instead of throwing, builds unique temporary file paths, and checks through the Shlwapi wrapper
 * whether a file name can be found on the Windows search path. The methods do not call each other
 * or share state.
 */
using System;
using System.IO;
using System.Text;

namespace Renvirix.Utils
{

    public static class FileUtil
    {
        /// <summary>
        /// byte単位のファイルサイズをKB, MBなどに単位変換します
        /// </summary>
        /// <param name="size">ファイルのバイト単位のファイルサイズ</param>
        /// <param name="rounding">丸める小数点位置</param>
        public static string ConvertBytesToString(long size, int rounding = 2)
        {
            // Math.Round rejects a negative digit count, so negatives are clamped to 0 instead of
            // letting it throw.
            if (rounding < 0)
            {
                rounding = 0;
            }

            string unit;
            long exponent;

            // Units step by 1024 and the first threshold the size reaches is used, so 1536 gives
            // 1536 / 2^10 = 1.5 and "1.5KB". Negative sizes fall through to "B". The unit is
            // picked before rounding, so 1048575 with rounding 2 becomes 1023.999..., rounds to
            // 1024 and prints "1024KB".
            if (size >= Math.Pow(2, 80))
            {
                exponent = 80;
                unit = "YB";
            }
            else if (size >= Math.Pow(2, 70))
            {
                exponent = 70;
                unit = "ZB";
            }
            else if (size >= Math.Pow(2, 60))
            {
                exponent = 60;
                unit = "EB";
            }
            else if (size >= Math.Pow(2, 50))
            {
                exponent = 50;
                unit = "PB";
            }
            else if (size >= Math.Pow(2, 40))
            {
                exponent = 40;
                unit = "TB";
            }
            else if (size >= Math.Pow(2, 30))
            {
                exponent = 30;
                unit = "GB";
            }
            else if (size >= Math.Pow(2, 20))
            {
                exponent = 20;
                unit = "MB";
            }
            else if (size >= Math.Pow(2, 10))
            {
                exponent = 10;
                unit = "KB";
            }
            else
            {
                exponent = 0;
                unit = "B";
            }

            // The number is formatted with the current culture, so the decimal separator can
            // differ between machines.
            return $"{Math.Round((size / Math.Pow(2, exponent)), rounding, MidpointRounding.AwayFromZero)}{unit}";
        }

        /// <summary>
        /// ファイルを削除します。成功したかどうかの結果を戻り値で返します。
        /// </summary>
        public static bool DeleteFile(string path)
        {
            if (!File.Exists(path))
            {
                return false;
            }

            try
            {
                // Any exception, such as a locked file or missing permission, is reported as false
                // instead of propagating.
                File.Delete(path);
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 一時ファイル可能なファイル名を作成します
        /// </summary>
        public static string CreateTempFileName(string prefix = "", string suffix = "")
        {
            StringBuilder fileNameBuilder = new StringBuilder();

            // Null, empty or whitespace-only affixes are left out.
            if (!string.IsNullOrWhiteSpace(prefix))
            {
                fileNameBuilder.Append(prefix);
            }

            // Format "N" gives 32 hex digits without hyphens; only the path is built, and no file
            // is created.
            fileNameBuilder.Append(Guid.NewGuid().ToString("N"));

            if (!string.IsNullOrWhiteSpace(suffix))
            {
                fileNameBuilder.Append(suffix);
            }

            return Path.Combine(Path.GetTempPath(), fileNameBuilder.ToString());
        }

        /// <summary>
        /// PATHに登録されてるパスにファイルが存在しているか調べます
        /// </summary>
        /// <param name="filename">確認するファイル名</param>
        public static bool ExistsOnPath(string filename)
        {
            try
            {
                // The 260-character capacity (MAX_PATH) gives the API room to write back the full
                // path it finds; that path is discarded here and only the found flag is returned.
                // Passing null adds no extra directories to the search.
                return Renvirix.Utils.WinAPI.Shlwapi.PathFindOnPath(new StringBuilder(filename, 260), null);
            }
            catch
            {
                // Any exception from the native call, such as the DLL being unavailable, is
                // reported as not found.
                return false;
            }
        }
    }
}
