/*
 * Checks EOSFileOutput.Execute, which turns order slips in the database into per-vendor EOS files
 * of 128-byte Shift_JIS records. For vendors flagged for JFT it also writes a JFT data file and a
 * .pre control file. Each test seeds rows with the helpers below, runs Execute and then compares
 * file names, exact record text and the rows written back. Records is the common reader for every
 * output file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using Xunit;

namespace TRIAL.WELLATRA.ClassLibrary.Tests
{
	/// <summary>
	/// Execute：発注データから EOS ファイル・JFT ファイル・コントロールファイルを作る
	/// </summary>
	public class ExecuteTests
	{
		/// <summary>
		/// xUnit creates a new instance for every test, so Prepare wipes all files and databases
		/// before each one.
		/// </summary>
		public ExecuteTests()
		{
			Workplace.Prepare();
			Workplace.Sql("dbOrder_TM", "INSERT INTO mstStore VALUES (1, 101, 'TRIAL', 'ﾃﾝﾎﾟ');");
		}

		/// <summary>
		/// eosKBN picks the file name pattern: 1 gives Fdhto001, 2 gives Fdht2002 and 3 gives
		/// Fdht3007 for vendors 1, 2 and 7. jftKBN 1 adds JFT output for that vendor.
		/// </summary>
		private static void Vender(int venderCD, int eosKBN, int jftKBN)
		{
			Workplace.Sql("dbOrder_TM", "INSERT INTO mstVender VALUES (" + venderCD + ", 'ﾍﾞﾝﾀﾞｰ', '092-000-0000', " + eosKBN + ", " + jftKBN + ");");
		}

		private static void Slip(int slipNO, int venderCD, int deptCD, int orderType)
		{
			Workplace.Sql("dbOrder_TM", "INSERT INTO trnOrderHeader VALUES (" + slipNO + ", 1, 101, " + deptCD + ", 1, '2026-12-01', '2026-12-03', " + venderCD + ", NULL, " + orderType + ", 0, NULL);");
		}

		private static void Line(int slipNO, int lineNO, string jan, string itemName)
		{
			// Every line carries the same amounts, so BER totals are simple multiples: one line
			// gives 201 and 300, and two lines give 402 and 600.
			Workplace.Sql("dbOrder_TM", "INSERT INTO trnOrderDetail VALUES (" + slipNO + ", " + lineNO + ", '" + jan + "', 'MK-1', '" + itemName + "', 'BRAND', 'SPEC', 'ｼﾛ', 'M', 12, 1, 'ｺ', 2, 100.5, 150, 201, 300);");
		}

		//128バイトごとのレコード（Shift_JIS で128文字、つまり全角なし）
		private static string[] Records(string folder, string name)
		{
			byte[] bytes = File.ReadAllBytes(Path.Combine(folder, name));
			Assert.Equal(0, bytes.Length % 128);
			string[] records = new string[bytes.Length / 128];
			for(int i = 0; i < records.Length; i++)
			{
				// Code page 932 is Shift_JIS, so 128 bytes decoding to exactly 128 characters
				// proves that every character in the record is single-byte.
				records[i] = Encoding.GetEncoding(932).GetString(bytes, i * 128, 128);
				Assert.Equal(128, records[i].Length);
			}
			return records;
		}

		[Fact]
		public void Execute_WritesEachVendorsFilesOnce()
		{
			Vender(1, 1, 1);
			Vender(2, 2, 0);
			Vender(5, 2, 0);
			Vender(7, 3, 1);
			// Routes vendor 5's department 20 slip (501) into vendor 7's file Fdht3007, while the
			// department 40 slip (502) stays in Fdht2005.
			Workplace.Sql("dbOrder_TM", "INSERT INTO mstTogether VALUES (5, 20, 7);");
			Slip(101, 1, 10, 1);
			Line(101, 1, "4900000000011", "A");
			Line(101, 2, "4900000000028", "B");
			Slip(201, 2, 10, 1);
			Line(201, 1, "4900000000035", "C");
			Slip(501, 5, 20, 1);
			Line(501, 1, "4900000000042", "D");
			Slip(502, 5, 40, 1);
			Line(502, 1, "4900000000059", "E");
			// Together with the backed-up Fdhto001 and the .jcf on the JFT server, this makes
			// vendor 1's previous file come back as 済Fdhto001.
			Workplace.Sql("TrialMaster_JCASV2", "INSERT INTO JCA_EOSStatus VALUES (1, 1, 1);");
			Workplace.Put(Workplace.EOSBackup, "Fdhto001");
			File.WriteAllText(Path.Combine(Workplace.JFTServer, "Fdhto001_090000.jcf"), "DestinationId0=T000001\r\nFileId=TFdht\r\n");

			EOSFileOutput.Execute();

			//個別（1, 2, 5）と共配先（7）の EOS ファイル、受信済みの前回ファイルは「済」
			Assert.Equal(new string[]{"Fdht2002", "Fdht2005", "Fdht3007", "Fdhto001", "済Fdhto001"}, Workplace.Names(Workplace.EOSOutput));
			// Put writes each file's own name as its content, so this shows that 済Fdhto001 is the
			// earlier backup file and not new output.
			Assert.Equal("Fdhto001", File.ReadAllText(Path.Combine(Workplace.EOSOutput, "済Fdhto001")));
			List<string> jans = new List<string>();
			foreach(string name in new string[]{"Fdht2002", "Fdht2005", "Fdht3007", "Fdhto001"})
			{
				// JANs sit at characters 5 to 17 of each BMR record. Gathering them from all files
				// and matching the five seeded ones shows each line was written exactly once.
				string[] records = Records(Workplace.EOSOutput, name);
				// EOS files are padded with a blank record to an even count, so three real records
				// become four.
				Assert.Equal(0, records.Length % 2);
				foreach(string record in records)
					if(record.StartsWith("BMR"))
						jans.Add(record.Substring(5, 13));
			}
			jans.Sort(StringComparer.Ordinal);
			Assert.Equal(new string[]{"4900000000011", "4900000000028", "4900000000035", "4900000000042", "4900000000059"}, jans.ToArray());

			//JFT でも送る 1 と 7 の JFT ファイル（詰めなし）とコントロールファイル
			string[] jft = Workplace.Names(Workplace.JFTOutput);
			Assert.Equal(4, jft.Length);
			// Fdht3007 sorts first because '3' comes before 'o'. Both JFT files share one _HHmmss
			// suffix, so Substring(8) of this name rebuilds vendor 1's name.
			Assert.Matches(@"^Fdht3007_\d{6}$", jft[0]);
			Assert.Equal(jft[0] + ".pre", jft[1]);
			Assert.Equal("Fdhto001" + jft[0].Substring(8), jft[2]);
			Assert.Equal(jft[2] + ".pre", jft[3]);
			// Unlike the EOS files, the JFT copy has no padding: header, detail and end make three
			// records.
			Assert.Equal(3, Records(Workplace.JFTOutput, jft[0]).Length);

			//JFT サーバーのファイル情報の登録と、業務管理のステータス更新
			DataTable history = Workplace.Query("dbOrder_TM", "SELECT VenderCD, FlSts FROM JFTFileHistoryInfo");
			Assert.Equal("1 1", history.Rows[0][0] + " " + history.Rows[0][1]);
			DataTable control = Workplace.Query("dbOrder_TM", "SELECT MST_JCA_STATUS, CONVERT(varchar(19), MST_JCA_STATUSUpdateTime, 120) FROM mstControl");
			Assert.Equal(1, Convert.ToInt32(control.Rows[0][0]));
			Assert.StartsWith(DateTime.Now.ToString("yyyy-MM-dd"), control.Rows[0][1].ToString());
		}

		[Fact]
		public void Execute_RecordLayouts()
		{
			Vender(1, 1, 0);
			Vender(3, 3, 0);
			Vender(2, 2, 0);
			// The 9-digit BHR slip field is the slip number padded to 8 digits plus one check
			// digit, e.g. 301 becomes 000003018.
			Slip(12345678, 1, 10, 1);
			Line(12345678, 1, "4900000000011", "ｾﾝｻﾞｲ");
			Slip(55, 3, 10, 1);
			Line(55, 1, "49000001", "ｾﾝｻﾞｲ");
			Slip(301, 2, 10, 15);
			// The type 2 layout turns this full-width name into spaces, while the second line's
			// half-width name keeps its text.
			Line(301, 1, "4900000000028", "洗剤");
			Line(301, 2, "4900000000035", "ｾﾝｻﾞｲ");

			EOSFileOutput.Execute();

			//EOS区分 1：伝票NO にチェックデジット（12345678 → 4）
			Assert.Equal(new string[]{
				"BHR123456784000001000101001001261201261203000001001TRIAL           ﾃﾝﾎﾟ            ﾍﾞﾝﾀﾞｰ                          092-000-0000 ",
				"BMR014900000000011001200001ｺ 000020000100500001500000002010000003004900000000011BRAND     ｾﾝｻﾞｲ           SPEC                  ",
				"BER000000201000000300                 EOS                                                                                       ",
				"                                                                                                                                "
			}, Records(Workplace.EOSOutput, "Fdhto001"));
			//EOS区分 3：8桁の JAN（チェックデジット 0 の伝票NO 55）
			Assert.Equal(new string[]{
				"BHR000000550000001000101001001261201261203000003001TRIAL           ﾃﾝﾎﾟ            ﾍﾞﾝﾀﾞｰ                          092-000-0000 ",
				"BMR0149000001     MK-1         ｾﾝｻﾞｲ               BRAND     SPEC  ｼﾛ     M    00120001ｺ  00002000010050000150000000201000000300",
				"BER000000201000000300EOS                                                                                                        ",
				"                                                                                                                                "
			}, Records(Workplace.EOSOutput, "Fdht3003"));
			//その他：全角の商品名は空白、半角は残る。発注種別 15 は BER に ｷｬｸﾁｭｳ
			Assert.Equal(new string[]{
				"BHR000003018000001000101001001261201261203000002001TRIAL           ﾃﾝﾎﾟ            ﾍﾞﾝﾀﾞｰ                          092-000-0000 ",
				"BMR014900000000028MK-1                             BRAND     SPEC      ｼﾛ     M    012001ｺ  000020000100500001500000020100000300",
				"BMR024900000000035MK-1         ｾﾝｻﾞｲ               BRAND     SPEC      ｼﾛ     M    012001ｺ  000020000100500001500000020100000300",
				"BER000040000000402000000600EOS                                ｷｬｸﾁｭｳ                                                            "
			}, Records(Workplace.EOSOutput, "Fdht2002"));
		}

		[Fact]
		public void Execute_AfterEOSFile_Move_AppendsOverBlankRecord()
		{
			Vender(2, 2, 0);
			Slip(201, 2, 10, 1);
			Line(201, 1, "4900000000035", "C");
			EOSFileOutput.Execute();
			Assert.Equal(4, Records(Workplace.EOSOutput, "Fdht2002").Length);
			EOSFileOutput.EOSFile_Move(1);

			//バックアップから戻したファイルの空白レコードの位置から追記する
			EOSFileOutput.Execute();

			// The second run writes slip 201 again starting at the blank record, so the file grows
			// from 4 to 6 records rather than 8.
			string[] records = Records(Workplace.EOSOutput, "Fdht2002");
			string kinds = "";
			foreach(string record in records)
				kinds += record.Substring(0, 3) + " ";
			Assert.Equal("BHR BMR BER BHR BMR BER ", kinds);
		}

		[Fact]
		public void Execute_ControlFilesFollowEosType()
		{
			for(int venderCD = 1; venderCD <= 4; venderCD++)
			{
				Vender(venderCD, 1, 1);
				Slip(venderCD, venderCD, 10, 1);
				Line(venderCD, 1, "490000000001" + venderCD, "A");
			}
			//EosType 1：T/TXT、2：J/SNF、3：F/TXT、登録なし（4）：J/SNF
			Workplace.Sql("WebEOS_EDISV", "INSERT INTO mstEosUser VALUES (1, 1, 1), (2, 1, 2), (3, 1, 3);");

			// Vendor 4 has no mstEosUser row and must still get the same control file as EosType
			// 2.
			EOSFileOutput.Execute();

			string time = Workplace.Names(Workplace.JFTOutput)[0].Substring(8);
			string sjis = "\r\nEncode=SJIS\r\nConvertingEncode=Cp930";
			// The destination is the type letter plus the 6-digit vendor code, so T and 1 give
			// T000001. FileId is that same letter placed before Fdht.
			Assert.Equal(Workplace.Pre("T000001", "TFdht", "TXT", ""), File.ReadAllText(Path.Combine(Workplace.JFTOutput, "Fdhto001" + time + ".pre")));
			Assert.Equal(Workplace.Pre("J000002", "JFdht", "SNF", sjis), File.ReadAllText(Path.Combine(Workplace.JFTOutput, "Fdhto002" + time + ".pre")));
			Assert.Equal(Workplace.Pre("F000003", "FFdht", "TXT", ""), File.ReadAllText(Path.Combine(Workplace.JFTOutput, "Fdhto003" + time + ".pre")));
			Assert.Equal(Workplace.Pre("J000004", "JFdht", "SNF", sjis), File.ReadAllText(Path.Combine(Workplace.JFTOutput, "Fdhto004" + time + ".pre")));
		}
	}
}
