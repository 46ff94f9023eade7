namespace SpecialFolderNavigator.Core
{
	/// <summary>
	/// グローバル変数のリストです。
	/// </summary>
	internal static class GlobalVars
	{
		/// <summary>
		/// コマンドライン引数
		/// </summary>
		public static string[] args;
	}
}
