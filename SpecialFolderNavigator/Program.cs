using System;

using SpecialFolderNavigator.Core;

namespace SpecialFolderNavigator
{
	internal static class Program
	{
		/// <summary>
		/// アプリケーションのメイン エントリ ポイントです。
		/// </summary>
		[STAThread]
		private static void Main(string[] args)
		{
			Launcher.Run(args);
		}
	}
}
