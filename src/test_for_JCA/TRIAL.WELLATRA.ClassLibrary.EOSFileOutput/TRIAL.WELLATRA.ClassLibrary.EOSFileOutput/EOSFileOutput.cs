/*
 * Builds fixed-width order files from database rows on shared network folders, and moves finished
 * files into timestamped collection folders. Execute reads setting.ini, connects to the shares
 * with decrypted credentials, and restores backed-up order files. It records file info through an
 * external command, updates status, and renames existing files to 済-prefixed names. It then writes
 * individual and shared-delivery files in the EOS and JFT folders. Each writer calls
 * EOSFile_Output, which appends 128-character BHR, BMR and BER records per slip. The JFT writers
 * also emit .pre control files. EOSFile_Move and JFTFile_Move run separately to back up and
 * relocate the results.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using TRIAL.WELLATRA.Cryptography;

namespace TRIAL.WELLATRA.ClassLibrary
{
	/// <summary>
	/// Holds only static members and the static HHmmss suffix, which IndividualJFTFile_Output sets
	/// and TogetherJFTFile_Output reads, so the individual JFT pass must run first in a run.
	/// </summary>
	public class EOSFileOutput
	{
		#region コンストラクタ
		/// <summary>
		/// Private so the class can only be used through its static methods.
		/// </summary>
		private EOSFileOutput(){}
		#endregion

		#region メソッド

		/// <summary>
		/// Steps run in a fixed order. EOSFile_Output appends to any file that already exists, so
		/// EOSFile_Delete must rename the current files aside before the output methods run, or new
		/// records would follow the old ones.
		/// </summary>
		public static void Execute()
		{
			// The INI file is opened here and closed once every connection value below has been
			// read.
			INIFile objINIFile = new INIFile(Directory.GetCurrentDirectory(), "setting.ini");
			objINIFile.Open();

			//■■■■■■ファイル接続情報取得■■■■■■
			string	origFileSourceSection = objINIFile.GetValue("Output_EOS", "ServerSection");

			// UserID and Password are stored encrypted under the section named by
			// Output_EOS/ServerSection. The same decrypted pair is used for all three shares.
			string	userID			= Cryptographer.Decrypt(objINIFile.GetValue(origFileSourceSection, "UserID"));
			string	password		= Cryptographer.Decrypt(objINIFile.GetValue(origFileSourceSection, "Password"));
			string	fileServerIP	= objINIFile.GetValue(origFileSourceSection, "FileServerIP");
			// Each path joins the server and the configured folder into a UNC path. For example,
			// server "srv" and FilePath "eos\bak" give \\srv\eos\bak.
			string	EOSBakFilePath	= @"\\" + fileServerIP + @"\" + objINIFile.GetValue("Backup_EOS", "FilePath");
			string	EOSFilePath		= @"\\" + fileServerIP + @"\" + objINIFile.GetValue("Output_EOS", "FilePath");
			string	JFTFilePath		= @"\\" + fileServerIP + @"\" + objINIFile.GetValue("Output_JFT", "FilePath");

			objINIFile.Close();

			//■■■■■■ファイル共有■■■■■■
			bool beginEOSBakFlag = PubSection.Instance.FileSourceConnection(EOSBakFilePath, userID, password);
			// All three connections are attempted before the check below, so a failure on any
			// share aborts the run before any file is touched.
			bool beginEOSFlag = PubSection.Instance.FileSourceConnection(EOSFilePath, userID, password);
			bool beginJFTFlag = PubSection.Instance.FileSourceConnection(JFTFilePath, userID, password);
			if(!beginEOSBakFlag || !beginEOSFlag || !beginJFTFlag)
			{
				throw new SystemException("ＥＴＬＳＶが接続できません");
			}

			//発注ファイルを取得
			OldEOSFile_Get(EOSBakFilePath, EOSFilePath);

			//データベースに記載した、伝票単位の処理済み発注ファイル作成件数のファイル情報をDB登録
			JFTFileInfo();

			//オープン中の対象処理済みの業務管理のステータスが「送信済み」であるかどうかをチェックし、違う場合「送信済み」に変更
			Update_MST_JCA_STATUS();

			//既存の処理済み発注ファイルを削除
			EOSFile_Delete(EOSFilePath);

			//発注ファイルカテゴリの更新
			DBAccess objDBAccess = new DBAccess(objINIFile, "dbOrder_TM");
			// The INI object closed above is still passed to DBAccess together with the section
			// name. This stored procedure runs after old files are renamed and before any new file
			// is written.
			objDBAccess.Open();
			objDBAccess.ExecuteStoredProcedure("sp_OrderCategoryUpdate", TranType.DEFAULT);
			objDBAccess.Close();

			//個別業者用発注ファイル作成
			IndividualEOSFile_Output(EOSFilePath);

			//個別業者用JFT発注ファイル作成
			IndividualJFTFile_Output(JFTFilePath);

			//共配業者用発注ファイル作成
			TogetherEOSFile_Output(EOSFilePath);

			//共配業者用JFT発注ファイル作成
			TogetherJFTFile_Output(JFTFilePath);
		}

		//既存EOSファイルを取得
		private static void OldEOSFile_Get(string outDir,string inDir)
		{
			//EOSファイルに同じ名前がないように、吸い上げるフォルダの中に同じ名前のファイルがあったら削除する
			//既存EOSファイルを削除(F～～.*)
			string[] files = Directory.GetFiles(inDir, "F*.*");
			// Deletion is best-effort. The attribute is reset to Normal so a read-only flag does
			// not block File.Delete, and an exception on one file is swallowed so the loop carries
			// on with the rest.
			foreach(string file in files)
			{
				try
				{
					File.SetAttributes(file, FileAttributes.Normal);
					File.Delete(file);
				}
				catch{}
			}
			//既存EOSファイルを削除(済～～)
			files = Directory.GetFiles(inDir, "済*.*");
			// Removes the 済-prefixed copies that EOSFile_Delete produces, so the restore below
			// cannot collide with them.
			foreach(string file in files)
			{
				try
				{
					File.SetAttributes(file, FileAttributes.Normal);
					File.Delete(file);
				}
				catch{}
			}

			//バックアップの発注ファイルを発注ファイル格納場所にコピー
			files = Directory.GetFiles(outDir);
			// Lists only the top level of the backup folder, so subfolders are not restored.
			foreach (string file in files)
			{
				try
				{
					// The destination is built by swapping the backup folder prefix for the output
					// folder prefix, with trailing backslashes trimmed from both so the prefixes
					// match. For example, \\srv\bak\F001 with outDir "\\srv\bak\" and inDir
					// "\\srv\eos" becomes \\srv\eos\F001. Overwrite is true, so a restored file
					// replaces any same-named file still present.
					File.Copy(file, file.Replace(outDir.Trim().TrimEnd(new char[]{'\\'}), inDir.Trim().TrimEnd(new char[]{'\\'})), true);
				}
				catch
				{}
			}
		}

		//既存処理済み発注ファイルを削除
		/// <summary>
		/// 既存処理済み発注ファイルを削除
		/// </summary>
		/// <param name="EOSFilePath">EOSのファイル格納場所</param>
		private static void EOSFile_Delete(string EOSFilePath)
		{
			string EOSFileName   = "";
			string newEOSFile    = "";
			string oldEOSFile    = "";
			string sqlGetEOSType = "";

			//■■■■■■データ取得■■■■■■
			string outDir = Directory.GetCurrentDirectory();
			// Scripts are read from a Script folder beside the current directory. From C:\app\bin
			// this gives C:\app\Script\GetEOSStatusForFileDel.sql.
			sqlGetEOSType = DBAccess.GetSQLString(Directory.GetParent(outDir).FullName+@"\Script\GetEOSStatusForFileDel.sql");

			INIFile objINIFile = new INIFile(Directory.GetCurrentDirectory(), "setting.ini");
			DBAccess objDBAccess = new DBAccess(objINIFile, "TrialMaster_JCASV2");

			objDBAccess.Open();
			DataTable dt = objDBAccess.ExecuteForDataTable(CommandType.Text, sqlGetEOSType);
			objDBAccess.Close();

			//■■■■■■ファイルを削除■■■■■■
			if(dt.Rows.Count > 0)
			{
				foreach(DataRow dr in dt.Rows)
				{
					// Pads the vendor code to three digits: 7 becomes "007", while 1234 keeps all
					// four digits.
					string venderCDString = Convert.ToInt32(dr["VenderCD"]).ToString("000");
					// EOSKBN 1 and 3 each get their own prefix, and every other value falls to the
					// default. This is the same mapping the output methods use, so the names built
					// here match the files they write.
					switch(Convert.ToInt32(dr["EOSKBN"]))
					{
						case 1:
							EOSFileName = "Fdhto" + venderCDString;
							break;
						case 3:
							EOSFileName = "Fdht3" + venderCDString;
							break;
						default:
							EOSFileName = "Fdht2" + venderCDString;
							break;
					}

					 //済ファイルパス
					oldEOSFile = EOSFilePath.Trim().TrimEnd(new char[]{'\\'})+ @"\済"+EOSFileName+"";
					//EOSファイルパス
					newEOSFile = EOSFilePath.Trim().TrimEnd(new char[]{'\\'})+ @"\"+EOSFileName; 

					// The old 済 file is removed first because File.Move throws when the
					// destination already exists.
					if(File.Exists(oldEOSFile))
					{
						File.SetAttributes(oldEOSFile, FileAttributes.Normal);
						File.Delete(oldEOSFile);
					}

					// Renaming the current file to its 済 name means the next EOSFile_Output call
					// for this vendor starts a new file instead of appending to this one.
					if(File.Exists(newEOSFile))
					{
						File.SetAttributes(newEOSFile, FileAttributes.Normal);
						//EOSファイル名前を変更
						File.Move(newEOSFile, oldEOSFile);
					}
				}
			}
		}

		//発注ファイル作成の基本関数
		/// <summary>
		/// 発注ファイル作成の基本関数
		/// </summary>
		/// <param name="fileName">ファイル名を含むファイル格納場所</param>
		/// <param name="venderCD">ベンダーCD</param>
		/// <param name="EOSClassify">EOS区分</param>
		/// <param name="DeptCD">部門CD(指定なしの場合、DeptCD == 0)</param>
		private static void EOSFile_Output(string fileName, int venderCD, int EOSClassify, int DeptCD)
		{
			#region 初期化
			// Counts every record written in this call: headers, details and BER records. A
			// nonzero value means at least one slip has been opened.
			int recordCount     = 0 ;     //出力件数のカウンタ
			// Starts at 0, so the first row always opens a header unless its slip number is itself
			// 0.
			int oldSlipNO       = 0;      //前の伝票NO格納用
			// Sums the detail quantity after scaling by 10, matching the detail field. Written
			// only into the default-layout BER.
			double sumHatCount  = 0;      //発注数の合計格納用
			double sumOrgCost   = 0;      //原価金額の合計格納用
			double sumSupCost   = 0;      //売価金額の合計格納用
			// Set when the file's last 128-byte block is the all-space padding record, which the
			// next write then overwrites.
			bool endLF          = false;  //最後の改行の有無判断用
			#endregion

			#region 発注ファイル取得

			//■■■■■■データ取得■■■■■■
			string tempDir    = Directory.GetCurrentDirectory();
			// Placeholders are replaced as plain text in the script. @VendorCD always gets the
			// vendor code.
			string sqlGetInfo = DBAccess.GetSQLString(Directory.GetParent(tempDir).FullName+@"\Script\GetInfoForCreateEOSFile.sql");
			sqlGetInfo        = sqlGetInfo.Replace(@"@VendorCD", venderCD.ToString());
			// With DeptCD 0, as the individual writers pass, the --@1 marker stays in the script
			// text. Otherwise it is replaced by a space, which removes that SQL line-comment
			// marker, and @DeptCD is substituted.
			if(DeptCD > 0)
			{
				sqlGetInfo = sqlGetInfo.Replace(@"--@1", " ");
				sqlGetInfo = sqlGetInfo.Replace(@"@DeptCD", DeptCD.ToString());
			}
			INIFile objINIFile = new INIFile(Directory.GetCurrentDirectory(), "setting.ini");
			DBAccess objDBAccess = new DBAccess(objINIFile, "dbOrder_TM");

			objDBAccess.Open();
			DataTable dt = objDBAccess.ExecuteForDataTable(CommandType.Text, sqlGetInfo);
			objDBAccess.Close();

			//■■■■■■データの出力■■■■■■
			if(dt.Rows.Count > 0)
			{
				// Creates an empty file so the reader below can open it.
				if(!File.Exists(fileName))
				{
					File.Create(fileName).Close();
				}

				// Code page 0 selects the system default ANSI encoding, which is the same one the
				// writer uses.
				StreamReader checkLastFile = new StreamReader(fileName, Encoding.GetEncoding(0));
				try
				{
					//発注ファイルの一番後の文字を確認
					checkLastFile.BaseStream.Seek(0, SeekOrigin.End);
					// Only files of at least one full record are checked. Every record type starts
					// with "BHR", "BMR" or "BER", so a last block starting with three spaces can
					// only be the padding record.
					if(checkLastFile.BaseStream.Position >= 128)
					{
						checkLastFile.BaseStream.Seek(-128, SeekOrigin.End);
						if(checkLastFile.ReadToEnd().Substring(0, 3) == "   ")
							endLF = true;
					}
				}
				finally
				{
					checkLastFile.Close();
				}

				//発注ファイルに書き込むオブジェクト
				StreamWriter fileOut =
					new StreamWriter(File.OpenWrite(fileName), Encoding.GetEncoding(0), 128);
				// With endLF set, the write position steps back 128 bytes so the padding record is
				// overwritten. Otherwise writing starts at the end of the file, appending to
				// whatever is already there.
				try 
				{
					string sqlString = "";

					//発注ファイルの書き込み位置をセット(改行）
					if(endLF)
						fileOut.BaseStream.Seek(-128, SeekOrigin.End);
					else
						fileOut.BaseStream.Seek(0, SeekOrigin.End);


					// One buffer is reused for every record, and each branch clears it before
					// building.
					StringBuilder record = new StringBuilder(128) ;							       //書き込むデータ格納用
					//データからファイルに書き込む
					foreach(DataRow dr in dt.Rows)
					{
						// A slip begins whenever the slip number differs from the previous row's.
						// Rows of one slip must therefore be contiguous in the query result, or
						// that slip is split under several headers.
						if(oldSlipNO != Convert.ToInt32(dr["伝票NO"]))					//前の伝票NOと比較
						{
							// Holds the number of the slip being closed, not the new one. The
							// default branch uses it to look up that slip's order type.
							string slipNO = Convert.ToString(oldSlipNO);
							//コントロールレコード（BER）を発注ファイルに書き込む
							if(recordCount != 0)
							{
								// Skipped only before the first header, so each later slip change
								// first closes the previous slip with a BER.
								switch(EOSClassify) 
								{
									// Fields total 3+9+9+17+3+9+12+20+10+36 = 128 characters.
									case 1:	//直ＥＤＩの場合
										record.Remove(0, record.Length);
										record.Append("BER");										//データ形式ID
										// The custom format rounds the double to an integer and
										// zero-pads it to 9 digits. For example, 1234.4 becomes
										// "000001234". A value above nine digits prints more
										// digits and lengthens the record.
										record.AppendFormat("{0:000000000}", sumOrgCost);			//原価金額
										record.AppendFormat("{0:000000000}", sumSupCost);			//売価金額
										record.Append(' ', 17); 									//予備1
										record.Append("EOS");										//３桁目になる文字は「EOS」。EOS識別フラグ
										record.Append(' ', 9);										//予備2
										record.Append(' ', 12);										//注文書回答番号（未設定）
										record.Append(' ', 20);										//予備3
										record.Append(' ', 10);										//予備4
										record.Append(' ', 36);										//予備5
										break;

									// Fields total 3+9+9+3+14+12+12+20+10+36 = 128 characters,
									// with the EOS flag placed earlier than in type 1.
									case 3:	//EOS区分3の場合
										record.Remove(0, record.Length);
										record.Append("BER");										//データ形式ID
										record.AppendFormat("{0:000000000}", sumOrgCost);			//原価金額
										record.AppendFormat("{0:000000000}", sumSupCost);			//売価金額
										record.Append("EOS");										//３桁目になる文字は「EOS」。EOS識別フラグ
										record.Append(' ', 14);										//予備1
										record.Append(' ', 12);										//注文書回答番号（未設定）
										record.Append(' ', 12);										//予備2
										record.Append(' ', 20);										//予備3
										record.Append(' ', 10);										//予備4
										record.Append(' ', 36);										//予備5
										break;
									default://間接ＥＤＩの場合
										// Runs one extra query per slip closed in this layout.
										// Rows[0] requires the script to return at least one row.
										sqlString = DBAccess.GetSQLString(Directory.GetParent(tempDir).FullName+@"\Script\getOrderType.sql");
										sqlString = sqlString.Replace("@SlipNO", slipNO);

										objINIFile = new INIFile(Directory.GetCurrentDirectory(), "setting.ini");
										objDBAccess = new DBAccess(objINIFile, "dbOrder_TM");

										objDBAccess.Open();
										DataTable orderDT = objDBAccess.ExecuteForDataTable(CommandType.Text, sqlString);
										objDBAccess.Close();

										string orderType = orderDT.Rows[0]["OrderType"].ToString();

										record.Remove(0, record.Length);
										record.Append("BER");										//データ形式ID
										record.AppendFormat("{0:000000}", sumHatCount);				//総数量
										record.AppendFormat("{0:000000000}", sumOrgCost);			//原価金額
										record.AppendFormat("{0:000000000}", sumSupCost);			//売価金額
										record.Append("EOS");										//３桁目になる文字は「EOS」。EOS識別フラグ
										record.Append(' ', 12);										//予備1
										record.Append(' ', 20);										//注文書回答番号（未設定）

										// The label branch is 6 characters plus 14 spaces, and the
										// other branch is 20 spaces. Either way the record totals
										// 3+6+9+9+3+12+20+20+20+20+6 = 128.
										if(orderType == "15")
										{
											record.Append("ｷｬｸﾁｭｳ");									//直送区分名称
											record.Append(' ', 14);									//予備
										}
										else
										{
											record.Append(' ', 20);									//直送区分名称（未設定）
										}
										
										record.Append(' ', 20);										//予備
										record.Append(' ', 20);										//予備（未設定）
										record.Append(' ', 6);										//予備
										break;
								}

								//ファイル書き込み
								fileOut.Write(record.ToString());
								// Each record is flushed as soon as it is written.
								fileOut.Flush() ;
								recordCount ++;
							}

							//ヘッダーレコードを発注ファイルに書き込む
							switch(EOSClassify)//EOS区分判別
							{
								// Fields total 3+9+6+6+4+2+6+6+6+3+16+16+32+12+1 = 128. This
								// layout gives the vendor name one 32-character field.
								case 3:
									record.Remove(0, record.Length);
									record.Append("BHR");
									// Appends a check digit to the slip number. Slip 12345 gets
									// check digit 7 from Get_CD, giving 123457, written as
									// "000123457".
									record.AppendFormat("{0:000000000}", Convert.ToInt32(dr["伝票NO"]) * 10 + Get_CD(Convert.ToInt32(dr["伝票NO"])));	//伝票NO（ＣＤ番号つける）
									record.AppendFormat("{0:000000}", Convert.ToInt32(dr["社CD"]));									//社CD
									record.AppendFormat("{0:000000}", Convert.ToInt32(dr["店CD"]));									//店CD
									record.AppendFormat("{0:0000}", Convert.ToInt32(dr["部門CD"]));									//部門CD
									record.AppendFormat("{0:00}", Convert.ToInt32(dr["伝票区分"]));									//伝票区分
									record.AppendFormat("{0:yyMMdd}", Convert.ToDateTime(dr["発注日"]));									//発注日
									record.AppendFormat("{0:yyMMdd}", Convert.ToDateTime(dr["納品予定日"]));								//納品予定日
									record.AppendFormat("{0:000000}", Convert.ToInt32(dr["ベンダーCD"]));								//ベンダーCD
									// An empty value, including DBNull, whose ToString is empty,
									// becomes trip 1.
									record.AppendFormat("{0:000}", dr["便"] == null || dr["便"].ToString().Trim() == "" ? 1 : Convert.ToInt32(dr["便"]));	//便
									// ModifyCharacters blanks any value with multi-byte
									// characters. Padding and then cutting forces exactly 16
									// characters: "ABC" becomes "ABC" plus 13 spaces, and a
									// 20-character name keeps its first 16.
									record.Append(ModifyCharacters(dr["社名"].ToString()).PadRight(16,' ').Substring(0, 16).ToUpper());		//社名（なければ半角スペース16個）
									record.Append(ModifyCharacters(dr["店名"].ToString()).PadRight(16,' ').Substring(0, 16).ToUpper());		//店名（なければ半角スペース16個）
									record.Append(ModifyCharacters(dr["ベンダー名_1"].ToString()).PadRight(32,' ').Substring(0, 32).ToUpper());		//ベンダー名_1（なければ半角スペース32個）
									record.AppendFormat(ModifyCharacters(dr["電話番号"].ToString()).PadRight(12,' ').Substring(0, 12));		//電話番号
									record.Append(' ', 1);	//物流区分
									break;
								default:
									//ヘッダーレコードを発注ファイルに書き込む
									record.Remove(0, record.Length);
									record.Append("BHR");
									record.AppendFormat("{0:000000000}", Convert.ToInt32(dr["伝票NO"]) * 10 + Get_CD(Convert.ToInt32(dr["伝票NO"])));	//伝票NO（ＣＤ番号つける）
									record.AppendFormat("{0:000000}", Convert.ToInt32(dr["社CD"]));									//社CD
									record.AppendFormat("{0:000000}", Convert.ToInt32(dr["店CD"]));									//店CD
									record.AppendFormat("{0:0000}", Convert.ToInt32(dr["部門CD"]));									//部門CD
									record.AppendFormat("{0:00}", Convert.ToInt32(dr["伝票区分"]));									//伝票区分
									record.AppendFormat("{0:yyMMdd}", Convert.ToDateTime(dr["発注日"]));									//発注日
									record.AppendFormat("{0:yyMMdd}", Convert.ToDateTime(dr["納品予定日"]));								//納品予定日
									record.AppendFormat("{0:000000}", Convert.ToInt32(dr["ベンダーCD"]));								//ベンダーCD
									record.AppendFormat("{0:000}", dr["便"] == null || dr["便"].ToString().Trim() == "" ? 1 : Convert.ToInt32(dr["便"]));	//便
									record.Append(ModifyCharacters(dr["社名"].ToString()).PadRight(16,' ').Substring(0, 16).ToUpper());		//社名（なければ半角スペース16個）
									record.Append(ModifyCharacters(dr["店名"].ToString()).PadRight(16,' ').Substring(0, 16).ToUpper());		//店名（なければ半角スペース16個）
									// The default layout fills the first 16-character vendor-name
									// field and leaves the second 16 blank, keeping the same
									// 128-character total as type 3.
									record.Append(ModifyCharacters(dr["ベンダー名_1"].ToString()).PadRight(16,' ').Substring(0, 16).ToUpper());		//ベンダー名_1（なければ半角スペース16個）
									record.Append(' ', 16);	//ベンダー名_2（未設定）
									record.AppendFormat(ModifyCharacters(dr["電話番号"].ToString()).PadRight(12,' ').Substring(0, 12));		//電話番号
									record.Append(' ', 1);	//物流区分
									break;
							}

							fileOut.Write(record.ToString());
							fileOut.Flush() ;
							// Totals are cleared only after the header, so they cover the new
							// slip's details alone.
							recordCount ++;

							//集計項目をクリアする
							sumHatCount = 0 ;
							sumOrgCost  = 0 ;
							sumSupCost  = 0 ;
							oldSlipNO   = Convert.ToInt32(dr["伝票NO"]);
						}

						//明細レコードを発注ファイルに書き込む
						switch(EOSClassify)//EOS区分判別
						{
							// Fields total 3+2+13+4+5+2+6+8+6+9+9+13+10+16+6+16 = 128. The JAN is
							// written twice.
							case 1:
								record.Remove(0, record.Length);
								record.Append("BMR");
								record.AppendFormat("{0:00}", Convert.ToInt32(dr["行NO"]));				//行NO
								record.AppendFormat("{0:0000000000000}", Convert.ToInt64(dr["JAN"]));	//JAN
								record.AppendFormat("{0:0000}", Convert.ToInt32(dr["入数"]));			//入り数
								record.AppendFormat("{0:00000}", Convert.ToInt32(dr["ケース"]));		//ケース
								record.Append(ModifyCharacters(dr["単位名"].ToString()).PadRight(2,' ').Substring(0, 2).ToUpper());	//単位名（なければ半角スペースが２つ）
								// Scaling keeps one decimal of quantity and two of unit cost.
								// Quantity 2.5 becomes "000025", and unit cost 123.45 becomes
								// "00012345".
								record.AppendFormat("{0:000000}", Convert.ToDouble(dr["発注数"]) * 10);	//発注数
								record.AppendFormat("{0:00000000}", Convert.ToDouble(dr["原単価"]) * 100);					//原単価
								record.AppendFormat("{0:000000}", Convert.ToDouble(dr["売単価"]));		//売単価
								record.AppendFormat("{0:000000000}", Convert.ToDouble(dr["原価金額"]));					//原価金額
								record.AppendFormat("{0:000000000}", Convert.ToDouble(dr["売価金額"]));					//売価金額
								record.AppendFormat("{0:0000000000000}", Convert.ToInt64(dr["JAN"]));	//JAN
								record.Append(ModifyCharacters(dr["ブランド"].ToString()).PadRight(10,' ').Substring(0, 10).ToUpper());		//ブランド（なければ半角スペースが10個）
								record.Append(ModifyCharacters(dr["商品名"].ToString()).PadRight(16,' ').Substring(0, 16).ToUpper());		//商品名（なければ半角スペースが16個）
								record.Append(ModifyCharacters(dr["規格"].ToString()).PadRight(6,' ').Substring(0, 6).ToUpper());		//規格（なければ半角スペースが6個）
								record.Append(' ', 16);				//予備3
								break;
							// Fields total 128: 3+2+13+13+20+10+6+7+5+4+4+3+6+8+6+9+9.
							case 3:
								record.Remove(0, record.Length);
								record.Append("BMR");
								record.AppendFormat("{0:00}", Convert.ToInt32(dr["行NO"]));				//行NO
								// A JAN under 9 characters is written as 8 digits plus 5 spaces so
								// the field stays 13 wide. For example, 4901234 becomes "04901234"
								// followed by five spaces.
								if(dr["JAN"].ToString().Trim().Length < 9)
								{
									record.AppendFormat("{0:00000000}", Convert.ToInt64(dr["JAN"]));	//JAN
									record.Append(' ', 5);
								}
								else
								{
									record.AppendFormat("{0:0000000000000}", Convert.ToInt64(dr["JAN"]));	//JAN
								}
								record.Append(ModifyCharacters(dr["メーカー品番"].ToString()).PadRight(13,' ').Substring(0, 13).ToUpper());		//メーカー品番（なければ半角スペースが13個）
								record.Append(ModifyCharacters(dr["商品名"].ToString()).PadRight(20,' ').Substring(0, 20).ToUpper());		//商品名（なければ半角スペースが20個）
								record.Append(ModifyCharacters(dr["ブランド"].ToString()).PadRight(10,' ').Substring(0, 10).ToUpper());		//ブランド（なければ半角スペースが10個）
								record.Append(ModifyCharacters(dr["規格"].ToString()).PadRight(6,' ').Substring(0, 6).ToUpper());		//規格（なければ半角スペースが6個）
								record.Append(ModifyCharacters(dr["色"].ToString()).PadRight(7,' ').Substring(0, 7).ToUpper());		//色名（なければ半角スペースが7個）
								record.Append(ModifyCharacters(dr["サイズ"].ToString()).PadRight(5,' ').Substring(0, 5).ToUpper());		//サイズ名（なければ半角スペースが5個）
								
								//入り数
								if(Convert.ToInt32(dr["入数"]) > 9999)
									record.AppendFormat("{0:0000}", 0);
								else
									record.AppendFormat("{0:0000}", Convert.ToInt32(dr["入数"]));
								//ケース
								if(Convert.ToInt32(dr["ケース"]) > 9999)
									record.AppendFormat("{0:0000}", 0);
								else
									record.AppendFormat("{0:0000}", Convert.ToInt32(dr["ケース"]));

								// Just above, 入数 and ケース are written as 0000 when they exceed
								// 9999, so the record never widens.
								record.Append(ModifyCharacters(dr["単位名"].ToString()).PadRight(3,' ').Substring(0, 3).ToUpper());		//単位名（なければ半角スペースが3個）
								record.AppendFormat("{0:000000}", Convert.ToDouble(dr["発注数"]) * 10);	//発注数
								record.AppendFormat("{0:00000000}", Convert.ToDouble(dr["原単価"]) * 100);					//原単価
								record.AppendFormat("{0:000000}", Convert.ToDouble(dr["売単価"]));		//売単価
								record.AppendFormat("{0:000000000}", Convert.ToDouble(dr["原価金額"]));					//原価金額
								record.AppendFormat("{0:000000000}", Convert.ToDouble(dr["売価金額"]));					//売価金額
								break;
							// Fields total 128: 3+2+13+13+20+10+10+7+5+3+3+3+6+8+6+8+8. The count
							// fields here take 3 digits and are zeroed above 999, and the amounts
							// take 8 digits.
							default:
								//発注ファイルをファイルに書き込む
								record.Remove(0, record.Length);
								record.Append("BMR");
								record.AppendFormat("{0:00}", Convert.ToInt32(dr["行NO"]));				//行NO
								record.AppendFormat("{0:0000000000000}", Convert.ToInt64(dr["JAN"]));	//JAN
								record.Append(ModifyCharacters(dr["メーカー品番"].ToString()).PadRight(13,' ').Substring(0, 13).ToUpper());		//メーカー品番（なければ半角スペースが13個）
								record.Append(ModifyCharacters(dr["商品名"].ToString()).PadRight(20,' ').Substring(0, 20).ToUpper());		//商品名（なければ半角スペースが20個）
								record.Append(ModifyCharacters(dr["ブランド"].ToString()).PadRight(10,' ').Substring(0, 10).ToUpper());		//ブランド（なければ半角スペースが10個）
								record.Append(ModifyCharacters(dr["規格"].ToString()).PadRight(10,' ').Substring(0, 10).ToUpper());		//規格（なければ半角スペースが10個）
								record.Append(ModifyCharacters(dr["色"].ToString()).PadRight(7,' ').Substring(0, 7).ToUpper());		//色名（なければ半角スペースが7個）
								record.Append(ModifyCharacters(dr["サイズ"].ToString()).PadRight(5,' ').Substring(0, 5).ToUpper());		//サイズ名（なければ半角スペースが5個）

								//入り数
								if(Convert.ToInt32(dr["入数"]) > 999)
									record.AppendFormat("{0:000}", 0);
								else
									record.AppendFormat("{0:000}", Convert.ToInt32(dr["入数"]));
								//ケース
								if(Convert.ToInt32(dr["ケース"]) > 999)
									record.AppendFormat("{0:000}", 0);
								else
									record.AppendFormat("{0:000}", Convert.ToInt32(dr["ケース"]));

								record.Append(ModifyCharacters(dr["単位名"].ToString()).PadRight(3,' ').Substring(0, 3).ToUpper());		//単位名（なければ半角スペースが3個）
								record.AppendFormat("{0:000000}", Convert.ToDouble(dr["発注数"]) * 10);	//発注数
								record.AppendFormat("{0:00000000}", Convert.ToDouble(dr["原単価"]) * 100);					//原単価
								record.AppendFormat("{0:000000}", Convert.ToDouble(dr["売単価"]));		//売単価
								record.AppendFormat("{0:00000000}", Convert.ToDouble(dr["原価金額"]));					//原価金額
								record.AppendFormat("{0:00000000}", Convert.ToDouble(dr["売価金額"]));					//売価金額
								break;
						}

						fileOut.Write(record.ToString());
						fileOut.Flush() ;
						recordCount ++;

						//集計項目に合計
						sumHatCount += Convert.ToDouble(dr["発注数"]) * 10;
						sumOrgCost  += Convert.ToDouble(dr["原価金額"]);
						sumSupCost  += Convert.ToDouble(dr["売価金額"]);
					}
					//コントロールレコード（BER）を発注ファイルに書き込む

					if(recordCount != 0)
					{
						// Closes the last slip. recordCount is nonzero whenever the query returned
						// rows, so this always runs inside this block.
						switch(EOSClassify) //EOS区分判別
						{
							case 1:	//直ＥＤＩの場合
								record.Remove(0, record.Length);
								record.Append("BER");										//データ形式ID
								record.AppendFormat("{0:000000000}", sumOrgCost);			//原価金額
								record.AppendFormat("{0:000000000}", sumSupCost);			//売価金額
								record.Append(' ', 17); 									//予備1
								record.Append("EOS");										//３桁目になる文字は「EOS」。EOS識別フラグ
								record.Append(' ', 9);										//予備2
								record.Append(' ', 12);										//注文書回答番号（未設定）
								record.Append(' ', 20);										//予備3
								record.Append(' ', 10);										//予備4
								record.Append(' ', 36);										//予備5
								break;

							case 3:	//EOS区分3の場合
								record.Remove(0, record.Length);
								record.Append("BER");										//データ形式ID
								record.AppendFormat("{0:000000000}", sumOrgCost);			//原価金額
								record.AppendFormat("{0:000000000}", sumSupCost);			//売価金額
								record.Append("EOS");										//３桁目になる文字は「EOS」。EOS識別フラグ
								record.Append(' ', 14);										//予備1
								record.Append(' ', 12);										//注文書回答番号（未設定）
								record.Append(' ', 12);										//予備2
								record.Append(' ', 20);										//予備3
								record.Append(' ', 10);										//予備4
								record.Append(' ', 36);										//予備5
								break;
							default://間接ＥＤＩの場合
								// The last row belongs to the slip still open, so its number is
								// used for the order-type lookup.
								string slipNO = dt.Rows[dt.Rows.Count-1]["伝票NO"].ToString();

								sqlString = DBAccess.GetSQLString(Directory.GetParent(tempDir).FullName+@"\Script\getOrderType.sql");
								sqlString = sqlString.Replace("@SlipNO", slipNO);

								objINIFile = new INIFile(Directory.GetCurrentDirectory(), "setting.ini");
								objDBAccess = new DBAccess(objINIFile, "dbOrder_TM");

								objDBAccess.Open();
								DataTable orderDT = objDBAccess.ExecuteForDataTable(CommandType.Text, sqlString);
								objDBAccess.Close();

								string orderType = orderDT.Rows[0]["OrderType"].ToString();

								//発注ファイルをファイルに書き込む
								record.Remove(0, record.Length);
								record.Append("BER");										//データ形式ID
								record.AppendFormat("{0:000000}", sumHatCount);				//総数量
								record.AppendFormat("{0:000000000}", sumOrgCost);			//原価金額
								record.AppendFormat("{0:000000000}", sumSupCost);			//売価金額
								record.Append("EOS");										//３桁目になる文字は「EOS」。EOS識別フラグ
								record.Append(' ', 12);										//予備1
								record.Append(' ', 20);										//注文書回答番号（未設定）

								if(orderType == "15")
								{
									record.Append("ｷｬｸﾁｭｳ");									//直送区分名称
									record.Append(' ', 14);									//予備
								}
								else
								{
									record.Append(' ', 20);									//直送区分名称（未設定）
								}
										
								record.Append(' ', 20);										//予備
								record.Append(' ', 20);										//予備（未設定）
								record.Append(' ', 6);										//予備
								break;
						}

						fileOut.Write(record.ToString()) ;
						fileOut.Flush() ;
						recordCount++;
						// For paths without "JFT" in any letter case, the file is padded to an
						// even number of 128-byte records. A file ending after 3 records (position
						// 384, 384/128 = 3) gets one all-space record, while 4 records (512) get
						// none. The next call detects this padding through endLF.
						if(fileName.ToUpper().IndexOf("JFT")==-1 && fileOut.BaseStream.Position / 128 % 2 != 0)
						{
							record.Remove(0, record.Length);
							record.Append(' ', 128) ;
							fileOut.Write(record.ToString()) ;
							fileOut.Flush() ;
						}
					}
				}
				finally 
				{
					// 一番重要な処理部分.
					fileOut.Close() ;	// ここで書き込みを実行します。（強制クローズ）
				}

			}
			#endregion
		}

		//オープン中の対象処理済みの業務管理のステータスが「送信済み」であるかどうかをチェックし、違う場合「送信済み」に変更
		/// <summary>
		/// オープン中の対象処理済みの業務管理のステータスが「送信済み」であるかどうかをチェックし、違う場合「送信済み」に変更
		/// </summary>
		private static void Update_MST_JCA_STATUS()
		{
			string sqlString = "";

			//■■■■■■データ取得■■■■■■
			string outDir = Directory.GetCurrentDirectory();
			// Runs the update script through a data-table call and discards the returned table.
			sqlString = DBAccess.GetSQLString(Directory.GetParent(outDir).FullName+@"\Script\update_MST_JCA_STATUS.sql");

			INIFile objINIFile = new INIFile(Directory.GetCurrentDirectory(), "setting.ini");
			DBAccess objDBAccess = new DBAccess(objINIFile, "dbOrder_TM");

			objDBAccess.Open();
			objDBAccess.ExecuteForDataTable(CommandType.Text, sqlString);
			objDBAccess.Close();
		}

		//共配用発注ファイル作成
		/// <summary>
		/// 共配用発注ファイル作成
		/// </summary>
		/// <param name="EOSFilePath">ファイル格納場所</param>
		private static void TogetherEOSFile_Output(string EOSFilePath)
		{
			string fileName = "";
			string sqlString;
			string outDir = Directory.GetCurrentDirectory();

			// Each returned row names a supplying vendor, a shared-delivery destination and a
			// department.
			sqlString = DBAccess.GetSQLString(Directory.GetParent(outDir).FullName+@"\Script\GetInfoForTogether.sql");

			//■■■■■■■■■■■共配用発注ファイルの情報取得■■■■■■■■■■
			INIFile objINIFile = new INIFile(Directory.GetCurrentDirectory(), "setting.ini");
			DBAccess objDBAccess = new DBAccess(objINIFile, "dbOrder_TM");

			objDBAccess.Open();
			DataTable dt = objDBAccess.ExecuteForDataTable(CommandType.Text, sqlString);
			objDBAccess.Close();

			//■■■■■■■■■■■共配用発注ファイルの情報を取得ループ■■■■■■■■■■
			EOSFilePath = EOSFilePath.Trim().TrimEnd(new char[]{'\\'});

			if(dt.Rows.Count > 0)
			{
				foreach(DataRow dr in dt.Rows)
				{
					int VenderCD       = Convert.ToInt32(dr["ベンダーCD"]);
					// Files are named by 共配先CD, not by vendor. Rows for several vendors or
					// departments that share a destination and class append into one file in this
					// run.
					string VenderCDStr = Convert.ToInt32(dr["共配先CD"]).ToString("000");
					int EOSClassify    = Convert.ToInt32(dr["共配先EOS区分"]);
					int DeptCD         = Convert.ToInt32(dr["部門CD"]);

					switch(EOSClassify)//EOS区分
					{
						case 1:	//ＥＯＳ（直）
							// Uses the same prefix mapping as EOSFile_Delete, so next run's rename
							// finds these files.
							fileName = EOSFilePath + @"\Fdhto"+VenderCDStr;
							break;
						case 3:	//ＥＯＳ（同）
							fileName = EOSFilePath + @"\Fdht3"+VenderCDStr;
							break;
						default://ＥＯＳ標準の場合
							fileName = EOSFilePath + @"\Fdht2"+VenderCDStr;
							break;
					}

					//共配用発注ファイル作成
					EOSFile_Output(fileName, VenderCD, EOSClassify, DeptCD);
				}
			}
		}

		//独自（公開用）発注ファイル作成
		/// <summary>
		/// 独自（公開用）発注ファイル作成
		/// </summary>
		/// <param name="JFTFilePath">ファイル格納場所</param>
		private static void TogetherJFTFile_Output(string JFTFilePath)
		{
			string fileName = "";
			string sqlString;
			string outDir = Directory.GetCurrentDirectory();

			sqlString = DBAccess.GetSQLString(Directory.GetParent(outDir).FullName+@"\Script\GetJFTInfoForTogether.sql");

			//■■■■■■「独自（公開）」発注ファイルの情報取得■■■■■■
			INIFile objINIFile = new INIFile(Directory.GetCurrentDirectory(), "setting.ini");
			DBAccess objDBAccess = new DBAccess(objINIFile, "dbOrder_TM");

			objDBAccess.Open();
			DataTable dt = objDBAccess.ExecuteForDataTable(CommandType.Text, sqlString);
			objDBAccess.Close();

			//■■■■■■■「独自（公開）」発注ファイルの情報を取得ループ■■■■■■■
			JFTFilePath = JFTFilePath.Trim().TrimEnd(new char[]{'\\'});

			if(dt.Rows.Count > 0)
			{
				foreach(DataRow dr in dt.Rows)
				{
					int venderCD         = Convert.ToInt32(dr["ベンダーCD"]);
					string venderCDStr   = Convert.ToInt32(dr["共配先CD"]).ToString("000");
					int EOSClassify      = Convert.ToInt32(dr["共配先EOS区分"]);
					int DeptCD           = Convert.ToInt32(dr["部門CD"]);

					switch(EOSClassify)//EOS区分
					{
						case 1:	//ＥＯＳ（直）
							fileName = JFTFilePath + @"\Fdhto" + venderCDStr;
							break;
						case 3:	//ＥＯＳ（同）
							fileName = JFTFilePath + @"\Fdht3" + venderCDStr;
							break;
						default://ＥＯＳ標準の場合
							fileName = JFTFilePath + @"\Fdht2" + venderCDStr;
							break;
					}

					// Reuses the suffix set by IndividualJFTFile_Output. If that method has not
					// run first, HHmmss is the empty string and the name has no time suffix.
					fileName = fileName + HHmmss;
							
					//共配用発注ファイル作成
					EOSFile_Output(fileName, venderCD, EOSClassify, DeptCD);

					//独自（公開用）コントロールファイル出力
					JFTControlFile_Output(fileName, Convert.ToInt32(dr["共配先CD"]));
				}
			}
		}

		//個別発注ファイル作成
		/// <summary>
		/// 個別発注ファイル作成
		/// </summary>
		/// <param name="EOSFilePath">ファイル格納場所</param>
		private static void IndividualEOSFile_Output(string EOSFilePath)
		{
			// The EOS folder gets one file per vendor, named from the vendor code itself.
			string fileName = "";
			string sqlString;

			//■■■■■■個別用発注ファイルの情報取得■■■■■■
			string outDir = Directory.GetCurrentDirectory();
			sqlString = DBAccess.GetSQLString(Directory.GetParent(outDir).FullName+@"\Script\GetInfoForIndividual.sql");

			INIFile objINIFile = new INIFile(Directory.GetCurrentDirectory(), "setting.ini");
			DBAccess objDBAccess = new DBAccess(objINIFile, "dbOrder_TM");

			objDBAccess.Open();
			DataTable dt = objDBAccess.ExecuteForDataTable(CommandType.Text, sqlString);
			objDBAccess.Close();

			//■■■■■■個別用発注ファイルの情報を取得ループ■■■■■■
			EOSFilePath = EOSFilePath.Trim().TrimEnd(new char[]{'\\'});

			if(dt.Rows.Count > 0)
			{
				foreach(DataRow dr in dt.Rows)
				{
					int venderCD       = Convert.ToInt32(dr["ベンダーCD"]);
					string venderCDStr = venderCD.ToString("000");
					int EOSClassify    = Convert.ToInt32(dr["EOS区分"]);

					switch(EOSClassify)//EOS区分
					{
						case 1:	//ＥＯＳ（直）
							fileName = EOSFilePath + @"\Fdhto"+venderCDStr;
							break;
						case 3:	//ＥＯＳ（同）
							fileName = EOSFilePath + @"\Fdht3"+venderCDStr;
							break;
						default://ＥＯＳ標準の場合
							fileName = EOSFilePath + @"\Fdht2"+venderCDStr;
							break;
					}

					//個別用発注ファイル作成
					EOSFile_Output(fileName, venderCD, EOSClassify, 0);
				}
			}
		}

		//独自（公開用）発注ファイル作成
		/// <summary>
		/// 独自（公開用）発注ファイル作成
		/// </summary>
		/// <param name="JFTFilePath">ファイル格納場所</param>
		private static void IndividualJFTFile_Output(string JFTFilePath)
		{
			//■■■■■■ファイル作成時間取得■■■■■■
			HHmmss = DateTime.Now.ToString("_HHmmss");

			// HHmmss was just set from the clock. At 14:05:09 it is "_140509", so a default-class
			// vendor 7 gets Fdht2007_140509. The time is taken once, so every file in this pass
			// and in TogetherJFTFile_Output shares it.
			string fileName   = "";
			string sqlGetInfo = "";

			//■■■■■■「独自（公開）」発注ファイルの情報取得■■■■■■
			string outDir = Directory.GetCurrentDirectory();
			sqlGetInfo = DBAccess.GetSQLString(Directory.GetParent(outDir).FullName+@"\Script\GetJFTInfoForIndividual.sql");

			INIFile objINIFile = new INIFile(Directory.GetCurrentDirectory(), "setting.ini");
			DBAccess objDBAccess = new DBAccess(objINIFile, "dbOrder_TM");

			objDBAccess.Open();
			DataTable dt = objDBAccess.ExecuteForDataTable(CommandType.Text, sqlGetInfo);
			objDBAccess.Close();

			//■■■■■■「独自（公開）」発注ファイルの情報を取得ループ■■■■■■
			JFTFilePath = JFTFilePath.Trim().TrimEnd(new char[]{'\\'});
			if(dt.Rows.Count > 0)
			{
				foreach(DataRow dr in dt.Rows)
				{
					int VenderCD       = Convert.ToInt32(dr["ベンダーCD"]);
					string venderCDStr = VenderCD.ToString("000");
					int EOSClassify    = Convert.ToInt32(dr["EOS区分"]);

					switch(EOSClassify)//EOS区分
					{
						case 1:	//ＥＯＳ（直）
							fileName = JFTFilePath + @"\Fdhto" + venderCDStr;
							break;
						case 3:	//ＥＯＳ（同）
							fileName = JFTFilePath + @"\Fdht3" + venderCDStr;
							break;
						default://ＥＯＳ標準の場合
							fileName = JFTFilePath + @"\Fdht2" + venderCDStr;
							break;
					}

					fileName = fileName + HHmmss;
						
					//発注ファイル出力
					EOSFile_Output(fileName, VenderCD, EOSClassify, 0);

					//独自（公開用）コントロールファイル出力
					JFTControlFile_Output(fileName, VenderCD);
				}
			}
		}

		//独自（公開用）コントロールファイル作成
		/// <summary>
		/// 独自（公開用）コントロールファイル作成
		/// </summary>
		/// <param name="fileName">発注ファイル名を含むファイル格納場所</param>
		/// <param name="venderCD">ベンダーCD</param>
		private static void JFTControlFile_Output(string fileName, int venderCD)
		{
			string tempDir = Directory.GetCurrentDirectory();
			string sqlGetInfo,eosFileType="",eosPreName="";

			//■■■■■■「業者EOSタイプ」取得■■■■■
			sqlGetInfo = DBAccess.GetSQLString(Directory.GetParent(tempDir).FullName+@"\Script\GetEosType.sql").Replace(@"@venderCD", venderCD.ToString()).Replace(@"@userType", "1");

			INIFile objINIFile = new INIFile(Directory.GetCurrentDirectory(), "setting.ini");
			// Looks up the vendor's EOS type from the WebEOS_EDISV connection, with @venderCD and
			// @userType = 1 substituted into the script text.
			DBAccess objDBAccess = new DBAccess(objINIFile, "WebEOS_EDISV");

			objDBAccess.Open();
			DataTable dt = objDBAccess.ExecuteForDataTable(CommandType.Text, sqlGetInfo);
			objDBAccess.Close();

			string destinationIdPrefix = "";
			string Encode = "";


			// EosType 1 and 3 give TXT records with no encoding lines. Type 2, any other value,
			// and an empty result all give SNF with the "J" prefixes and the two encoding lines.
			if(dt.Rows.Count != 0)
			{
				switch(Convert.ToInt32(dt.Rows[0]["EosType"].ToString()))
				{
					case (1):
						eosFileType = "TXT";
						eosPreName = "TFdht";
						destinationIdPrefix = "T";
						Encode="";
						break;
					case(2):
						eosFileType = "SNF";
						eosPreName = "JFdht";
						destinationIdPrefix = "J";
						Encode="\r\nEncode=SJIS\r\nConvertingEncode=Cp930";
						break;
					case(3):
						eosFileType = "TXT";
						eosPreName = "FFdht";
						destinationIdPrefix = "F";
						Encode="";
						break;
					default:
						eosFileType = "SNF";
						eosPreName = "JFdht";
						destinationIdPrefix = "J";
						Encode="\r\nEncode=SJIS\r\nConvertingEncode=Cp930";
						break;
				}
			}
			else
			{
				eosFileType = "SNF";
				eosPreName = "JFdht";
				destinationIdPrefix = "J";
				Encode="\r\nEncode=SJIS\r\nConvertingEncode=Cp930";
			}
				

			string copyPreFileName = "";
				
			// The control file sits beside the order file with ".pre" appended. Fdht2007_140509
			// gets Fdht2007_140509.pre, which JFTFile_Move later renames to .jcf in the backup
			// share.
			copyPreFileName = fileName + ".pre";
				
			// File.OpenWrite creates the file when it is missing, so the existence check below
			// finds it present.
			StreamWriter fileOut = new
				StreamWriter(File.OpenWrite(copyPreFileName), Encoding.GetEncoding(0), 128);
			StringBuilder record = new StringBuilder(128);
			try
			{
				if(!File.Exists(copyPreFileName))
					File.Create(copyPreFileName).Close();
						
				record.Remove(0,record.Length);
				record.Append("Type=internal");
				record.Append("\r\n");
				record.Append("DestinationId0=");
				record.Append(destinationIdPrefix);
				// The destination ID is the prefix followed by the vendor code padded to six
				// digits: prefix J with vendor 7 gives J000007.
				record.Append(String.Format("{0:000000}", venderCD));
				record.Append("\r\n");
				record.Append("FileId=");
				record.Append(eosPreName);
				record.Append("\r\n");
				record.Append("RecordType=");
				record.Append(eosFileType);
				record.Append("\r\n");
				record.Append("Action=R");
				record.Append("\r\n");
				record.Append("Priority=0");
				record.Append("\r\n");
				record.Append("Format=normal");
				record.Append("\r\n");
				record.Append("Direction=H");
				record.Append("\r\n");
				record.Append("DestinationType=K");
				// Lines are joined with CRLF. The last line ends without a line break unless the
				// encoding lines are appended.
				record.Append(Encode);
						
				fileOut.Write(record.ToString());
				fileOut.Flush();
			}
			finally
			{
				fileOut.Close(); 
			}

		}

		/// <summary>
		/// チェックデジット作成
		/// </summary>
		/// <param name="PrNum">対象数値</param>
		/// <returns>チェックデジット</returns>
		private static int Get_CD(long PrNum) 
		{
			// Holds the twelve digits of the left-padded number. Input outside 1 to 999999999999
			// returns 0 before they are filled.
			int[] PrDigit = new int[12];  //係数
			int ret       =  0;           //戻り値
			long PrSum = 0 ;
			string strNum = "";

			//範囲チェック 0以下 or 12桁超
			if ( PrNum <= 0000 || PrNum > 999999999999 )
				return ( ret);

			//数字を12桁に換算する
			strNum = PrNum.ToString("000000000000");
			// Pads to twelve digits so the weights, alternating 1 and 3 from the left, always line
			// up the same way. For example, 12345 becomes "000000012345".
			for(int i=0; i<12 ;i++)
			{
				PrDigit[i] = Convert.ToInt32(strNum.Substring(i, 1));
			}


			//順次係数 1 3 の繰り返し
			PrSum += PrDigit[0] * 1 ;
			PrSum += PrDigit[1] * 3 ;
			PrSum += PrDigit[2] * 1 ;
			PrSum += PrDigit[3] * 3 ;
			PrSum += PrDigit[4] * 1 ;
			PrSum += PrDigit[5] * 3 ;
			PrSum += PrDigit[6] * 1 ;
			PrSum += PrDigit[7] * 3 ;
			PrSum += PrDigit[8] * 1 ;
			PrSum += PrDigit[9] * 3 ;
			PrSum += PrDigit[10]* 1 ;
			PrSum += PrDigit[11]* 3 ;

			// 1の位が 0 なら 0, 0以外なら 10 マイナス 1 の位
			ret = 10 - Convert.ToInt32(PrSum % 10) ;

			// A sum ending in 0 gives 10, which maps to 0. For 12345, the nonzero digits weigh 1×3
			// + 2×1 + 3×3 + 4×1 + 5×3 = 33, and 10 − 3 = 7.
			if ( ret == 10 ) 
				return ( 0);
			else 
				return ( ret);
		}

		/// <summary>
		/// JFT発注ファイル送信
		/// </summary>
		/// <param name="ExecType">実行モード</param>
		public static void JFTFile_Move(int ExecType)
		{
			#region 初期化
			INIFile objINIFile = new INIFile(Directory.GetCurrentDirectory(), "setting.ini");
			objINIFile.Open();

			//■■■■■■ファイル接続情報取得■■■■■
			string origFileSourceSection = objINIFile.GetValue("Output_JFT", "ServerSection");
			// The backup share has its own server section, so it may use a different server and
			// credentials than the output share.
			string bakFileSourceSection  = objINIFile.GetValue("Backup_JFT", "ServerSection");

			string origUserID       = Cryptographer.Decrypt(objINIFile.GetValue(origFileSourceSection, "UserID"));
			string origPassword     = Cryptographer.Decrypt(objINIFile.GetValue(origFileSourceSection, "Password"));
			string origFileServerIP = objINIFile.GetValue(origFileSourceSection, "FileServerIP");

			string bakUserID       = Cryptographer.Decrypt(objINIFile.GetValue(bakFileSourceSection, "UserID"));
			string bakPassword     = Cryptographer.Decrypt(objINIFile.GetValue(bakFileSourceSection, "Password"));
			string bakFileServerIP = objINIFile.GetValue(bakFileSourceSection, "FileServerIP");
			
			//■■■■■■ファイルのパス取得■■■■■■
			string JFTBakFilePath = @"\\"+bakFileServerIP+@"\"+ objINIFile.GetValue("Backup_JFT", "FilePath");
			string JFTFilePath    = @"\\"+origFileServerIP+@"\"+ objINIFile.GetValue("Output_JFT", "FilePath");
			// Builds a day folder under the output share and a time folder inside it. Day 07 at
			// 14:05:09 gives JFT\07\140509.
			string ddFilePath     = JFTFilePath +@"\"+DateTime.Now.Date.ToString("dd");
			string fileCollectDir = ddFilePath + @"\" + DateTime.Now.ToString("HHmmss");

			objINIFile.Close();
			#endregion

			#region ファイル共有
			bool beginJFTBakFlag = PubSection.Instance.FileSourceConnection(JFTBakFilePath,bakUserID, bakPassword);
			bool beginJFTFlag    = PubSection.Instance.FileSourceConnection(JFTFilePath,origUserID, origPassword);

			// Separate messages tell which of the two shares failed.
			if(!beginJFTBakFlag)
			{
				throw new SystemException("JFTSVが接続できません");
			}
			if(!beginJFTFlag)
			{
				throw new SystemException("ETLSVが接続できません");
			}
			#endregion

			//コピー先フォルダを作成
			if(!Directory.Exists(ddFilePath))
				Directory.CreateDirectory(ddFilePath);

			//同じフォルダをある場合、削除する
			if(Directory.Exists(fileCollectDir))
				Directory.Delete(fileCollectDir, true);
			//取り込み先フォルダを作成する
			Directory.CreateDirectory(fileCollectDir);

			//発注ファイルをバックアップする
			foreach(string file in Directory.GetFiles(JFTFilePath, "*.*"))
			{
				// The copy to the backup share does not overwrite, so a name already there makes
				// File.Copy throw and that file is skipped.
				try
				{
					//プレファイルはここではコピーしない
					if(file.IndexOf(".pre") == -1)
					{
						File.SetAttributes(file, FileAttributes.Normal);
						File.Copy(file, file.Replace(JFTFilePath.Trim(), JFTBakFilePath.Trim()));
					}
				}
				catch{}
			}

			//プレファイルを送信ディレクトリにコピーしてから、ＪＦＴファイルに名前変更する
			foreach(string file in Directory.GetFiles(JFTFilePath, "*.pre"))
			{
				// A .pre file is copied to the backup share and renamed there to .jcf. Any
				// existing .jcf is deleted first because File.Move does not overwrite. Order files
				// were copied in the loop above, before any .jcf appears.
				try
				{
					File.SetAttributes(file, FileAttributes.Normal);
					File.Copy(file, file.Replace(JFTFilePath.Trim(), JFTBakFilePath.Trim()));
					string copiedPreFile = file.Replace(JFTFilePath.Trim(), JFTBakFilePath.Trim());
					string jcfFile = copiedPreFile.Replace(".pre", ".jcf");  
					if(File.Exists(jcfFile))
						File.Delete(jcfFile);
					File.Move(copiedPreFile, jcfFile);
				}
				catch{}
			}

			//発注ファイルを取り込み先へ移動
			foreach(string file in Directory.GetFiles(JFTFilePath))
			{
				// Moves every top-level file, .pre files included, into the time folder. GetFiles
				// without a search option skips subfolders, so the day folders are not swept.
				try
				{
					File.SetAttributes(file, FileAttributes.Normal);
					File.Move(file, file.Replace(JFTFilePath.Trim(), fileCollectDir.Trim()));
				}
				catch{}
			}
		}

		//発注ファイル送信
		/// <summary>
		/// 発注ファイル送信
		/// </summary>
		/// <param name="ExecType">実行モード</param>
		public static void EOSFile_Move(int ExecType)
		{
			#region 初期化
			INIFile objINIFile = new INIFile(Directory.GetCurrentDirectory(), "setting.ini");
			objINIFile.Open();

			//■■■■■■ファイル接続情報取得■■■■■
			string origFileSourceSection = objINIFile.GetValue("Output_EOS", "ServerSection") ;
			string userID       = Cryptographer.Decrypt(objINIFile.GetValue(origFileSourceSection, "UserID"));
			string password     = Cryptographer.Decrypt(objINIFile.GetValue(origFileSourceSection, "Password"));
			string fileServerIP = objINIFile.GetValue(origFileSourceSection, "FileServerIP");
			
			//■■■■■■ファイルのパス取得■■■■■
			string EOSBakFilePath = @"\\"+fileServerIP+@"\"+ objINIFile.GetValue("Backup_EOS", "FilePath");
			string EOSFilePath    = @"\\"+fileServerIP+@"\"+ objINIFile.GetValue("Output_EOS", "FilePath");
			string ddFilePath = EOSFilePath +@"\"+DateTime.Now.Date.ToString("dd");
			string fileCollectDir = ddFilePath + @"\" + DateTime.Now.ToString("HHmmss");
			// The PRE subfolder receives the backup folder's earlier contents, while the time
			// folder itself receives receive files and copies of current output.
			string fileCollectDir_PRE = fileCollectDir + @"\PRE";

			objINIFile.Close();
			#endregion

			#region ファイル共有
			bool beginEOSBakFlag = PubSection.Instance.FileSourceConnection(EOSBakFilePath, userID, password);
			bool beginEOSFlag    = PubSection.Instance.FileSourceConnection(EOSFilePath, userID, password);

			if(!beginEOSBakFlag || !beginEOSFlag)
			{
				throw new SystemException("ＥＴＬＳＶが接続できません");
			}
			#endregion

			//コピー先フォルダを作成
			if(!Directory.Exists(ddFilePath))
				Directory.CreateDirectory(ddFilePath);
			//同じフォルダをある場合、削除する
			if(Directory.Exists(fileCollectDir))
				Directory.Delete(fileCollectDir, true);
			//取り込み先フォルダを作成する
			Directory.CreateDirectory(fileCollectDir);
			Directory.CreateDirectory(fileCollectDir_PRE);

			//発注ファイルをバックアップディレクトリに格納する
			//手動の場合、受発注履歴画面の通知文書を「改めて通知」する際に使う受信ファイルもここから持ち出す必要がある
			if(ExecType != 4)
			{
				// Receive files are matched by exact path string. Both lists come from GetFiles on
				// the same directory argument, so the paths compare equal.
				string[] receiveFiles = Directory.GetFiles(EOSBakFilePath, @"_受信*.txt");
				foreach(string file in Directory.GetFiles(EOSBakFilePath))
				{
					try
					{
						//受信ファイルはここでは移動しない（後で取り込み先へ移動する）
						if(Array.IndexOf(receiveFiles, file) == -1)
						{
							File.SetAttributes(file, FileAttributes.Normal);
							File.Move(file, file.Replace(EOSBakFilePath.Trim(), fileCollectDir_PRE.Trim()));
						}
					}
					catch{}
				}
			}
			else
			{
				// With ExecType 4, only receive files go to PRE, so the loop below then finds only
				// those whose move failed here.
				foreach(string file in Directory.GetFiles(EOSBakFilePath, @"_受信*.txt"))
				{
					try
					{
						File.SetAttributes(file, FileAttributes.Normal);
						File.Move(file, file.Replace(EOSBakFilePath.Trim(), fileCollectDir_PRE.Trim()));
					}
					catch{}
				}
			}

			//受信ファイルを取り込み先へ移動する
			foreach(string file in Directory.GetFiles(EOSBakFilePath, @"_受信*.txt"))
			{
				try
				{
					File.SetAttributes(file, FileAttributes.Normal);
					File.Move(file, file.Replace(EOSBakFilePath.Trim(), fileCollectDir.Trim()));
				}
				catch{}
			}

			//処理済み発注ファイルを取り込み先にコピーする
			foreach(string file in Directory.GetFiles(EOSFilePath))
			{
				//ファイル単位で例外処理を行う
				try
				{
					File.SetAttributes(file, FileAttributes.Normal);
					// Copies everything, including the .BAK, underscore, x_ and 済 files, before
					// the loops below delete those kinds.
					File.Copy(file, file.Replace(EOSFilePath.Trim(), fileCollectDir.Trim()), true);
				}
				catch{}
			}
			foreach(string file in Directory.GetFiles(EOSFilePath, "*.BAK"))
			{
				//ファイル単位で例外処理を行う
				try
				{
					File.SetAttributes(file, FileAttributes.Normal);
					File.Delete(file);
				}
				catch{}
			}
			// The underscore pattern also matches x_-less names such as receive files copied in.
			// The next loop removes x_-prefixed files, which this pattern does not match.
			foreach(string file in Directory.GetFiles(EOSFilePath, "_*.*"))
			{
				//ファイル単位で例外処理を行う
				try
				{
					File.SetAttributes(file, FileAttributes.Normal);
					File.Delete(file);
				}
				catch{}
			}
			foreach(string file in Directory.GetFiles(EOSFilePath, "x_*.*"))
			{
				//ファイル単位で例外処理を行う
				try
				{
					File.SetAttributes(file, FileAttributes.Normal);
					File.Delete(file);
				}
				catch{}
			}
			foreach(string file in Directory.GetFiles(EOSFilePath, "済*.*"))
			{
				//ファイル単位で例外処理を行う
				try
				{
					File.SetAttributes(file, FileAttributes.Normal);
					File.Delete(file);
				}
				catch{}
			}

			//取り込んだ発注ファイルはＥＴＬＳＶのバックアップディレクトリに移動する
			//手動の場合は移動しない
			if(ExecType != 4)
			{
				// Except in mode 4, the remaining output files move to the backup folder, where
				// OldEOSFile_Get restores them at the next Execute. File.Move does not overwrite,
				// so a name already in the backup leaves the file in place.
				foreach(string file in Directory.GetFiles(EOSFilePath))
				{
					//ファイル単位で例外処理を行う
					try
					{
						File.SetAttributes(file, FileAttributes.Normal);
						File.Move(file, file.Replace(EOSFilePath.Trim(), EOSBakFilePath.Trim()));
					}
					catch{}
				}
			}
		}

		/// <summary>
		/// データベースに記載した、伝票単位の処理済み発注ファイル作成件数のファイル情報をDB登録
		/// </summary>
		public static void JFTFileInfo()
		{
			string VenderCD     = "";	//VenderCD
			string sTime        = "";	//Time
			string ordFileCount = "";	//OrdFileCount
			string SQLString    = "";	//SQL
			string outputFile   = "";
			string sTimeOld     = "";	//SlipStartTime
			string[] columns;
			DataSet timeDataSet;											//最終作成時間の取得に利用

			INIFile objINIFile = new INIFile(Directory.GetCurrentDirectory(), "Setting.ini");
			objINIFile.Open();

			string nowDir     = Directory.GetCurrentDirectory();		//実行中フォルダ
			// The command template contains the placeholders FilePath and StartTimeOld, which are
			// filled in below.
			string JFTCommand = objINIFile.GetValue("FileInfo_JFT", "JFTCom");
			objINIFile.Close();

			//一時ファイルのパス
			outputFile = nowDir + @"\jftinfo050.txt";
			string templateFile = nowDir + @"\trialfileinfo.template";

			// DB 接続オブジェクト
			DBAccess objDBAccess = new DBAccess(objINIFile, "dbOrder_TM");
			// One connection serves the time query and every insert below, and it is closed at the
			// end. The INI object was already closed but is still passed for the section lookup.
			objDBAccess.Open();

			//最終作成時間を取得する
			SQLString = "SELECT  convert(varchar(19), MST_JCA_STATUSUpdateTime,120)" +
						"FROM mstControl";
			timeDataSet = objDBAccess.ExecuteForDataSet(CommandType.Text, SQLString, "Time");
			// Rows[0] requires mstControl to hold a row. Style 120 yields "yyyy-mm-dd hh:mi:ss",
			// and the substrings keep year, month, day, hour and minute as twelve digits with the
			// separators and seconds dropped.
			sTimeOld = timeDataSet.Tables["Time"].Rows[0][0].ToString().Trim();
			sTimeOld =
				sTimeOld.Substring(0, 4) +
				sTimeOld.Substring(5, 2) +
				sTimeOld.Substring(8, 2) +
				sTimeOld.Substring(11, 2) +
				sTimeOld.Substring(14, 2);

			// Text replacement affects every occurrence of these words in the command, not just
			// the intended placeholder.
			JFTCommand = JFTCommand.Replace("FilePath", nowDir);	//出力するファイルの場所
			JFTCommand = JFTCommand.Replace("StartTimeOld", sTimeOld);			//前回処理時間

			//JftGetFileInfoを実行
			//一時保存ファイルが存在したら、削除
			if(File.Exists(outputFile))
				File.Delete(outputFile);

			//プロセスを作成
			if(File.Exists(templateFile))
			{
				// Runs the command three times through one cmd.exe by writing to its standard
				// input. After the first run, JFdht is swapped for TFdht and then for FFdht, the
				// same prefixes JFTControlFile_Output writes. A template without JFdht runs the
				// same command three times.
				Process process = new Process();
				process.StartInfo.FileName = "cmd.exe";                //cmd.exeを使います
				process.StartInfo.UseShellExecute = false;             //コマンドライン起動します
				process.StartInfo.RedirectStandardInput = true;        //標準入力をオープンする
				process.StartInfo.RedirectStandardOutput = true;       //出力先をオープンする
				process.StartInfo.RedirectStandardError = true;        //エラー出力をオープンする
				process.StartInfo.CreateNoWindow = true;               //ウインドには命令を見せない
				
				process.Start();

				// コマンドを引数からコマンドプロントに
				process.StandardInput.WriteLine(JFTCommand);
				JFTCommand = JFTCommand.Replace("JFdht", "TFdht");
				//TFdhtファイルのGetFileInfo
				process.StandardInput.WriteLine(JFTCommand);
				JFTCommand = JFTCommand.Replace("TFdht", "FFdht");
				//FFdhtファイルのGetFileInfo
				process.StandardInput.WriteLine(JFTCommand);
				process.StandardInput.WriteLine ("exit");

				// 終了待ち
				process.WaitForExit(60000);
				// Waits at most 60 seconds. An error is raised only when the exit code is nonzero
				// and standard error has text, so a nonzero exit with empty standard error passes.
				string message = process.StandardError.ReadToEnd();
				if ( process.ExitCode != 0 && message != string.Empty ) 
					throw new SystemException("JftGetFileInfoは実行する時に、エラーが発生しました\n" + message);
				process.Close();
			}
			else
				throw new SystemException("ファイル"+templateFile+"がない");

			//発注ファイルの情報をＤＢに登録
			if(File.Exists(outputFile))
			{
				// Reads the temporary output in code page 932.
				StreamReader objReader = new StreamReader(outputFile, Encoding.GetEncoding(932)); // SHIFT JIS対応
				objReader.BaseStream.Seek(0, SeekOrigin.Begin);
				string Line = objReader.ReadLine();
				while(Line != null)
				{
					// Each line is comma-separated. The first character of column 0 is dropped to
					// get the vendor code, column 4 is the count, and column 6 is the time. A line
					// with fewer than seven columns throws. For example, "J000007" gives "000007",
					// which ToSqlNumber turns into 7.
					columns = Line.Split(new char[]{','});
					VenderCD      = columns[0].Substring(1);
					sTime         = columns[6].Trim();
					ordFileCount  = columns[4].Trim();

					// Numeric values pass through ToSqlNumber and the time text has its single
					// quotes doubled before being inserted into the statement.
					SQLString =	"INSERT INTO JFTFileHistoryInfo(VenderCD,STRYmdhms,FlSts) VALUES("+
						ToSqlNumber(VenderCD)+",Convert(datetime,'"+
						sTime.Replace("'", "''")+"'),"+
						ToSqlNumber(ordFileCount)+")";
					objDBAccess.ExecuteSQL(SQLString, TranType.UPDATE);
					Line = objReader.ReadLine();
				}
				objReader.Close();
			}
			objDBAccess.Close();
		}

		/// <summary>
		/// SQLに埋め込む数値を検証して文字列にする
		/// </summary>
		/// <param name="value">数値文字列</param>
		/// <returns>SQL用の数値文字列</returns>
		private static string ToSqlNumber(string value)
		{
			// Parses with the invariant culture. NumberStyles.Number accepts surrounding spaces, a
			// sign, thousands separators and a decimal point. For example, "000007" gives "7" and
			// "1,200" gives "1200". Anything non-numeric throws FormatException, which stops the
			// insert loop.
			return decimal.Parse(value.Trim(), NumberStyles.Number, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// 発注ファイルの項目に全角文字が含まれていたら空文字にする
		/// </summary>
		/// <param name="strName">対象文字列</param>
		/// <returns>改行を除いた文字列（全角文字を含む場合は空文字）</returns>
		private static string ModifyCharacters(string strName)
		{
			// Removes only CRLF pairs; a lone CR or LF stays.
			strName = strName.Replace("\r\n","");

			int charLength = Encoding.Default.GetByteCount(strName);

			// Each character that takes more than one byte under Encoding.Default makes the byte
			// count exceed the character count, and the whole value is blanked. "ABC" gives 3 and
			// 3 and is kept. The callers then pad the empty string to spaces.
			if(strName.Length != charLength)
			{
				strName = "";
			}

			return strName;
		}
		#endregion

		#region 変数宣言

		//ファイル作成時間
		private static string HHmmss = string.Empty;

		#endregion
	}
}
