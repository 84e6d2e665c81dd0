/*
 * Tracks progress while CRC text output is built: a Stopwatch, current and total progress counts,
 * the current state and a message. The constructor sets all five. UpdateInfo replaces every value
 * except the Stopwatch, so the same timer object is kept for the whole run.
 */
using System.Diagnostics;

namespace DoPatch.Data
{
    /// <summary>
    /// 建立CRCTxt時的資訊。
    /// </summary>
    public class CreateCRCTxtInfo
    {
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

        public CreateCRCTxtInfo(Stopwatch _Watch, int _NowProgress, int _AllProgress, MainForm.PatchState _NowState, string _Message)
        {
            this._Watch = _Watch;
            this._NowProgress = _NowProgress;
            this._AllProgress = _AllProgress;
            this._NowState = _NowState;
            this._Message = _Message;
        }

        /// <summary>
        /// Progress, total, state and message are replaced together on each call. Nothing here
        /// checks that the progress stays within the total.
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
