/*
 * Tracks one comparison thread's progress: its thread number, a Stopwatch, current and total
 * progress, the current state and a message. Thread number and Stopwatch are fixed at
 * construction; UpdateInfo overwrites the other four values together.
 */
using System.Diagnostics;

namespace DoPatch.Data
{
	/// <summary>
	/// 比對檔案時，執行緒的資訊。
	/// </summary>
	public class CheckThreadInfo
	{
		private int _ThreadNum;
		public int ThreadNum { get { return _ThreadNum; } }

		private Stopwatch _Watch;
		public Stopwatch Watch { get { return _Watch; } }

		private int _NowProgress;
		public int NowProgress { get { return _NowProgress; } }

		private int _AllProgress;
		public int AllProgress { get { return _AllProgress; } }

		private MainForm.PatchState _NowState;
		public MainForm.PatchState NowState { get { return _NowState; } }

		private string _Message;
		public string Message { get { return _Message; } }

		/// <summary>
		/// 比對檔案時，執行緒的資訊。
		/// </summary>
		public CheckThreadInfo(int _ThreadNum, Stopwatch _Watch, int _NowProgress, int _AllProgress, MainForm.PatchState _NowState, string _Message)
		{
			this._ThreadNum = _ThreadNum;
			this._Watch = _Watch;
			this._NowProgress = _NowProgress;
			this._AllProgress = _AllProgress;
			this._NowState = _NowState;
			this._Message = _Message;
		}

		/// <summary>
		/// All four values are replaced on every call. A caller that updates only the progress must
		/// pass the current state and message back in.
		/// </summary>
		public void UpdateInfo(int _NowProgress, int _AllProgress, MainForm.PatchState _NowState, string _Message)
		{
			this._NowProgress = _NowProgress;
			this._AllProgress = _AllProgress;
			this._NowState = _NowState;
			this._Message = _Message;
		}
	}
}
