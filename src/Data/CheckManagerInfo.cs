/*
 * Groups the progress records of a file comparison: one record for the managing side and one per
 * worker thread.
 */
using System.Diagnostics;

namespace DoPatch.Data
{
	/// <summary>
	/// 比對檔案時，管理器的資訊。
	/// </summary>
	public class CheckManagerInfo
	{
		/// <summary>
		/// 管理器的資訊。
		/// </summary>
		public CheckThreadInfo MainInfo;
		/// <summary>
		/// 執行緒的資訊。
		/// </summary>
		public CheckThreadInfo[] ChildInfoes;

		public CheckManagerInfo(CheckThreadInfo mainInfo, int threadNum)
		{
			this.MainInfo = mainInfo;
			this.ChildInfoes = new CheckThreadInfo[threadNum];
			// Each child gets its array index as thread number, a new Stopwatch, progress 0 of
			// 100, state None and an empty message. A threadNum of 0 leaves the array empty.
			for (int a = 0; a < threadNum; a++)
			{
				this.ChildInfoes[a] = new CheckThreadInfo(a, new Stopwatch(), 0, 100, MainForm.PatchState.None, string.Empty);
			}
		}
	}
}
