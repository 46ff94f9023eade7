/*
 * Deletes the *.old files left in the startup folder, top level only, through FileUtil.DeleteFile.
 */
using System.IO;

using Renvirix.Utils;

namespace SpecialFolderNavigator.Core
{
	/// <summary>
	/// 起動時の汎用的な処理をまとめたクラスです。
	/// </summary>
	internal static class GeneralMethods
	{
		/// <summary>
		/// 以前のアップデートで残った古いファイル（*.old）を削除します。
		/// </summary>
		public static void CleanupOldFiles()
		{
			foreach (string file in Directory.GetFiles(Paths.StartupDir, "*.old"))
				FileUtil.DeleteFile(file);
		}
	}
}
