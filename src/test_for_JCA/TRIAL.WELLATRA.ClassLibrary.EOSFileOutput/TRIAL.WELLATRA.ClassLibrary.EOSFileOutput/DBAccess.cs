/*
 * Wraps one ADO.NET connection whose provider and connection string come from an INI section, with
 * the user ID and password passed through Cryptographer.Decrypt. The constructor only configures
 * the connection. Open must come before ExecuteSQL and ExecuteStoredProcedure, and Close comes
 * afterwards. DbDataAdapter.Fill opens and closes a closed connection by itself, so queries also
 * work without Open. Queries fill a DataTable through an adapter made by the provider. Updates go
 * through ExecuteNonQuery, which wraps the command in a transaction only for TranType.UPDATE.
 */
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using TRIAL.WELLATRA.Cryptography;

namespace TRIAL.WELLATRA.ClassLibrary
{
	/// <summary>
	/// データベースアクセス
	/// </summary>
	public class DBAccess
	{
		#region コンストラクタ
		/// <summary>
		/// INIファイルのセクション（Provider, Server, Database, UserID, Password）から接続を作成する
		/// </summary>
		/// <param name="objINIFile">INIファイル（開閉はここで行う）</param>
		/// <param name="section">データベースのセクション名</param>
		public DBAccess(INIFile objINIFile, string section)
		{
			// The INI contents exist only between Open and Close, so all five values are read
			// inside this window.
			objINIFile.Open();
			string provider = objINIFile.GetValue(section, "Provider");
			string connectionString =
				"Data Source=" + objINIFile.GetValue(section, "Server") +
				";Initial Catalog=" + objINIFile.GetValue(section, "Database") +
				";User ID=" + Cryptographer.Decrypt(objINIFile.GetValue(section, "UserID")) +
				";Password=" + Cryptographer.Decrypt(objINIFile.GetValue(section, "Password"));
			objINIFile.Close();

			// The Provider value must be an invariant name registered with DbProviderFactories; an
			// unregistered name makes GetFactory throw.
			factory = DbProviderFactories.GetFactory(provider);
			connection = factory.CreateConnection();
			connection.ConnectionString = connectionString;
		}
		#endregion

		#region メソッド
		/// <summary>
		/// 接続を開く
		/// </summary>
		public void Open()
		{
			connection.Open();
		}

		/// <summary>
		/// 接続を閉じる
		/// </summary>
		public void Close()
		{
			connection.Close();
		}

		/// <summary>
		/// SQLファイルを読み込む
		/// </summary>
		/// <param name="path">SQLファイルのパス</param>
		/// <returns>SQL文</returns>
		public static string GetSQLString(string path)
		{
			return File.ReadAllText(path);
		}

		/// <summary>
		/// SQLを実行し、結果をDataTableで返す
		/// </summary>
		public DataTable ExecuteForDataTable(CommandType commandType, string commandText)
		{
			DataTable dt = new DataTable();
			DbDataAdapter adapter = factory.CreateDataAdapter();
			adapter.SelectCommand = CreateCommand(commandType, commandText);
			adapter.Fill(dt);
			return dt;
		}

		/// <summary>
		/// SQLを実行し、結果をテーブル名をつけたDataSetで返す
		/// </summary>
		public DataSet ExecuteForDataSet(CommandType commandType, string commandText, string tableName)
		{
			DataSet ds = new DataSet();
			DataTable dt = ExecuteForDataTable(commandType, commandText);
			// Naming the table lets callers find it in ds.Tables by that name.
			dt.TableName = tableName;
			ds.Tables.Add(dt);
			return ds;
		}

		/// <summary>
		/// 更新SQLを実行する
		/// </summary>
		public void ExecuteSQL(string commandText, TranType tranType)
		{
			ExecuteNonQuery(CommandType.Text, commandText, tranType);
		}

		/// <summary>
		/// ストアドプロシージャを実行する
		/// </summary>
		public void ExecuteStoredProcedure(string procedureName, TranType tranType)
		{
			ExecuteNonQuery(CommandType.StoredProcedure, procedureName, tranType);
		}

		//コマンド作成
		private DbCommand CreateCommand(CommandType commandType, string commandText)
		{
			DbCommand command = connection.CreateCommand();
			command.CommandType = commandType;
			command.CommandText = commandText;
			return command;
		}

		//更新の実行（UPDATEの場合はトランザクション内）
		private void ExecuteNonQuery(CommandType commandType, string commandText, TranType tranType)
		{
			DbCommand command = CreateCommand(commandType, commandText);
			if(tranType != TranType.UPDATE)
			{
				command.ExecuteNonQuery();
				return;
			}

			// BeginTransaction needs a connection that is already open through Open.
			DbTransaction transaction = connection.BeginTransaction();
			command.Transaction = transaction;
			try
			{
				command.ExecuteNonQuery();
				transaction.Commit();
			}
			catch
			{
				// Rolling back before rethrowing keeps a failed UPDATE from leaving partial
				// changes, and the caller still receives the original exception.
				transaction.Rollback();
				throw;
			}
		}
		#endregion

		#region 変数宣言
		private DbProviderFactory factory;
		private DbConnection connection;
		#endregion
	}
}
