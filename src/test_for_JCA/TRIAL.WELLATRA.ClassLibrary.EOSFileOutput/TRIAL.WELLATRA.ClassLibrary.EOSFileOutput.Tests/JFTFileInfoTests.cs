/*
 * Checks JFTFileInfo, which reads the control files on the JFT server share and writes one
 * JFTFileHistoryInfo row per vendor. The server files are placed there by running JFTFile_Move on
 * prepared output.
 */
using System;
using System.Data;
using System.IO;
using Xunit;

namespace TRIAL.WELLATRA.ClassLibrary.Tests
{
	/// <summary>
	/// JFTFileInfo：JFT サーバーのファイル情報を JFTFileHistoryInfo に登録する
	/// </summary>
	public class JFTFileInfoTests
	{
		public JFTFileInfoTests()
		{
			Workplace.Prepare();
		}

		//JFTControlFile_Output と同じ形のコントロールファイルと発注ファイルを JFT 出力フォルダに置く
		private static void PutJFTFile(string name, string destination, string fileId)
		{
			Workplace.Put(Workplace.JFTOutput, name);
			File.WriteAllText(Path.Combine(Workplace.JFTOutput, name + ".pre"), Workplace.Pre(destination, fileId, "TXT", ""));
		}

		[Fact]
		public void JFTFileInfo_RecordsEachVendorsFilesAfterJFTFile_Move()
		{
			PutJFTFile("Fdhto001_101010", "T000001", "TFdht");
			PutJFTFile("Fdht3002_101010", "J000002", "JFdht");
			// This second file for vendor 2 still yields a single row, stamped with the time of
			// the newest .jcf.
			PutJFTFile("Fdht3002_111111", "J000002", "JFdht");
			EOSFileOutput.JFTFile_Move(1);
			string newest = File.GetLastWriteTime(Path.Combine(Workplace.JFTServer, "Fdht3002_111111.jcf")).ToString("yyyy-MM-dd HH:mm:ss");

			EOSFileOutput.JFTFileInfo();

			DataTable dt = Workplace.Query("dbOrder_TM", "SELECT VenderCD, CONVERT(varchar(19), STRYmdhms, 120), FlSts FROM JFTFileHistoryInfo ORDER BY VenderCD");
			Assert.Equal(2, dt.Rows.Count);
			Assert.Equal("1 2", dt.Rows[0][0] + " " + dt.Rows[1][0]);
			Assert.Equal("1 2", dt.Rows[0][2] + " " + dt.Rows[1][2]);
			Assert.Equal(newest, dt.Rows[1][1]);
		}

		[Fact]
		public void JFTFileInfo_WithoutTemplate_Throws()
		{
			// Prepare made the work folder the current directory, so this relative delete removes
			// the template that JFTFileInfo needs.
			File.Delete("trialfileinfo.template");

			Assert.Throws<SystemException>(delegate { EOSFileOutput.JFTFileInfo(); });
		}
	}
}
