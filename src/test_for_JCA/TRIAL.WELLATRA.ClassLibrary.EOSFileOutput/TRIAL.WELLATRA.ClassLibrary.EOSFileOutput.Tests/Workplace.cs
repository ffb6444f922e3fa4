/*
 * Builds the shared test environment: a current work folder holding setting.ini and the template,
 * schema scripts under Script, freshly created databases and empty EOS and JFT share folders.
 * Prepare must run first, because Sql, Query and every relative file name depend on the folders
 * and current directory it sets. The other helpers run T-SQL, query through DBAccess, build
 * expected control file text, create marker files and list folders in a fixed order.
 */
using System;
using System.Data;
using System.IO;
using SqlServerStandIn;
using Xunit;

//作業フォルダ・共有フォルダ・カレントディレクトリはプロセス共通のため、テストは順に実行する
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TRIAL.WELLATRA.ClassLibrary.Tests
{
	/// <summary>
	/// テストの作業場所：例と同じ配置（作業フォルダに setting.ini、親に Script\ と Data\）と 127.0.0.1 の共有フォルダ
	/// </summary>
	internal static class Workplace
	{
		//リポジトリのルート（stubs\ のあるフォルダ）
		public static readonly string Root = FindRoot();
		public static readonly string Top = Path.Combine(Path.GetTempPath(), "EOSFileOutput.Tests");
		/// <summary>
		/// The share paths are absolute and sit outside Top, so Prepare clears them separately.
		/// </summary>
		public static readonly string EOSOutput = "/127.0.0.1/EOS/Output";
		public static readonly string EOSBackup = "/127.0.0.1/EOS/Backup";
		public static readonly string JFTOutput = "/127.0.0.1/JFT/Output";
		public static readonly string JFTServer = "/127.0.0.1/JFT/Send";

		private static string FindRoot()
		{
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			// Walks up from the test binary folder until it finds a folder that contains stubs.
			while(!Directory.Exists(Path.Combine(dir, "stubs")))
				dir = Path.GetDirectoryName(dir.TrimEnd('/'));
			// Prepending stubs with a ':' separator makes the programs there take precedence over
			// same-named ones later on PATH.
			Environment.SetEnvironmentVariable("PATH", Path.Combine(dir, "stubs") + ":" + Environment.GetEnvironmentVariable("PATH"));
			return dir;
		}

		/// <summary>
		/// 作業フォルダ、Script\、スキーマだけのデータベース、空の共有フォルダを用意し、カレントディレクトリにする
		/// </summary>
		public static void Prepare()
		{
			if(Directory.Exists(Top))
				Directory.Delete(Top, true);
			string work = Path.Combine(Top, "work");
			Directory.CreateDirectory(work);
			foreach(string name in new string[]{"setting.ini", "trialfileinfo.template"})
				File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name), Path.Combine(work, name));
			string script = Path.Combine(Top, "Script");
			Directory.CreateDirectory(script);
			foreach(string file in Directory.GetFiles(Path.Combine(Root, "src/test_for_JCA/TRIAL.WELLATRA.ClassLibrary.EOSFileOutput/Script")))
				File.Copy(file, Path.Combine(script, Path.GetFileName(file)));
			// The databases live in Data under Top, so deleting Top drops them all, and these
			// scripts rebuild empty schemas for each test.
			foreach(string database in new string[]{"dbOrder_TM", "TrialMaster_JCASV2", "WebEOS_EDISV"})
				Sql(database, File.ReadAllText(Path.Combine(script, database + ".sql")));

			foreach(string share in new string[]{"/127.0.0.1/EOS", "/127.0.0.1/JFT"})
				if(Directory.Exists(share))
					Directory.Delete(share, true);
			foreach(string share in new string[]{EOSOutput, EOSBackup, JFTOutput, JFTServer})
				Directory.CreateDirectory(share);
			// This runs last so that Query's setting.ini lookup and the tests' relative names
			// resolve to the work folder.
			Directory.SetCurrentDirectory(work);
		}

		/// <summary>
		/// スタンドインのデータベースで T-SQL を実行する
		/// </summary>
		public static void Sql(string database, string script)
		{
			SqlCmd.Run(Path.Combine(Top, "Data"), database, script, TextWriter.Null);
		}

		/// <summary>
		/// 作業フォルダの setting.ini の接続で問い合わせる
		/// </summary>
		public static DataTable Query(string database, string sql)
		{
			DBAccess objDBAccess = new DBAccess(new INIFile(Directory.GetCurrentDirectory(), "setting.ini"), database);
			objDBAccess.Open();
			try
			{
				return objDBAccess.ExecuteForDataTable(CommandType.Text, sql);
			}
			finally
			{
				objDBAccess.Close();
			}
		}

		/// <summary>
		/// JFTControlFile_Output が書くコントロールファイル（.pre）の内容
		/// </summary>
		public static string Pre(string destination, string fileId, string recordType, string encode)
		{
			return "Type=internal\r\nDestinationId0=" + destination + "\r\nFileId=" + fileId + "\r\nRecordType=" + recordType +
				"\r\nAction=R\r\nPriority=0\r\nFormat=normal\r\nDirection=H\r\nDestinationType=K" + encode;
		}

		/// <summary>
		/// 共有フォルダにファイルを置く
		/// </summary>
		public static void Put(string folder, params string[] names)
		{
			// Each file's content is its own name, so a test can read a moved file and tell which
			// original it was.
			foreach(string name in names)
				File.WriteAllText(Path.Combine(folder, name), name);
		}

		/// <summary>
		/// フォルダ直下のファイル名（並べ替え済み）
		/// </summary>
		public static string[] Names(string folder)
		{
			string[] files = Directory.GetFiles(folder);
			for(int i = 0; i < files.Length; i++)
				files[i] = Path.GetFileName(files[i]);
			// Ordinal sort puts digits before uppercase, '_' before lowercase and non-ASCII such
			// as 済 last, giving for example Fdht2002, Fdhto001, _temp.txt, x_old.txt, 済Fdht3003.
			Array.Sort(files, StringComparer.Ordinal);
			return files;
		}

		/// <summary>
		/// 今日の dd フォルダの下にできた HHmmss の取り込み先フォルダ
		/// </summary>
		public static string CollectDir(string output)
		{
			string[] dirs = Directory.GetDirectories(Path.Combine(output, DateTime.Now.ToString("dd")));
			// Fails if the move created no HHmmss folder today, or more than one.
			Assert.Single(dirs);
			return dirs[0];
		}
	}
}
