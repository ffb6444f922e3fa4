/*
 * Loads an INI file into a case-insensitive map of sections to key/value pairs on Open, and
 * GetValue answers lookups from that map until Close drops it. GetValue must run between Open and
 * Close, because sections is null before Open and after Close.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace TRIAL.WELLATRA.ClassLibrary
{
	/// <summary>
	/// INIファイル読み込み
	/// </summary>
	public class INIFile
	{
		#region コンストラクタ
		/// <summary>
		/// INIファイル読み込み
		/// </summary>
		/// <param name="folder">INIファイルのフォルダ</param>
		/// <param name="fileName">INIファイル名</param>
		public INIFile(string folder, string fileName)
		{
			filePath = Path.Combine(folder, fileName);
		}
		#endregion

		#region メソッド
		/// <summary>
		/// INIファイルを読み込む
		/// </summary>
		public void Open()
		{
			sections = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
			Dictionary<string, string> section = null;
			StreamReader reader = new StreamReader(filePath, Encoding.Default);
			try
			{
				string line = reader.ReadLine();
				while(line != null)
				{
					line = line.Trim();
					// Lines before the first header, lines starting with ';', and lines whose '='
					// is missing or first are skipped. For 'User = abc' the key is 'User' and the
					// value is 'abc', and a later duplicate key overwrites the earlier one.
					if(line.StartsWith("[") && line.EndsWith("]"))
					{
						//セクション
						section = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
						// For '[ DB ]' the name is 'DB'. A repeated header replaces the earlier
						// section with a new empty one, so the earlier section's keys are lost.
						sections[line.Substring(1, line.Length - 2).Trim()] = section;
					}
					else if(section != null && !line.StartsWith(";") && line.IndexOf('=') > 0)
					{
						//キー=値
						section[line.Substring(0, line.IndexOf('=')).Trim()] = line.Substring(line.IndexOf('=') + 1).Trim();
					}
					line = reader.ReadLine();
				}
			}
			finally
			{
				reader.Close();
			}
		}

		/// <summary>
		/// 値を取得する（なければ空文字）
		/// </summary>
		/// <param name="section">セクション名</param>
		/// <param name="key">キー名</param>
		/// <returns>値</returns>
		public string GetValue(string section, string key)
		{
			Dictionary<string, string> values;
			string value;
			if(sections.TryGetValue(section, out values) && values.TryGetValue(key, out value))
				return value;
			return string.Empty;
		}

		/// <summary>
		/// 読み込んだ内容を解放する
		/// </summary>
		public void Close()
		{
			sections = null;
		}
		#endregion

		#region 変数宣言
		//INIファイルのパス
		private string filePath;
		//セクションごとのキーと値
		private Dictionary<string, Dictionary<string, string>> sections;
		#endregion
	}
}
