/*
 * Checks the sending jobs. EOSFile_Move archives both EOS shares into a dated collection folder,
 * and in mode 1 it also moves the output files to backup. JFTFile_Move sends the JFT files to the
 * server share.
 */
using System;
using System.IO;
using Xunit;

namespace TRIAL.WELLATRA.ClassLibrary.Tests
{
	/// <summary>
	/// 送信ジョブ：EOSFile_Move と JFTFile_Move
	/// </summary>
	public class FileMoveTests
	{
		public FileMoveTests()
		{
			Workplace.Prepare();
			// Only Fdht2002 and Fdhto001 are plain EOS names; the 済, underscore, x_ and .BAK files
			// show which names each mode leaves behind.
			Workplace.Put(Workplace.EOSOutput, "Fdhto001", "Fdht2002", "済Fdht3003", "_temp.txt", "x_old.txt", "Fdhto004.BAK");
			Workplace.Put(Workplace.EOSBackup, "Fdhto009", "_受信1.txt");
		}

		[Fact]
		public void EOSFile_Move_Automatic_ArchivesAndMovesToBackup()
		{
			EOSFileOutput.EOSFile_Move(1);

			string collect = Workplace.CollectDir(Workplace.EOSOutput);
			// Mode 1 archives every output file plus the backup's _受信1.txt, while the backup's
			// Fdhto009 goes to PRE.
			Assert.Equal(new string[]{"Fdht2002", "Fdhto001", "Fdhto004.BAK", "_temp.txt", "_受信1.txt", "x_old.txt", "済Fdht3003"}, Workplace.Names(collect));
			Assert.Equal(new string[]{"Fdhto009"}, Workplace.Names(Path.Combine(collect, "PRE")));
			Assert.Empty(Workplace.Names(Workplace.EOSOutput));
			Assert.Equal(new string[]{"Fdht2002", "Fdhto001"}, Workplace.Names(Workplace.EOSBackup));
		}

		[Fact]
		public void EOSFile_Move_Manual_LeavesOutputFiles()
		{
			EOSFileOutput.EOSFile_Move(4);

			string collect = Workplace.CollectDir(Workplace.EOSOutput);
			// In mode 4 the backup's _受信1.txt goes to PRE instead, and only the two plain names
			// remain in output.
			Assert.Equal(new string[]{"_受信1.txt"}, Workplace.Names(Path.Combine(collect, "PRE")));
			Assert.Equal(new string[]{"Fdht2002", "Fdhto001"}, Workplace.Names(Workplace.EOSOutput));
			Assert.Equal(new string[]{"Fdhto009"}, Workplace.Names(Workplace.EOSBackup));
		}

		[Fact]
		public void JFTFile_Move_SendsControlFilesAsJcf()
		{
			Workplace.Put(Workplace.JFTOutput, "Fdhto001_101010", "Fdhto001_101010.pre");

			EOSFileOutput.JFTFile_Move(1);

			// The .pre control file reaches the server renamed to .jcf, with its content
			// unchanged.
			Assert.Equal(new string[]{"Fdhto001_101010", "Fdhto001_101010.jcf"}, Workplace.Names(Workplace.JFTServer));
			Assert.Equal("Fdhto001_101010.pre", File.ReadAllText(Path.Combine(Workplace.JFTServer, "Fdhto001_101010.jcf")));
			Assert.Equal(new string[]{"Fdhto001_101010", "Fdhto001_101010.pre"}, Workplace.Names(Workplace.CollectDir(Workplace.JFTOutput)));
			Assert.Empty(Workplace.Names(Workplace.JFTOutput));
		}

		[Fact]
		public void MissingShare_CannotConnect()
		{
			Directory.Delete(Workplace.EOSBackup, true);

			Assert.Throws<SystemException>(delegate { EOSFileOutput.EOSFile_Move(1); });
			// The missing dd folder shows that the share check fails before anything is archived.
			Assert.False(Directory.Exists(Path.Combine(Workplace.EOSOutput, DateTime.Now.ToString("dd"))));
		}
	}
}
