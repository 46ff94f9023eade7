/*
 * Turns the text typed in the path box into a real folder path. Text starting with "SF:" is read
 * as an integer and resolved through SHGetSpecialFolderPath. Text starting with "SH:" is resolved
 * as a "shell:" name through SHParseDisplayName and SHGetPathFromIDList. Anything else, including
 * the "::{GUID}" presets, is returned unchanged. The folders table supplies presets in these
 * formats, and failures surface as SpecialFolderException.
 */
using System.Text;

using Renvirix.Utils.WinAPI;

namespace SpecialFolderNavigator.Core
{
	/// <summary>
	/// パスのボックスに入力されたパスから、特殊フォルダのパスに変換するクラスです。
	/// </summary>
	internal static class SpecialFolders
	{
		#region プリセットとパスのリスト

		/// <summary>
		/// 特殊フォルダと、そのパスのリストです。
		/// パスは、"::{GUID}"や"SF:フォルダの情報"、"SH:shell:から始まるコード"のような形式です。
		/// </summary>
		internal static readonly (string name, string path)[] folders = new (string, string)[]
		{
			("PC", "::{20D04FE0-3AEA-1069-A2D8-08002B30309D}"),

			("ゴミ箱", "::{645FF040-5081-101B-9F08-00AA002F954E}"),

			("ライブラリ", "::{031E4825-7B94-4dc3-B131-E946B44C8DD5}"),
			("ドキュメント（ライブラリ）", "::{031E4825-7B94-4DC3-B131-E946B44C8DD5}\\Documents.library-ms\\"),
			("ミュージック（ライブラリ）", "::{031E4825-7B94-4DC3-B131-E946B44C8DD5}\\Music.library-ms\\"),
			("ビデオ（ライブラリ）", "::{031E4825-7B94-4DC3-B131-E946B44C8DD5}\\Videos.library-ms\\"),
			("ピクチャ（ライブラリ）", "::{031E4825-7B94-4DC3-B131-E946B44C8DD5}\\Pictures.library-ms\\"),

			("プロファイルフォルダ", "SF:40"),
			("AppData", "SF:26"),
			("送るフォルダ", "SF:9"),
			("デスクトップ", "SF:16"),
			("マイ ドキュメント", "SF:5"),
			("マイ ミュージック", "SF:13"),
			("マイ ビデオ", "SF:14"),
			("マイ ピクチャー", "SF:39"),
			("ダウンロード", "SH:Downloads"),

			("スタートメニュー", "SF:11"),
			("スタートアップ", "SF:7"),

			("お気に入り", "SF:6"),

			("プロファイルフォルダ（全ユーザー共通）", "SF:35"),
			("デスクトップ（全ユーザー共通）", "SF:25"),
			("マイ ドキュメント（全ユーザー共通）", "SF:46"),
			("マイ ミュージック（全ユーザー共通）", "SF:53"),
			("マイ ビデオ（全ユーザー共通）", "SF:55"),
			("マイ ピクチャー（全ユーザー共通）", "SF:54"),
			("ダウンロード（全ユーザー共通）", "SH:CommonDownloads"),

			("スタートメニュー（全ユーザー共通）", "SF:22"),
			("スタートアップ（全ユーザー共通）", "SF:24"),

			("お気に入り（全ユーザー共通）", "SF:31")
		};

		#endregion
		/// <summary>
		/// パスのボックスに入力されたパスから、特殊フォルダのパスを返します。
		/// </summary>
		/// <param name="path">パスのボックスに入力されたパス</param>
		/// <returns>特殊フォルダのパス</returns>
		public static string GetFolderPath(string path)
		{
			if (string.IsNullOrWhiteSpace(path))
				throw new SpecialFolderException("フォルダのパスが指定されていません。");

			// The prefix is matched ignoring case and its three characters are cut off, so "sf:16"
			// leaves "16", which parses to 16, while "SF:" or "SF:abc" throws.
			if (path.StartsWith("sf:", System.StringComparison.OrdinalIgnoreCase))
			{
				var number = path.Substring(3);
				if (string.IsNullOrWhiteSpace(number) || !int.TryParse(number, out var folder))
					throw new SpecialFolderException("フォルダのパスの指定が不正です。");

				return GetFolderPathFromCsidl(folder);
			}
			else if (path.StartsWith("sh:", System.StringComparison.OrdinalIgnoreCase))
			{
				var folder = path.Substring(3);
				if (string.IsNullOrWhiteSpace(folder))
					throw new SpecialFolderException("フォルダのパスの指定が不正です。");

				return GetFolderPathFromShell(folder);
			}
			else
				return path;
		}

		/// <summary>
		/// CSIDLの数字から、特殊フォルダのパスを取得します。
		/// </summary>
		/// <param name="folder">CSIDLの数字</param>
		/// <returns>特殊フォルダのパス</returns>
		private static string GetFolderPathFromCsidl(int folder)
		{
			// Zero and negative numbers are rejected before the shell call, so "SF:0" fails with
			// the not-specified message.
			if (folder <= 0)
				throw new SpecialFolderException("フォルダのパスが指定されていません。");

			var sb = new StringBuilder(260);
			// The 260-character buffer receives the path, and passing false as the last argument
			// asks the shell not to create a missing folder.
			if (Shell32.SHGetSpecialFolderPath(System.IntPtr.Zero, sb, folder, false))
				return sb.ToString();

			throw new SpecialFolderException("フォルダのパスの取得に失敗しました。");
		}

		/// <summary>
		/// "shell:"から始まる特殊フォルダのコードから、対応するパスを取得します。
		/// </summary>
		/// <param name="folder">"shell:"から始まる特殊フォルダのコード</param>
		/// <returns>特殊フォルダのパス</returns>
		private static string GetFolderPathFromShell(string folder)
		{
			if (string.IsNullOrWhiteSpace(folder))
				throw new SpecialFolderException("フォルダのパスが指定されていません。");

			// "SH:Downloads" becomes "shell:Downloads", which the shell parses into an item ID
			// list returned in ptr.
			Shell32.SHParseDisplayName($"shell:{folder}", System.IntPtr.Zero, out var ptr, 0, out _);
			char[] buf = new char[260];
			// The path fills only part of the fixed buffer and is followed by null characters,
			// which TrimEnd removes; a false return yields null, and the check below then throws.
			string result = Shell32.SHGetPathFromIDList(ptr, buf) ? new string(buf).TrimEnd('\0') : null;
			// The ID list is released before the result is checked, so throwing afterwards leaves
			// nothing to free.
			Ole32.CoTaskMemFree(ptr);

			if (string.IsNullOrEmpty(result))
				throw new SpecialFolderException("フォルダのパスの取得に失敗しました。");

			return result;
		}
	}

	/// <summary>
	/// SpecialFoldersクラスで発生する例外です。
	/// </summary>
	internal class SpecialFolderException : System.Exception
	{
		public SpecialFolderException(string message) : base(message)
		{
		}
	}
}
