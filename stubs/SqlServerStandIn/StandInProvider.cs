// SQL Server の代役（スタンドイン）: ADO.NET プロバイダー。
// 接続文字列の Data Source（フォルダ）と Initial Catalog（データベース名）から SQLite ファイル
// （Debian の Mono.Data.Sqlite）を開き、本プロジェクトが送る T-SQL を SQLite で実行する。
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
	/// <summary>
	/// プロバイダーファクトリ（DbProviderFactories から Instance で取得される）
	/// </summary>
	public sealed class StandInFactory : DbProviderFactory
	{
		public static readonly StandInFactory Instance = new StandInFactory();

		public override DbConnection CreateConnection()
		{
			return new StandInConnection();
		}

		public override DbCommand CreateCommand()
		{
			return new StandInCommand();
		}

		public override DbDataAdapter CreateDataAdapter()
		{
			return new StandInDataAdapter();
		}
	}

	/// <summary>
	/// データアダプター（DbDataAdapter の Fill をそのまま使う）
	/// </summary>
	public sealed class StandInDataAdapter : DbDataAdapter
	{
	}

	/// <summary>
	/// 接続：Data Source フォルダの「Initial Catalog.db」
	/// </summary>
	public sealed class StandInConnection : DbConnection
	{
		static StandInConnection()
		{
			SqliteFunction.RegisterFunction(typeof(GetDateFunction));
			SqliteFunction.RegisterFunction(typeof(ConvertFunction));
		}

		internal readonly SqliteConnection Inner = new SqliteConnection();
		private string connectionString = "";
		private string dataSource = "";
		private string database = "";

		public override string ConnectionString
		{
			get { return connectionString; }
			set
			{
				DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
				builder.ConnectionString = value;
				connectionString = value;
				dataSource = Convert.ToString(builder["Data Source"]).Replace('\\', '/');
				database = Convert.ToString(builder["Initial Catalog"]);
				// User ID and Password are ignored, and Data Source names a folder that holds
				// Initial Catalog plus .db, whereas SqlConnection logs in to a server.
				Inner.ConnectionString = "Data Source=" + Path.Combine(Path.GetFullPath(dataSource), database + ".db");
			}
		}

		public override string Database { get { return database; } }
		public override string DataSource { get { return dataSource; } }
		public override string ServerVersion { get { return "SQLite " + Inner.ServerVersion; } }
		public override ConnectionState State { get { return Inner.State; } }

		public override void Open()
		{
			Inner.Open();
		}

		public override void Close()
		{
			Inner.Close();
		}

		public override void ChangeDatabase(string databaseName)
		{
			// This always throws, whereas SqlConnection.ChangeDatabase switches the database on
			// the open connection.
			throw new NotSupportedException();
		}

		protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
		{
			// The isolation level is ignored here, unlike SqlConnection, which applies it to the
			// transaction.
			return Inner.BeginTransaction();
		}

		protected override DbCommand CreateDbCommand()
		{
			StandInCommand command = new StandInCommand();
			command.Connection = this;
			return command;
		}
	}

	/// <summary>
	/// コマンド：T-SQL を SQLite 用に直して実行する
	/// （CONVERT(型, 値[, スタイル])、CREATE PROCEDURE、CommandType.StoredProcedure）
	/// </summary>
	public sealed class StandInCommand : DbCommand
	{
		private static readonly Regex ConvertType = new Regex(@"\bCONVERT\s*\(\s*(\w+)\s*(\(\s*\d+\s*\))?\s*,", RegexOptions.IgnoreCase);
		private static readonly Regex CreateProcedure = new Regex(@"^\s*CREATE\s+PROC(EDURE)?\s+(\w+)\s+AS\s+(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

		private readonly SqliteCommand inner = new SqliteCommand();
		private StandInConnection connection;
		private string commandText = "";
		private CommandType commandType = CommandType.Text;

		public override string CommandText { get { return commandText; } set { commandText = value; } }
		public override int CommandTimeout { get { return inner.CommandTimeout; } set { inner.CommandTimeout = value; } }
		public override CommandType CommandType { get { return commandType; } set { commandType = value; } }
		public override bool DesignTimeVisible { get { return false; } set { } }
		public override UpdateRowSource UpdatedRowSource { get { return inner.UpdatedRowSource; } set { inner.UpdatedRowSource = value; } }
		protected override DbParameterCollection DbParameterCollection { get { return inner.Parameters; } }

		protected override DbConnection DbConnection
		{
			get { return connection; }
			set
			{
				connection = (StandInConnection)value;
				inner.Connection = connection == null ? null : connection.Inner;
			}
		}

		protected override DbTransaction DbTransaction
		{
			get { return inner.Transaction; }
			set { inner.Transaction = (SqliteTransaction)value; }
		}

		public override void Cancel()
		{
			inner.Cancel();
		}

		public override void Prepare()
		{
		}

		protected override DbParameter CreateDbParameter()
		{
			return inner.CreateParameter();
		}

		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
		{
			inner.CommandText = ToSqlite();
			return inner.ExecuteReader(behavior);
		}

		public override int ExecuteNonQuery()
		{
			inner.CommandText = ToSqlite();
			return inner.ExecuteNonQuery();
		}

		public override object ExecuteScalar()
		{
			inner.CommandText = ToSqlite();
			return inner.ExecuteScalar();
		}

		//SQLite で実行する文を作る
		private string ToSqlite()
		{
			string text = commandText;
			if(commandType == CommandType.StoredProcedure)
			{
				//プロシージャは sys_procedures に本文を保存してある
				SqliteCommand find = new SqliteCommand("SELECT Body FROM sys_procedures WHERE Name = @name", connection.Inner);
				find.Parameters.AddWithValue("@name", commandText);
				object body = find.ExecuteScalar();
				if(body == null)
					throw new InvalidOperationException("ストアド プロシージャ '" + commandText + "' が見つかりません");
				text = body.ToString();
			}

			Match procedure = CreateProcedure.Match(text);
			if(procedure.Success)
			{
				return "CREATE TABLE IF NOT EXISTS sys_procedures (Name TEXT PRIMARY KEY COLLATE NOCASE, Body TEXT NOT NULL);" +
					"INSERT OR REPLACE INTO sys_procedures VALUES ('" + procedure.Groups[2].Value + "', '" + procedure.Groups[3].Value.Replace("'", "''") + "')";
			}
			//CONVERT(varchar(19), x, 120) → CONVERT('varchar', x, 120)
			return ConvertType.Replace(text, "CONVERT('$1',");
		}
	}

	/// <summary>
	/// GETDATE()：現在日時（yyyy-MM-dd HH:mm:ss）
	/// </summary>
	[SqliteFunction(Name = "GETDATE", Arguments = 0, FuncType = FunctionType.Scalar)]
	public sealed class GetDateFunction : SqliteFunction
	{
		public override object Invoke(object[] args)
		{
			// Returns text to whole seconds, whereas SQL Server's GETDATE returns a datetime
			// value.
			return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
		}
	}

	/// <summary>
	/// CONVERT('型', 値[, スタイル])：datetime と、スタイル 120 の文字列は yyyy-MM-dd HH:mm:ss
	/// </summary>
	[SqliteFunction(Name = "CONVERT", Arguments = -1, FuncType = FunctionType.Scalar)]
	public sealed class ConvertFunction : SqliteFunction
	{
		public override object Invoke(object[] args)
		{
			string type = args[0].ToString().ToLowerInvariant();
			if(args[1] == null || args[1] is DBNull)
				return null;
			// Only style 120 is recognised, and the length in varchar(19) is dropped, so nothing
			// is truncated, unlike SQL Server's CONVERT with its many styles.
			if(type == "datetime" || (args.Length > 2 && Convert.ToInt32(args[2]) == 120))
				return DateTime.Parse(args[1].ToString(), System.Globalization.CultureInfo.InvariantCulture).ToString("yyyy-MM-dd HH:mm:ss");
			return Convert.ToString(args[1], System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
