/*
 * Tracks one download thread's state: its thread number and Stopwatch, the current and total size,
 * the directory, file name and CRC of the file in progress, the download type, the patch state and
 * a message. Thread number and Stopwatch are fixed at construction; both UpdateInfo overloads
 * replace the other eight values.
 */
using System.Diagnostics;
using DoPatch.MainProgram;

namespace DoPatch.Data
{
	public class DownloadThreadInfo
	{
		private int _ThreadNum;
		public int ThreadNum { get { return _ThreadNum; } }

		private Stopwatch _Watch;
		public Stopwatch Watch { get { return _Watch; } }

		private long _NowSize;
		public long NowSize { get { return _NowSize; } }

		private long _FileSize;
		public long FileSize { get { return _FileSize; } }

		private string _DirName;
		public string DirName { get { return _DirName; } }

		private string _FileName;
		public string FileName { get { return _FileName; } }

		private uint _CRC;
		public uint CRC { get { return _CRC; } }

		private DownloadType _NowDownloadType;
		public DownloadType NowDownloadType { get { return _NowDownloadType; } }

		private MainForm.PatchState _NowState;
		public MainForm.PatchState NowState { get { return _NowState; } }

		private string _Message;
		public string Message { get { return _Message; } }

		/// <summary>
		/// 各Thread的資訊。
		/// </summary>
		public DownloadThreadInfo(int _ThreadNum, DownloadType _NowDownloadType, Stopwatch _Watch, long _NowSize, long _FileSize, string _DirName, string _FileName, uint _CRC, MainForm.PatchState _NowState, string _Message)
		{
			this._ThreadNum = _ThreadNum;
			this._NowDownloadType = _NowDownloadType;
			this._Watch = _Watch;
			this._NowSize = _NowSize;
			this._FileSize = _FileSize;
			this._DirName = _DirName;
			this._FileName = _FileName;
			this._CRC = _CRC;
			this._NowState = _NowState;
			this._Message = _Message;
		}

		/// <summary>
		/// 更新指定的資訊內容。
		/// </summary>
		/// <param name="_NowDownloadType">目前正在下載的檔案類型</param>
		public void UpdateInfo(DownloadType _NowDownloadType, long _NowSize, long _FileSize, string _DirName, string _FileName, uint _CRC, MainForm.PatchState _NowState, string _Message)
		{
			// All eight values are overwritten on every call, so a partial update means passing
			// the current values back in.
			this._NowDownloadType = _NowDownloadType;
			this._NowSize = _NowSize;
			this._FileSize = _FileSize;
			this._DirName = _DirName;
			this._FileName = _FileName;
			this._CRC = _CRC;
			this._NowState = _NowState;
			this._Message = _Message;
		}

		/// <summary>
		/// Copies another record's eight changeable values into this one but keeps this record's
		/// own thread number and Stopwatch. For example, applying a snapshot taken from thread 5 to
		/// child slot 2 leaves that slot numbered 2 and on its original timer.
		/// </summary>
		public void UpdateInfo(DownloadThreadInfo info)
		{
			UpdateInfo(info.NowDownloadType, info.NowSize, info.FileSize, info.DirName, info.FileName, info.CRC, info.NowState, info.Message);
		}
	}
}
