/*
 * Holds one shared instance. Its one method connects to a network share by running net use in a
 * hidden cmd.exe, feeding the command through standard input and reporting success from cmd's exit
 * code.
 */
using System;
using System.Diagnostics;

namespace TRIAL.WELLATRA.ClassLibrary
{
	/// <summary>
	/// 共通処理
	/// </summary>
	public class PubSection
	{
		#region コンストラクタ
		private PubSection(){}
		#endregion

		#region プロパティ
		/// <summary>
		/// 唯一のインスタンス
		/// </summary>
		public static PubSection Instance
		{
			get { return instance; }
		}
		#endregion

		#region メソッド
		/// <summary>
		/// ファイル共有に接続する（net use）
		/// </summary>
		/// <param name="uncPath">共有フォルダのUNCパス</param>
		/// <param name="userID">ユーザーID</param>
		/// <param name="password">パスワード</param>
		/// <returns>接続できたかどうか</returns>
		public bool FileSourceConnection(string uncPath, string userID, string password)
		{
			Process process = new Process();
			process.StartInfo.FileName = "cmd.exe";                //cmd.exeを使います
			process.StartInfo.UseShellExecute = false;             //コマンドライン起動します
			process.StartInfo.RedirectStandardInput = true;        //標準入力をオープンする
			process.StartInfo.CreateNoWindow = true;               //ウインドには命令を見せない
			process.Start();

			process.StandardInput.WriteLine("net use " + uncPath + " " + password + " /user:" + userID);
			// Without exit the shell would keep waiting for input, and WaitForExit would not
			// return.
			process.StandardInput.WriteLine("exit");

			// 終了待ち
			process.WaitForExit();
			bool connected = process.ExitCode == 0;
			process.Close();
			return connected;
		}
		#endregion

		#region 変数宣言
		/// <summary>
		/// The instance is created when the type initializes, and the private constructor keeps it
		/// the only object.
		/// </summary>
		private static PubSection instance = new PubSection();
		#endregion
	}
}
