using System;

namespace SpecialFolderNavigator.Core
{
	/// <summary>
	/// このプログラムのバージョン情報です。
	/// </summary>
	internal static class VersionInfo
	{
		/// <summary>
		/// プログラムの短縮名（Mutexの名前に使用）
		/// </summary>
		public const string Shortname = "SpecialFolderNavigator";
		/// <summary>
		/// プログラムの識別コード（暗号化の鍵に使用）
		/// </summary>
		public const string Code = "SFN";
		/// <summary>
		/// プログラムのバージョン（アップデートの確認で比較）
		/// </summary>
		public static readonly Version Version = new Version(2, 0, 0);
	}
}
