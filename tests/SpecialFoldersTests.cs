/*
 * Tests SpecialFolders.GetFolderPath against HOME. Every preset resolves, SF: numeric codes and
 * SH: names map to folders under HOME, and shell GUID strings and plain paths pass through. Bad
 * input throws SpecialFolderException with a specific message.
 */
using System;
using System.IO;
using SpecialFolderNavigator.Core;
using Xunit;

namespace Tests
{
	public class SpecialFoldersTests
	{
		private static readonly string home = Environment.GetEnvironmentVariable("HOME");

		[Fact]
		public void ResolvesEveryPresetAndCode()
		{
			// The preset name is the failure message, so a failure names the preset that did not
			// resolve.
			foreach (var (name, path) in SpecialFolders.folders)
				Assert.False(string.IsNullOrEmpty(SpecialFolders.GetFolderPath(path)), name);

			// Both upper and lower case prefixes are accepted.
			Assert.Equal(home, SpecialFolders.GetFolderPath("SF:40"));
			Assert.Equal(Path.Combine(home, "Documents"), SpecialFolders.GetFolderPath("sf:5"));
			Assert.Equal(Path.Combine(home, "Public", "Desktop"), SpecialFolders.GetFolderPath("SF:25"));
			Assert.Equal(Path.Combine(home, "Downloads"), SpecialFolders.GetFolderPath("SH:Downloads"));
			Assert.Equal(Path.Combine(home, "Public", "Downloads"), SpecialFolders.GetFolderPath("sh:CommonDownloads"));
		}

		[Fact]
		public void PassesShellGuidsAndPlainPathsThrough()
		{
			Assert.Equal("::{20D04FE0-3AEA-1069-A2D8-08002B30309D}", SpecialFolders.GetFolderPath("::{20D04FE0-3AEA-1069-A2D8-08002B30309D}"));
			Assert.Equal("/tmp/フォルダ", SpecialFolders.GetFolderPath("/tmp/フォルダ"));
		}

		/// <summary>
		/// SF:0 gives the same message as blank input. Non-numeric codes and blank names count as
		/// malformed, and unknown codes or names fail to resolve.
		/// </summary>
		[Theory]
		[InlineData(" ", "フォルダのパスが指定されていません。")]
		[InlineData("SF:abc", "フォルダのパスの指定が不正です。")]
		[InlineData("SH: ", "フォルダのパスの指定が不正です。")]
		[InlineData("SF:0", "フォルダのパスが指定されていません。")]
		[InlineData("SF:999", "フォルダのパスの取得に失敗しました。")]
		[InlineData("SH:Nope", "フォルダのパスの取得に失敗しました。")]
		public void RejectsBadInput(string path, string message)
		{
			Assert.Equal(message, Assert.Throws<SpecialFolderException>(() => SpecialFolders.GetFolderPath(path)).Message);
		}
	}
}
