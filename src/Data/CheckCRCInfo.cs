/*
 * Carries progress for a CRC check: a Stopwatch, the current and total progress counts, the file
 * being checked and a message to display. The constructor sets all five values. UpdateInfo later
 * replaces every value except the Stopwatch, so the timer handed in at construction stays the one
 * reported across updates.
 */
using System.Diagnostics;
using DoPatch.Tables;

namespace DoPatch.Data
{
	/// <summary>
	/// 計算CRC時的資訊。
	/// </summary>
	public class CheckCRCInfo
	{
		private Stopwatch _Watch;
		public Stopwatch Watch { get { return _Watch; } }

		private int _NowProgress;
		public int NowProgress { get { return _NowProgress; } }

		private int _AllProgress;
		public int AllProgress { get { return _AllProgress; } }

		private string _NowCheckFile;
		public string NowCheckFile { get { return _NowCheckFile; } }

		private string _Message;
		public string Message { get { return _Message; } }

		/// <summary>
		/// 計算CRC時的資訊。
		/// </summary>
		/// <param name="_Watch">計時器</param>
		/// <param name="_NowProgress">目前進度</param>
		/// <param name="_AllProgress">總進度</param>
		/// <param name="_Message">要顯示的訊息</param>
		/// <param name="_NowCheckFile">目前正在比對的檔案</param>
		public CheckCRCInfo(Stopwatch _Watch, int _NowProgress, int _AllProgress, string _NowCheckFile, string _Message)
		{
			this._Watch = _Watch;
			this._NowProgress = _NowProgress;
			this._AllProgress = _AllProgress;
			this._NowCheckFile = _NowCheckFile;
			this._Message = _Message;
		}

		/// <summary>
		/// Progress, total, file and message are always replaced together. Pass the previous value
		/// back in for any field that should stay as it is.
		/// </summary>
		public void UpdateInfo(int _NowProgress, int _AllProgress, string _NowCheckFile, string _Message)
		{
			this._NowProgress = _NowProgress;
			this._AllProgress = _AllProgress;
			this._NowCheckFile = _NowCheckFile;
			this._Message = _Message;
		}
	}
}
