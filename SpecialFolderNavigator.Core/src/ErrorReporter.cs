/*
 * Shows an error box for exceptions left unhandled on the UI thread or on any other thread.
 */
using System;
using System.Windows.Forms;

using Renvirix.Utils;

namespace SpecialFolderNavigator.Core
{
	/// <summary>
	/// 処理されなかった例外をユーザーに知らせます。
	/// </summary>
	internal static class ErrorReporter
	{
		/// <summary>
		/// UIスレッドと、それ以外のスレッドの未処理例外を受け取るようにします。
		/// </summary>
		public static void Initialize()
		{
			Application.ThreadException += (sender, e) => Report(e.Exception);
			// ExceptionObject need not be an Exception, so this can pass null, and the box then
			// shows no message.
			AppDomain.CurrentDomain.UnhandledException += (sender, e) => Report(e.ExceptionObject as Exception);
		}

		private static void Report(Exception exception)
		{
			SimpleDialog.Error($"予期しないエラーが発生しました。\n{exception?.Message}", "エラー", MessageBoxButtons.OK, MessageBoxDefaultButton.Button1);
		}
	}
}
