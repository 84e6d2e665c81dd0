/*
 * Checks local files against a server CRC table on four worker threads and sorts out the files
 * that need updating. ManagerCheckStart loads the server table and picks the client table. It
 * queues each server file that the client table lacks or records with another CRC, deals the queue
 * round-robin to the workers and starts a 5 ms Forms timer. Workers compute CRCs through their
 * CRC32Checker and write the results into outputDatas and the shared clientTable_new under the
 * static locker. The timer raises evt_Update until all workers finish, then either fills the
 * need-update lists and raises evt_Done or, if a worker failed, raises evt_Error; a form cancel
 * stops everything through Cancel.
 */
using DoPatch.Data;
using DoPatch.Tables;
using DoPatch.Tools;
using WelviLin;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace DoPatch.Tools
{
    /// <summary>
    /// 檢查CRC的管理類
    /// </summary>
    public class CheckCRCManager
    {
        /// <summary>
        /// Uses double-checked creation under the static locker. The constructor runs once per
        /// process, which also keeps Cancel subscribed to MainForm.evt_Cancel exactly once.
        /// </summary>
        protected static CheckCRCManager _Instance;
        /// <summary>
        /// 單例方法
        /// </summary>
        public static CheckCRCManager Instance
        {
            get
            {
                if (_Instance == null)
                {
                    lock (locker)
                    {
                        if (_Instance == null)
                        {
                            _Instance = new CheckCRCManager();
                        }

                    }

                }
                return _Instance;
            }
        }

        /// <summary>
        /// 更新通知事件
        /// </summary>
        public System.Action<object> evt_Update;

        /// <summary>
        /// 錯誤通知事件
        /// </summary>
        public System.Action<object, Action<string>,string> evt_Error;

        /// <summary>
        /// 完成通知事件
        /// </summary>
        public System.Action<object, System.Action> evt_Done;

        /// <summary>
        /// 通知取消事件
        /// </summary>
        public System.Action evt_Cancel;

       
        /// <summary>
        /// The fixed worker count; the CRCDatas lists, childThreads and checkers are all sized by
        /// it.
        /// </summary>
        public const int ThreadNum = 4;
          /// <summary>
        /// 所有的child子線程
        /// </summary>
        protected Thread[] childThreads = new Thread[ThreadNum];
        /// <summary>
        /// 存储child线程的检查器
        /// </summary>
        private CRC32Checker[] checkers = new CRC32Checker[ThreadNum];
        /// <summary>
        /// 關閉線程使用的pause flag
        /// </summary>
        private CancellationTokenSource cts;
        /// <summary>
        /// 通知Thread 中止的cancel
        /// </summary>
        private CancellationTokenSource cts_Form;
        /// <summary>
        /// 預計要檢查的CRC表
        /// </summary>
        private CRCTable serverTable;
        /// <summary>
        /// 檢查後用來接指地方File的CRC的表格
        /// </summary>
        private CRCTable clientTable_new;
        /// <summary>
        /// 需要提交更新的Unity表格
        /// </summary>
        public List<CRCData> unityNeedUpdate = new List<CRCData>();

        /// <summary>
        /// 需要提交的更新的一般檔案表格
        /// </summary>
        public List<CRCData> normalNeedUpdate = new List<CRCData>();

        /// <summary>
        /// 需要提交更新的DO/SDVX/DDR檔案表格
        /// </summary>
        public List<CRCData> doNeedUpdate = new List<CRCData>();

        /// <summary>
        /// 需要提交的更新的
        /// </summary>
        public List<CRCData> allNeedUpdate = new List<CRCData>();

        /// <summary>
        /// 输出输出检查的CRCTable
        /// </summary>
        private Dictionary<string, Dictionary<string, CRCData>> outputDatas = new Dictionary<string, Dictionary<string, CRCData>>();

        /// <summary>
        /// 總需要檢查的檔案數量
        /// </summary>
        private volatile int totalCheck;

        /// <summary>
        /// 已经檢查的檔案數量
        /// </summary>
        private volatile int nowCheck;

        /// <summary>
        /// UI信息
        /// </summary>
        private CheckManagerInfo managerUpdateInfo;

        /// <summary>
        /// 管理者整體UI Sw
        /// </summary>
        private System.Diagnostics.Stopwatch sw_manager = new Stopwatch();

        /// <summary>
        /// UI更新時間
        /// </summary>
        private System.Windows.Forms.Timer UITimer = new System.Windows.Forms.Timer();

        /// <summary>
        /// UI事件Handler
        /// </summary>
        private EventHandler UpdateHandler;

        /// <summary>
        /// 完成事件
        /// </summary>
        private Action DoneCallback;

        /// <summary>
        /// 出錯事件
        /// </summary>
        private Action<string> ErrorCallback;

        /// <summary>
        /// Log字符串名
        /// </summary>
        string logFormat = "Dir:.\\{0,-15}, File:{1,-30}, CRC_Local:{2,-10}, CRC_Server:{3,-10}";
        /// <summary>
        /// 構造函數
        /// </summary>
        private CheckCRCManager()
        {
            // The main info shows 0 of 100 in state None, using the form's stopwatch, until
            // ManagerCheckStart sets the real total.
            CheckThreadInfo info = new CheckThreadInfo(0, MainForm.sw_Form, 0, 100, MainForm.PatchState.None, string.Empty);
            managerUpdateInfo = new CheckManagerInfo(info, ThreadNum);
            // Because this subscription is made in the singleton constructor, a form cancel
            // reaches Cancel during any run.
            MainForm.evt_Cancel += Cancel;
        }
        
        /// <summary>
        /// 檢查CRCManager
        /// </summary>
        public void ManagerCheckStart(object obj, Action doneCallback, Action<string> errorCallback)
        {
            // All state from any earlier run is reset here. The lists and outputDatas are cleared,
            // and new cancel sources are made, so a retry starts from nothing. Workers of a run
            // that stopped on an error end their current file first.
            while (!allIdle)
            {
                // DoEvents keeps the UI thread pumping messages while it waits, so the form stays
                // responsive.
                Application.DoEvents();
            }
            sw_manager.Reset();
            sw_manager.Start();
            DoneCallback = doneCallback;
            ErrorCallback = errorCallback;
            nowCheck = 0;
            totalCheck = 0;
            outputDatas.Clear();
            normalNeedUpdate.Clear();
            unityNeedUpdate.Clear();
            doNeedUpdate.Clear();
            allNeedUpdate.Clear();
            // Each run gets fresh token sources. cts is cancelled by a failing worker and cts_Form
            // by a form cancel, and ManagerCheckUpdate tells the two apart to choose between the
            // error path and the silent stop.
            cts = new CancellationTokenSource();
            cts_Form = new CancellationTokenSource();

            // obj is expected to be a CheckManagerParameter. Each table path is its directory
            // joined with the description text of its table type.
            CheckManagerParameter parameter = obj as CheckManagerParameter;
            string serverTablePath = PathTool.PathCombine(parameter.ServerFileDir, EnumExtenstions.GetDescription(parameter.ServerFileType));
            string clientTablePath = PathTool.PathCombine(parameter.ClientFileDir, EnumExtenstions.GetDescription(parameter.ClientFileType));

            // If the server table cannot be loaded, the exception leaves this method after the
            // lists have been cleared and before any worker starts.
            try
            {
                serverTable = new CRCTable(serverTablePath);
                Program.SetCRCTable(serverTable, parameter.ServerFileType);
            }
            catch (Exception e)
            {
                throw e;
            }

            List<CRCData>[] CRCDatas = new List<CRCData>[ThreadNum];
            int index = 0;
            for (int i = 0; i < CRCDatas.Length; i++)
            {
                CRCDatas[i] = new List<CRCData>();
            }
            // A client table already stored in Program is reused. Only when that slot is null is
            // the file read, and a missing file gives an empty table, so every server file is then
            // queued.
            CRCTable clientTable = null;
            if (Program.GetCRCTable(parameter.ClientFileType) == null)
            {
                if (File.Exists(clientTablePath))
                {
                    clientTable = new CRCTable(clientTablePath);
                }
                else
                {
                    clientTable = new CRCTable();
                }
            }
            else
            {
                clientTable = Program.GetCRCTable(parameter.ClientFileType);
            }

            // clientTable_new uses lowercased keys. It first receives every client entry the
            // server table still lists, before the Unity filter runs, so entries of both kinds
            // carry over and unlisted ones are dropped. Two server keys that differ only in case
            // map to one lowercased key, which makes Add throw.
            clientTable_new = new CRCTable();
            foreach (var dirEntry in serverTable.Datas)
            {
                foreach (var fileEntry in dirEntry.Value)
                {
                    string dir = dirEntry.Key.ToLower();
                    string file = fileEntry.Key.ToLower();
                    if (clientTable.Datas.ContainsKey(dir) && clientTable.Datas[dir].ContainsKey(file))
                    {
                        if(clientTable_new.Datas.ContainsKey(dir))
                        {
                            clientTable_new.Datas[dir].Add(file,clientTable.Datas[dir][file]);
                        }
                        else
                        {
                            Dictionary<string, CRCData> temp = new Dictionary<string, CRCData>();
                            temp.Add(file, clientTable.Datas[dir][file]);
                            clientTable_new.Datas.Add(dir, temp);
                        }
                    }
                    if (parameter.Type==CheckManagerParameter.CheckType.Unity)
                    {
                        if (dirEntry.Key.Length < @"\unity".Length)
                        {
                            continue;
                        }
                        if (dirEntry.Key.Substring(0, @"\unity".Length).ToLower()!=@"\unity")
                        {
                            continue;
                        }
                    }
                    else
                    {
                        if (dirEntry.Key.Length >= @"\unity".Length)
                        {
                            if (dirEntry.Key.Substring(0, @"\unity".Length).ToLower()==@"\unity")
                            {
                                continue;
                            }
                        }
                    }
                    // A file is queued when the client table lacks it or records a different CRC.
                    // Files whose recorded CRC matches are not read again and never reach
                    // outputDatas, so they cannot appear in the need-update lists. Queued files
                    // are dealt round-robin: ten files give lists of 3, 3, 2 and 2 for workers 0
                    // to 3.
                    if (!clientTable.Datas.ContainsKey(dir) || !clientTable.Datas[dir].ContainsKey(file) || serverTable.Datas[dirEntry.Key][fileEntry.Key].CRC != clientTable.Datas[dir][file].CRC)
                    {
                        CRCDatas[index].Add(fileEntry.Value);
                        index = (index + 1) % ThreadNum;
                        totalCheck++;
                    }
                }
            }
            // The same clientTable_new instance is stored in Program before the workers start, so
            // the workers' locked updates are seen through Program.GetCRCTable.
            Program.SetCRCTable(clientTable_new, parameter.ClientFileType);
            managerUpdateInfo.MainInfo.UpdateInfo(nowCheck, totalCheck, MainForm.PatchState.Checking, "檢查CRC開始");
            // Each worker gets its slot number, which picks its checker and progress slot, plus
            // its own list, so no two workers read the same file.
            for (int i = 0; i < CRCDatas.Length; i++)
            {
                CheckThreadParameter threadParameter = new CheckThreadParameter(i, CRCDatas[i], parameter.ServerFileType);
                childThreads[i] = new Thread(ThreadCheckStart);
                childThreads[i].IsBackground = true;//设置为后台线程,避免线程阻塞
                childThreads[i].Start(threadParameter);
            }

            // A Forms timer ticks on the UI thread, so ManagerCheckUpdate and the events it raises
            // run there. Its handler is attached once per run and removed when the run ends.
            UITimer.Interval = 5;
            UpdateHandler = ManagerCheckUpdate;
            UITimer.Tick += UpdateHandler;
            UITimer.Start();
        }
        /// <summary>
         /// 管理CRCChecker狀態的方法
         /// </summary>
         private void ManagerCheckUpdate(object obj, EventArgs myEventArgs)
        {
            // Progress is reported while any worker is alive and neither token is cancelled. The
            // first tick that finds all workers finished, or either token set, ends the run, so
            // the final branch runs once per run.
            if(!allIdle&&!cts.Token.IsCancellationRequested&&!cts_Form.Token.IsCancellationRequested)
            {
                managerUpdateInfo.MainInfo.UpdateInfo(nowCheck, totalCheck, MainForm.PatchState.Checking, "檢查中");
                if (evt_Update != null)
                {
                    evt_Update(managerUpdateInfo);
                }
            }
            else
            {
                if (UITimer.Enabled)
                {
                    // The handler is detached before the timer stops, so the next run attaches a
                    // single handler.
                    UITimer.Tick -= UpdateHandler;
                    UITimer.Stop();
                }
                if (cts_Form.Token.IsCancellationRequested)
                {
                    PatchDebug.LogWarning("ManagerCheckStart方法被要求中止，停止所有子線程");
                }
                else
                {
                    // A worker exception cancels cts, and the timer stops as soon as that is seen,
                    // even while other workers are still on their current file. evt_Error receives
                    // the prompt text and the error callback passed to ManagerCheckStart.
                    if (cts.Token.IsCancellationRequested)
                    {
                        PatchDebug.LogWarning("ManagerCheckStart方法被中止，停止所有子線程");
                        managerUpdateInfo.MainInfo.UpdateInfo(nowCheck, totalCheck, MainForm.PatchState.CheckError, "檢查出現錯誤");
                        if (evt_Error != null)
                        {
                            string ErrorString = "檢查檔案時出現錯誤，更新失敗，是否再次檢查?";
                            evt_Error(managerUpdateInfo, ErrorCallback, ErrorString);
                        }
                    }
                    else
                    {
                        StringBuilder sb = new StringBuilder();
                        foreach (var dirEntry in outputDatas)
                        {
                            foreach (var fileEntry in dirEntry.Value)
                            {
                                if (outputDatas[dirEntry.Key][fileEntry.Key].CRC != serverTable.Datas[dirEntry.Key][fileEntry.Key].CRC)
                                {
                                    if (dirEntry.Key.Length>=@"\unity".Length&&dirEntry.Key.Substring(0,@"\unity".Length).ToLower()==@"\unity")
                                    {
                                        unityNeedUpdate.Add(serverTable.Datas[dirEntry.Key][fileEntry.Key]);
                                    }
                                    else if (serverTable.Datas[dirEntry.Key][fileEntry.Key].FILE.ToLower() == Program.config.ExecuteProgram.ToLower())
                                    {
                                        doNeedUpdate.Add(serverTable.Datas[dirEntry.Key][fileEntry.Key]);
                                    }
                                    else
                                    {
                                        normalNeedUpdate.Add(serverTable.Datas[dirEntry.Key][fileEntry.Key]);
                                    }
                                    allNeedUpdate.Add(serverTable.Datas[dirEntry.Key][fileEntry.Key]);
                                    // CRCs are zero-padded to ten digits, so 12345 prints as
                                    // 0000012345. logFormat left-aligns the fields in columns of
                                    // 15, 30, 10 and 10 characters.
                                    string str = string.Format(logFormat, fileEntry.Value.DIR, fileEntry.Value.FILE, outputDatas[dirEntry.Key][fileEntry.Key].CRC.ToString("D10"), serverTable.Datas[dirEntry.Key][fileEntry.Key].CRC.ToString("D10"));
                                    sb.AppendLine(str);
                                   
                                }
                            }
                        }
                        sw_manager.Stop();
                        managerUpdateInfo.MainInfo.UpdateInfo(nowCheck, totalCheck, MainForm.PatchState.CheckOver, "檢查CRC完成");
                        if (evt_Done != null)
                        {
                            evt_Done(managerUpdateInfo, DoneCallback);
                        }
                    }

                }
            }
        }

        /// <summary>
        /// 檢查CRCChecker狀態子線程
        /// </summary>
        /// <param name="obj">參數</param>
        private void ThreadCheckStart(object obj)
        {
            // Runs on its worker thread. A checker is created once per slot and reused across
            // runs. Its events are attached here and detached in finally, so handlers do not pile
            // up over repeated runs.
            CheckThreadParameter parameter = obj as CheckThreadParameter;

            if (checkers[parameter.ThreadNum] == null)
            {
                checkers[parameter.ThreadNum] = new CRC32Checker(parameter.ThreadNum);
            }
            checkers[parameter.ThreadNum].evt_Update += ThreadCheckUpdate;
            checkers[parameter.ThreadNum].evt_Done += ThreadCheckDone;
            checkers[parameter.ThreadNum].evt_Error += ThreadCheckError;
            try
            {
                for (int i = 0; i < parameter.CRCDatas.Count; i++)
                {
                    // Cancellation is checked only between files, so a worker stops after the file
                    // it is on.
                    if (cts.Token.IsCancellationRequested || cts_Form.Token.IsCancellationRequested)
                    {
                        return;
                    }

                    CRCData crcData = parameter.CRCDatas[i];
                    //提交某个文件的检查
                    CRCData checkedCRCData = checkers[parameter.ThreadNum].CalFileCRCData(crcData.DIR, crcData.FILE); 
                    //只是lock同一块内存资源,每个线程都在等待并排队
                    lock (locker) 
                    {
                        // Four workers write these two tables at once, so both are updated inside
                        // the same lock. outputDatas keeps the checker's spelling of DIR and FILE,
                        // which the done branch later looks up in serverTable.
                        if (outputDatas.ContainsKey(checkedCRCData.DIR)) 
                        {
                            //已存在key值则覆盖,Add
                            if (outputDatas[checkedCRCData.DIR].ContainsKey(checkedCRCData.FILE))
                            {
                                outputDatas[checkedCRCData.DIR][checkedCRCData.FILE] = checkedCRCData;
                            }
                            //新的key值就增加
                            else
                            {
                                outputDatas[checkedCRCData.DIR].Add(checkedCRCData.FILE, checkedCRCData); 
                            }
                        }
                        //当前Dir没有则增加
                        else 
                        {
                            Dictionary<string, CRCData> temp = new Dictionary<string, CRCData>();
                            temp.Add(checkedCRCData.FILE, checkedCRCData);
                            outputDatas.Add(checkedCRCData.DIR, temp);
                        }

                        // Lowercase keys match how ManagerCheckStart built clientTable_new, so a
                        // fresh result replaces the carried-over client entry instead of sitting
                        // beside it.
                        if (clientTable_new.Datas.ContainsKey(checkedCRCData.DIR.ToLower()))
                        {
                            if (clientTable_new.Datas[checkedCRCData.DIR.ToLower()].ContainsKey(checkedCRCData.FILE.ToLower()))
                            {
                                clientTable_new.Datas[checkedCRCData.DIR.ToLower()][checkedCRCData.FILE.ToLower()] = checkedCRCData;
                            }
                            else
                            {
                                clientTable_new.Datas[checkedCRCData.DIR.ToLower()].Add(checkedCRCData.FILE.ToLower(), checkedCRCData);
                            }
                        }
                        else
                        {
                            Dictionary<string, CRCData> temp = new Dictionary<string, CRCData>();
                            temp.Add(checkedCRCData.FILE.ToLower(), checkedCRCData);
                            clientTable_new.Datas.Add(checkedCRCData.DIR.ToLower(), temp);
                        }
                    }
                    

                }


            }
            catch (Exception e)
            {
                // Any exception, whether from the checker or the table writes, cancels cts. That
                // stops the other workers at their next file and sends ManagerCheckUpdate to the
                // error path.
                PatchDebug.LogWarning("ThreadCheckStart方法出現錯誤" + e.Message);
                cts.Cancel();
            }
            finally
            {
                checkers[parameter.ThreadNum].evt_Update -= ThreadCheckUpdate;
                checkers[parameter.ThreadNum].evt_Done -= ThreadCheckDone;
                checkers[parameter.ThreadNum].evt_Error -= ThreadCheckError;
            }

        }

        /// <summary>
        /// 檢查更新
        /// </summary>
        /// <param name="obj"></param>
        private void ThreadCheckUpdate(object obj)
        {
            // Stores the latest snapshot for that worker's slot. The timer tick passes ChildInfoes
            // along inside managerUpdateInfo when it raises evt_Update.
            CheckThreadInfo info = obj as CheckThreadInfo;
            managerUpdateInfo.ChildInfoes[info.ThreadNum] = info;
        }

        /// <summary>
        /// 檢查完成
        /// </summary>
        /// <param name="obj"></param>
        private void ThreadCheckDone(object obj)
        {
            CheckThreadInfo info = obj as CheckThreadInfo;
            managerUpdateInfo.ChildInfoes[info.ThreadNum] = info;
            // nowCheck is volatile, but ++ is a separate read and write, so the increment is
            // locked to keep the four workers from losing counts.
            lock (locker)
            {
                nowCheck++;
            }
        }


        /// <summary>
        /// 檢查出錯
        /// </summary>
        /// <param name="obj"></param>
        private void ThreadCheckError(object obj)
        {
            CheckThreadInfo info = obj as CheckThreadInfo;
            managerUpdateInfo.ChildInfoes[info.ThreadNum] = info;

        }

        private bool allIdle
        {
            get
            {
                // Slots never started count as idle, so this is true before the first run and
                // after all workers have exited.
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
                return true;
            }
        }


        /// <summary>
        /// 設置取消狀態
        /// </summary>
        private void Cancel()
        {
            // Called through MainForm.evt_Cancel. The form token is set first, so workers stop at
            // their next file and no later tick reports done or error. Then the timer is detached,
            // each checker is cancelled, listeners are told, and messages are pumped until all
            // workers exit. Before any run, cts_Form is null and there are no threads, so only
            // evt_Cancel fires.
            if (cts_Form != null)
            {
                cts_Form.Cancel();
            }
            if (UITimer.Enabled)
            {
                UITimer.Tick -= UpdateHandler;
                UITimer.Stop();
            }

            for (int i = 0; i < checkers.Length; i++)
            {
                if (checkers[i] != null)
                {
                    checkers[i].Cancel();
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
        //运行鍺锁
        protected static object locker = new object();
    }
}
