/*
 * Shows a waiting window and fetches the latest version string. If the user agrees, it starts the
 * updater; otherwise it runs next. next is called before this form closes, so any form it opens is
 * already listed when AutoApplicationContext looks for remaining forms.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;

using Renvirix.Utils;

namespace SpecialFolderNavigator.Core
{
	/// <summary>
	/// アップデートを確認し、アップデーターを起動するか、次の処理に進みます。
	/// </summary>
	internal class UpdateForm : Form
	{
		/// <summary>
		/// trueのとき、確認の失敗を知らせません。
		/// </summary>
		private readonly bool quiet;
		/// <summary>
		/// アップデートしない場合に実行する処理
		/// </summary>
		private readonly Action next;

		public UpdateForm(bool quiet, Action next)
		{
			this.quiet = quiet;
			this.next = next;
			Text = "アップデートの確認";
			ClientSize = new Size(300, 60);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterScreen;
			Controls.Add(new Label { Text = "アップデートを確認しています…", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
			Shown += async (sender, e) => await CheckUpdate();
		}

		private async Task CheckUpdate()
		{
			// MonoはShownをShow()の中で呼ぶため、メッセージループが始まってから確認します。
			await Task.Yield();
			Version latest = null;
			try
			{
				// 最新バージョンの番号は、App.configのUpdateCheckUrlから取得します。
				using (var client = new WebClient())
				{
					// Trim drops a trailing newline; malformed text makes Version throw and is
					// handled like a network failure.
					latest = new Version((await client.DownloadStringTaskAsync(ConfigurationManager.AppSettings["UpdateCheckUrl"])).Trim());
				}
			}
			catch (Exception ex)
			{
				if (!quiet)
					SimpleDialog.Error($"アップデートの確認に失敗しました。\n{ex.Message}", "エラー", MessageBoxButtons.OK, MessageBoxDefaultButton.Button1);
			}

			// A failed check leaves latest null and goes to next. Versions compare part by part:
			// "2.1" beats 2.0.0, but "2.0" is below 2.0.0 because a missing build counts lower.
			if (latest != null && latest > VersionInfo.Version &&
				SimpleDialog.Alert($"新しいバージョン（Ver.{latest}）があります。\nアップデートしますか？", "アップデート", MessageBoxButtons.YesNo, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
			{
				// アップデーターは、このプログラムの終了後に引数「update.finished」で再起動します。
				Util.SaveCommandlines();
				Process.Start(Paths.UpdatorPath);
			}
			else
				next();
			Close();
		}
	}
}
