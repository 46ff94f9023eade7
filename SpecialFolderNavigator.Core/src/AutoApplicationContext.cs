/*
 * Keeps the message loop running while any form is open, follows forms opened later, and ends the
 * loop when the last one closes.
 */
using System.Linq;
using System.Windows.Forms;

namespace SpecialFolderNavigator.Core
{
	/// <summary>
	/// 最初のフォームを表示し、開いているフォームがすべて閉じたらメッセージループを終了します。
	/// </summary>
	internal class AutoApplicationContext : ApplicationContext
	{
		public AutoApplicationContext(Form form)
		{
			form.FormClosed += OnFormClosed;
			form.Show();
		}

		private void OnFormClosed(object sender, FormClosedEventArgs e)
		{
			// The closing form can still be listed in OpenForms here, so it is excluded.
			var forms = Application.OpenForms.Cast<Form>().Where(form => form != sender).ToList();
			if (forms.Count == 0)
			{
				ExitThread();
				return;
			}
			// 閉じたフォームが開いたフォーム（MainFormなど）も見張ります。
			foreach (var form in forms)
			{
				// Removing the handler first keeps exactly one handler per form, however often the
				// form is visited.
				form.FormClosed -= OnFormClosed;
				form.FormClosed += OnFormClosed;
			}
		}
	}
}
