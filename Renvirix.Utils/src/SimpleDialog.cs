/*
 * Wraps MessageBox.Show with a fixed icon per method (Warning, Error, or Information for Alert),
 * passes text, caption, buttons and default button through, and returns the button the user
 * pressed.
 */
using System.Windows.Forms;

namespace Renvirix.Utils
{
    /// <summary>
    /// アイコン付きのメッセージボックスを表示します。
    /// </summary>
    public static class SimpleDialog
    {
        /// <summary>
        /// 警告のメッセージボックスを表示します。
        /// </summary>
        public static DialogResult Warning(string text, string caption, MessageBoxButtons buttons, MessageBoxDefaultButton defaultButton)
        {
            // The box is modal and blocks until closed; callers such as the update check compare
            // the returned DialogResult, for example with DialogResult.Yes.
            return MessageBox.Show(text, caption, buttons, MessageBoxIcon.Warning, defaultButton);
        }

        /// <summary>
        /// エラーのメッセージボックスを表示します。
        /// </summary>
        public static DialogResult Error(string text, string caption, MessageBoxButtons buttons, MessageBoxDefaultButton defaultButton)
        {
            return MessageBox.Show(text, caption, buttons, MessageBoxIcon.Error, defaultButton);
        }

        /// <summary>
        /// 情報のメッセージボックスを表示します。
        /// </summary>
        public static DialogResult Alert(string text, string caption, MessageBoxButtons buttons, MessageBoxDefaultButton defaultButton)
        {
            return MessageBox.Show(text, caption, buttons, MessageBoxIcon.Information, defaultButton);
        }
    }
}
