/*
 * Before the updater is needed, swaps in a pending updater copy if one exists, and shows an error
 * box when no updater is present.
 */
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;

using Renvirix.Utils;

namespace SpecialFolderNavigator.Core
{
	/// <summary>
	/// アップデーターの更新と存在確認をします。
	/// </summary>
	internal static class UpdatorCheck
	{
		/// <summary>
		/// 新しいアップデーター（updUp.exe）があれば置き換え、アップデーターがあるか確認します。
		/// </summary>
		/// <returns>アップデーターがあればtrue</returns>
		public static async Task<bool> CheckUpdator()
		{
			if (File.Exists(Paths.UpdatorUpdatePath))
			{
				await Task.Run(() =>
				{
					// The old file is removed first because File.Move fails when the target
					// exists.
					FileUtil.DeleteFile(Paths.UpdatorPath);
					File.Move(Paths.UpdatorUpdatePath, Paths.UpdatorPath);
				});
			}
			if (!File.Exists(Paths.UpdatorPath))
			{
				SimpleDialog.Error($"「{Path.GetFileName(Paths.UpdatorPath)}」が見つかりません。\nソフトの再インストールをお試しください。", "エラー", MessageBoxButtons.OK, MessageBoxDefaultButton.Button1);
				return false;
			}
			return true;
		}
	}
}
