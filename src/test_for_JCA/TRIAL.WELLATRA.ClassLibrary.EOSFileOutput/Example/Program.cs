/*
 * Dispatches the job named by the first argument to EOSFileOutput and returns 0 once it finishes,
 * or prints usage and returns 1 when the name is missing or unknown.
 */
using System;
using TRIAL.WELLATRA.ClassLibrary;

namespace TRIAL.WELLATRA.Example
{
	/// <summary>
	/// 例：引数で指定したジョブを実行する（作業フォルダに setting.ini、その親に Script\）
	/// </summary>
	public class Program
	{
		public static int Main(string[] args)
		{
			switch(args.Length > 0 ? args[0] : "")
			{
				case "Execute":
					EOSFileOutput.Execute();
					break;
				case "EOSFile_Move":
					// args[1] must exist and be numeric; otherwise this line throws before the job
					// starts.
					EOSFileOutput.EOSFile_Move(Convert.ToInt32(args[1]));
					break;
				case "JFTFile_Move":
					EOSFileOutput.JFTFile_Move(Convert.ToInt32(args[1]));
					break;
				case "JFTFileInfo":
					EOSFileOutput.JFTFileInfo();
					break;
				default:
					Console.Error.WriteLine("usage: Example.exe Execute | EOSFile_Move <ExecType> | JFTFile_Move <ExecType> | JFTFileInfo");
					return 1;
			}
			Console.WriteLine(args[0] + " done");
			return 0;
		}
	}
}
