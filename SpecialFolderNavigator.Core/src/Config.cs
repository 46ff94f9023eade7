/*
 * Keeps the last opened path in an XML document encrypted under a key built from VersionInfo.Code
 * at Paths.ConfigPath; Save writes it, Load reads it, and IsNewFormat tests whether the file is in
 * that form.
 */
using System.IO;
using System.Xml.Linq;

using Renvirix.Utils;

namespace SpecialFolderNavigator.Core
{
	/// <summary>
	/// 設定ファイル（options.dat）の読み書きをします。
	/// </summary>
	internal static class Config
	{
		/// <summary>
		/// 最後に開いたパス
		/// </summary>
		public static string LastPath = "";

		/// <summary>
		/// 設定ファイルが現在の形式であるか調べます。ファイルがない場合もtrueです。
		/// </summary>
		public static bool IsNewFormat()
		{
			try
			{
				return CryptoUtil.IsValidFile(Paths.ConfigPath);
			}
			catch
			{
				// Any error while checking, such as a plain-text file, counts as the old format.
				return false;
			}
		}

		/// <summary>
		/// 設定ファイルを読み込みます。ファイルがない場合は既定値になります。
		/// </summary>
		/// <exception cref="System.Exception">設定ファイルが破損している場合にスローされます。</exception>
		public static void Load()
		{
			LastPath = "";
			if (!File.Exists(Paths.ConfigPath))
				return;

			var root = XElement.Parse(CryptoUtil.DecryptFromFile(Paths.ConfigPath, key));
			// A missing lastPath element casts to null and becomes an empty string.
			LastPath = (string)root.Element("lastPath") ?? "";
		}

		/// <summary>
		/// 設定ファイルを保存します。
		/// </summary>
		public static void Save()
		{
			Paths.CreateDataDir();
			CryptoUtil.EncryptToFile(Paths.ConfigPath, new XElement("config", new XElement("lastPath", LastPath)).ToString(), key);
		}

		private static readonly string key = $"{VersionInfo.Code}-options";
	}
}
