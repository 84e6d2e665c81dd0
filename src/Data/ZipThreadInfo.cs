/*
 * Tracks one compression thread's progress: its thread number and Stopwatch, current and total
 * progress, the directory and file being worked on, the patch state and a message. Thread number
 * and Stopwatch are fixed at construction. Either UpdateInfo overload replaces the remaining six
 * values together; the second one copies them from another record.
 */
using System.Diagnostics;

namespace DoPatch.Data
{
    /// <summary>
    /// 壓縮時，執行緒的資訊。
    /// </summary>
    public class ZipThreadInfo
    {
        private int _ThreadNum;
        public int ThreadNum { get { return _ThreadNum; } }

        private Stopwatch _Watch;
        public Stopwatch Watch { get { return _Watch; } }

        /// <summary>
        /// NowProgress is counted against AllProgress. New child records built by the manager start
        /// at 0 of 100.
        /// </summary>
        private int _NowProgress;
        public int NowProgress { get { return _NowProgress; } }

        private int _AllProgress;
        public int AllProgress { get { return _AllProgress; } }

        private string _DirName;
        public string DirName { get { return _DirName; } }

        private string _FileName;
        public string FileName { get { return _FileName; } }

        private MainForm.PatchState _NowState;
        public MainForm.PatchState NowState { get { return _NowState; } }

        private string _Message;
        public string Message { get { return _Message; } }

        /// <summary>
        /// 執行緒的詳細訊息。
        /// </summary>
        /// <param name="_ThreadNum">執行緒編號。</param>
        /// <param name="_Watch">計時器</param>
        /// <param name="_NowProgress">目前的進度。</param>
        /// <param name="_AllProgress">需完成的總進度。</param>
        /// <param name="_DirName">目前正在執行的目錄。</param>
        /// <param name="_FileName">目前正在執行的檔名。</param>
        /// <param name="_NowState">目前正在執行的程序。</param>
        /// <param name="_Message">訊息欄位裡的內容。</param>
        public ZipThreadInfo(int _ThreadNum, Stopwatch _Watch, int _NowProgress, int _AllProgress, string _DirName, string _FileName, MainForm.PatchState _NowState, string _Message)
        {
            this._ThreadNum = _ThreadNum;
            this._Watch = _Watch;
            this._NowProgress = _NowProgress;
            this._AllProgress = _AllProgress;
            this._DirName = _DirName;
            this._FileName = _FileName;
            this._NowState = _NowState;
            this._Message = _Message;
        }

        /// <summary>
        /// 更新資訊。
        /// </summary>
        /// <param name="_NowProgress">目前的進度。</param>
        /// <param name="_AllProgress">需完成的總進度。</param>
        /// <param name="_DirName">目前正在操作的目錄。</param>
        /// <param name="_FileName">目前的檔名。</param>
        /// <param name="_NowState">目前的程序。</param>
        /// <param name="_Message">訊息欄位裡的內容。</param>
        public void UpdateInfo(int _NowProgress, int _AllProgress, string _DirName, string _FileName, MainForm.PatchState _NowState, string _Message)
        {
            // Every call overwrites all six values. A caller that changes only the progress must
            // pass the current directory, file, state and message back in, and nothing here keeps
            // the progress within the total.
            this._NowProgress = _NowProgress;
            this._AllProgress = _AllProgress;
            this._DirName = _DirName;
            this._FileName = _FileName;
            this._NowState = _NowState;
            this._Message = _Message;
        }

        /// <summary>
        /// 更新資訊。
        /// </summary>
        /// <param name="info">要更新的ThreadInfo。</param>
        public void UpdateInfo(ZipThreadInfo info)
        {
            // Reads the other record's private fields directly, which C# allows within the same
            // class, and leaves this record's thread number and Stopwatch untouched. For example,
            // copying from a record numbered 3 into slot 0 keeps slot 0 numbered 0 and on its own
            // timer.
            UpdateInfo(info._NowProgress, info._AllProgress, info._DirName, info._FileName, info._NowState, info._Message);
        }
    }
}
