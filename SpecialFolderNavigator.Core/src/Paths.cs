/*
 * Builds every path the program uses from the executable's location, once, in static field
 * initializers. Fields initialize in declaration order, so StartupDir must stay above DataDir, and
 * DataDir must stay above the files inside it.
 */
using System.IO;

namespace SpecialFolderNavigator.Core
{
	/// <summary>
	/// プログラムで扱うパスをまとめたクラスです。
	/// </summary>
	internal static class Paths
	{
		public static readonly string ExePath = System.Windows.Forms.Application.ExecutablePath;
		/// <summary>
		/// With the exe at C:\App\sfn.exe, this is C:\App\sfn.exe.config and ConfigPath becomes
		/// C:\App\data\options.dat.
		/// </summary>
		public static readonly string AppConfigPath = $"{ExePath}.config";
		/// <summary>
		/// このプログラムがあるディレクトリのパス
		/// </summary>
		public static readonly string StartupDir = Path.GetDirectoryName(ExePath);
		public static readonly string DataDir = Path.Combine(StartupDir, "data");
		public static readonly string UpdatorPath = Path.Combine(StartupDir, "updator.exe");
		public static readonly string UpdatorUpdatePath = Path.Combine(StartupDir, "updUp.exe");
		public static readonly string ConfigPath = Path.Combine(DataDir, "options.dat");
		public static readonly string CmdLinesListPath = Path.Combine(DataDir, "cmdlines.dat");
		public static readonly string HelpFilePath = Path.Combine(StartupDir, "docs", "readme.html");

		/// <summary>
		/// データディレクトリを作成します。
		/// </summary>
		public static void CreateDataDir()
		{
			if (!Directory.Exists(DataDir))
				Directory.CreateDirectory(DataDir);
		}
	}
}
