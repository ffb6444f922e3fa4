// SQL Server の代役（スタンドイン）: sqlcmd に似た入口。
// sqlcmd -S フォルダ -d データベース -i スクリプト：GO で区切った各バッチを実行し、結果の行をタブ区切りで表示する。
// 「USE データベース」で切り替える。
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
	public static class SqlCmd
	{
		public static int Main(string[] args)
		{
			string server = ".";
			string database = "master";
			string input = null;
			for(int i = 0; i + 1 < args.Length; i += 2)
			{
				switch(args[i])
				{
					case "-S": server = args[i + 1]; break;
					case "-d": database = args[i + 1]; break;
					case "-i": input = args[i + 1]; break;
				}
			}
			// Without -i this stub prints usage and returns 1, whereas sqlcmd then reads commands
			// interactively.
			if(input == null)
			{
				Console.Error.WriteLine("usage: sqlcmd -S folder -d database -i file");
				return 1;
			}
			Run(server, database, File.ReadAllText(input), Console.Out);
			return 0;
		}

		/// <summary>
		/// スクリプトを GO のバッチごとに実行する
		/// </summary>
		public static void Run(string server, string database, string script, TextWriter output)
		{
			Directory.CreateDirectory(server.Replace('\\', '/'));
			StandInConnection connection = Open(server, database);
			try
			{
				foreach(string batch in Regex.Split(script, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
				{
					Match use = Regex.Match(batch, @"^(\s*--[^\n]*\n)*\s*USE\s+\[?(\w+)\]?\s*;?\s*$", RegexOptions.IgnoreCase);
					if(use.Success)
					{
						connection.Close();
						connection = Open(server, use.Groups[2].Value);
						continue;
					}
					if(batch.Trim().Length == 0)
						continue;

					DbCommand command = connection.CreateCommand();
					command.CommandText = batch;
					DbDataReader reader = command.ExecuteReader();
					try
					{
						do
						{
							while(reader.Read())
							{
								object[] values = new object[reader.FieldCount];
								reader.GetValues(values);
								// Rows are printed tab-separated with no column headers or row
								// counts, unlike sqlcmd, which prints both by default.
								output.WriteLine(string.Join("\t", values));
							}
						}
						while(reader.NextResult());
					}
					finally
					{
						reader.Close();
					}
				}
			}
			finally
			{
				connection.Close();
			}
		}

		private static StandInConnection Open(string server, string database)
		{
			StandInConnection connection = new StandInConnection();
			connection.ConnectionString = "Data Source=" + server + ";Initial Catalog=" + database;
			connection.Open();
			return connection;
		}
	}
}
