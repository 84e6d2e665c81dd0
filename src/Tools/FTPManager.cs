/*
 * Runs a multi-threaded FTP download of a list of files and reports its progress and its outcome
 * to the form. ManagerDownLoadStart splits the file list round-robin over ThreadNum worker
 * threads, each running ThreadDownloadStart through its own FTPConnector. For a first download,
 * one thread first picks a server into ipNumber. A WinForms timer polls the workers, raises
 * evt_Update, and once all workers have ended it picks evt_Done or evt_Error from the cancellation
 * tokens they set. Progress totals and the client CRC tables are written from the worker callbacks
 * under Program.locker, and per-type progress from failed runs is kept so a retry continues its
 * count.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Diagnostics;
using DoPatch.Data;
using DoPatch.PatchException;

namespace DoPatch.Tools {
    public class FTPManager {
        /// <summary>
        /// Number of attempts made for each file before the run is stopped with an error.
        /// </summary>
        public const int tryTimes = 10;

        /// <summary>
        /// Raised on every timer tick while workers run, with managerUpdateInfo as the argument.
        /// </summary>
        public Action<object> evt_Update;
        public Action<object, Action<string, bool>, string, bool> evt_Error; //DownloadManagerInfo, ErrorCallback, ErrorMessage, IsRetry
        /// <summary>
        /// Raised on success with managerUpdateInfo and the done callback given to
        /// ManagerDownLoadStart.
        /// </summary>
        public Action<object, Action> evt_Done;
        /// <summary>
        /// Raised by Cancel after the timer is stopped and every connector has been cancelled.
        /// </summary>
        public Action evt_Cancel;

        private static FTPManager _Instance;
        /// <summary>
        /// cts_break is the shared stop signal that workers poll. Each error path cancels it
        /// together with one of the category tokens (ex, sizeEx, diskEx, webEx), and the category
        /// decides which message ManagerDownLoadUpdate shows. cts_Form is cancelled only by Cancel.
        /// </summary>
        private CancellationTokenSource cts_ex;
        private CancellationTokenSource cts_sizeEx;
        private CancellationTokenSource cts_diskEx;
        private CancellationTokenSource cts_webEx;
        private CancellationTokenSource cts_break;
        private CancellationTokenSource cts_Form;
        /// <summary>
        /// One slot per worker index. Connectors are kept across runs and reused by the worker with
        /// the same index.
        /// </summary>
        private Thread[] childThreads;
        private FTPConnector[] connectors;
        private DownloadManagerInfo managerUpdateInfo;
        private EventHandler UpdateHandler;
        private Action DoneCallback;
        private Action<string, bool> ErrorCallback;

        /// <summary>
        /// Double-checked lock: the outer null test skips the lock once the instance exists. The
        /// inner test stops two threads that both passed the outer test from each building an
        /// instance.
        /// </summary>
        public static FTPManager Instance {
            get {
                if (_Instance == null) {
                    //確保多線程下的單例只被創建一次
                    lock (Program.locker) {
                        if (_Instance == null) {
                            _Instance = new FTPManager();
                        }
                    }
                }
                return _Instance;
            }
        }
        /// <summary>
        /// Bytes done and bytes in total at the last failed run, keyed by download type. The next
        /// run of the same type starts its counters from them.
        /// </summary>
        public Dictionary<DownloadType, long> lastErrorNowDownloads = new Dictionary<DownloadType, long>();
        public Dictionary<DownloadType, long> lastErrorTotalDownloads = new Dictionary<DownloadType, long>();
        /// <summary>
        /// childThreads and connectors are sized from this value once, in the constructor, while
        /// ManagerDownLoadStart reads it again on every run. It must therefore not be raised after
        /// the instance exists.
        /// </summary>
        public int ThreadNum = Program.threadNum;
        /// <summary>
        /// Index into ServerIPs and ServerPorts of the server that every worker uses. -1 means no
        /// server has been chosen. It is set only by ThreadConnectStart, so it persists into later
        /// runs of other types.
        /// </summary>
        private int ipNumber = -1;
        /// <summary>
        /// Byte counters for the current run. nowDownload grows in ThreadDownloadDone under
        /// Program.locker.
        /// </summary>
        private FileSizeData totalDownload = new FileSizeData();
        private FileSizeData nowDownload = new FileSizeData();
        private Stopwatch sw_manager = new Stopwatch();
        /// <summary>
        /// A Forms timer, so its Tick handlers run on the UI thread and can raise UI events
        /// directly.
        /// </summary>
        private System.Windows.Forms.Timer UITimer = new System.Windows.Forms.Timer();
        /// <summary>
        /// True when there is no thread array, or when every slot is empty or holds a thread that
        /// has ended. Both the timer and Cancel use it to tell that all workers are finished.
        /// </summary>
        private bool allIdle {
            get {
                if (childThreads != null) {
                    foreach (Thread childThread in childThreads) {
                        if (childThread != null && childThread.IsAlive) { return false; }
                    }
                    return true;
                } else {
                    return true;
                }
            }
        }

        private FTPManager() {
            // Allows as many concurrent connections per endpoint as there are worker threads, so
            // the workers are not queued behind each other.
            System.Net.ServicePointManager.DefaultConnectionLimit = ThreadNum;
            childThreads = new Thread[ThreadNum];
            connectors = new FTPConnector[ThreadNum];
            DownloadThreadInfo defaultThreadInfo = new DownloadThreadInfo(0, DownloadType.None, MainForm.sw_Form, 0, 100, string.Empty, string.Empty, 0, MainForm.PatchState.None, string.Empty);
            // The info object is built for ThreadNum threads. Callbacks address ChildInfoes by
            // each worker's ThreadNum.
            managerUpdateInfo = new DownloadManagerInfo(defaultThreadInfo, ThreadNum);
            // Ties the form's cancel event to Cancel once, for the lifetime of the singleton.
            MainForm.evt_Cancel += Cancel;
        }

        /// <summary>
        /// obj must be a DownloadManagerParameter. The callbacks are stored and later handed out
        /// through evt_Done or evt_Error. All tokens are recreated here, so each run starts with no
        /// stop or error flag set.
        /// </summary>
        public void ManagerDownLoadStart(object obj, Action doneCallback, Action<string, bool> errorCallback) {
            sw_manager.Reset();
            sw_manager.Start();
            this.DoneCallback = doneCallback;
            this.ErrorCallback = errorCallback;
            DownloadManagerParameter managerParameter = obj as DownloadManagerParameter;
            totalDownload = new FileSizeData();
            // Resumes the byte count from the last failed run of this type, or starts at 0 if that
            // type never failed.
            nowDownload = new FileSizeData(GetLastErrorNowDownload(managerParameter.Type));
            cts_ex = new CancellationTokenSource();
            cts_sizeEx = new CancellationTokenSource();
            cts_webEx = new CancellationTokenSource();
            cts_diskEx = new CancellationTokenSource();
            cts_Form = new CancellationTokenSource();
            cts_break = new CancellationTokenSource();
            List<CRCData>[] ThreadCRCDataList = new List<CRCData>[ThreadNum];

            int count = 0;
            for (int i = 0; i < ThreadCRCDataList.Length; i++) {
                ThreadCRCDataList[i] = new List<CRCData>();
            }

            // Round-robin split. With ThreadNum 3 and five files, count goes 0,1,2,0,1, so threads
            // 0 and 1 get two files and thread 2 gets one. The sizes are summed into the total at
            // the same time.
            foreach (CRCData crcData in managerParameter.CRCDatas) {
                ThreadCRCDataList[count].Add(crcData);
                count = ++count % ThreadNum;
                totalDownload.Add(crcData.SIZE);
            }

            long lastErrorTotalDownload = GetLastErrorTotalDownload(managerParameter.Type);
            // Example: a failed run stopped at 300 of 500 bytes, and the files left now sum to
            // 200. The total is raised to 500 while nowDownload starts at 300, so progress shows
            // 300/500 instead of 300/200.
            if (totalDownload.realByte < lastErrorTotalDownload) { totalDownload = new FileSizeData(lastErrorTotalDownload); }//更新中斷時如效DownloadManagerInfo中的totalDownload是0

            try {
                // When space is short, or the free-space query fails, the disk and stop tokens are
                // set here. Workers are still started, but each one returns at its first token
                // check, and the timer then reports the disk error.
                if (!DriverHelper.SpaceEnough(totalDownload.realByte)) { PatchDebug.LogWarning("磁碟剩餘空間不足，停止下載流程"); cts_diskEx.Cancel(); cts_break.Cancel(); }
            } catch (Exception ex) { PatchDebug.LogWarning("取得磁碟剩餘空間失敗:" + ex.Message); cts_diskEx.Cancel(); cts_break.Cancel(); }

            // Shared by both start paths. It must run only after ipNumber has been settled,
            // because workers index ServerIPs with it.
            Action startDownloadThread = () => {
                // Still -1 means no server was reached. The web error is flagged, so workers stop
                // at once and the timer shows the connection message.
                if (ipNumber == -1) {
                    PatchDebug.LogWarning("ManagerDownLoadStart方法出現連線錯誤:無法連上任何一個伺服器");
                    cts_webEx.Cancel();
                    cts_break.Cancel();
                }

                // Sets NowDownloadType on the main info. ManagerDownLoadUpdate and the error
                // bookkeeping read the type from there, not from managerParameter.
                managerUpdateInfo.MainInfo.UpdateInfo(managerParameter.Type, nowDownload.realByte, totalDownload.realByte, string.Empty, string.Empty, 0, MainForm.PatchState.Downloading, "初始化下載大小");
                for (int i = 0; i < ThreadNum; i++) {
                    DownloadParameter downloadParameter = new DownloadParameter(i, managerParameter.ServerIPs, managerParameter.ServerPorts, managerParameter.UserID, managerParameter.Password, managerParameter.Type, ThreadCRCDataList[i], managerParameter.LocalRoot);
                    childThreads[i] = new Thread(ThreadDownloadStart);
                    childThreads[i].IsBackground = true;
                    childThreads[i].Start(downloadParameter);
                }
                UITimer.Interval = 5;
                // The delegate is kept in UpdateHandler so that Cancel and ManagerDownLoadUpdate
                // can unsubscribe the same instance.
                UpdateHandler = new EventHandler(ManagerDownLoadUpdate);
                UITimer.Tick += UpdateHandler;
                UITimer.Start();
            };

            // A first download must choose a server before any file is fetched. Thread 0 runs the
            // server choice, and a temporary timer handler waits for it to end.
            if (managerParameter.Type == DownloadType.FirstDownload) {
                ConnectParameter connectParameter = new ConnectParameter(managerParameter.ServerIPs, managerParameter.ServerPorts, managerParameter.UserID, managerParameter.Password);
                childThreads[0] = new Thread(ThreadConnectStart);
                childThreads[0].IsBackground = true;
                childThreads[0].Start(connectParameter);

                UITimer.Interval = 5;
                // While the connect thread runs, it reports progress like ManagerDownLoadUpdate.
                // Once no worker is alive, it detaches itself and starts the download workers, and
                // startDownloadThread then attaches ManagerDownLoadUpdate to the same timer.
                UpdateHandler = delegate(object sender, EventArgs myEventArgs) {
                    if (allIdle == false && cts_Form.Token.IsCancellationRequested == false) {
                        managerUpdateInfo.MainInfo.UpdateInfo(managerUpdateInfo.MainInfo.NowDownloadType, nowDownload.realByte, totalDownload.realByte, string.Empty, string.Empty, 0, MainForm.PatchState.Downloading, "下載中");
                        if (evt_Update != null) { evt_Update(managerUpdateInfo); }
                    } else {
                        {
                            UITimer.Tick -= UpdateHandler;
                            UITimer.Stop();
                        }
                        startDownloadThread();
                    }
                };
                UITimer.Tick += UpdateHandler;
                UITimer.Start();
            } else {
                startDownloadThread();
            }
        }

        /// <summary>
        /// Timer handler for the download phase. While any worker is alive and the form has not
        /// cancelled, it publishes the totals. Otherwise it stops the timer, marks the main info as
        /// over, and reports one outcome.
        /// </summary>
        private void ManagerDownLoadUpdate(object obj, EventArgs myEventArgs) {
            if (allIdle == false && cts_Form.Token.IsCancellationRequested == false) {
                managerUpdateInfo.MainInfo.UpdateInfo(managerUpdateInfo.MainInfo.NowDownloadType, nowDownload.realByte, totalDownload.realByte, string.Empty, string.Empty, 0, MainForm.PatchState.Downloading, "下載中");
                if (evt_Update != null) { evt_Update(managerUpdateInfo); }
            } else {
                {
                    // The Enabled test prevents a second unsubscribe when Cancel has already
                    // stopped the timer.
                    if (UITimer.Enabled) {
                        UITimer.Tick -= UpdateHandler;
                        UITimer.Stop();
                    }
                    managerUpdateInfo.MainInfo.UpdateInfo(managerUpdateInfo.MainInfo.NowDownloadType, nowDownload.realByte, totalDownload.realByte, string.Empty, string.Empty, 0, MainForm.PatchState.DownloadOver, "下載完成");
                }
                sw_manager.Stop();
                // Tokens are tested in a fixed order: form cancel, connection, size, disk, then
                // general. If one worker failed on the connection and another on disk space, only
                // the connection message is shown. Each error branch stores the byte counters so
                // that a retry resumes them.
                if (cts_Form.Token.IsCancellationRequested) {
                    PatchDebug.LogWarning("ManagerDownLoadUpdate方法被要求中止，停止所有子線程");
                } else if (cts_webEx.Token.IsCancellationRequested) {
                    SetLastErrorDownload(managerUpdateInfo.MainInfo.NowDownloadType, nowDownload.realByte, totalDownload.realByte);
                    managerUpdateInfo.MainInfo.UpdateInfo(managerUpdateInfo.MainInfo.NowDownloadType, nowDownload.realByte, totalDownload.realByte, string.Empty, string.Empty, 0, MainForm.PatchState.DownloadError, "下載出現連線錯誤，重試中...");
                    if (evt_Error != null) {
                        string ErrorMessage = "偵測到下載檔案過程中因無法連接伺服器，導致部分檔案下載失敗，是否嘗試再次下載?";
                        // Only connection failures are reported with the retry flag set to true.
                        evt_Error(managerUpdateInfo, ErrorCallback, ErrorMessage, true);
                    }
                } else if (cts_sizeEx.Token.IsCancellationRequested) {
                    SetLastErrorDownload(managerUpdateInfo.MainInfo.NowDownloadType, nowDownload.realByte, totalDownload.realByte);
                    managerUpdateInfo.MainInfo.UpdateInfo(managerUpdateInfo.MainInfo.NowDownloadType, nowDownload.realByte, totalDownload.realByte, string.Empty, string.Empty, 0, MainForm.PatchState.DownloadError, "下載出現錯誤，已停止下載");
                    if (evt_Error != null) {
                        string ErrorMessage = "下載的更新檔案大小與預期大小不同，伺服器檔案可能已被變更或檔案下載不完全，請再次重試或回報客服";
                        evt_Error(managerUpdateInfo, ErrorCallback, ErrorMessage, false);
                    }
                } else if (cts_diskEx.Token.IsCancellationRequested) {
                    SetLastErrorDownload(managerUpdateInfo.MainInfo.NowDownloadType, nowDownload.realByte, totalDownload.realByte);
                    managerUpdateInfo.MainInfo.UpdateInfo(managerUpdateInfo.MainInfo.NowDownloadType, nowDownload.realByte, totalDownload.realByte, string.Empty, string.Empty, 0, MainForm.PatchState.DownloadError, "下載出現錯誤，已停止下載");
                    if (evt_Error != null) {
                        string ErrorMessage = "偵測到磁碟空間不足，本次下載至少需要" + totalDownload.General + "的空間，請先清理出足夠的磁碟空間再進行重試";
                        evt_Error(managerUpdateInfo, ErrorCallback, ErrorMessage, false);
                    }
                } else if (cts_ex.Token.IsCancellationRequested) {
                    SetLastErrorDownload(managerUpdateInfo.MainInfo.NowDownloadType, nowDownload.realByte, totalDownload.realByte);
                    managerUpdateInfo.MainInfo.UpdateInfo(managerUpdateInfo.MainInfo.NowDownloadType, nowDownload.realByte, totalDownload.realByte, string.Empty, string.Empty, 0, MainForm.PatchState.DownloadError, "下載出現錯誤，已停止下載");
                    if (evt_Error != null) {
                        string ErrorMessage = "下載更新檔案時出現問題，導致部分檔案下載失敗，請再次重試或回報客服";
                        evt_Error(managerUpdateInfo, ErrorCallback, ErrorMessage, false);
                    }
                } else {
                    if (evt_Done != null) {
                        // Success clears the stored counters for this type, so the next run starts
                        // from zero. This happens only when evt_Done has a subscriber.
                        SetLastErrorDownload(managerUpdateInfo.MainInfo.NowDownloadType, 0, 0);
                        evt_Done(managerUpdateInfo, DoneCallback);
                    }
                }
            }
        }

        /// <summary>
        /// Worker body. For each assigned file it makes up to tryTimes attempts. Each exception
        /// category sets its own token when the attempts are exhausted, which stops all workers
        /// through cts_break.
        /// </summary>
        private void ThreadDownloadStart(object obj) {
            DownloadParameter downloadParameter = obj as DownloadParameter;
            // Created once per slot and reused in later runs. The finally block removes the
            // handlers added below, so a reused connector does not call them twice.
            if (connectors[downloadParameter.ThreadNum] == null) { connectors[downloadParameter.ThreadNum] = new FTPConnector(downloadParameter.ThreadNum); }
            connectors[downloadParameter.ThreadNum].evt_Update += ThreadDownloadUpdate;
            connectors[downloadParameter.ThreadNum].evt_Done += ThreadDownloadDone;
            connectors[downloadParameter.ThreadNum].evt_Error += ThreadDownloadError;
            try {
                if (ipNumber == -1) {
                    PatchDebug.LogWarning("ThreadDownloadStart方法出現連線錯誤:無法連上任何一個伺服器");
                    cts_webEx.Cancel();
                    cts_break.Cancel();
                }

                for (int i = 0; i < downloadParameter.CRCDatas.Count; i++) {
                    // Polled before every file and every attempt. cts_break covers the size, disk
                    // and web errors, because each of them is set together with it.
                    if (cts_ex.Token.IsCancellationRequested == true || cts_Form.Token.IsCancellationRequested == true || cts_break.Token.IsCancellationRequested == true) { PatchDebug.Log("ThreadDownloadStart的線程被終止"); return; }

                    CRCData crcData = downloadParameter.CRCDatas[i];
                    long size = crcData.SIZE;
                    string dir = crcData.DIR;
                    string file = crcData.FILE;
                    UInt32 crc = crcData.CRC;

                    for (int j = 0; j < tryTimes; j++) {
                        if (cts_ex.Token.IsCancellationRequested == true || cts_Form.Token.IsCancellationRequested == true || cts_break.Token.IsCancellationRequested == true) { PatchDebug.Log("ThreadDownloadStart的線程被終止"); return; }

                        try {
                            // The client is connected again before every attempt, so a retry after
                            // a dropped connection starts fresh.
                            connectors[downloadParameter.ThreadNum].ConnectClient(downloadParameter.Type, downloadParameter.ServerIPs[ipNumber], downloadParameter.ServerPorts[ipNumber], downloadParameter.UserID, downloadParameter.Password);
                            switch (downloadParameter.Type) {
                                case DownloadType.FirstDownload:
                                    // First downloads write no CRC table entry before fetching.
                                    connectors[downloadParameter.ThreadNum].Downloads(downloadParameter.Type, downloadParameter.ServerIPs[ipNumber], downloadParameter.ServerPorts[ipNumber], downloadParameter.UserID, downloadParameter.Password,
                                                                                                                     size, dir, file, downloadParameter.LocalRoot, 0, crc);
                                    break;
                                case DownloadType.UnityDownload:
                                case DownloadType.NormalDownload:
                                case DownloadType.DoDownload:
                                    // The client CRC entry is set to size 0 and a minimum date
                                    // before the download. If the download is interrupted, the
                                    // file still counts as not up to date. ThreadDownloadDone
                                    // replaces the entry on success. The tables are written under
                                    // the lock that the callbacks take.
                                    lock (Program.locker) { Program.clientCRCTable.Datas[dir.ToLower()][file.ToLower()] = new CRCData(dir.ToLower(), file.ToLower(), 0L, 0, DateTime.MinValue.ToString("ddd MMM dd HH:mm:ss yyyy", System.Globalization.CultureInfo.CreateSpecificCulture("en-US"))); }
                                    connectors[downloadParameter.ThreadNum].Downloads(downloadParameter.Type, downloadParameter.ServerIPs[ipNumber], downloadParameter.ServerPorts[ipNumber], downloadParameter.UserID, downloadParameter.Password, size, dir, file, downloadParameter.LocalRoot, 0, crc);
                                    break;
                                case DownloadType.PatchDownload:
                                    // Same reset as above, applied to the patch table.
                                    lock (Program.locker) { Program.clientCRCTable_Patch.Datas[dir.ToLower()][file.ToLower()] = new CRCData(dir.ToLower(), file.ToLower(), 0, 0, DateTime.MinValue.ToString("ddd MMM dd HH:mm:ss yyyy", System.Globalization.CultureInfo.CreateSpecificCulture("en-US"))); }
                                    connectors[downloadParameter.ThreadNum].Downloads(downloadParameter.Type, downloadParameter.ServerIPs[ipNumber], downloadParameter.ServerPorts[ipNumber], downloadParameter.UserID, downloadParameter.Password,
                                                                                                                    size, dir, file, downloadParameter.LocalRoot, 0, crc);
                                    break;
                                case DownloadType.PackageSourceDownload:
                                    UInt32 correctCRC;
                                    lock (Program.locker) {
                                        // The CRC the client table held before the reset is read
                                        // first and passed to Downloads. The other types pass 0 in
                                        // that position.
                                        correctCRC = Program.clientCRCTable_Source.Datas[dir.ToLower()][file.ToLower()].CRC;
                                        Program.clientCRCTable_Source.Datas[dir.ToLower()][file.ToLower()] = new CRCData(dir.ToLower(), file.ToLower(), 0, 0, DateTime.MinValue.ToString("ddd MMM dd HH:mm:ss yyyy", System.Globalization.CultureInfo.CreateSpecificCulture("en-US")));
                                    }
                                    connectors[downloadParameter.ThreadNum].Downloads(downloadParameter.Type, downloadParameter.ServerIPs[ipNumber], downloadParameter.ServerPorts[ipNumber], downloadParameter.UserID, downloadParameter.Password,
                                                                                                                     size, dir, file, downloadParameter.LocalRoot, correctCRC, crc);
                                    break;
                            }
                            // A log entry is written only when the file succeeded after at least
                            // one retry and the connector was not cancelled.
                            if (j != 0 && connectors[downloadParameter.ThreadNum].isCancel == false) { PatchDebug.Log(file + " 於第" + (j + 1) + "次嘗試下載時成功"); }
                            // Success leaves the retry loop and moves on to the next file.
                            break;
                        } catch (DownloadException ex) {
                            PatchDebug.LogWarning("第" + (j + 1) + "次嘗試下載失敗");
                            PatchDebug.LogWarning("ThreadDownloadStart方法出現下載錯誤:" + ex.Message);
                            // With tryTimes 10, j reaches 9 on the tenth failure. That case is
                            // reported as a size mismatch, and the worker stops retrying this
                            // file.
                            if (j >= tryTimes - 1) { cts_sizeEx.Cancel(); cts_break.Cancel(); break; }
                            Thread.Sleep(1000);
                        } catch (WebException ex) {
                            PatchDebug.LogWarning("第" + (j + 1) + "次嘗試下載失敗");

                            PatchDebug.LogWarning("ThreadDownloadStart方法出現連線錯誤:" + ex.ToString());
                            // The FTP status code is logged only when the WebException carries an
                            // FTP response.
                            FtpWebResponse response = ex.Response as FtpWebResponse;
                            if (response != null) { PatchDebug.LogWarning("FTP錯誤代碼為:" + response.StatusCode.ToString()); }
                            if (j >= tryTimes - 1) { cts_webEx.Cancel(); cts_break.Cancel(); break; }
                            Thread.Sleep(1000);

                            // Between attempts, the current server is probed. If it cannot be
                            // reached, the run is aborted as a connection error at once, without
                            // using the remaining attempts.
                            if (!connectors[downloadParameter.ThreadNum].TryConnectServer(downloadParameter.ServerIPs[ipNumber], downloadParameter.ServerPorts[ipNumber], downloadParameter.UserID, downloadParameter.Password)) { PatchDebug.LogWarning("ThreadDownloadStart方法出現連線錯誤:無法連上當前伺服器"); cts_webEx.Cancel(); cts_break.Cancel(); break; }
                        } catch (SocketException ex) {
                            // Socket, FluentFTP, timeout and invalid-operation failures below are
                            // handled the same way as WebException.
                            PatchDebug.LogWarning("第" + (j + 1) + "次嘗試下載失敗");
                            PatchDebug.LogWarning("ThreadDownloadStart方法出現連線錯誤:" + ex.ToString());
                            if (j >= tryTimes - 1) { cts_webEx.Cancel(); cts_break.Cancel(); break; }
                            Thread.Sleep(1000);
                            if (!connectors[downloadParameter.ThreadNum].TryConnectServer(downloadParameter.ServerIPs[ipNumber], downloadParameter.ServerPorts[ipNumber], downloadParameter.UserID, downloadParameter.Password)) { PatchDebug.LogWarning("ThreadDownloadStart方法出現連線錯誤:無法連上當前伺服器"); cts_webEx.Cancel(); cts_break.Cancel(); break; }
                        } catch (FluentFTP.FtpException ex) {
                            PatchDebug.LogWarning("第" + (j + 1) + "次嘗試下載失敗");
                            PatchDebug.LogWarning("ThreadDownloadStart方法出現連線錯誤:" + ex.ToString());
                            if (j >= tryTimes - 1) { cts_webEx.Cancel(); cts_break.Cancel(); break; }
                            Thread.Sleep(1000);
                            if (!connectors[downloadParameter.ThreadNum].TryConnectServer(downloadParameter.ServerIPs[ipNumber], downloadParameter.ServerPorts[ipNumber], downloadParameter.UserID, downloadParameter.Password)) { PatchDebug.LogWarning("ThreadDownloadStart方法出現連線錯誤:無法連上當前伺服器"); cts_webEx.Cancel(); cts_break.Cancel(); break; }
                        } catch (TimeoutException ex) {
                            PatchDebug.LogWarning("第" + (j + 1) + "次嘗試下載失敗");
                            PatchDebug.LogWarning("ThreadDownloadStart方法出現連線錯誤:" + ex.ToString());
                            if (j >= tryTimes - 1) { cts_webEx.Cancel(); cts_break.Cancel(); break; }
                            Thread.Sleep(1000);
                            if (!connectors[downloadParameter.ThreadNum].TryConnectServer(downloadParameter.ServerIPs[ipNumber], downloadParameter.ServerPorts[ipNumber], downloadParameter.UserID, downloadParameter.Password)) { PatchDebug.LogWarning("ThreadDownloadStart方法出現連線錯誤:無法連上當前伺服器"); cts_webEx.Cancel(); cts_break.Cancel(); break; }
                        } catch (InvalidOperationException ex) {
                            PatchDebug.LogWarning("第" + (j + 1) + "次嘗試下載失敗");
                            PatchDebug.LogWarning("ThreadDownloadStart方法出現連線錯誤:" + ex.ToString());
                            if (j >= tryTimes - 1) { cts_webEx.Cancel(); cts_break.Cancel(); break; }
                            Thread.Sleep(1000);
                            if (!connectors[downloadParameter.ThreadNum].TryConnectServer(downloadParameter.ServerIPs[ipNumber], downloadParameter.ServerPorts[ipNumber], downloadParameter.UserID, downloadParameter.Password)) { PatchDebug.LogWarning("ThreadDownloadStart方法出現連線錯誤:無法連上當前伺服器"); cts_webEx.Cancel(); cts_break.Cancel(); break; }
                        } catch (IOException ex) {
                            PatchDebug.LogWarning("第" + (j + 1) + "次嘗試下載失敗");
                            PatchDebug.LogWarning("ThreadDownloadStart方法出現IO錯誤:" + ex.Message);
                            // An IO failure is treated as a disk error when free space for this
                            // one file is short. If the space query itself fails, that is only
                            // logged and the retries go on.
                            try {
                                if (!DriverHelper.SpaceEnough(size)) { PatchDebug.LogWarning("磁碟剩餘空間不足，停止下載流程"); cts_diskEx.Cancel(); cts_break.Cancel(); break; }
                            } catch (Exception spaceEx) { PatchDebug.LogWarning("取得磁碟剩餘空間失敗:" + spaceEx.Message); }
                            // IO failures that are not caused by space and last through every
                            // attempt are reported as the general error.
                            if (j >= tryTimes - 1) { cts_ex.Cancel(); cts_break.Cancel(); break; }
                            Thread.Sleep(1000);
                        } catch (Exception ex) {
                            // Any other exception ends the file at once, with no retry.
                            PatchDebug.LogWarning("ThreadDownloadStart方法出現其他錯誤:" + ex.ToString());
                            cts_ex.Cancel(); cts_break.Cancel(); break;
                        }
                    }
                }
            } catch (Exception ex) {
                PatchDebug.LogWarning("ThreadDownloadStart方法出現其他錯誤:" + ex.ToString());
                // Only cts_ex is set here. The other workers still stop, because they poll cts_ex
                // directly.
                cts_ex.Cancel();
            } finally {
                // Runs on every exit, including the early returns, so the connection is closed and
                // the handlers are removed before the thread ends.
                connectors[downloadParameter.ThreadNum].DisconnectClient();
                connectors[downloadParameter.ThreadNum].evt_Update -= ThreadDownloadUpdate;
                connectors[downloadParameter.ThreadNum].evt_Done -= ThreadDownloadDone;
                connectors[downloadParameter.ThreadNum].evt_Error -= ThreadDownloadError;
            }
        }

        /// <summary>
        /// Connector progress callback. It can be called from several workers at once, so the
        /// shared tables and child infos are written under the lock.
        /// </summary>
        private void ThreadDownloadUpdate(object obj) {
            lock (Program.locker) {
                DownloadThreadInfo threadInfo = obj as DownloadThreadInfo;
                // For package sources, partial size and CRC are written into the entry during the
                // transfer, not only at the end.
                if (threadInfo.NowDownloadType == DownloadType.PackageSourceDownload) { Program.clientCRCTable_Source.Datas[threadInfo.DirName.ToLower()][threadInfo.FileName.ToLower()].SetCRC(threadInfo.NowSize, threadInfo.CRC); }
                managerUpdateInfo.ChildInfoes[threadInfo.ThreadNum].UpdateInfo(threadInfo);
            }
        }

        /// <summary>
        /// Connector completion callback. It records the finished file in the matching client
        /// table, adds its bytes to the run total, and refreshes the thread and main infos.
        /// </summary>
        private void ThreadDownloadDone(object obj) {
            lock (Program.locker) {
                DownloadThreadInfo threadInfo = obj as DownloadThreadInfo;

                switch (threadInfo.NowDownloadType) {
                    case DownloadType.UnityDownload:
                    case DownloadType.NormalDownload:
                    case DownloadType.DoDownload:
                        // The client table is keyed by lower-cased names, while the server table
                        // is read with the names exactly as received.
                        Program.clientCRCTable.Datas[threadInfo.DirName.ToLower()][threadInfo.FileName.ToLower()] = Program.serverCRCTable.Datas[threadInfo.DirName][threadInfo.FileName];
                        break;
                    case DownloadType.PatchDownload:
                        // The patch program's own file is left out of the patch table update.
                        if (threadInfo.FileName.ToLower() != Program.config.PatchProgram.ToLower()) { Program.clientCRCTable_Patch.Datas[threadInfo.DirName.ToLower()][threadInfo.FileName.ToLower()] = Program.serverCRCTable_Patch.Datas[threadInfo.DirName][threadInfo.FileName]; }
                        break;
                    case DownloadType.PackageSourceDownload:
                        Program.clientCRCTable_Source.Datas[threadInfo.DirName.ToLower()][threadInfo.FileName.ToLower()].SetCRC(threadInfo.NowSize, threadInfo.CRC);
                        break;
                    default:
                        break;
                }

                // The file's bytes enter nowDownload only here, at completion. A file that fails
                // partway adds nothing.
                nowDownload.Add(threadInfo.NowSize);
                // Resets the thread's current size to 0 and keeps its file size, so the per-thread
                // display starts fresh for the next file.
                threadInfo.UpdateInfo(threadInfo.NowDownloadType, 0, threadInfo.FileSize, threadInfo.DirName, threadInfo.FileName, threadInfo.CRC, threadInfo.NowState, threadInfo.Message);
                managerUpdateInfo.ChildInfoes[threadInfo.ThreadNum].UpdateInfo(threadInfo);
                managerUpdateInfo.MainInfo.UpdateInfo(threadInfo.NowDownloadType, nowDownload.realByte, totalDownload.realByte, string.Empty, string.Empty, 0, MainForm.PatchState.Downloading, "下載中");
            }
        }

        /// <summary>
        /// Only refreshes the per-thread info. It sets no token, so it does not stop the run by
        /// itself.
        /// </summary>
        private void ThreadDownloadError(object obj) {
            lock (Program.locker) {
                DownloadThreadInfo threadInfo = obj as DownloadThreadInfo;
                managerUpdateInfo.ChildInfoes[threadInfo.ThreadNum].UpdateInfo(threadInfo);
            }
        }

        /// <summary>
        /// Adds or overwrites the stored counters for the type. The done path stores 0 and 0 to
        /// clear them.
        /// </summary>
        private void SetLastErrorDownload(DownloadType downloadType, long nowDownload, long totalDownload) {
            if (!lastErrorNowDownloads.ContainsKey(downloadType)) { lastErrorNowDownloads.Add(downloadType, nowDownload); } else { lastErrorNowDownloads[downloadType] = nowDownload; }
            if (!lastErrorTotalDownloads.ContainsKey(downloadType)) { lastErrorTotalDownloads.Add(downloadType, totalDownload); } else { lastErrorTotalDownloads[downloadType] = totalDownload; }
        }

        /// <summary>
        /// Runs on childThreads[0] with connectors[0]. The index returned is stored in ipNumber,
        /// and startDownloadThread treats -1 as no server reached.
        /// </summary>
        private void ThreadConnectStart(object obj) {
            ConnectParameter connectParameter = obj as ConnectParameter;
            if (connectors[0] == null) { connectors[0] = new FTPConnector(0); }
            ipNumber = connectors[0].GetRandomFtpServerIP(connectParameter.ServerIPs, connectParameter.ServerPorts, connectParameter.UserID, connectParameter.Password);
            PatchDebug.Log("當前連上的Server序號:" + ipNumber + "號");
        }

        /// <summary>
        /// Returns 0 when this type has no stored failure.
        /// </summary>
        private long GetLastErrorNowDownload(DownloadType downloadType) {
            if (!lastErrorNowDownloads.ContainsKey(downloadType)) { return 0; } else { return lastErrorNowDownloads[downloadType]; }
        }

        private long GetLastErrorTotalDownload(DownloadType downloadType) {
            if (!lastErrorTotalDownloads.ContainsKey(downloadType)) { return 0; } else { return lastErrorTotalDownloads[downloadType]; }
        }

        /// <summary>
        /// Flags the form cancel, detaches the timer so no outcome is reported, cancels every
        /// connector, and raises evt_Cancel.
        /// </summary>
        private void Cancel() {
            if (cts_Form != null) { cts_Form.Cancel(); }
            if (UITimer.Enabled) {
                UITimer.Tick -= UpdateHandler;
                UITimer.Stop();
            }
            for (int i = 0; i < connectors.Length; i++) {
                if (connectors[i] != null) { connectors[i].Cancel(); }
            }
            if (evt_Cancel != null) { evt_Cancel(); }
            // Blocks until every worker has ended, while Application.DoEvents keeps processing
            // window messages on the UI thread.
            while (!allIdle) { Application.DoEvents(); }
        }
    }
}
