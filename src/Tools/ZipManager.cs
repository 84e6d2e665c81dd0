/*
 * Runs zip extraction on background threads while a WinForms timer reports progress and decides
 * the outcome. ZipManager is a lazily created singleton. ManagerExtractStart opens each archive to
 * size the job, checks free disk space, hands the archive list to ThreadNum worker threads and
 * starts the timer. Each worker extracts its archives one at a time through its own Zipper, whose
 * events update per-thread info and the shared counter nowProgress. Once every worker has ended or
 * the form cancels, the timer tick stops itself and fires evt_Error or evt_Done with the caller's
 * callback. Cancel, hooked to MainForm.evt_Cancel, stops everything and waits for the threads.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Text;
using System.Windows.Forms;
using System.IO;
using Ionic.Zip;
using DoPatch.Data;

namespace DoPatch.Tools
{
    public class ZipManager
    {
        static ZipManager _Instance;
        public static ZipManager Instance
        {
            get
            {
                // The outer check skips the lock once the instance exists; the second check inside
                // the lock keeps two threads that both saw null from each creating one.
                if (_Instance == null) //不設定實體
                {
                    //lock確認ClassX Instance為null後才new
                    lock (Program.locker)
                    {
                        //重新確認為null後才new
                        if (_Instance == null)
                        {
                            _Instance = new ZipManager();
                        }
                    }
                }
                return _Instance;
            }
        }

        /// <summary>
        /// The caller assigns these. evt_Done and evt_Error receive the manager's progress info
        /// plus the callback given to ManagerExtractStart, so the handler decides when to run it.
        /// </summary>
        public Action<object> evt_Update;
        public Action<object, Action<string>, string> evt_Error;
        public Action<object, Action> evt_Done;
        public Action evt_Cancel;

        /// <summary>
        /// With one worker every archive lands in list 0; a larger value would deal archives
        /// round-robin, e.g. with 2 workers archives a, b, c go to lists 0, 1, 0.
        /// </summary>
        public const int ThreadNum = 1;

        /// <summary>
        /// Cancel cancels cts_Form. Workers check both sources before each archive, and the timer
        /// tick checks cts_Form to end early and cts to pick the error outcome. Both are replaced
        /// at the start of every run.
        /// </summary>
        CancellationTokenSource cts;
        CancellationTokenSource cts_Form;

        /// <summary>
        /// Written by the worker threads and read by the timer tick on the UI thread.
        /// </summary>
        volatile int totalProgress;
        volatile int nowProgress;
        ZipManagerInfo managerUpdateInfo;

        /// <summary>
        /// Set by a worker when an archive fails; extraction of the remaining archives goes on, and
        /// the flag only adds a message before evt_Done.
        /// </summary>
        volatile bool hasError;

        /// <summary>
        /// Indexed by thread number; a Zipper is created the first time its slot is used and reused
        /// by later runs.
        /// </summary>
        Thread[] childThreads = new Thread[ThreadNum];
        Zipper[] zippers = new Zipper[ThreadNum];

        Stopwatch sw_manager = new Stopwatch();

        /// <summary>
        /// A Forms timer raises Tick on the UI thread, so progress reporting and the final
        /// callbacks run there, not on the workers.
        /// </summary>
        System.Windows.Forms.Timer UITimer = new System.Windows.Forms.Timer();
        EventHandler UpdateHandler;

        Action DoneCallback;
        Action<string> ErrorCallback;

        ZipManager()
        {
            ZipThreadInfo threadInfo = new ZipThreadInfo(0, MainForm.sw_Form, 0, 100, string.Empty, string.Empty, MainForm.PatchState.None, string.Empty);
            managerUpdateInfo = new ZipManagerInfo(threadInfo, ThreadNum);

            // The singleton is built once, so Cancel is subscribed to the form's cancel event only
            // once.
            MainForm.evt_Cancel += Cancel;
        }

        //開始解壓
        public void ManagerExtractStart(object obj, Action doneCallback, Action<string> errorCallback)
        {
            // A run resets the stopwatch, callbacks, counters and flag and creates fresh token
            // sources, so a cancellation from an earlier run does not stop this one.
            sw_manager.Reset();
            sw_manager.Start();

            DoneCallback = doneCallback;
            ErrorCallback = errorCallback;

            totalProgress = 0;
            nowProgress = 0;
            hasError = false;

            cts = new CancellationTokenSource();
            cts_Form = new CancellationTokenSource();

            // parameter is null when obj is not a ZipManagerParameter, and the foreach over
            // parameter.Datas then throws before any thread starts.
            ZipManagerParameter parameter = obj as ZipManagerParameter;

            //分配子執行緒工作至子線程執行清單
            List<CRCData>[] ThreadListArr = new List<CRCData>[ThreadNum];

            int threadSwitch = 0;
            FileSizeData zipFileSize = new FileSizeData();

            for (int i = 0; i < ThreadListArr.Length; i++)
            {
                ThreadListArr[i] = new List<CRCData>();
            }

            foreach (var data in parameter.Datas)
            {
                // The archive joins a worker list before it is opened, so one that cannot be read
                // here is still attempted later; it just does not count toward totalProgress or
                // the size check.
                ThreadListArr[threadSwitch].Add(data);
                threadSwitch = (threadSwitch + 1) % ThreadNum;

                string path = PathTool.PathCombine(data.DIR, data.FILE);
                try
                {
                    // Opened here only to count entries and sizes; e.g. archives of 10 and 4
                    // entries give totalProgress 11 + 5 = 16.
                    ZipFile curZip = ZipFile.Read(path);
                    // totalProgress counts entries plus one per archive, because nowProgress goes
                    // up once per extracted entry, plus once more per finished archive.
                    totalProgress += curZip.Count + 1;

                    foreach (var curEntry in curZip)
                    {
                        // The size check uses the sum of every entry's uncompressed size, not the
                        // archive file sizes.
                        zipFileSize.Add(curEntry.UncompressedSize);
                    }
                    // Closed before the workers open the same file to extract it.
                    curZip.Dispose();
                }
                catch (Exception excp)
                {
                    PatchDebug.LogError(string.Format("Zip檔{0}讀取失敗:{1}", path, excp.Message));
                }

            }

            try
            {
                //解壓縮前先檢查剩餘空間
                if (!DriverHelper.SpaceEnough(zipFileSize.realByte))
                {
                    PatchDebug.LogWarning("磁碟剩餘空間不足，停止解壓縮流程");
                    string message = "偵測到磁碟空間不足，至少需要" + zipFileSize.General + "的空間，請先清理出足夠的磁碟空間再進行重試";
                    evt_Error(managerUpdateInfo, ErrorCallback, message);
                    return;
                }
            }
            catch (Exception excp)
            {
                PatchDebug.LogWarning("取得磁碟剩餘空間失敗:" + excp.Message);
                UserInfo.MessageOK("偵測磁碟剩餘空間失敗，本次解壓至少需要" + zipFileSize.General + "的空間，請先確認磁碟剩餘空間充足再進行解壓"
                    , "警告", MessageBoxIcon.Exclamation, null, true);
            }

            managerUpdateInfo.MainInfo.UpdateInfo(nowProgress, totalProgress, string.Empty, string.Empty, MainForm.PatchState.ZipExtracting, "初始化解壓進度");

            //依清單開啟子執行緒
            for (int i = 0; i < ThreadNum; i++)
            {
                ZipExtractParameter param = new ZipExtractParameter(i, ThreadListArr[i]);

                childThreads[i] = new Thread(ThreadExtractStart);
                // Background threads do not keep the process alive if the application exits during
                // extraction.
                childThreads[i].IsBackground = true;
                childThreads[i].Start(param);
            }

            UITimer.Interval = 5;
            // The handler is kept in a field so the same delegate can be removed by the tick or by
            // Cancel; a later run then adds a fresh one instead of stacking two.
            UpdateHandler = new EventHandler(ManagerExtractUpdate);
            UITimer.Tick += UpdateHandler;
            UITimer.Start();
        }

        //Manager的Invoke
        void ManagerExtractUpdate(object obj, EventArgs myEventArgs)
        {
            //檢查是否所有的子執行緒都結束 以結束Invoke
            if (!allIdle && !cts_Form.Token.IsCancellationRequested)
            {
                managerUpdateInfo.MainInfo.UpdateInfo(nowProgress, totalProgress, string.Empty, string.Empty, MainForm.PatchState.ZipExtracting, "解壓中");

                if (evt_Update != null)
                    evt_Update(managerUpdateInfo);
            }
            else
            {
                // Cancel may have stopped the timer already, in which case Enabled is false and
                // the handler is not removed twice.
                if (UITimer.Enabled)
                {
                    UITimer.Tick -= UpdateHandler;
                    UITimer.Stop();
                }

                managerUpdateInfo.MainInfo.UpdateInfo(nowProgress, totalProgress, string.Empty, string.Empty, MainForm.PatchState.ZipExtractOver, "解壓完成");

                // The outcome is chosen in a fixed order: a user cancel only logs, a cancelled cts
                // raises evt_Error, and otherwise evt_Done runs, preceded by a notice when any
                // archive failed.
                sw_manager.Stop();
                //要求停止的話記錄解壓縮被使用者中斷
                if (cts_Form.Token.IsCancellationRequested)
                {
                    PatchDebug.LogWarning("ManagerExtractUpdate方法被要求中止，停止所有子線程");
                }
                else if (cts.Token.IsCancellationRequested)//解壓縮出現其他問題
                {
                    PatchDebug.LogWarning("ManagerCheckStart方法被中止，停止所有子線程");
                    managerUpdateInfo.MainInfo.UpdateInfo(nowProgress, totalProgress, string.Empty, string.Empty, MainForm.PatchState.ZipExtractOver, "解壓出現錯誤");
                    //出現其他問題則詢問
                    if (evt_Error != null)
                    {
                        string message = "解壓檔案時出現錯誤，更新失敗，是否重試?";
                        evt_Error(managerUpdateInfo, ErrorCallback, message);
                    }
                }
                else
                {
                    if (hasError)
                    {
                        UserInfo.MessageOK("部分資源包解壓出現問題，檢查檔案完整性後將自動繼續下載", "確認", MessageBoxIcon.Asterisk, null, false);
                    }

                    if (evt_Done != null)
                    {
                        evt_Done(managerUpdateInfo, DoneCallback);
                    }
                }
            }
        }

        #region ChildThread

        //子線程Thread開始
        void ThreadExtractStart(object obj)
        {
            ZipExtractParameter parameter = obj as ZipExtractParameter;

            // Each worker uses the Zipper in its own slot, so its progress events carry that
            // slot's number back to ChildInfoes.
            if (zippers[parameter.ThreadNum] == null)
            {
                zippers[parameter.ThreadNum] = new Zipper(parameter.ThreadNum);
            }

            // Handlers are added here and removed in the finally block, so the reused Zipper holds
            // each handler once per run; they run on this worker thread.
            zippers[parameter.ThreadNum].evt_Update += ThreadExtractUpdate;
            zippers[parameter.ThreadNum].evt_Done += ThreadExtractDone;
            zippers[parameter.ThreadNum].evt_Error += ThreadExtractError;

            try
            {
                //進行開啟一個zip檔ZipFile並抽取全部ZipFile.ExtractAll(path)
                for (int i = 0; i < parameter.Datas.Count; i += 1)
                {
                    // Cancellation is checked only between archives; an archive already extracting
                    // is stopped through Zipper.Cancel.
                    if (cts.Token.IsCancellationRequested || cts_Form.Token.IsCancellationRequested)
                    {
                        PatchDebug.Log("ThreadExtractStart的線程被終止");
                        return;
                    }

                    CRCData curData = parameter.Datas[i];
                    string dir = curData.DIR;
                    string fileName = curData.FILE;

                    try
                    {
                        zippers[parameter.ThreadNum].ExtractToDirectory(dir, fileName);
                    }
                    catch (System.IO.IOException ex)
                    {
                        PatchDebug.LogWarning("ThreadExtractStart方法出現IO錯誤:" + ex.Message);
                        // A failed archive is logged and flagged, and the loop moves on to the
                        // next one.
                        hasError = true;
                    }
                    catch (Exception ex)
                    {
                        PatchDebug.LogWarning("ThreadDownloadStart方法出現其他錯誤:" + ex.ToString());
                        hasError = true;
                    }
                }
            }
            catch (Exception ex)
            {
                PatchDebug.LogWarning("ThreadDownloadStart方法出現其他錯誤:" + ex.ToString());
                hasError = true;
            }
            finally
            {
                zippers[parameter.ThreadNum].evt_Update -= ThreadExtractUpdate;
                zippers[parameter.ThreadNum].evt_Done -= ThreadExtractDone;
                zippers[parameter.ThreadNum].evt_Error -= ThreadExtractError;
            }
        }

        //子執行緒解壓縮更新資訊
        void ThreadExtractUpdate(object obj)
        {
            var info = (ZipThreadInfo)obj;
            // Each worker writes only its own ChildInfoes slot.
            managerUpdateInfo.ChildInfoes[info.ThreadNum].UpdateInfo(info);
        }

        //子執行緒解壓縮完成後將狀態改為完成
        void ThreadExtractDone(object obj)
        {
            var info = (ZipThreadInfo)obj;
            managerUpdateInfo.ChildInfoes[info.ThreadNum].UpdateInfo(info);

            //全部執行緒共用進度
            nowProgress++;
        }
        //子執行緒解壓縮錯誤
        void ThreadExtractError(object obj)
        {
            var info = (ZipThreadInfo)obj;
            managerUpdateInfo.ChildInfoes[info.ThreadNum].UpdateInfo(info);
        }

        #endregion

        /// <summary>
        /// True when no started worker thread is still alive; empty slots count as idle, so before
        /// the first run it is true.
        /// </summary>
        bool allIdle
        {
            get
            {
                if (childThreads != null)
                {
                    foreach (var item in childThreads)
                    {
                        if (item != null)
                        {
                            if (item.IsAlive)
                            {
                                return false;
                            }
                        }
                    }
                    return true;
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Cancels the form token first so workers and the tick see it, stops the timer, asks each
        /// Zipper to stop its current archive and raises evt_Cancel. It then pumps window messages
        /// until every worker thread has ended, so it returns only after extraction has stopped.
        /// </summary>
        void Cancel()
        {
            if (cts_Form != null)
            {
                cts_Form.Cancel();
            }

            if (UITimer.Enabled)
            {
                UITimer.Tick -= UpdateHandler;
                UITimer.Stop();
            }

            for (int i = 0; i < zippers.Length; i++)
            {
                if (zippers[i] != null)
                {
                    zippers[i].Cancel();
                }
            }

            if (evt_Cancel != null)
            {
                evt_Cancel();
            }

            while (!allIdle)
            {
                Application.DoEvents();
            }
        }
    }

    /// <summary>
    /// Extracts one archive at a time into the working directory and reports progress through three
    /// events raised on the calling thread.
    /// </summary>
    public class Zipper
    {

        public Action<object> evt_Update;
        public Action<object> evt_Done;
        public Action<object> evt_Error;

        int _threadNum;
        public int threadNum
        {
            get { return _threadNum; }
        }

        Stopwatch watch = new Stopwatch();

        /// <summary>
        /// Replaced at the start of every ExtractToDirectory, so Cancel affects only the archive
        /// being extracted at that moment.
        /// </summary>
        CancellationTokenSource cts = new CancellationTokenSource();

        ZipThreadInfo Info;

        public Zipper(int threadNum)
        {
            _threadNum = threadNum;
        }

        public void ExtractToDirectory(string fileDir, string fileName)
        {
            cts = new CancellationTokenSource();
            watch = new Stopwatch();
            watch.Start();

            string sourcePath = PathTool.PathCombine(fileDir, fileName);

            try
            {
                // Entry names are decoded as big5, and the using block disposes the archive on
                // success and on failure.
                using (Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile(sourcePath, Encoding.GetEncoding("big5")))
                {
                    zip.ExtractProgress +=
                        (sender, e) =>
                        {
                            // The token is copied into e.Cancel on every progress event, so a
                            // Cancel takes effect at the next event.
                            e.Cancel = cts.IsCancellationRequested;

                            // Info is created at the start of the archive and updated afterwards;
                            // evt_Done fires after each entry and once more after the whole
                            // archive.
                            if (e.EventType == Ionic.Zip.ZipProgressEventType.Extracting_BeforeExtractAll)
                            {
                                Info = new ZipThreadInfo(threadNum, watch, e.EntriesExtracted, e.EntriesTotal, fileDir, fileName
                                    , MainForm.PatchState.ZipExtracting, "開始解壓" + sourcePath);

                                if (evt_Update != null)
                                {
                                    evt_Update(Info);
                                }
                            }
                            else if (e.EventType == Ionic.Zip.ZipProgressEventType.Extracting_AfterExtractEntry)
                            {
                                Info.UpdateInfo(e.EntriesExtracted, e.EntriesTotal, fileDir, fileName
                                    , MainForm.PatchState.ZipExtracting, "解壓" + sourcePath + "中");

                                if (evt_Done != null)
                                {
                                    evt_Done(Info);
                                }
                            }
                            else if (e.EventType == Ionic.Zip.ZipProgressEventType.Extracting_AfterExtractAll)
                            {
                                Info.UpdateInfo(e.EntriesExtracted, e.EntriesTotal, fileDir, fileName
                                    , MainForm.PatchState.ZipExtracting, "解壓" + sourcePath + "完成");

                                if (evt_Done != null)
                                {
                                    evt_Done(Info);
                                }
                            }
                        };

                    string extractPath = ".\\";
                    // Every entry path is checked before ExtractAll, so an archive with one entry
                    // outside the target aborts before any file is written; existing files are
                    // overwritten silently.
                    CheckEntryPaths(zip, extractPath);
                    zip.ExtractAll(extractPath, ExtractExistingFileAction.OverwriteSilently);
                }
            }
            catch (Exception excp)
            {
                PatchDebug.LogWarning(sourcePath + "Zip解壓失敗:" + excp.Message);

                // On failure the slot reports an error state with 0 of 100, raises evt_Error and
                // rethrows, so the worker loop sets hasError.
                Info = new ZipThreadInfo(threadNum, watch, 0, 100, fileDir, fileName
                    , MainForm.PatchState.ZipExtractError, sourcePath + "解壓失敗");

                if (evt_Error != null)
                {
                    evt_Error(Info);
                }

                throw excp;
            }

            watch.Stop();
        }

        //確認所有項目都解壓於目標目錄之內
        private static void CheckEntryPaths(Ionic.Zip.ZipFile zip, string extractPath)
        {
            // The base is made absolute and given a trailing separator, so a sibling such as base2
            // does not pass StartsWith against base. Each entry name has its slashes converted and
            // is resolved with GetFullPath, which folds .. segments: ../x.txt resolves above the
            // base and throws IOException. The comparison ignores case.
            string baseFull = Path.GetFullPath(extractPath);
            if (!baseFull.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                baseFull += Path.DirectorySeparatorChar;
            }

            foreach (ZipEntry entry in zip)
            {
                string entryName = entry.FileName.Replace('/', Path.DirectorySeparatorChar);
                string target = Path.GetFullPath(Path.Combine(baseFull, entryName));
                if (!target.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase))
                {
                    throw new IOException("Zip項目路徑超出解壓目錄:" + entry.FileName);
                }
            }
        }

        public void Cancel()
        {
            cts.Cancel();
        }

        public enum ZipType : int
        {
            None = 0,
            Extract = 1,
            Save = 2,
        }
    }
}
