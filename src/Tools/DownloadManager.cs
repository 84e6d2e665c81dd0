/*
 * Splits a list of CRC-described files across a fixed pool of background threads and downloads
 * each file through a per-thread HttpDownloadConnector. Progress and the final outcome go to the
 * form through the evt_ delegates. ManagerDownLoadStart resets the byte counters and creates fresh
 * cancellation sources, for a first download runs a server-selection thread, then starts the
 * workers and a WinForms timer. The timer's ticks publish progress until no worker thread is
 * alive. Workers signal failure only by cancelling a source, and the tick that finds every thread
 * idle picks the outcome from which source is cancelled. Byte counts from a failed run are kept
 * per download type, so the next run of that type resumes its progress figures.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using DoPatch.Data;

namespace DoPatch.Tools
{
    internal class DownloadManager
    {
        /// <summary>
        /// Created lazily by Instance with a double-checked lock on Program.locker, so concurrent
        /// first calls still build one manager. The arrays, the connectors and ipNumber then live
        /// for the whole process and are reused across runs.
        /// </summary>
        private static DownloadManager _Instance = null;
        public static DownloadManager Instance
        {
            get
            {
                if (_Instance == null)
                {
                    lock (Program.locker)
                    {
                        if (_Instance == null)
                        {
                            _Instance = new DownloadManager();
                        }
                    }
                }

                return _Instance;
            }
        }

        /// <summary>
        /// Number of attempts per file before the worker gives up and cancels the run. With 10,
        /// attempts are numbered 0 to 9, and a failure on attempt 9 ends the run.
        /// </summary>
        public const int tryTimes = 10;
        /// <summary>
        /// Read once at field initialisation and used by the constructor to size childThreads,
        /// connectors and managerUpdateInfo, and by ManagerDownLoadStart to split files. Changing
        /// it after construction would make those arrays and the split disagree.
        /// </summary>
        public int ThreadNum = Program.threadNum;
        /// <summary>
        /// Raised on each timer tick while workers are alive, with managerUpdateInfo as the
        /// argument.
        /// </summary>
        public Action<object> evt_Update = null;
        /// <summary>
        /// Receives managerUpdateInfo, the caller's error callback, a user-facing message, and a
        /// flag that is true only for the connection-failure case.
        /// </summary>
        public Action<object, Action<string, bool>, string, bool> evt_Error = null;
        public Action<object, Action> evt_Done = null;
        public Action evt_Cancel = null;

        /// <summary>
        /// Each of the first four sources marks one failure kind: cts_ex for other errors,
        /// cts_sizeEx for repeated DownloadException, cts_diskEx for low disk space and cts_webEx
        /// for connection failures. ManagerDownLoadUpdate checks them in a fixed order, so if
        /// several are cancelled, the one checked first decides the reported outcome.
        /// </summary>
        private CancellationTokenSource cts_ex;
        private CancellationTokenSource cts_sizeEx;
        private CancellationTokenSource cts_diskEx;
        private CancellationTokenSource cts_webEx;
        /// <summary>
        /// Cancelled together with any failure source so that every worker stops at its next check,
        /// whichever failure kind caused it.
        /// </summary>
        private CancellationTokenSource cts_break;
        /// <summary>
        /// Cancelled by Cancel when the form aborts. It is checked before any failure source, so a
        /// user abort is only logged and never reported as an error.
        /// </summary>
        private CancellationTokenSource cts_Form;
        /// <summary>
        /// totalDownload is the progress denominator and nowDownload the bytes finished. Both are
        /// replaced at the start of each run, and nowDownload grows in ThreadDownloadDone under
        /// Program.locker.
        /// </summary>
        private FileSizeData totalDownload = new FileSizeData();
        private FileSizeData nowDownload = new FileSizeData();
        /// <summary>
        /// Slot 0 is also used for the server-selection thread in a first download, so allIdle
        /// covers that thread before the workers replace it.
        /// </summary>
        private Thread[] childThreads;
        /// <summary>
        /// One connector per thread index, created on first use and kept for later runs. Cancel
        /// reaches every live download through this array.
        /// </summary>
        private HttpDownloadConnector[] connectors;
        /// <summary>
        /// Index into ServerIPs chosen by ThreadConnectStart during a FirstDownload. Other download
        /// types reuse the value left by an earlier first download. If none has set it, it stays -1
        /// and the run is stopped as a connection failure.
        /// </summary>
        private int ipNumber = -1;
        private System.Diagnostics.Stopwatch sw_manager = new System.Diagnostics.Stopwatch();
        /// <summary>
        /// A WinForms timer, so its Tick handlers run on the UI thread. This is where evt_Update,
        /// evt_Error and evt_Done are raised.
        /// </summary>
        private System.Windows.Forms.Timer UITimer = new System.Windows.Forms.Timer();
        private DownloadManagerInfo managerUpdateInfo;
        private EventHandler UpdateHandler;
        private Action DoneCallback;
        private Action<string, bool> ErrorCallback;

        /// <summary>
        /// True when the thread array is null, or when every slot is empty or holds a thread that
        /// has ended. Both the tick handlers and Cancel wait on this value.
        /// </summary>
        private bool allIdle
        {
            get
            {
                if (childThreads != null)
                {
                    foreach (var childThread in childThreads)
                    {
                        if (childThread != null && childThread.IsAlive)
                            return false;
                    }

                    return true;
                }
                else
                    return true;
            }
        }

        /// <summary>
        /// Keyed by download type. SetLastErrorDownload stores the counters when a run ends with an
        /// error, and stores zeros after a successful run. The next run of the same type starts
        /// from these values.
        /// </summary>
        public Dictionary<DownloadType, long> lastErrorNowDownloads = new Dictionary<DownloadType, long>();
        public Dictionary<DownloadType, long> lastErrorTotalDownloads = new Dictionary<DownloadType, long>();

        /// <summary>
        /// Private so that instances come only through Instance.
        /// </summary>
        private DownloadManager()
        {
            // ServicePointManager.DefaultConnectionLimit is process-wide. Setting it to the thread
            // count allows one concurrent connection per worker to the same host.
            System.Net.ServicePointManager.DefaultConnectionLimit = ThreadNum;
            childThreads = new Thread[ThreadNum];
            connectors = new HttpDownloadConnector[ThreadNum];
            // The main info starts at 0 of 100 with an empty state. The second argument sizes
            // ChildInfoes so each worker index has its own entry.
            managerUpdateInfo = new DownloadManagerInfo(new DownloadThreadInfo(0, DownloadType.None, MainForm.sw_Form, 0, 100, string.Empty, string.Empty, 0, MainForm.PatchState.None, string.Empty), ThreadNum);

            // Hooks the form's cancel event once, for the life of the singleton.
            MainForm.evt_Cancel += Cancel;
        }

        /// <summary>
        /// obj must be a DownloadManagerParameter. The cast uses as, so any other type leaves
        /// managerParameter null and the next use of it throws. The callbacks are stored and handed
        /// to evt_Done or evt_Error when the run finishes.
        /// </summary>
        public void ManagerDownLoadStart(object obj, Action doneCallback, Action<string, bool> errorCallback)
        {
            sw_manager.Reset();
            sw_manager.Start();
            DoneCallback = doneCallback;
            ErrorCallback = errorCallback;
            DownloadManagerParameter managerParameter = obj as DownloadManagerParameter;
            // The fresh nowDownload starts at the bytes saved from the last failed run of this
            // type, or 0 when that run succeeded or never happened.
            totalDownload = new FileSizeData();
            nowDownload = new FileSizeData(GetLastErrorNowDownload(managerParameter.Type));
            // New sources every run, so a cancellation from a previous run does not stop this one.
            cts_ex = new CancellationTokenSource();
            cts_sizeEx = new CancellationTokenSource();
            cts_webEx = new CancellationTokenSource();
            cts_diskEx = new CancellationTokenSource();
            cts_Form = new CancellationTokenSource();
            cts_break = new CancellationTokenSource();
            // Files are dealt round-robin by list position, not balanced by size. With 7 files and
            // 3 threads, thread 0 gets files 0, 3 and 6, thread 1 gets 1 and 4, and thread 2 gets
            // 2 and 5. totalDownload sums every file's SIZE.
            List<CRCData>[] ThreadCRCDataList = new List<CRCData>[ThreadNum];
            int now = 0;
            for (int i = 0; i < ThreadCRCDataList.Length; i++)
            {
                ThreadCRCDataList[i] = new List<CRCData>();
            }

            foreach (var item in managerParameter.CRCDatas)
            {
                ThreadCRCDataList[now].Add(item);
                now = (now + 1) % ThreadNum;
                totalDownload.Add(item.SIZE);
            }

            // The saved total from a failed run wins when it is larger than the sum of this run's
            // files. For example, if a failed run had a total of 500 bytes with 200 done, and 300
            // bytes remain to fetch now, progress continues as 200 of 500 rather than restarting
            // against 300.
            var totalDownloadSize = GetLastErrorTotalDownload(managerParameter.Type);
            if (totalDownload.realByte < totalDownloadSize)
                totalDownload = new FileSizeData(totalDownloadSize);

            // If there is too little space, or the check itself throws, the disk and break sources
            // are cancelled before any worker starts. The workers then return at their first
            // check, and the first tick reports the disk error.
            try
            {
                if (!DriverHelper.SpaceEnough(totalDownload.realByte))
                {
                    PatchDebug.LogWarning("磁碟剩餘空間不足，停止下載流程");
                    cts_diskEx.Cancel();
                    cts_break.Cancel();
                }
            }
            catch (Exception ex)
            {
                PatchDebug.LogWarning("取得磁碟剩餘空間失敗:" + ex.Message);
                cts_diskEx.Cancel();
                cts_break.Cancel();
            }

            // Starts the workers and the progress timer. It runs right away for most types, or
            // from the first timer tick that finds the connect thread finished for a
            // FirstDownload, after ipNumber has been set.
            Action startDownloadThread = () =>
            {
                // The flag is set here, but the workers are still started. Each worker then
                // returns at its first cancellation check, and the tick reports the connection
                // error, so the error goes through the same path as any other.
                if (ipNumber == -1)
                {
                    PatchDebug.LogWarning("ManagerDownLoadStart方法出現連線錯誤:無法連上任何一個伺服器");
                    cts_webEx.Cancel();
                    cts_break.Cancel();
                }

                // Seeds the main info with the download type. The tick handlers reuse
                // MainInfo.NowDownloadType rather than the parameter.
                managerUpdateInfo.MainInfo.UpdateInfo(managerParameter.Type, nowDownload.realByte, totalDownload.realByte, string.Empty, string.Empty, 0, MainForm.PatchState.Downloading, "初始化下載大小");

                // Every thread index gets a thread, even when its file list is empty. Such a
                // thread simply ends.
                for (int i = 0; i < ThreadNum; i++)
                {
                    DownloadParameter parameter = new DownloadParameter(i, managerParameter.ServerIPs, managerParameter.UserID, managerParameter.Password, managerParameter.Type, ThreadCRCDataList[i], managerParameter.LocalRoot);
                    childThreads[i] = new Thread(ThreadDownloadStart);
                    childThreads[i].IsBackground = true;
                    childThreads[i].Start(parameter);
                }

                // A 5 ms interval asks for near-continuous progress updates. The actual tick rate
                // is limited by the WinForms message loop.
                UITimer.Interval = 5;
                UpdateHandler = ManagerDownLoadUpdate;
                UITimer.Tick += UpdateHandler;
                UITimer.Start();
            };

            // A FirstDownload first picks a server on a background thread. A one-off tick handler
            // polls until that thread ends, then removes itself and calls startDownloadThread.
            if (managerParameter.Type == DownloadType.FirstDownload)
            {
                ConnectParameter connectParameter = new ConnectParameter(managerParameter.ServerIPs, managerParameter.ServerPorts, managerParameter.UserID, managerParameter.Password);
                childThreads[0] = new Thread(ThreadConnectStart);
                childThreads[0].IsBackground = true;
                childThreads[0].Start(connectParameter);

                UITimer.Interval = 5;
                // While the connect thread is alive and no form cancel has been requested, each
                // tick only publishes progress and returns.
                UpdateHandler = (sender, myEventArgs) =>
                {
                    if (!allIdle)
                    {
                        if (!cts_Form.Token.IsCancellationRequested)
                        {
                            managerUpdateInfo.MainInfo.UpdateInfo(managerUpdateInfo.MainInfo.NowDownloadType, nowDownload.realByte, totalDownload.realByte, string.Empty, string.Empty, 0, MainForm.PatchState.Downloading, "下載中");
                            evt_Update?.Invoke(managerUpdateInfo);
                            return;
                        }
                    }
                    // The handler is removed before startDownloadThread runs, because that call
                    // assigns UpdateHandler to ManagerDownLoadUpdate. Removing afterwards would
                    // detach the new handler instead.
                    UITimer.Tick -= UpdateHandler;
                    UITimer.Stop();
                    startDownloadThread();
                };
                UITimer.Tick += UpdateHandler;
                UITimer.Start();
            }
            else
                startDownloadThread();
        }

        /// <summary>
        /// Tick handler for the download phase. While any worker is alive and the form has not
        /// cancelled, it publishes progress. Once all are idle, it stops the timer and reports
        /// exactly one outcome from the cancellation sources.
        /// </summary>
        private void ManagerDownLoadUpdate(object obj, EventArgs myEventArgs)
        {
            if (!allIdle)
            {
                if (!cts_Form.Token.IsCancellationRequested)
                {
                    managerUpdateInfo.MainInfo.UpdateInfo(managerUpdateInfo.MainInfo.NowDownloadType, nowDownload.realByte, totalDownload.realByte, string.Empty, string.Empty, 0, MainForm.PatchState.Downloading, "下載中");
                    evt_Update?.Invoke(managerUpdateInfo);
                    return;
                }
            }

            // Cancel may already have detached the handler and stopped the timer. The Enabled
            // check avoids repeating that.
            if (UITimer.Enabled)
            {
                UITimer.Tick -= UpdateHandler;
                UITimer.Stop();
            }
            // The final state is written before the outcome is chosen. Error branches overwrite it
            // with DownloadError, while the success and form-cancel paths leave it as
            // DownloadOver.
            managerUpdateInfo.MainInfo.UpdateInfo(managerUpdateInfo.MainInfo.NowDownloadType, nowDownload.realByte, totalDownload.realByte, string.Empty, string.Empty, 0, MainForm.PatchState.DownloadOver, "下載完成");
            sw_manager.Stop();

            // A form cancel is only logged. The saved progress counters are left as they were, and
            // neither evt_Error nor evt_Done is raised.
            if (cts_Form.Token.IsCancellationRequested)
            {
                PatchDebug.LogWarning("ManagerDownLoadUpdate方法被要求中止，停止所有子線程");
            }
            else if (cts_webEx.Token.IsCancellationRequested)
            {
                // Saves the byte counters so a retry of this type resumes its progress. Only this
                // branch passes true to evt_Error, marking the failure as one to ask about
                // retrying.
                SetLastErrorDownload(managerUpdateInfo.MainInfo.NowDownloadType, nowDownload.realByte, totalDownload.realByte);
                managerUpdateInfo.MainInfo.UpdateInfo(managerUpdateInfo.MainInfo.NowDownloadType, nowDownload.realByte, totalDownload.realByte, string.Empty, string.Empty, 0, MainForm.PatchState.DownloadError, "下載出現連線錯誤，重試中...");
                if (evt_Error != null)
                {
                    string ask = "偵測到下載檔案過程中因無法連接伺服器，導致部分檔案下載失敗，是否嘗試再次下載?";
                    evt_Error(managerUpdateInfo, ErrorCallback, ask, true);
                }
            }
            else if (cts_sizeEx.Token.IsCancellationRequested)
            {
                SetLastErrorDownload(managerUpdateInfo.MainInfo.NowDownloadType, nowDownload.realByte, totalDownload.realByte);
                managerUpdateInfo.MainInfo.UpdateInfo(managerUpdateInfo.MainInfo.NowDownloadType, nowDownload.realByte, totalDownload.realByte, string.Empty, string.Empty, 0, MainForm.PatchState.DownloadError, "下載出現錯誤，已停止下載");
                if (evt_Error != null)
                {
                    string ask = "下載的更新檔案大小與預期大小不同，伺服器檔案可能已被變更或檔案下載不完全，請再次重試或回報客服";
                    evt_Error(managerUpdateInfo, ErrorCallback, ask, false);
                }
            }
            else if (cts_diskEx.Token.IsCancellationRequested)
            {
                SetLastErrorDownload(managerUpdateInfo.MainInfo.NowDownloadType, nowDownload.realByte, totalDownload.realByte);
                managerUpdateInfo.MainInfo.UpdateInfo(managerUpdateInfo.MainInfo.NowDownloadType, nowDownload.realByte, totalDownload.realByte, string.Empty, string.Empty, 0, MainForm.PatchState.DownloadError, "下載出現錯誤，已停止下載");
                if (evt_Error != null)
                {
                    string ask = "偵測到磁碟空間不足，本次下載至少需要" + totalDownload.General + "的空間，請先清理出足夠的磁碟空間再進行重試";
                    evt_Error(managerUpdateInfo, ErrorCallback, ask, false);
                }
            }
            else if (cts_ex.Token.IsCancellationRequested)
            {
                SetLastErrorDownload(managerUpdateInfo.MainInfo.NowDownloadType, nowDownload.realByte, totalDownload.realByte);
                managerUpdateInfo.MainInfo.UpdateInfo(managerUpdateInfo.MainInfo.NowDownloadType, nowDownload.realByte, totalDownload.realByte, string.Empty, string.Empty, 0, MainForm.PatchState.DownloadError, "下載出現錯誤，已停止下載");
                if (evt_Error != null)
                {
                    string ask = "下載更新檔案時出現問題，導致部分檔案下載失敗，請再次重試或回報客服";
                    evt_Error(managerUpdateInfo, ErrorCallback, ask, false);
                }
            }
            else
            {
                // Runs only when no source is cancelled. Clearing the saved counters to 0 makes
                // the next run of this type start fresh, but this happens only if evt_Done has a
                // subscriber.
                if (evt_Done != null)
                {
                    SetLastErrorDownload(managerUpdateInfo.MainInfo.NowDownloadType, 0, 0);
                    evt_Done(managerUpdateInfo, DoneCallback);
                }
            }
        }

        /// <summary>
        /// Worker body for one thread index. It downloads its assigned files in order, retrying
        /// each up to tryTimes times. It stops as soon as ex, Form or break is cancelled, and on
        /// giving up it cancels the source that matches the failure kind together with cts_break.
        /// </summary>
        private void ThreadDownloadStart(object obj)
        {
            DownloadParameter parameter = obj as DownloadParameter;

            // The connector for this index survives across runs, so handlers are added here and
            // removed in finally. Without the removal, each run would add another copy of each
            // handler, and every event would be handled repeatedly.
            if (connectors[parameter.ThreadNum] == null)
                connectors[parameter.ThreadNum] = new HttpDownloadConnector(parameter.ThreadNum);

            connectors[parameter.ThreadNum].evt_Update += ThreadDownloadUpdate;
            connectors[parameter.ThreadNum].evt_Done += ThreadDownloadDone;
            connectors[parameter.ThreadNum].evt_Error += ThreadDownloadError;

            try
            {
                if (ipNumber == -1)
                {
                    PatchDebug.LogWarning("ThreadDownloadStart方法出現連線錯誤:無法連上任何一個伺服器");
                    cts_webEx.Cancel();
                    cts_break.Cancel();
                }

                // The cancellation check before each file and before each attempt lets another
                // thread's failure stop this one within one attempt.
                for (int i = 0; i < parameter.CRCDatas.Count; i++)
                {
                    if (cts_ex.Token.IsCancellationRequested || cts_Form.Token.IsCancellationRequested || cts_break.Token.IsCancellationRequested)
                    {
                        PatchDebug.Log("ThreadDownloadStart的線程被終止");
                        return;
                    }

                    CRCData data = parameter.CRCDatas[i];
                    long size = data.SIZE;
                    string dirName = data.DIR;
                    string fileName = data.FILE;
                    uint crc = data.CRC;

                    for (int now = 0; now < tryTimes; now++)
                    {
                        if (cts_ex.Token.IsCancellationRequested || cts_Form.Token.IsCancellationRequested || cts_break.Token.IsCancellationRequested)
                        {
                            PatchDebug.Log("ThreadDownloadStart的線程被終止");
                            return;
                        }

                        try
                        {
                            // Only FirstDownload leaves the client tables alone. The table-backed
                            // types first clear the file's client record under Program.locker,
                            // then download.
                            switch (parameter.Type)
                            {
                                case DownloadType.FirstDownload:
                                    connectors[parameter.ThreadNum].Download(parameter.Type, parameter.ServerIPs[ipNumber], size, dirName, fileName, parameter.LocalRoot, 0, crc);
                                    break;
                                case DownloadType.UnityDownload:
                                case DownloadType.NormalDownload:
                                case DownloadType.DoDownload:
                                    // Before downloading, the client record is set to size 0, CRC
                                    // 0 and a default date. If the run stops partway, the file no
                                    // longer matches its old record. ThreadDownloadDone writes the
                                    // server record only after the file succeeds. The tables are
                                    // written under the lock that the callbacks take.
                                    lock (Program.locker)
                                    {
                                        Program.clientCRCTable.Datas[dirName.ToLower()][fileName.ToLower()] = new CRCData(dirName.ToLower(), fileName.ToLower(), 0, 0, new DateTime().ToString("ddd MMM dd HH:mm:ss yyyy", System.Globalization.CultureInfo.CreateSpecificCulture("en-US")));
                                    }
                                    connectors[parameter.ThreadNum].Download(parameter.Type, parameter.ServerIPs[ipNumber], size, dirName, fileName, parameter.LocalRoot, 0, crc);
                                    break;
                                case DownloadType.PatchDownload:
                                    lock (Program.locker)
                                    {
                                        Program.clientCRCTable_Patch.Datas[dirName.ToLower()][fileName.ToLower()] = new CRCData(dirName.ToLower(), fileName.ToLower(), 0, 0, new DateTime().ToString("ddd MMM dd HH:mm:ss yyyy", System.Globalization.CultureInfo.CreateSpecificCulture("en-US")));
                                    }
                                    connectors[parameter.ThreadNum].Download(parameter.Type, parameter.ServerIPs[ipNumber], size, dirName, fileName, parameter.LocalRoot, 0, crc);
                                    break;
                                // For source packages, the previous CRC is read before the record
                                // is cleared and passed to Download, while other types pass 0. The
                                // cleared record is then rebuilt piece by piece through
                                // ThreadDownloadUpdate.
                                case DownloadType.PackageSourceDownload:
                                    uint regCRC;
                                    lock (Program.locker)
                                    {
                                        regCRC = Program.clientCRCTable_Source.Datas[dirName.ToLower()][fileName.ToLower()].CRC;
                                        Program.clientCRCTable_Source.Datas[dirName.ToLower()][fileName.ToLower()] = new CRCData(dirName.ToLower(), fileName.ToLower(), 0, 0, new DateTime().ToString("ddd MMM dd HH:mm:ss yyyy", System.Globalization.CultureInfo.CreateSpecificCulture("en-US")));
                                    }
                                    connectors[parameter.ThreadNum].Download(parameter.Type, parameter.ServerIPs[ipNumber], size, dirName, fileName, parameter.LocalRoot, regCRC, crc);
                                    break;
                            }

                            // A return from Download ends the retry loop for this file. The
                            // success log appears only for retries that were not cancelled through
                            // the connector.
                            if (now != 0 && !connectors[parameter.ThreadNum].isCancel)
                            {
                                PatchDebug.Log(fileName + " 於第" + (now + 1) + "次嘗試下載時成功");
                            }
                            break;
                        }
                        catch (PatchException.DownloadException e)
                        {
                            PatchDebug.LogWarning("第" + (now + 1) + "次嘗試下載失敗");
                            PatchDebug.LogWarning("ThreadDownloadStart方法出現下載錯誤:" + e.Message);
                            // A DownloadException is reported as a size mismatch once all attempts
                            // are spent. Earlier attempts wait one second and retry without
                            // testing the connection.
                            if (now >= (tryTimes - 1))
                            {
                                cts_sizeEx.Cancel();
                                cts_break.Cancel();
                                break;
                            }
                            else
                                Thread.Sleep(1000);
                        }
                        catch (System.Net.WebException e)
                        {
                            PatchDebug.LogWarning("第" + (now + 1) + "次嘗試下載失敗");
                            PatchDebug.LogWarning("ThreadDownloadStart方法出現連線錯誤:" + e.ToString());
                            // Only FTP responses carry a status code worth logging. Other response
                            // types give null here and are skipped.
                            var response = e.Response as System.Net.FtpWebResponse;
                            if (response != null)
                                PatchDebug.LogWarning("FTP錯誤代碼為:" + response.StatusCode);

                            // The network-style catches (WebException, SocketException,
                            // FtpException, TimeoutException, InvalidOperationException) all share
                            // one rule. The last attempt cancels as a connection failure. Any
                            // earlier attempt waits a second and probes the same server, and a
                            // failed probe ends the run at once without using the remaining
                            // attempts.
                            if (now >= (tryTimes - 1))
                            {
                                cts_webEx.Cancel();
                                cts_break.Cancel();
                                break;
                            }
                            else
                            {
                                Thread.Sleep(1000);
                                if (!connectors[parameter.ThreadNum].TryConnectServer(parameter.ServerIPs[ipNumber]))
                                {
                                    PatchDebug.LogWarning("ThreadDownloadStart方法出現連線錯誤:無法連上當前伺服器");
                                    cts_webEx.Cancel();
                                    cts_break.Cancel();
                                    break;
                                }
                            }
                        }
                        catch (System.Net.Sockets.SocketException e)
                        {
                            PatchDebug.LogWarning("第" + (now + 1) + "次嘗試下載失敗");
                            PatchDebug.LogWarning("ThreadDownloadStart方法出現連線錯誤:" + e.ToString());
                            if (now >= (tryTimes - 1))
                            {
                                cts_webEx.Cancel();
                                cts_break.Cancel();
                                break;
                            }
                            else
                            {
                                Thread.Sleep(1000);
                                if (!connectors[parameter.ThreadNum].TryConnectServer(parameter.ServerIPs[ipNumber]))
                                {
                                    PatchDebug.LogWarning("ThreadDownloadStart方法出現連線錯誤:無法連上當前伺服器");
                                    cts_webEx.Cancel();
                                    cts_break.Cancel();
                                    break;
                                }
                            }
                        }
                        catch (FluentFTP.FtpException e)
                        {
                            PatchDebug.LogWarning("第" + (now + 1) + "次嘗試下載失敗");
                            PatchDebug.LogWarning("ThreadDownloadStart方法出現連線錯誤:" + e.ToString());
                            if (now >= (tryTimes - 1))
                            {
                                cts_webEx.Cancel();
                                cts_break.Cancel();
                                break;
                            }
                            else
                            {
                                Thread.Sleep(1000);
                                if (!connectors[parameter.ThreadNum].TryConnectServer(parameter.ServerIPs[ipNumber]))
                                {
                                    PatchDebug.LogWarning("ThreadDownloadStart方法出現連線錯誤:無法連上當前伺服器");
                                    cts_webEx.Cancel();
                                    cts_break.Cancel();
                                    break;
                                }
                            }
                        }
                        catch (TimeoutException e)
                        {
                            PatchDebug.LogWarning("第" + (now + 1) + "次嘗試下載失敗");
                            PatchDebug.LogWarning("ThreadDownloadStart方法出現連線錯誤:" + e.ToString());
                            if (now >= (tryTimes - 1))
                            {
                                cts_webEx.Cancel();
                                cts_break.Cancel();
                                break;
                            }
                            else
                            {
                                Thread.Sleep(1000);
                                if (!connectors[parameter.ThreadNum].TryConnectServer(parameter.ServerIPs[ipNumber]))
                                {
                                    PatchDebug.LogWarning("ThreadDownloadStart方法出現連線錯誤:無法連上當前伺服器");
                                    cts_webEx.Cancel();
                                    cts_break.Cancel();
                                    break;
                                }
                            }
                        }
                        catch (InvalidOperationException e)
                        {
                            PatchDebug.LogWarning("第" + (now + 1) + "次嘗試下載失敗");
                            PatchDebug.LogWarning("ThreadDownloadStart方法出現連線錯誤:" + e.ToString());
                            if (now >= (tryTimes - 1))
                            {
                                cts_webEx.Cancel();
                                cts_break.Cancel();
                                break;
                            }
                            else
                            {
                                Thread.Sleep(1000);
                                if (!connectors[parameter.ThreadNum].TryConnectServer(parameter.ServerIPs[ipNumber]))
                                {
                                    PatchDebug.LogWarning("ThreadDownloadStart方法出現連線錯誤:無法連上當前伺服器");
                                    cts_webEx.Cancel();
                                    cts_break.Cancel();
                                    break;
                                }
                            }
                        }
                        catch (System.IO.IOException e)
                        {
                            PatchDebug.LogWarning("第" + (now + 1) + "次嘗試下載失敗");
                            PatchDebug.LogWarning("ThreadDownloadStart方法出現IO錯誤:" + e.Message);
                            try
                            {
                                // An IO failure first checks free space for this one file's size.
                                // Too little space ends the run as a disk error. If the space
                                // check throws, the error is logged, and the run falls through to
                                // the normal retry count, where the last attempt cancels cts_ex.
                                if (!DriverHelper.SpaceEnough(size))
                                {
                                    PatchDebug.LogWarning("磁碟剩餘空間不足，停止下載流程");
                                    cts_diskEx.Cancel();
                                    cts_break.Cancel();
                                    break;
                                }
                            }
                            catch (Exception ex)
                            {
                                PatchDebug.LogWarning("取得磁碟剩餘空間失敗:" + ex.Message);
                            }

                            if (now >= (tryTimes - 1))
                            {
                                cts_ex.Cancel();
                                cts_break.Cancel();
                                break;
                            }
                            else
                                Thread.Sleep(1000);
                        }
                        catch (Exception e)
                        {
                            // Any other exception ends the run on the first attempt, with no
                            // retry.
                            PatchDebug.LogWarning("ThreadDownloadStart方法出現其他錯誤:" + e.ToString());
                            cts_ex.Cancel();
                            cts_break.Cancel();
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions outside the per-attempt catches, such as a bad ipNumber index, cancel
                // only cts_ex. Other workers still see it at their next check, because ex is among
                // the sources they test.
                PatchDebug.LogWarning("ThreadDownloadStart方法出現其他錯誤:" + e.ToString());
                cts_ex.Cancel();
            }
            finally
            {
                // Runs on every exit, including the early returns on cancellation, so the handlers
                // are always detached.
                connectors[parameter.ThreadNum].evt_Update -= ThreadDownloadUpdate;
                connectors[parameter.ThreadNum].evt_Done -= ThreadDownloadDone;
                connectors[parameter.ThreadNum].evt_Error -= ThreadDownloadError;
            }
        }

        /// <summary>
        /// Called by a connector during a download. For source packages, the running size and CRC
        /// are written into the client record, so an interrupted file keeps a partial record. Every
        /// type updates this thread's child info.
        /// </summary>
        private void ThreadDownloadUpdate(object obj)
        {
            lock (Program.locker)
            {
                DownloadThreadInfo childInfo = obj as DownloadThreadInfo;
                if (childInfo.NowDownloadType == DownloadType.PackageSourceDownload)
                {
                    Program.clientCRCTable_Source.Datas[childInfo.DirName.ToLower()][childInfo.FileName.ToLower()].SetCRC(childInfo.NowSize, childInfo.CRC);
                }

                managerUpdateInfo.ChildInfoes[childInfo.ThreadNum].UpdateInfo(childInfo);
            }
        }

        /// <summary>
        /// Called when a connector finishes a file. Table-backed types copy the server record into
        /// the client table. Server tables are indexed with the names as given, while client tables
        /// use lowercase. The finished bytes are added to nowDownload.
        /// </summary>
        private void ThreadDownloadDone(object obj)
        {
            lock (Program.locker)
            {
                DownloadThreadInfo childInfo = obj as DownloadThreadInfo;
                switch (childInfo.NowDownloadType)
                {
                    case DownloadType.UnityDownload:
                    case DownloadType.NormalDownload:
                    case DownloadType.DoDownload:
                        Program.clientCRCTable.Datas[childInfo.DirName.ToLower()][childInfo.FileName.ToLower()] = Program.serverCRCTable.Datas[childInfo.DirName][childInfo.FileName];
                        break;
                    case DownloadType.PatchDownload:
                        // The file named by config.PatchProgram is skipped, so its client record
                        // stays at the cleared values written before its download.
                        if (childInfo.FileName.ToLower() != Program.config.PatchProgram.ToLower())
                            Program.clientCRCTable_Patch.Datas[childInfo.DirName.ToLower()][childInfo.FileName.ToLower()] = Program.serverCRCTable_Patch.Datas[childInfo.DirName][childInfo.FileName];
                        break;
                    case DownloadType.PackageSourceDownload:
                        Program.clientCRCTable_Source.Datas[childInfo.DirName.ToLower()][childInfo.FileName.ToLower()].SetCRC(childInfo.NowSize, childInfo.CRC);
                        break;
                }
                // Adding NowSize rather than FileSize means progress grows by the bytes the
                // connector reported. The child entry is then reset to 0 of FileSize, so the
                // finished file is not counted twice in the display.
                nowDownload.Add(childInfo.NowSize);
                childInfo.UpdateInfo(childInfo.NowDownloadType, 0, childInfo.FileSize, childInfo.DirName, childInfo.FileName, childInfo.CRC, childInfo.NowState, childInfo.Message);
                managerUpdateInfo.ChildInfoes[childInfo.ThreadNum].UpdateInfo(childInfo);
                managerUpdateInfo.MainInfo.UpdateInfo(childInfo.NowDownloadType, nowDownload.realByte, totalDownload.realByte, string.Empty, string.Empty, 0, MainForm.PatchState.Downloading, "下載中");
            }
        }

        /// <summary>
        /// Only records the connector's error state for display. Whether the run fails is decided
        /// by the exception the download throws in ThreadDownloadStart.
        /// </summary>
        private void ThreadDownloadError(object obj)
        {
            lock (Program.locker)
            {
                DownloadThreadInfo childInfo = obj as DownloadThreadInfo;
                managerUpdateInfo.ChildInfoes[childInfo.ThreadNum].UpdateInfo(childInfo);
            }
        }

        /// <summary>
        /// Adds or overwrites the per-type entries, so only the latest outcome for each type is
        /// kept.
        /// </summary>
        private void SetLastErrorDownload(DownloadType downloadType, long nowDownload, long totalDownload)
        {
            if (!lastErrorNowDownloads.ContainsKey(downloadType))
                lastErrorNowDownloads.Add(downloadType, nowDownload);
            else
                lastErrorNowDownloads[downloadType] = nowDownload;

            if (!lastErrorTotalDownloads.ContainsKey(downloadType))
                lastErrorTotalDownloads.Add(downloadType, totalDownload);
            else
                lastErrorTotalDownloads[downloadType] = totalDownload;
        }

        /// <summary>
        /// Runs on childThreads[0] during a FirstDownload and sets ipNumber to the server index
        /// returned by connector 0. The waiting tick handler starts the workers only after this
        /// thread ends.
        /// </summary>
        private void ThreadConnectStart(object obj)
        {
            ConnectParameter parameter = obj as ConnectParameter;

            if (connectors[0] == null)
            {
                connectors[0] = new HttpDownloadConnector(0);
            }

            ipNumber = connectors[0].GetRandomServer(parameter.ServerIPs);
            PatchDebug.Log("當前連上的Server序號:" + ipNumber + "號");
        }

        /// <summary>
        /// Returns 0 for a type with no saved entry, so a first run starts its counters at zero.
        /// </summary>
        private long GetLastErrorNowDownload(DownloadType downloadType)
        {
            if (!lastErrorNowDownloads.ContainsKey(downloadType))
            {
                return 0;
            }
            else
                return lastErrorNowDownloads[downloadType];
        }

        private long GetLastErrorTotalDownload(DownloadType downloadType)
        {
            if (!lastErrorTotalDownloads.ContainsKey(downloadType))
            {
                return 0;
            }
            else
                return lastErrorTotalDownloads[downloadType];
        }

        /// <summary>
        /// Handler for MainForm.evt_Cancel, run on the form's thread. It cancels the Form source,
        /// detaches the timer handler so no outcome is reported, cancels every existing connector,
        /// raises evt_Cancel, and then waits for the workers.
        /// </summary>
        private void Cancel()
        {
            if (cts_Form != null)
                cts_Form.Cancel();
            if (UITimer.Enabled)
            {
                UITimer.Tick -= UpdateHandler;
                UITimer.Stop();
            }

            for (int i = 0; i < connectors.Length; i++)
            {
                if (connectors[i] != null)
                    connectors[i].Cancel();
            }

            if (evt_Cancel != null)
            {
                evt_Cancel();
            }

            // Busy-waits until every thread has ended. DoEvents keeps the form responsive
            // meanwhile. The workers exit at their next cancellation check or when their
            // connector's cancel takes effect.
            while (!allIdle)
            {
                System.Windows.Forms.Application.DoEvents();
            }
        }
    }
}
