/*
 * Builds the main window in code. Picking a preset fills the path box. Open resolves the box text
 * through SpecialFolders.GetFolderPath, opens the result in Explorer and then saves the raw text
 * as Config.LastPath. Errors anywhere in that chain are shown in an error box instead of escaping.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Renvirix.Utils;

namespace SpecialFolderNavigator.Core
{
	/// <summary>
	/// メイン画面です。プリセットかパスのボックスから、特殊フォルダを開きます。
	/// </summary>
	internal class MainForm : Form
	{
		private readonly ComboBox presetBox = new ComboBox();
		private readonly TextBox pathBox = new TextBox();
		private readonly Button openButton = new Button();
		private readonly Button helpButton = new Button();

		public MainForm()
		{
			Text = "SpecialFolderNavigator";
			ClientSize = new Size(420, 110);
			FormBorderStyle = FormBorderStyle.FixedSingle;
			MaximizeBox = false;
			StartPosition = FormStartPosition.CenterScreen;

			presetBox.DropDownStyle = ComboBoxStyle.DropDownList;
			presetBox.SetBounds(12, 12, 396, 24);
			// Items follow the order of SpecialFolders.folders, so SelectedIndex below indexes
			// that list directly.
			presetBox.Items.AddRange(SpecialFolders.folders.Select(folder => (object)folder.name).ToArray());
			presetBox.SelectedIndexChanged += (sender, e) => pathBox.Text = SpecialFolders.folders[presetBox.SelectedIndex].path;

			pathBox.SetBounds(12, 44, 396, 24);
			// 引数があれば最初の引数を、なければ最後に開いたパスを表示します。
			pathBox.Text = GlobalVars.args.Length > 0 ? GlobalVars.args[0] : Config.LastPath;

			openButton.Text = "開く";
			openButton.SetBounds(252, 76, 75, 26);
			openButton.Click += (sender, e) => OpenFolder();

			helpButton.Text = "ヘルプ";
			helpButton.SetBounds(333, 76, 75, 26);
			helpButton.Click += (sender, e) => OpenInExplorer(Paths.HelpFilePath);

			Controls.AddRange(new Control[] { presetBox, pathBox, openButton, helpButton });
			AcceptButton = openButton;
		}

		/// <summary>
		/// パスのボックスのフォルダを開き、そのパスを設定に保存します。
		/// </summary>
		private void OpenFolder()
		{
			try
			{
				OpenInExplorer(SpecialFolders.GetFolderPath(pathBox.Text));
				// The path is saved only after Explorer starts, and as typed (for example
				// "SF:40"), so the next start resolves it again.
				Config.LastPath = pathBox.Text;
				Config.Save();
			}
			catch (Exception ex)
			{
				SimpleDialog.Error(ex.Message, "エラー", MessageBoxButtons.OK, MessageBoxDefaultButton.Button1);
			}
		}

		private static void OpenInExplorer(string path)
		{
			// Quoting keeps a path with spaces as one argument.
			Process.Start("explorer.exe", $"\"{path}\"");
		}
	}
}
