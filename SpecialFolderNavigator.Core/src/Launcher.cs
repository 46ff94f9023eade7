/*
 * Starts the program as a single instance. Run holds a named mutex for its whole lifetime and
 * refuses to continue if the app config file is missing or Windows is too old. It then sets up
 * error reporting and WinForms, stores the command line in GlobalVars.args, and runs the message
 * loop on an UpdateForm. Initialize is handed to that form as a callback; it loads the settings
 * and then shows MainForm.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Threading.Tasks;
using System.IO;

using Renvirix.Utils;

namespace SpecialFolderNavigator.Core
{
	/// <summary>
	/// プログラムの起動を担当します。
	/// </summary>
	public static class Launcher
	{
		/// <summary>
		/// MutexのID
		/// </summary>
		private static readonly string mutexName = $"__renvirix_{VersionInfo.Shortname}__";

		/// <summary>
		/// プログラムの起動をします。
		/// </summary>
		/// <param name="args">コマンドライン引数</param>
		public static void Run(string[] args)
		{
			// The mutex is disposed only when Application.Run returns, so a second launch sees
			// isFirst as false for as long as this instance is open.
			using (new Mutex(true, mutexName, out bool isFirst))
			{
				if (!isFirst)
				{
					SimpleDialog.Warning("このプログラムは、すでに起動しています。", "起動エラー", MessageBoxButtons.OK, MessageBoxDefaultButton.Button1);
					return;
				}
				if (!File.Exists(Paths.AppConfigPath))
				{
					SimpleDialog.Warning($"「{Path.GetFileName(Paths.AppConfigPath)}」が見つかりません。\n" +
						$"ソフトの再インストールをお試しください。\n" +
						$"それでも解決しない場合は、作者へお問い合わせください。",
						"エラー", MessageBoxButtons.OK, MessageBoxDefaultButton.Button1);
					return;
				}

				WinVersionInfo current = WinVersion.GetWinVersion();
				// Once the version is above Win10_22H2, the minimum becomes Win11_23H2, so a
				// version between the two is refused while Win10_22H2 itself passes.
				WinVersionInfo min = current > WinVersion.Win10_22H2 ? WinVersion.Win11_23H2 : WinVersion.Win10_22H2;

				if (current < min)
				{
					SimpleDialog.Error($"このソフトは、{min.ReleaseName}以降をサポートしています。\n実行を中止します。", "エラー", MessageBoxButtons.OK, MessageBoxDefaultButton.Button1);
					return;
				}

				ErrorReporter.Initialize();
				Application.EnableVisualStyles();
				Application.SetCompatibleTextRenderingDefault(false);

				GlobalVars.args = args;
				if (args.Length > 0)
				{
					string cmd = args[0].ToLower();
					// After an update run, the real arguments come from the file saved earlier,
					// not from this marker, and ToLower makes the marker match regardless of case.
					if (cmd is "update.failed" or "update.finished")
					{
						GlobalVars.args = Util.LoadCommandlines();
					}
				}
				GeneralMethods.CleanupOldFiles();
				if (!CheckUpdator().GetAwaiter().GetResult())
					return;
				Application.Run(new AutoApplicationContext(new UpdateForm(true, Initialize)));
			}
		}

		/// <summary>
		/// アップデーターの存在確認をします。
		/// </summary>
		private static async Task<bool> CheckUpdator()
		{
			return await UpdatorCheck.CheckUpdator();
		}

		private static void Initialize()
		{
			if (!Config.IsNewFormat())
			{
				SimpleDialog.Alert("申し訳ありません。\nVer.2.0.0以前に作成された設定ファイルは読み込めません。\n設定がリセットされます。", "情報", MessageBoxButtons.OK, MessageBoxDefaultButton.Button1);
				FileUtil.DeleteFile(Paths.ConfigPath);
			}
			try
			{
				Config.Load();
			}
			catch
			{
				if (SimpleDialog.Warning("設定ファイルの読み込みに失敗しました。\n設定を初期化しますか？", "エラー", MessageBoxButtons.YesNo, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
				{
					FileUtil.DeleteFile(Paths.ConfigPath);
					SimpleDialog.Alert("設定を初期化しました。", "完了", MessageBoxButtons.OK, MessageBoxDefaultButton.Button1);
					// After the file is deleted, the retry starts from default settings; answering
					// No returns without showing MainForm.
					Initialize();
				}
				return;
			}
			new MainForm().Show();
		}
	}
}
