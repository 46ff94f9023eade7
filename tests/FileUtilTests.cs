/*
 * Tests FileUtil size formatting, deletion, temp file names and PATH lookup, plus HashUtil's
 * SHA-256 of files.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Renvirix.Utils;
using Xunit;

namespace Tests
{
    public class FileUtilTests
    {
        [Fact]
        public void ConvertsBytesToBinaryUnitsAndRounds()
        {
            // Units step by 1024: 1536 is 1.5KB and 1048576 is 1MB. 1234567 is about 1.18MB, shown
            // as 1.2MB with one digit, and a digits argument of -1 rounds 1536 to 2KB.
            Assert.Equal("500B", FileUtil.ConvertBytesToString(500));
            Assert.Equal("1.5KB", FileUtil.ConvertBytesToString(1536));
            Assert.Equal("1MB", FileUtil.ConvertBytesToString(1048576));
            Assert.Equal("1.2MB", FileUtil.ConvertBytesToString(1234567, 1));
            Assert.Equal("2KB", FileUtil.ConvertBytesToString(1536, -1));
            Assert.Equal("1TB", FileUtil.ConvertBytesToString(1L << 40));
        }

        [Fact]
        public void DeletesFileAndReportsMissing()
        {
            string path = Path.GetTempFileName();
            // Returns true when a file was deleted and false when it was already gone.
            Assert.True(FileUtil.DeleteFile(path));
            Assert.False(File.Exists(path));
            Assert.False(FileUtil.DeleteFile(path));
        }

        [Fact]
        public void CreatesUniqueTempFileNames()
        {
            string name = FileUtil.CreateTempFileName("pre_", ".tmp");
            // The name lies directly in the system temp folder and differs on each call.
            Assert.Equal(Path.GetTempPath(), Path.GetDirectoryName(name) + Path.DirectorySeparatorChar);
            Assert.StartsWith("pre_", Path.GetFileName(name));
            Assert.EndsWith(".tmp", name);
            Assert.NotEqual(name, FileUtil.CreateTempFileName("pre_", ".tmp"));
            // With a one-space prefix and no extension argument, the file name is 32 characters
            // long.
            Assert.Equal(32, Path.GetFileName(FileUtil.CreateTempFileName(" ")).Length);
        }

        [Fact]
        public void FindsFilesOnPath()
        {
            // Assumes a host whose PATH contains sh.
            Assert.True(FileUtil.ExistsOnPath("sh"));
            Assert.False(FileUtil.ExistsOnPath(Guid.NewGuid().ToString("N")));
        }

        [Fact]
        public async Task HashesFilesWithSha256()
        {
            string path = Path.GetTempFileName();
            try
            {
                // An empty file and a file holding abc must hash to these lowercase hex SHA-256
                // digests.
                Assert.Equal("e3b0c44298fc1c149afbf4c8996fb92427ae41e4649b934ca495991b7852b855",
                    await HashUtil.ComputeFileHashAsync(path));
                File.WriteAllText(path, "abc");
                Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad",
                    await HashUtil.ComputeFileHashAsync(path));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
