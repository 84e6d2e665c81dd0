/*
 * Runs CRC-table generation on a background thread and reports its progress to the UI through a
 * Windows Forms timer. ManagerCreateStart resets the stopwatch and counters, starts
 * ThreadCreateStart with the parameter object, and hooks ManagerCreateUpdate to a 5 ms tick. The
 * worker subscribes to CRCTxtTool's static events, and their handlers replace managerUpdateInfo
 * under Program.locker. While the thread lives and nothing is cancelled, each tick forwards that
 * object to evt_Update. When the thread ends, the tick unhooks the timer and raises evt_Error if
 * the worker cancelled cts, or evt_Done otherwise; a cancel from the form goes through Cancel
 * instead.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace DoPatch.Tools
{
    /// <summary>
    /// 產生CRC檔案管理類
    /// </summary>
    public class CreateCRCManager 
    {
        #region 事件宣告

        /// <summary>
        /// 更新介面事件
        /// </summary>
        public Action<Object> evt_Update;
        /// <summary>
        /// 產生CRC檔案錯誤事件
        /// </summary>
        public Action<Object, Action<string>, string> evt_Error;
        /// <summary>
        /// 全部產生CRC檔案完成事件
        /// </summary>
        public Action<Object, Action> evt_Done;
        /// <summary>
        /// 取消事件
        /// </summary>
        public Action evt_Cancel;

        #endregion

        #region 單件變數宣告
        /// <summary>
        /// 單件變數
        /// </summary>
        protected static CreateCRCManager _Instance;
        /// <summary>
        /// 多執行緒鎖定物件
        /// </summary>
        protected static object locker = new object();
        #endregion

        #region 變數宣告
        /// <summary>
        /// 產生CRC取消控制器
        /// </summary>
        private CancellationTokenSource cts;
        /// <summary>
        /// 產生CRC表格取消控制器
        /// </summary>
        private CancellationTokenSource cts_Form;
        /// <summary>
        /// 產生CRC執行緒
        /// </summary>
        protected System.Threading.Thread childThread;
        /// <summary>
        /// 畫面更新定時器
        /// </summary>
        System.Windows.Forms.Timer UITimer = new System.Windows.Forms.Timer();
        /// <summary>
        /// 管理類總進度
        /// </summary>
        private volatile int totalProgress;
        /// <summary>
        /// 管理類目前進度
        /// </summary>
        private volatile int nowProgress;
        /// <summary>
        /// 產生CRC之更新資訊
        /// </summary>
        private Data.CreateCRCTxtInfo managerUpdateInfo;

        private System.Diagnostics.Stopwatch sw_manager = new System.Diagnostics.Stopwatch();

        EventHandler UpdateHandler;

        Action DoneCallback;
        Action<string> ErrorCallback;
        #endregion

        #region 實作

        /// <summary>
        /// Lazily creates the single manager. The second null check inside the lock stops two
        /// threads that both saw null from building two instances, and so from hooking Cancel to
        /// MainForm.evt_Cancel twice.
        /// </summary>
        public static CreateCRCManager Instance
        {
            get
            {
                if (_Instance == null)
                {
                    lock (locker)
                    {
                        if (_Instance == null)
                        {
                            _Instance = new CreateCRCManager();
                        }
                    }
                }
                return _Instance;
            }
        }


        /// <summary>
        /// 建構函式
        /// </summary>
        private CreateCRCManager()
        {
            // Runs once per instance through Instance, so Cancel is added to the form's cancel
            // event once.
            MainForm.evt_Cancel += this.Cancel;
        }

        /// <summary>
        /// 開始管理類方法
        /// </summary>
        /// <param name="obj">產生CRC之參數</param>
        /// <param name="doneCallback">完成回呼</param>
        /// <param name="errorCallback">錯誤回呼</param>
        public void ManagerCreateStart(object obj, Action doneCallback, Action<string> errorCallback)
        {
            // The stopwatch is shared with managerUpdateInfo, so its elapsed time is the one
            // reported to the UI. Resetting before starting makes each run count from zero.
            sw_manager.Reset();
            sw_manager.Start();

            this.DoneCallback = doneCallback;
            this.ErrorCallback = errorCallback;

            // Counters restart at zero on each run. nowProgress grows by one per ThreadCreateDone
            // call, and totalProgress is not assigned anywhere else in this class.
            nowProgress = 0;
            totalProgress = 0;
            // The timer reports through this object even when no update event has come yet.
            managerUpdateInfo = new Data.CreateCRCTxtInfo(sw_manager, nowProgress, totalProgress, MainForm.PatchState.None, string.Empty);

            // Each run gets fresh token sources. The worker cancels cts when it fails and Cancel
            // cancels cts_Form, and the tick tells the two outcomes apart by which one is set.
            cts = new CancellationTokenSource();
            cts_Form = new CancellationTokenSource();
            // A parameter of another type becomes null here. The worker then throws on its first
            // property access, lands in its general catch and takes the error path.
            Data.CreateManagerParameter parameter = obj as Data.CreateManagerParameter;

            childThread = new Thread(ThreadCreateStart);
            // As a background thread, it does not keep the process alive if the application exits
            // while generation is running.
            childThread.IsBackground = true;
            childThread.Start(parameter);

            // The interval is in milliseconds. Windows Forms timers tick on the UI thread, so
            // every event raised from the tick handler runs on that thread.
            UITimer.Interval = 5;
            // The handler is stored in a field so that both the tick and Cancel can remove exactly
            // the delegate that was added.
            UpdateHandler = this.ManagerCreateUpdate;
            UITimer.Tick += UpdateHandler;
            UITimer.Start();
        }

        /// <summary>
        /// 管理類檢查更新方法
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="myEventArgs"></param>
        private void ManagerCreateUpdate(object obj, EventArgs myEventArgs)
        {
            // Guards against a tick that arrives before any worker thread exists.
            if (childThread == null) return;
            
            // Progress is forwarded only while the worker runs and neither token is set. Any other
            // state falls into the finishing branch below on this same tick.
            if (childThread.IsAlive && !cts.Token.IsCancellationRequested && !cts_Form.Token.IsCancellationRequested)
            {
                if (evt_Update != null)
                {
                    evt_Update(managerUpdateInfo);
                }
            }
            else
            {
                // Unhooking first makes this finishing branch run at most once per run, because a
                // stopped timer raises no more ticks.
                if (UITimer.Enabled)
                {
                    UITimer.Tick -= UpdateHandler;
                    UITimer.Stop();
                }

                // Form cancellation is checked before worker failure. This branch raises no event,
                // because Cancel raises evt_Cancel itself.
                if (cts_Form.Token.IsCancellationRequested)
                {
                    if (childThread != null)
                    {
                        childThread.Abort();
                    }

                    PatchDebug.LogWarning("ManagerCheckStart方法被要求中止，停止所有子線程");
                }
                else if (cts.Token.IsCancellationRequested)
                {
                    // This branch is reached when the worker's general catch cancelled cts. The
                    // state becomes CreateError, and evt_Error receives the error callback
                    // together with a message offering to generate the file again.
                    if (childThread != null)
                    {
                        childThread.Abort();
                    }

                    PatchDebug.LogWarning("ManagerCheckStart方法被中止，停止所有子線程");
                    managerUpdateInfo.UpdateInfo(
                        nowProgress,
                        totalProgress,
                        MainForm.PatchState.CreateError,
                        "產生CRC文本出現錯誤");

                    if (evt_Error != null)
                    {
                        string message = "產生本地檢查檔案失敗，是否再次產生檔案?";
                        evt_Error(managerUpdateInfo, this.ErrorCallback , message);
                    } 
                }
                else
                {
                    // Normal completion: the thread ended with neither token set, so the elapsed
                    // time is frozen before the final CreateOver report.
                    sw_manager.Stop();

                    managerUpdateInfo.UpdateInfo(
                        nowProgress,
                        totalProgress,
                        MainForm.PatchState.CreateOver,
                        "產生CRC文本完成");

                    if (evt_Done != null)
                    {
                        // The done callback given to ManagerCreateStart is not called here; it is
                        // handed on through evt_Done.
                        evt_Done(managerUpdateInfo, this.DoneCallback);
                    }
                }
            }            
        }

        /// <summary>
        /// 線程開始產生CRC方法
        /// </summary>
        /// <param name="obj"></param>
        private void ThreadCreateStart(object obj)
        {
            Data.CreateManagerParameter parameter = obj as Data.CreateManagerParameter;

            // CRCTxtTool's events are static, so the handlers are added on each run and removed in
            // finally. Without that removal, a second run would deliver each event to this manager
            // twice.
            CRCTxtTool.evt_CreateUpdate += this.ThreadCreateUpdate;
            CRCTxtTool.evt_CreateDone += this.ThreadCreateDone;
            CRCTxtTool.evt_CreateError += this.ThreadCreateError;

            try
            {
                CRCTxtTool.CreateCRCFile(
                    parameter.ServerCRCPath,
                    parameter.CRCTableType,
                    parameter.ClientRootDir
                );
            }
            catch (ThreadAbortException )
            {
                // An abort from the tick or from Cancel ends the worker without reporting an
                // error, and finally still unhooks the events.
                return;
            }
            catch (Exception ex)
            {
                PatchDebug.Log("ThreadDownloadStart方法出現錯誤" + ex.Message);
                // Cancelling cts is the only failure signal the UI side receives; the next tick
                // turns it into the error report.
                cts.Cancel();
            }
            finally
            {
                CRCTxtTool.evt_CreateUpdate -= this.ThreadCreateUpdate;
                CRCTxtTool.evt_CreateDone -= this.ThreadCreateDone;
                CRCTxtTool.evt_CreateError -= this.ThreadCreateError;
            }

        }

        /// <summary>
        /// 線程更新方法
        /// </summary>
        /// <param name="obj"></param>
        private void ThreadCreateUpdate(object obj)
        {
            lock (Program.locker)
            {
                managerUpdateInfo = obj as Data.CreateCRCTxtInfo;
            }
        }

        /// <summary>
        /// 線程完成方法
        /// </summary>
        /// <param name="obj"></param>
        private void ThreadCreateDone(object obj)
        {
            lock (Program.locker)
            {
                managerUpdateInfo = obj as Data.CreateCRCTxtInfo;
                // Each completion event adds one to nowProgress, which is the count later passed
                // into the CreateOver or CreateError report.
                nowProgress++;
            }
        }

        /// <summary>
        /// 線程錯誤方法
        /// </summary>
        /// <param name="obj"></param>
        private void ThreadCreateError(object obj)
        {
            lock (Program.locker)
            {
                managerUpdateInfo = obj as Data.CreateCRCTxtInfo;
            }
        }

        /// <summary>
        /// 取消產生
        /// </summary>
        private void Cancel()
        {
            // Cancel can be raised by the form before any run has started, so the token source,
            // timer and thread are each checked before use.
            if (cts_Form != null)
            {
                cts_Form.Cancel();
            }

            if (UITimer.Enabled)
            {
                UITimer.Tick -= UpdateHandler;
                UITimer.Stop();
            }

            // The timer was stopped above, so its abort branch does not run: the worker is stopped
            // here.
            if (childThread != null)
            {
                childThread.Abort();
            }

            if (evt_Cancel != null)
            {
                evt_Cancel();
            }
        }
        #endregion
    }


}
