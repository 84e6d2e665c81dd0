/*
 * Groups download progress records: one for the managing thread and one for each child thread.
 */
using System.Diagnostics;
using DoPatch.MainProgram;

namespace DoPatch.Data
{
	public class DownloadManagerInfo
	{
		/// <summary>
		/// 主要管理執行緒
		/// </summary>
		public DownloadThreadInfo MainInfo;
		/// <summary>
		/// 子管理執行緒
		/// </summary>
		public DownloadThreadInfo[] ChildInfoes;

		/// <summary>
		/// 下載管理器。
		/// </summary>
		/// <param name="mainInfo">主管理器資訊</param>
		/// <param name="childNum">子執行緒的數量</param>
		public DownloadManagerInfo(DownloadThreadInfo mainInfo, int childNum)
		{
			this.MainInfo = mainInfo;
			this.ChildInfoes = new DownloadThreadInfo[childNum];
			// Each child gets its array index as thread number, type None, a new Stopwatch, size 0
			// of 100, empty directory and file names, CRC 0 and state None.
			for (int a = 0; a < childNum; a++)
			{
				this.ChildInfoes[a] = new DownloadThreadInfo(a, DownloadType.None, new Stopwatch(), 0, 100, string.Empty, string.Empty, 0, MainForm.PatchState.None, string.Empty);
			}
		}
	}
}
