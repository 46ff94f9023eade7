/*
 * Carries the command line across an update restart. SaveCommandlines joins GlobalVars.args with
 * "\n" and encrypts the text into cmdlines.dat. LoadCommandlines decrypts and splits that text,
 * then deletes the file.
 */
using System.IO;

using Renvirix.Utils;

namespace SpecialFolderNavigator.Core
{
	/// <summary>
	/// args内のコマンドライン引数を保存したり、保存したファイルから読み込んだりする処理を提供します。
	/// </summary>
	internal static class Util
	{
		/// <summary>
		/// args内のコマンドライン引数を、暗号化してファイルに保存します。
		/// </summary>
		public static void SaveCommandlines()
		{
			// With no arguments, nothing is written and any existing file is left in place.
			if (GlobalVars.args.Length == 0)
				return;

			CryptoUtil.EncryptToFile(Paths.CmdLinesListPath, string.Join("\n", GlobalVars.args), key);
		}

		/// <summary>
		/// 暗号化して保存したコマンドライン引数のファイルから、引数を読み込みます。
		/// </summary>
		/// <returns>保存したコマンドライン引数</returns>
		public static string[] LoadCommandlines()
		{
			if (!File.Exists(Paths.CmdLinesListPath))
				return new string[0];

			string[] result;
			try
			{
				result = CryptoUtil.DecryptFromFile(Paths.CmdLinesListPath, key).Split('\n');
			}
			catch
			{
				return new string[0];
			}
			finally
			{
				// The file is deleted whether decryption succeeded or threw, so saved arguments
				// are used at most once.
				FileUtil.DeleteFile(Paths.CmdLinesListPath);
			}

			return result;
		}

		private static readonly string key = $"{VersionInfo.Code}-cmd-lines";
	}
}
