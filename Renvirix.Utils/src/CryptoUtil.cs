/*
 * Encrypts text with a password into a self-describing byte format and reads it back, either in
 * memory or through files. Encrypt puts a 32-byte header from GetHeader first, then a random
 * 16-byte salt, a random 16-byte IV and the AES ciphertext. Decrypt has IsValidHeader check the
 * header, splits the rest at the same fixed offsets and derives the key the same way. The header
 * layout, the salt and IV sizes and the key-derivation settings are shared by both directions, so
 * any change must be made in Encrypt and Decrypt together. The file methods only add path handling
 * around these two.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace Renvirix.Utils
{
    public static class CryptoUtil
    {
        private static readonly byte[] DataType = { 0x52, 0x4B, 0x44, 0x54 }; // "RKDT"
        /// <summary>
        /// Marks the last four bytes of the header; GetHeader writes it there and IsValidHeader
        /// reads it from the same place.
        /// </summary>
        private static readonly byte[] HeaderSeparator = { 0x00, 0x0C, 0x24, 0x0A };
        /// <summary>
        /// Filled on the first GetHeader call and returned as the same array afterwards, so callers
        /// must only copy from it and never change its contents.
        /// </summary>
        private static byte[] CachedHeader = null;

        /// <summary>
        /// Also used as the number of derived key bytes in Encrypt and Decrypt, so the AES key is
        /// 32 bytes (AES-256); changing it changes both the header size and the key size.
        /// </summary>
        private const int HeaderLength = 32;
        /// <summary>
        /// IsValidHeader accepts versions from MinDataVersion up to DataVersion inclusive; with
        /// both at 1, only version 1 passes.
        /// </summary>
        private const uint MinDataVersion = 1;
        private const uint CurrentDataVersion = 1;
        private const uint DataVersion = CurrentDataVersion;

        /// <summary>
        /// テキストを暗号化します。
        /// </summary>
        /// <param name="text">暗号化するテキスト</param>
        /// <param name="password">共通鍵に利用するパスワード</param>
        /// <returns>暗号化したデータ</returns>
        public static byte[] Encrypt(string text, string password)
        {
            // A new salt and IV on every call mean that encrypting the same text with the same
            // password twice gives different bytes.
            byte[] salt = generateRandomBytes(16);
            byte[] iv = generateRandomBytes(16);

            // PBKDF2 with 10,000 iterations; Decrypt must use the same count and key length, or it
            // derives a different key.
            using (var rfc2898DeriveBytes = new Rfc2898DeriveBytes(password, salt, 10000))
            {
                // Aes.Create defaults to CBC with PKCS7 padding, so the UTF-8 text is padded up to
                // the next full 16-byte block, with a whole extra block when its length is already
                // a multiple of 16.
                using (var aes = Aes.Create())
                {
                    aes.Key = rfc2898DeriveBytes.GetBytes(HeaderLength);
                    aes.IV = iv;

                    using (var encryptor = aes.CreateEncryptor())
                    {
                        using (var memoryStream = new MemoryStream())
                        {
                            using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                            {
                                // StreamWriter without an explicit encoding writes UTF-8 without a
                                // byte order mark.
                                using (var writer = new StreamWriter(cryptoStream))
                                {
                                    writer.Write(text);
                                }
                            }

                            // ToArray runs only after the writer and crypto stream are closed,
                            // because the final padded block is written on close;
                            // MemoryStream.ToArray still works after the stream has been closed
                            // along with them.
                            byte[] encrypted = memoryStream.ToArray();
                            byte[] saltAndIvAndEncrypted = new byte[salt.Length + iv.Length + encrypted.Length];

                            Buffer.BlockCopy(salt, 0, saltAndIvAndEncrypted, 0, salt.Length);
                            Buffer.BlockCopy(iv, 0, saltAndIvAndEncrypted, salt.Length, iv.Length);
                            Buffer.BlockCopy(encrypted, 0, saltAndIvAndEncrypted, salt.Length + iv.Length, encrypted.Length);

                            byte[] header = GetHeader();

                            // Layout: bytes 0-31 header, 32-47 salt, 48-63 IV, 64 onward
                            // ciphertext. For example, "abc" encrypts to one 16-byte block, giving
                            // 80 bytes in total.
                            byte[] result = new byte[HeaderLength + saltAndIvAndEncrypted.Length];
                            Buffer.BlockCopy(header, 0, result, 0, header.Length);
                            Buffer.BlockCopy(saltAndIvAndEncrypted, 0, result, header.Length, saltAndIvAndEncrypted.Length);

                            return result;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 暗号化したデータを復号化します。
        /// </summary>
        /// <param name="data">暗号化したデータ</param>
        /// <param name="password">共通鍵に利用したパスワード</param>
        /// <returns>復号した平文</returns>
        public static string Decrypt(byte[] data, string password)
        {
            try
            {
                // A malformed header throws and becomes an empty result here. The false return for
                // data shorter than the header is ignored and caught by the length check below.
                // Null data also ends in the catch, through the exception its Length access
                // raises.
                IsValidHeader(data);
            }
            catch
            {
                return "";
            }

            // Requires room for header, salt and IV (64 bytes); this also rejects empty data,
            // which IsValidHeader lets through as valid.
            if (data.Length < HeaderLength + 16 + 16)
            {
                return "";
            }

            byte[] saltAndIvAndEncrypted = new byte[data.Length - HeaderLength];
            Buffer.BlockCopy(data, HeaderLength, saltAndIvAndEncrypted, 0, data.Length - HeaderLength);

            byte[] salt = new byte[16];
            byte[] iv = new byte[16];
            byte[] encrypted = new byte[saltAndIvAndEncrypted.Length - (salt.Length + iv.Length)];

            Buffer.BlockCopy(saltAndIvAndEncrypted, 0, salt, 0, 16);
            Buffer.BlockCopy(saltAndIvAndEncrypted, 16, iv, 0, 16);
            Buffer.BlockCopy(saltAndIvAndEncrypted, salt.Length + iv.Length, encrypted, 0, encrypted.Length);

            // Key derivation mirrors Encrypt. A wrong password is not checked beforehand, and any
            // exception from the decrypting stream goes to the caller instead of becoming an empty
            // string.
            using (var rfc2898DeriveBytes = new Rfc2898DeriveBytes(password, salt, 10000))
            {
                using (var aes = Aes.Create())
                {
                    aes.Key = rfc2898DeriveBytes.GetBytes(HeaderLength);
                    aes.IV = iv;

                    using (var memoryStream = new MemoryStream(encrypted))
                    {
                        using (var cryptoStream = new CryptoStream(memoryStream, aes.CreateDecryptor(), CryptoStreamMode.Read))
                        {
                            using (var reader = new StreamReader(cryptoStream))
                            {
                                return reader.ReadToEnd();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// テキストを暗号化して保存します。
        /// </summary>
        /// <param name="path">暗号化したデータを保存するパス</param>
        /// <param name="text">暗号化する文章</param>
        /// <param name="password">共通鍵に利用するパスワード</param>
        public static void EncryptToFile(string path, string text, string password)
        {
            // Creates the parent folder first, when the path names one, because WriteAllBytes
            // does not create missing directories.
            if (!string.IsNullOrEmpty(Path.GetDirectoryName(path)) && !Directory.Exists(Path.GetDirectoryName(path)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
            }

            // WriteAllBytes replaces any existing file at the path.
            File.WriteAllBytes(path, Encrypt(text, password));
        }

        /// <summary>
        /// ファイルから読み込んだ暗号化データを復号化します。
        /// </summary>
        /// <param name="path">暗号化したデータのパス</param>
        /// <param name="password">共通鍵に利用したパスワード</param>
        /// <returns>復号した平文</returns>
        public static string DecryptFromFile(string path, string password)
        {
            // A missing file gives the same empty string as a corrupt header or too-short data, so
            // callers cannot tell these cases apart from the result.
            if (!File.Exists(path))
            {
                return "";
            }

            return Decrypt(File.ReadAllBytes(path), password);
        }

        /// <summary>
        /// ヘッダが正当であるか検証します。
        /// </summary>
        /// <param name="data">対象となるバイナリデータ</param>
        /// <exception cref="Exception">ヘッダが破損している場合にスローされます。</exception>
        public static bool IsValidHeader(byte[] data)
        {
            // ファイルが空の場合はヘッダ確認をスキップ
            if (data.Length == 0)
            {
                return true;
            }

            // データ長にみてヘッダの情報が格納可能か確認
            if (data.Length < HeaderLength)
            {
                return false;
            }

            // DataTypeを確認する
            // ヘッダが正当なデータ形式に即しているかを調べる
            // データタイプは実際の中身がどのようなデータであるかを判定するのに利用されます
            byte[] readDataType = new byte[DataType.Length];
            // The version field width comes from what ByteUtil.UintToLittleEndian returns for a
            // uint, so it matches what GetHeader writes.
            byte[] readVersionTypeBytes = new byte[ByteUtil.UintToLittleEndian(DataVersion).Length];
            byte[] readHeaderSeparator = new byte[HeaderSeparator.Length];

            // ヘッダからバイト列を切り出す
            Buffer.BlockCopy(data, 0, readDataType, 0, DataType.Length);
            Buffer.BlockCopy(data, DataType.Length, readVersionTypeBytes, 0, readVersionTypeBytes.Length);
            // The separator is read from the end of the 32-byte header, not right after the
            // version; bytes in between are zero in GetHeader's output and are never checked.
            Buffer.BlockCopy(data, HeaderLength - HeaderSeparator.Length, readHeaderSeparator, 0, HeaderSeparator.Length);

            uint readVersionType = ByteUtil.LittleEndianToUint(readVersionTypeBytes);

            // 読み取ったバージョンは正当な値であるか
            if (ByteUtil.IsEqual(readDataType, DataType) && (readVersionType >= MinDataVersion && readVersionType <= DataVersion) &&
                ByteUtil.IsEqual(readHeaderSeparator, HeaderSeparator))
            {

                return true;
            }
            else
            {
                // A header that is long enough but does not match throws instead of returning
                // false, so callers see three outcomes: true, false for data shorter than 32
                // bytes, or this exception.
                throw new Exception("ヘッダが破損しています。");
            }
        }

        /// <summary>
        /// ファイルのヘッダが正当であるか検証します。
        /// </summary>
        /// <param name="path">対象となるファイル</param>
        /// <exception cref="Exception">ヘッダが破損している場合にスローされます。</exception>
        public static bool IsValidFile(string path)
        {
            // ファイルが存在しない場合はヘッダ確認をスキップ
            if (!File.Exists(path))
            {
                return true;
            }

            // 指定されているファイルからヘッダを取り出す
            byte[] header = new byte[HeaderLength];
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                // Read may fill fewer than 32 bytes and the rest stay zero. Because the buffer is
                // always 32 long, an empty or short existing file skips IsValidHeader's length
                // checks and throws on the type comparison.
                stream.Read(header, 0, HeaderLength);
                return IsValidHeader(header);
            }
        }

        /// <summary>
        /// ランダムなバイト列を生成する
        /// </summary>
        /// <param name="length">ランダムバイト列の長さ</param>
        /// <returns>長さがlengthの指定されたバイト列</returns>
        private static byte[] generateRandomBytes(Int32 length)
        {
            var bytes = new byte[length];

            // RandomNumberGeneratorはIDisposableであるため、usingで安全に破棄します。
            using (var rng = RandomNumberGenerator.Create())
            {
                // RandomNumberGenerator gives cryptographically strong bytes, so the salt and IV
                // cannot be predicted.
                rng.GetBytes(bytes);
                return bytes;
            }
        }

        /// <summary>
        /// ヘッダ情報を基に暗号化データのヘッダを作成する
        /// </summary>
        /// <returns>既存のヘッダ情報と照応した暗号化データのヘッダ</returns>
        private static byte[] GetHeader()
        {
            // Not synchronized: two threads making the first call together may each build a
            // header, but both build identical bytes and either one ends up cached.
            if (CachedHeader == null)
            {
                byte[] versionType = ByteUtil.UintToLittleEndian(DataVersion);
                byte[] header = new byte[HeaderLength];

                Buffer.BlockCopy(DataType, 0, header, 0, DataType.Length);
                Buffer.BlockCopy(versionType, 0, header, DataType.Length, versionType.Length);
                // Places the separator at bytes 28-31, leaving every byte between the version and
                // the separator zero.
                Buffer.BlockCopy(HeaderSeparator, 0, header, HeaderLength - HeaderSeparator.Length, HeaderSeparator.Length);
                CachedHeader = header;
            }

            return CachedHeader;
        }
    }
}
