/*
 * Tests CryptoUtil. Text must survive encryption in memory and through files, and the header
 * checks must accept or reject fixed byte patterns. Damaged data must decrypt to an empty string,
 * while a wrong password must throw.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using Renvirix.Utils;
using Xunit;

namespace Tests
{
    public class CryptoUtilTests
    {
        [Fact]
        public void RoundTripsTextThroughBytesAndFile()
        {
            // Non-ASCII text with a newline must come back unchanged.
            Assert.Equal("テキスト\nline", CryptoUtil.Decrypt(CryptoUtil.Encrypt("テキスト\nline", "pw"), "pw"));

            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            string path = Path.Combine(dir, "sub", "data.dat");
            string bareName = Guid.NewGuid().ToString("N") + ".dat";
            try
            {
                // Reading a file that does not exist yet gives an empty string, not an exception.
                Assert.Equal("", CryptoUtil.DecryptFromFile(path, "pw"));
                // Neither dir nor its sub folder exists yet, so writing must create them.
                CryptoUtil.EncryptToFile(path, "保存", "pw");
                Assert.Equal("保存", CryptoUtil.DecryptFromFile(path, "pw"));
                Assert.True(CryptoUtil.IsValidFile(path));

                // A bare name has no directory part and lands in the current directory.
                CryptoUtil.EncryptToFile(bareName, "保存", "pw");
                Assert.Equal("保存", CryptoUtil.DecryptFromFile(bareName, "pw"));
            }
            finally
            {
                Directory.Delete(dir, true);
                File.Delete(bareName);
            }
        }

        [Fact]
        public void ChecksHeaderRules()
        {
            byte[] valid = CryptoUtil.Encrypt("a", "pw");
            byte[] corrupt = (byte[])valid.Clone();
            corrupt[30] ^= 0xFF;
            byte[] newerVersion = (byte[])valid.Clone();
            newerVersion[4] = 2;

            // An empty array counts as valid and 31 zero bytes do not. A valid blob with byte 30
            // flipped, or with byte 4 set to 2, throws instead of returning false.
            Assert.True(CryptoUtil.IsValidHeader(new byte[0]));
            Assert.False(CryptoUtil.IsValidHeader(new byte[31]));
            Assert.True(CryptoUtil.IsValidHeader(valid));
            Assert.Throws<Exception>(() => CryptoUtil.IsValidHeader(corrupt));
            Assert.Throws<Exception>(() => CryptoUtil.IsValidHeader(newerVersion));

            string path = Path.GetTempFileName();
            try
            {
                File.WriteAllBytes(path, new byte[] { 0x52, 0x4B });
                Assert.Throws<Exception>(() => CryptoUtil.IsValidFile(path));
            }
            finally
            {
                File.Delete(path);
            }
            // Once the file is deleted, the missing file counts as valid.
            Assert.True(CryptoUtil.IsValidFile(path));
        }

        [Fact]
        public void BrokenDataGivesEmptyAndWrongPasswordThrows()
        {
            byte[] valid = CryptoUtil.Encrypt("secret", "pw");
            byte[] corrupt = (byte[])valid.Clone();
            corrupt[0] = 0;

            // Zeroing the first byte, an empty array and 40 zero bytes all decrypt to an empty
            // string.
            Assert.Equal("", CryptoUtil.Decrypt(corrupt, "pw"));
            Assert.Equal("", CryptoUtil.Decrypt(new byte[0], "pw"));
            Assert.Equal("", CryptoUtil.Decrypt(new byte[40], "pw"));
            // A wrong key leaves valid padding about once in 256 tries, so three tries are made.
            Assert.ThrowsAny<CryptographicException>(() =>
            {
                // The first exception ends the loop and satisfies the assertion.
                for (int i = 0; i < 3; i++)
                {
                    CryptoUtil.Decrypt(CryptoUtil.Encrypt("secret", "pw"), "wrong");
                }
            });
        }
    }
}
