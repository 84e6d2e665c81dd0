/*
 * Runs a game patcher's update pipeline and shows its progress on this borderless form. The
 * constructor wires the event handlers, starts a 100 ms UI timer and calls StartPatch. The steps
 * then chain one into the next: FirstDownload, ComparePatchCRC, PatchCoreDownload, ShowForm,
 * ReadTable, then either a self-restart or DeleteServerFile, CompareUnityCRC,
 * UnityGameFileDownload, CompareSourceCRC, SourcePackageDownload, ExtractPackage,
 * CompareNormalCRC, NormalGameFileDownload, DoExeDownload and FinishPatch. Each step hands the
 * next one to a singleton manager as its completion callback, together with an error handler. The
 * managers raise events whose handlers store a snapshot and nowState under Program.locker, and the
 * timer redraws from them. The CancellationTokenSource held in cts is checked before any
 * completion callback chains to the next step.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using System.Runtime.InteropServices;
using DoPatch.CustomControl;
using DoPatch.Data;
using DoPatch.Tables;
using DoPatch.Tools;
using DoPatch.Properties;
using DoPatch.MainProgram;
using WelviLin;
using GameStart = WelviLin.Patch.GameStart;

namespace DoPatch {
    public partial class MainForm : Form {
        /// <summary>
        /// Window message that SetBarState sends to the native progress bar handle, with the
        /// BarState value as the wParam, to change the bar's display state.
        /// </summary>
        private const int WM_SETPROGRESSBARSTATE = 0x0410;
        /// <summary>
        /// These numbers are passed as-is to SendMessage, so changing them changes what the native
        /// control is told to show, not just a label in this code.
        /// </summary>
        private enum BarState { Normal = 1, Error = 2, Warning = 3 };
        /// <summary>
        /// Last state sent through SetBarState. A call that asks for the same state skips
        /// SendMessage entirely. The field is shared by every bar passed in, and in this file that
        /// is only DPbar_DownloadAll.
        /// </summary>
        private BarState nowBarState = BarState.Normal;
        /// <summary>
        /// The phase that UpdateUI renders on each tick. The managers supply it through their info
        /// objects, and ReadyStartGame sets it locally. None, and any value without a case, falls
        /// to the default branch, which leaves the controls as they are.
        /// </summary>
        public enum PatchState { None, Cancel, Downloading, DownloadOver, DownloadError, Checking, CheckOver, CheckError, Createing, CreateOver, CreateError, ZipExtracting, ZipExtractOver, ZipExtractError, ReadyStartGame };
        /// <summary>
        /// A new source is created by each StartPatch. CancelPatch and AutoRestart cancel it, and
        /// the completion handlers, ShowForm, ReadTable and DeleteServerFile check whichever source
        /// is current when they run.
        /// </summary>
        private CancellationTokenSource cts;
        /// <summary>
        /// Set true only by ReadyStartGame and cleared by CancelPatch and AutoRestart.
        /// btn_StartGame_Click uses it to choose between launching the game and restarting the
        /// patch run.
        /// </summary>
        private bool patchSuccess;
        /// <summary>
        /// Cursor position, in form client coordinates, at the moment the left button went down.
        /// MainForm_MouseMove measures drag offsets from it.
        /// </summary>
        private Point MousePt;
        /// <summary>
        /// True only between a left-button down and the matching up, so plain mouse movement does
        /// not move the form.
        /// </summary>
        private bool canMove = false;
        /// <summary>
        /// Latest snapshot from DownloadManager. It is null until the first download event arrives,
        /// and it is read by the download and cancel UI methods.
        /// </summary>
        private DownloadManagerInfo downloadInfo;
        /// <summary>
        /// Latest snapshot from CheckCRCManager. It is written together with nowState, so a check
        /// phase is never rendered before a matching snapshot exists.
        /// </summary>
        private CheckManagerInfo checkInfo;
        /// <summary>
        /// Latest snapshot from CreateCRCManager. Unlike the other three snapshots, it carries its
        /// state and progress directly instead of through a MainInfo object.
        /// </summary>
        private CreateCRCTxtInfo createInfo;
        /// <summary>
        /// Latest snapshot from ZipManager, read by the three zip UI methods.
        /// </summary>
        private ZipManagerInfo zipInfo;
        /// <summary>
        /// Rebuilt on every download UI tick from MainInfo.FileSize. The initial instance is only a
        /// placeholder until the first tick replaces it.
        /// </summary>
        private FileSizeData totalDownload = new FileSizeData();
        /// <summary>
        /// Rebuilt on every download UI tick as MainInfo.NowSize plus every worker's NowSize.
        /// </summary>
        private FileSizeData nowDownload = new FileSizeData();
        /// <summary>
        /// Written by the manager event handlers, by ReadyStartGame and by UpdateCancelInfo, and
        /// read by UpdateUI on the timer.
        /// </summary>
        private PatchState nowState = PatchState.None;
        /// <summary>
        /// Parsed from god_del.txt in ReadTable and supplies the news page address, the register
        /// page address and the delete list. It stays null until ReadTable succeeds.
        /// </summary>
        private DelTable delTable;
        /// <summary>
        /// Set by PatchCoreDownload when the patch program itself is in the download list.
        /// ReadTable combines it with a version comparison to decide on a self-restart.
        /// </summary>
        bool newPatch = false;
        /// <summary>
        /// Set by PatchCoreDownload when a config table is in the download list. On its own, it
        /// forces the self-restart in ReadTable.
        /// </summary>
        bool newConfig = false;
        /// <summary>
        /// Cleared by CheckPlayer if ExecuteProgram already exists at startup. While it stays true
        /// and unity\wedo.exe appears, the later steps re-enable the start button instead of
        /// showing the busy hint.
        /// </summary>
        bool isNewPlayer = true;
        bool needRestart = false;
        /// <summary>
        /// Set only by PatchProgramUpdate. MainForm_Closed then launches the updater or a fresh
        /// patcher before the process exits.
        /// </summary>
        bool restarting = false;

        // Label 陣列
        Label[] lab_DownloadStates;
        /// <summary>
        /// Index i of lab_DownloadStates, lab_TakeTimes and bar_Downloads all describe worker i.
        /// With four entries each, a per-worker loop must not go past index 3.
        /// </summary>
        Label[] lab_TakeTimes;
        // ProgressBar 陣列
        ProgressBar[] bar_Downloads;

        // thread 開啟的 message box 如果要關閉需要用 windows title 找到視窗再關閉。
        private string msgTitle;

        /// <summary>
        /// Created in OpenLogoForm and closed by the first ShowForm call, which then sets it to
        /// null. Later ShowForm calls skip the logo block because of that.
        /// </summary>
        private LogoForm logo;

        /// <summary>
        /// Created on the first click of the terms button and reused on every later click.
        /// </summary>
        private LicenseForm license;

        /// <summary>
        /// The order matters here. Controls must exist before the arrays and events are built, and
        /// the handlers must be attached before StartPatch starts any manager, so no early event is
        /// lost. The designer leaves the form at Opacity 0 and TopMost, and it only becomes visible
        /// in ShowForm.
        /// </summary>
        public MainForm() {
            InitializeComponent();

            // Creates the logo form and restarts watch_logo. ShowForm later uses watch_logo to
            // keep the logo up for a minimum time.
            OpenLogoForm();

            InitFormParameter();

            SetLicenseCheckImage();

            SetVersionLab();

            // Runs after InitializeComponent so that the combo box items exist. Setting
            // SelectedIndex here also fires cbBox_WindowsIdx_SelectedIndexChanged.
            SetWindowsType();

            // Must run before StartPatch. Downloads can create ExecuteProgram, so isNewPlayer has
            // to reflect what was on disk at launch.
            CheckPlayer();

            // 更新主UI
            StartUpdateUI(100);

            // 開始更新程序
            StartPatch();
        }
        // 創建 CRC 文件
        private void CreateCRCTxt() {

            // Each client table that is loaded is written to the current directory. A table that
            // is still null is skipped, so a run that never loaded it leaves its file untouched.
            // The method is called on close and before a restart from the start button.
            if (Program.clientCRCTable_Patch != null) {
                CRCTxtTool.CreateCRCFile(Program.clientCRCTable_Patch.Datas, CRCTable.CRCTableType.ClientLzssCRCTable_Patch, ".\\");
            }
            if (Program.clientCRCTable != null) {
                CRCTxtTool.CreateCRCFile(Program.clientCRCTable.Datas, CRCTable.CRCTableType.ClientLzssCRCTable, ".\\");
            }
            if (Program.clientCRCTable_Source != null) {
                CRCTxtTool.CreateCRCFile(Program.clientCRCTable_Source.Datas, CRCTable.CRCTableType.ClientLzssCRCTable_Source, ".\\");
            }
        }
        /// <summary>
        /// Static, and it measures the whole patch effort. StartPatch only starts it when it is not
        /// running, and Start on a stopped Stopwatch resumes from the elapsed time, so the time
        /// keeps accumulating across restarts.
        /// </summary>
        public static Stopwatch sw_Form = new Stopwatch();
        /// <summary>
        /// Measures how long the logo has been up, for the minimum display check in ShowForm.
        /// </summary>
        private Stopwatch watch_logo = new Stopwatch();       
        private void OpenLogoForm() {
            logo = new LogoForm();
            watch_logo.Reset();
            watch_logo.Start();
        }

        /// <summary>
        /// Routes UserInfo's message events to this form's box helpers, builds the per-worker
        /// control arrays, and attaches the same four kinds of handler to each of the four manager
        /// singletons. The subscriptions are never removed; the process ends through
        /// Environment.Exit in MainForm_Closed.
        /// </summary>
        private void InitFormParameter() {
            UserInfo.evt_MessageOK += MessageOK;
            UserInfo.evt_MessageYesNo += MessageYesNo;
            // The order of these arrays must stay the same as the order in lab_TakeTimes and
            // bar_Downloads, because the same index is used in all three.
            lab_DownloadStates = new Label[]{
                lab_DownloadState_1,
                lab_DownloadState_2,
                lab_DownloadState_3,
                lab_DownloadState_4};
            lab_TakeTimes = new Label[]{
                lab_TakeTime_1,
                lab_TakeTime_2,
                lab_TakeTime_3,
                lab_TakeTime_4
            };
            bar_Downloads = new ProgressBar[]{
                bar_Download_1,
                bar_Download_2,
                bar_Download_3,
                bar_Download_4};


            // The cancel event of each manager maps to UpdateCancelInfo. Whichever manager
            // cancels, the UI shows the same cancel screen.
            DownloadManager.Instance.evt_Cancel += UpdateCancelInfo;
            DownloadManager.Instance.evt_Update += UpdateDownloadInfo;
            DownloadManager.Instance.evt_Done += UpdateDownloadInfoOver;
            DownloadManager.Instance.evt_Error += UpdateDownloadInfoError;

            CheckCRCManager.Instance.evt_Cancel += UpdateCancelInfo;
            CheckCRCManager.Instance.evt_Update += UpdateCheckInfo;
            CheckCRCManager.Instance.evt_Done += UpdateCheckInfoOver;
            CheckCRCManager.Instance.evt_Error += UpdateCheckInfoError;

            CreateCRCManager.Instance.evt_Cancel += UpdateCancelInfo;
            CreateCRCManager.Instance.evt_Update += UpdateCreateCRCTxtInfo;
            CreateCRCManager.Instance.evt_Done += UpdateCreateCRCTxtInfoOver;
            CreateCRCManager.Instance.evt_Error += UpdateCreateCRCTxtInfoError;

            ZipManager.Instance.evt_Cancel += UpdateCancelInfo;
            ZipManager.Instance.evt_Update += UpdateZipExtractInfo;
            ZipManager.Instance.evt_Done += UpdateZipExtractInfoOver;
            ZipManager.Instance.evt_Error += UpdateZipExtractInfoError;

        }
        /// <summary>
        /// A Windows Forms timer raises Tick on the UI thread, so UpdateUI can set control
        /// properties directly. At 100 ms that gives about ten redraws a second. The timer is not
        /// kept in a field and is never stopped.
        /// </summary>
        private void StartUpdateUI(int updateFeq) {
            System.Windows.Forms.Timer t = new System.Windows.Forms.Timer {
                Interval = updateFeq
            };
            t.Tick += UpdateUI;
            t.Start();
        }


        /// <summary>
        /// Reads nowState without taking the lock and dispatches on it to one renderer. Each
        /// renderer reads the snapshot that belongs to its phase.
        /// </summary>
        private void UpdateUI(object sender, EventArgs myEventArgs) {
            switch (nowState) {
                case PatchState.Cancel:
                    UpdateCancelUI();
                    break;
                case PatchState.Downloading:
                    UpdateDownloadUI();
                    break;
                case PatchState.DownloadOver:
                    UpdateDownloadOverUI();
                    break;
                case PatchState.DownloadError:
                    UpdateDownloadErrorUI();
                    break;
                case PatchState.Checking:
                    UpdateCheckUI();
                    break;
                case PatchState.CheckOver:
                    UpdateCheckOverUI();
                    break;
                case PatchState.CheckError:
                    UpdateCheckErrorUI();
                    break;
                case PatchState.Createing:
                    UpdateCreateUI();
                    break;
                case PatchState.CreateOver:
                    UpdateCreateOverUI();
                    break;
                case PatchState.CreateError:
                    UpdateCreateErrorUI();
                    break;
                case PatchState.ZipExtracting:
                    UpdateZipExtractUI();
                    break;
                case PatchState.ZipExtractOver:
                    UpdateZipExtractOverUI();
                    break;
                case PatchState.ZipExtractError:
                    UpdateZipExtractErrorUI();
                    break;
                case PatchState.ReadyStartGame:
                    UpdateReadyStartGame();
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// ---------------------------UpdataInfo---------------------------
        /// </summary>
        private void UpdateCancelInfo() {
            // Only records the phase. The next timer tick draws the cancel screen through
            // UpdateCancelUI.
            nowState = PatchState.Cancel;
        }
        /// <summary>
        /// Stores the snapshot and copies its phase into nowState inside one lock. The download
        /// renderers take the same lock, so they never see a state without its matching snapshot.
        /// </summary>
        private void UpdateDownloadInfo(object obj) {
            lock (Program.locker) {
                downloadInfo = obj as DownloadManagerInfo;
                nowState = downloadInfo.MainInfo.NowState;
            }

        }
        /// <summary>
        /// After storing the snapshot, the handler runs the next pipeline step that was passed to
        /// ManagerDownLoadStart, unless the current token is cancelled. This call is what chains
        /// one step to the next.
        /// </summary>
        private void UpdateDownloadInfoOver(object obj, Action callback) {
            lock (Program.locker) {
                downloadInfo = obj as DownloadManagerInfo;
                nowState = downloadInfo.MainInfo.NowState;
            }

            // The callback is null when the manager was started without a completion step, and in
            // that case the handler only records the state.
            if (callback != null) {
                if (!cts.Token.IsCancellationRequested)
                    callback();
            }
        }
        /// <summary>
        /// Error callbacks run whether or not cancellation was requested. They receive the
        /// manager's message and its retry flag, and the flag decides between AutoRestart and a
        /// message box in the step's error handler.
        /// </summary>
        private void UpdateDownloadInfoError(object obj, Action<string, bool> callback, string msg, bool retry) {
            lock (Program.locker) {
                downloadInfo = obj as DownloadManagerInfo;
                nowState = downloadInfo.MainInfo.NowState;
            }

            if (callback != null) {
                callback(msg, retry);
            }
        }
        /// <summary>
        /// Has the same lock pairing as UpdateDownloadInfo, but for the checker's snapshot.
        /// </summary>
        private void UpdateCheckInfo(object obj) {
            lock (Program.locker) {
                checkInfo = obj as CheckManagerInfo;
                nowState = checkInfo.MainInfo.NowState;
            }

        }
        /// <summary>
        /// Chains to the step given to ManagerCheckStart when the check finishes, unless the run
        /// was cancelled.
        /// </summary>
        private void UpdateCheckInfoOver(object obj, Action callback) {
            lock (Program.locker) {
                checkInfo = obj as CheckManagerInfo;
                nowState = checkInfo.MainInfo.NowState;
            }

            if (callback != null) {
                if (!cts.Token.IsCancellationRequested)
                    callback();
            }
        }
        /// <summary>
        /// The checker's error callbacks carry only a message. The step handlers answer by offering
        /// to repeat the same comparison.
        /// </summary>
        private void UpdateCheckInfoError(object obj, Action<string> callback, string msg) {
            lock (Program.locker) {
                checkInfo = obj as CheckManagerInfo;
                nowState = checkInfo.MainInfo.NowState;
            }

            if (callback != null) {
                callback(msg);
            }
        }
        /// <summary>
        /// The create snapshot exposes NowState directly rather than through MainInfo.
        /// </summary>
        private void UpdateCreateCRCTxtInfo(object obj) {
            lock (Program.locker) {
                createInfo = obj as CreateCRCTxtInfo;
                nowState = createInfo.NowState;
            }

        }
        /// <summary>
        /// Chains to the next step when the CRC text creation finishes, unless cancelled.
        /// </summary>
        private void UpdateCreateCRCTxtInfoOver(object obj, Action callback) {
            lock (Program.locker) {
                createInfo = obj as CreateCRCTxtInfo;
                nowState = createInfo.NowState;
            }

            if (callback != null) {
                if (!cts.Token.IsCancellationRequested)
                    callback();
            }
        }
        /// <summary>
        /// Passes the creator's error message on to its handler without checking cancellation.
        /// </summary>
        private void UpdateCreateCRCTxtInfoError(object obj, Action<string> callback, string msg) {
            lock (Program.locker) {
                createInfo = obj as CreateCRCTxtInfo;
                nowState = createInfo.NowState;
            }

            if (callback != null) {
                callback(msg);
            }
        }
        /// <summary>
        /// Stores the zip snapshot and its phase together under the lock.
        /// </summary>
        private void UpdateZipExtractInfo(object obj) {
            lock (Program.locker) {
                zipInfo = obj as ZipManagerInfo;
                nowState = zipInfo.MainInfo.NowState;
            }

        }
        /// <summary>
        /// Runs the continuation given to ManagerExtractStart, which in this form is DeletePackage
        /// followed by CompareNormalCRC, unless cancelled.
        /// </summary>
        private void UpdateZipExtractInfoOver(object obj, Action callback) {
            lock (Program.locker) {
                zipInfo = obj as ZipManagerInfo;
                nowState = zipInfo.MainInfo.NowState;
            }

            if (callback != null) {
                if (!cts.Token.IsCancellationRequested)
                    callback();

            }
        }
        /// <summary>
        /// Passes the extraction error message on; ExtractPackageError then continues the pipeline
        /// anyway.
        /// </summary>
        private void UpdateZipExtractInfoError(object obj, Action<string> callback, string msg) {
            lock (Program.locker) {
                zipInfo = obj as ZipManagerInfo;
                nowState = zipInfo.MainInfo.NowState;
            }

            if (callback != null) {
                callback(msg);
            }
        }

        //---------------------------UIState---------------------------

        private void UpdateCancelUI() {
            lock (Program.locker) {
                // A warning color on the overall bar marks the interval between the cancel request
                // and the next run.
                SetBarState(DPbar_DownloadAll, BarState.Warning);
                string stateAll = "正在中斷流程中，請稍候... ";
                lab_DownloadStateAll.Text = stateAll;

                // The elapsed time always comes from the download snapshot's stopwatch, whichever
                // manager raised the cancel.
                TimeSpan ts = downloadInfo.MainInfo.Watch.Elapsed;
                // Uses the Hours, Minutes and Seconds components, so 1 h 2 min 5 s shows
                // "01:02:05". Hours excludes whole days, so 25 hours shows as "01".
                string takeTime = String.Format("{0:00}:{1:00}:{2:00}", ts.Hours, ts.Minutes, ts.Seconds);
                lab_TakeTimeAll.Text = takeTime;
            }

        }
        /// <summary>
        /// Redraws the overall and per-worker download progress under the lock that the download
        /// event handlers use.
        /// </summary>
        private void UpdateDownloadUI() {
            lock (Program.locker) {
                SetBarState(DPbar_DownloadAll, BarState.Normal);
                DPbar_DownloadAll.Maximum = 100;
                // Total is the whole job size and done is the finished bytes plus each worker's
                // current bytes. The percentage is recomputed from these every tick rather than
                // kept as a running count.
                totalDownload = new FileSizeData(downloadInfo.MainInfo.FileSize);
                nowDownload = new FileSizeData(downloadInfo.MainInfo.NowSize);
                // This loop sums every worker's NowSize, not just the first four, so the total
                // stays right even when more workers exist than rows of controls.
                for (int i = 0; i < downloadInfo.ChildInfoes.Length; i++) {
                    nowDownload.Add(downloadInfo.ChildInfoes[i].NowSize);
                }

                int value = FileSizeData.PercentValue(nowDownload, totalDownload, DPbar_DownloadAll.Maximum);
                // ProgressBar.Value throws when set above Maximum, so a percentage over 100 is
                // clamped to 100 instead.
                if (value <= DPbar_DownloadAll.Maximum)
                    DPbar_DownloadAll.Value = value;
                else
                    DPbar_DownloadAll.Value = DPbar_DownloadAll.Maximum;

                // Picks the text for the kind of download. NormalDownload and DoDownload show the
                // same text, and an unknown type leaves the prefix empty.
                string dataType = string.Empty;
                switch (downloadInfo.MainInfo.NowDownloadType) {
                    case DownloadType.FirstDownload:
                        dataType = "檢查表格";
                        break;
                    case DownloadType.PackageSourceDownload:
                        dataType = "遊戲資源包";
                        break;
                    case DownloadType.PatchDownload:
                        dataType = "更新檔案";
                        break;
                    case DownloadType.UnityDownload:
                        dataType = "美麗世界";
                        break;
                    case DownloadType.NormalDownload:
                        dataType = "經典世界";
                        break;
                    case DownloadType.DoDownload:
                        dataType = "經典世界";
                        break;
                    default:
                        break;
                }
                // The percentage is computed again with a fixed scale of 100, so the text does not
                // depend on the bar's Maximum.
                string stateAll = string.Format("{0} 下載進度... {1}% ({2} / {3})", dataType, FileSizeData.PercentValue(nowDownload, totalDownload, 100), nowDownload.General, totalDownload.General);
                lab_DownloadStateAll.Text = stateAll;

                TimeSpan ts = downloadInfo.MainInfo.Watch.Elapsed;
                string takeTime = String.Format("{0:00}:{1:00}:{2:00}", ts.Hours, ts.Minutes, ts.Seconds);
                lab_TakeTimeAll.Text = takeTime;

                // Bounded by both the manager's thread count and the four rows of controls.
                // Workers past the fourth still count toward the overall total but get no row.
                for (int i = 0; i < DownloadManager.Instance.ThreadNum && i < bar_Downloads.Length; i++) {
                    bar_Downloads[i].Maximum = 100;
                    // The per-worker bar is also clamped, for the same ProgressBar range reason as
                    // the overall bar.
                    int value_child = FileSizeData.PercentValue(downloadInfo.ChildInfoes[i].NowSize, downloadInfo.ChildInfoes[i].FileSize, bar_Downloads[i].Maximum);
                    if (value_child <= bar_Downloads[i].Maximum)
                        bar_Downloads[i].Value = value_child;
                    else
                        bar_Downloads[i].Value = bar_Downloads[i].Maximum;

                    string stateChildI = string.Format("{0}，已下載完成{1}%", downloadInfo.ChildInfoes[i].Message, FileSizeData.PercentValue(downloadInfo.ChildInfoes[i].NowSize, downloadInfo.ChildInfoes[i].FileSize, 100));
                    lab_DownloadStates[i].Text = stateChildI;

                    TimeSpan ts_child = downloadInfo.ChildInfoes[i].Watch.Elapsed;
                    string takeTimeChildI = String.Format("{0:00}:{1:00}:{2:00}", ts_child.Hours, ts_child.Minutes, ts_child.Seconds);
                    lab_TakeTimes[i].Text = takeTimeChildI;

                }
            }
        }
        /// <summary>
        /// Forces the overall bar and every shown worker bar to 100 and shows the manager's closing
        /// message. No sizes are recomputed here.
        /// </summary>
        private void UpdateDownloadOverUI() {
            lock (Program.locker) {
                SetBarState(DPbar_DownloadAll, BarState.Normal);
                DPbar_DownloadAll.Maximum = 100;
                DPbar_DownloadAll.Value = 100;
                string stateAll = downloadInfo.MainInfo.Message;
                lab_DownloadStateAll.Text = stateAll;

                TimeSpan ts = downloadInfo.MainInfo.Watch.Elapsed;
                string takeTime = String.Format("{0:00}:{1:00}:{2:00}", ts.Hours, ts.Minutes, ts.Seconds);
                lab_TakeTimeAll.Text = takeTime;

                for (int i = 0; i < DownloadManager.Instance.ThreadNum && i < bar_Downloads.Length; i++) {
                    bar_Downloads[i].Maximum = 100;
                    bar_Downloads[i].Value = 100;
                    string stateChildI = downloadInfo.ChildInfoes[i].Message;
                    lab_DownloadStates[i].Text = stateChildI;

                    TimeSpan ts_child = downloadInfo.ChildInfoes[i].Watch.Elapsed;
                    string takeTimeChildI = String.Format("{0:00}:{1:00}:{2:00}", ts_child.Hours, ts_child.Minutes, ts_child.Seconds);
                    lab_TakeTimes[i].Text = takeTimeChildI;
                }
            }
        }
        /// <summary>
        /// On error, the overall bar keeps the partial value that was reached, but in the error
        /// color, while every worker bar resets to 0.
        /// </summary>
        private void UpdateDownloadErrorUI() {
            lock (Program.locker) {
                SetBarState(DPbar_DownloadAll, BarState.Error);
                DPbar_DownloadAll.Maximum = 100;
                totalDownload = new FileSizeData(downloadInfo.MainInfo.FileSize);
                nowDownload = new FileSizeData(downloadInfo.MainInfo.NowSize);
                for (int i = 0; i < downloadInfo.ChildInfoes.Length; i++) {
                    nowDownload.Add(downloadInfo.ChildInfoes[i].NowSize);
                }

                int value = FileSizeData.PercentValue(nowDownload, totalDownload, DPbar_DownloadAll.Maximum);
                if (value <= DPbar_DownloadAll.Maximum)
                    DPbar_DownloadAll.Value = value;
                else
                    DPbar_DownloadAll.Value = DPbar_DownloadAll.Maximum;

                string stateAll = downloadInfo.MainInfo.Message;
                lab_DownloadStateAll.Text = stateAll;

                TimeSpan ts = downloadInfo.MainInfo.Watch.Elapsed;
                string takeTime = String.Format("{0:00}:{1:00}:{2:00}", ts.Hours, ts.Minutes, ts.Seconds);
                lab_TakeTimeAll.Text = takeTime;

                for (int i = 0; i < DownloadManager.Instance.ThreadNum && i < bar_Downloads.Length; i++) {
                    bar_Downloads[i].Maximum = 100;
                    bar_Downloads[i].Value = 0;
                    string stateChildI = downloadInfo.ChildInfoes[i].Message;
                    lab_DownloadStates[i].Text = stateChildI;

                    TimeSpan ts_child = downloadInfo.ChildInfoes[i].Watch.Elapsed;
                    string takeTimeChildI = String.Format("{0:00}:{1:00}:{2:00}", ts_child.Hours, ts_child.Minutes, ts_child.Seconds);
                    lab_TakeTimes[i].Text = takeTimeChildI;

                }
            }
        }
        /// <summary>
        /// Check progress is counted in items, not bytes, and is shown as a plain Now / All ratio.
        /// </summary>
        private void UpdateCheckUI() {
            SetBarState(DPbar_DownloadAll, BarState.Normal);
            DPbar_DownloadAll.Maximum = 100;
            int valueAll = 0;
            // Integer math with a guard for zero: 37 of 120 gives 100 × 37 / 120 = 3700 / 120 =
            // 30. When AllProgress is 0 the value stays 0 instead of dividing by zero.
            if (checkInfo.MainInfo.AllProgress != 0)
                valueAll = DPbar_DownloadAll.Maximum * checkInfo.MainInfo.NowProgress / checkInfo.MainInfo.AllProgress;
            if (valueAll <= DPbar_DownloadAll.Maximum)
                DPbar_DownloadAll.Value = valueAll;
            else
                DPbar_DownloadAll.Value = DPbar_DownloadAll.Maximum;

            // With Maximum at 100, 100 × valueAll / Maximum is simply valueAll, so the 37 of 120
            // case shows "30% (37 / 120)".
            string stateAll = string.Format("檔案檢查進度... {0}% ({1} / {2})", 100 * valueAll / DPbar_DownloadAll.Maximum, checkInfo.MainInfo.NowProgress, checkInfo.MainInfo.AllProgress);
            lab_DownloadStateAll.Text = stateAll;

            TimeSpan ts = checkInfo.MainInfo.Watch.Elapsed;
            string takeTime = String.Format("{0:00}:{1:00}:{2:00}", ts.Hours, ts.Minutes, ts.Seconds);
            lab_TakeTimeAll.Text = takeTime;

            // Indexes bar_Downloads directly up to CheckCRCManager.ThreadNum, so this relies on
            // ThreadNum being no more than the four rows of controls.
            for (int i = 0; i < CheckCRCManager.ThreadNum; i++) {
                bar_Downloads[i].Maximum = 100;
                int valueChildI = 0;
                // Uses the same zero guard and integer scaling as the overall check bar, applied
                // per worker.
                if (checkInfo.ChildInfoes[i].AllProgress != 0)
                    valueChildI = bar_Downloads[i].Maximum * checkInfo.ChildInfoes[i].NowProgress / checkInfo.ChildInfoes[i].AllProgress;
                if (valueChildI <= bar_Downloads[i].Maximum)
                    bar_Downloads[i].Value = valueChildI;
                else
                    bar_Downloads[i].Value = bar_Downloads[i].Maximum;

                string stateChildI = string.Format("{0}，已檢查完成{1}%", checkInfo.ChildInfoes[i].Message, FileSizeData.PercentValue(checkInfo.ChildInfoes[i].NowProgress, checkInfo.ChildInfoes[i].AllProgress, 100));
                lab_DownloadStates[i].Text = stateChildI;

                TimeSpan ts_child = checkInfo.ChildInfoes[i].Watch.Elapsed;
                string takeTimeChildI = String.Format("{0:00}:{1:00}:{2:00}", ts_child.Hours, ts_child.Minutes, ts_child.Seconds);
                lab_TakeTimes[i].Text = takeTimeChildI;

            }
        }

        /// <summary>
        /// A finished check shows full bars and each worker's final message.
        /// </summary>
        private void UpdateCheckOverUI() {
            SetBarState(DPbar_DownloadAll, BarState.Normal);
            DPbar_DownloadAll.Maximum = 100;
            DPbar_DownloadAll.Value = 100;
            string stateAll = checkInfo.MainInfo.Message;
            lab_DownloadStateAll.Text = stateAll;

            TimeSpan ts = checkInfo.MainInfo.Watch.Elapsed;
            string takeTime = String.Format("{0:00}:{1:00}:{2:00}", ts.Hours, ts.Minutes, ts.Seconds);
            lab_TakeTimeAll.Text = takeTime;

            for (int i = 0; i < CheckCRCManager.ThreadNum; i++) {
                bar_Downloads[i].Maximum = 100;
                bar_Downloads[i].Value = 100;
                string stateChildI = checkInfo.ChildInfoes[i].Message;
                lab_DownloadStates[i].Text = stateChildI;

                TimeSpan ts_child = checkInfo.ChildInfoes[i].Watch.Elapsed;
                string takeTimeChildI = String.Format("{0:00}:{1:00}:{2:00}", ts_child.Hours, ts_child.Minutes, ts_child.Seconds);
                lab_TakeTimes[i].Text = takeTimeChildI;
            }
        }
        /// <summary>
        /// A failed check resets every bar to 0 in the error color and shows the checker's
        /// messages.
        /// </summary>
        private void UpdateCheckErrorUI() {
            SetBarState(DPbar_DownloadAll, BarState.Error);
            DPbar_DownloadAll.Maximum = 100;
            DPbar_DownloadAll.Value = 0;

            string stateAll = checkInfo.MainInfo.Message;
            lab_DownloadStateAll.Text = stateAll;

            TimeSpan ts = checkInfo.MainInfo.Watch.Elapsed;
            string takeTime = String.Format("{0:00}:{1:00}:{2:00}", ts.Hours, ts.Minutes, ts.Seconds);
            lab_TakeTimeAll.Text = takeTime;

            for (int i = 0; i < CheckCRCManager.ThreadNum; i++) {
                bar_Downloads[i].Maximum = 100;
                bar_Downloads[i].Value = 0;
                string stateChildI = checkInfo.ChildInfoes[i].Message;
                lab_DownloadStates[i].Text = stateChildI;

                TimeSpan ts_child = checkInfo.ChildInfoes[i].Watch.Elapsed;
                string takeTimeChildI = String.Format("{0:00}:{1:00}:{2:00}", ts_child.Hours, ts_child.Minutes, ts_child.Seconds);
                lab_TakeTimes[i].Text = takeTimeChildI;
            }
        }
        /// <summary>
        /// CRC text creation reports a single progress value, so only the overall bar and labels
        /// change and the worker rows keep whatever they showed last.
        /// </summary>
        private void UpdateCreateUI() {
            SetBarState(DPbar_DownloadAll, BarState.Normal);
            DPbar_DownloadAll.Maximum = 100;
            int value = 0;
            // Example: 5 of 8 gives 100 × 5 / 8 = 62. A total of 0 leaves the bar at 0.
            if (createInfo.AllProgress != 0)
                value = DPbar_DownloadAll.Maximum * createInfo.NowProgress / createInfo.AllProgress;
            if (value <= DPbar_DownloadAll.Maximum)
                DPbar_DownloadAll.Value = value;
            else
                DPbar_DownloadAll.Value = DPbar_DownloadAll.Maximum;

            // With Maximum fixed at 100, the percent shown equals the bar value.
            string stateAll = string.Format("正在寫入本地檢查資料，進度{0}%", 100 * value / DPbar_DownloadAll.Maximum);
            lab_DownloadStateAll.Text = stateAll;

            TimeSpan ts = createInfo.Watch.Elapsed;
            string takeTime = String.Format("{0:00}:{1:00}:{2:00}", ts.Hours, ts.Minutes, ts.Seconds);
            lab_TakeTimeAll.Text = takeTime;
        }
        /// <summary>
        /// Completion of the CRC text creation fills the overall bar and shows the creator's
        /// message.
        /// </summary>
        private void UpdateCreateOverUI() {
            SetBarState(DPbar_DownloadAll, BarState.Normal);
            DPbar_DownloadAll.Maximum = 100;
            DPbar_DownloadAll.Value = 100;
            string stateAll = createInfo.Message;
            lab_DownloadStateAll.Text = stateAll;

            TimeSpan ts = createInfo.Watch.Elapsed;
            string takeTime = String.Format("{0:00}:{1:00}:{2:00}", ts.Hours, ts.Minutes, ts.Seconds);
            lab_TakeTimeAll.Text = takeTime;
        }
        /// <summary>
        /// On failure the overall bar is emptied in the error color; the worker rows stay as they
        /// were.
        /// </summary>
        private void UpdateCreateErrorUI() {
            SetBarState(DPbar_DownloadAll, BarState.Error);
            DPbar_DownloadAll.Maximum = 100;
            DPbar_DownloadAll.Value = 0;

            string stateAll = createInfo.Message;
            lab_DownloadStateAll.Text = stateAll;

            TimeSpan ts = createInfo.Watch.Elapsed;
            string takeTime = String.Format("{0:00}:{1:00}:{2:00}", ts.Hours, ts.Minutes, ts.Seconds);
            lab_TakeTimeAll.Text = takeTime;
        }
        /// <summary>
        /// Extraction progress is counted in items per worker and overall, using the same
        /// zero-guarded integer scaling as the check view.
        /// </summary>
        private void UpdateZipExtractUI() {
            SetBarState(DPbar_DownloadAll, BarState.Normal);
            DPbar_DownloadAll.Maximum = 100;
            int value = 0;
            // A total of 0 keeps the overall value at 0.
            if (zipInfo.MainInfo.AllProgress != 0)
                value = DPbar_DownloadAll.Maximum * zipInfo.MainInfo.NowProgress / zipInfo.MainInfo.AllProgress;
            if (value <= DPbar_DownloadAll.Maximum)
                DPbar_DownloadAll.Value = value;
            else
                DPbar_DownloadAll.Value = DPbar_DownloadAll.Maximum;

            string stateAll = string.Format("資源解壓進度... {0}% ({1} / {2})", 100 * value / DPbar_DownloadAll.Maximum, zipInfo.MainInfo.NowProgress, zipInfo.MainInfo.AllProgress);
            lab_DownloadStateAll.Text = stateAll;

            TimeSpan ts = zipInfo.MainInfo.Watch.Elapsed;
            string takeTime = String.Format("{0:00}:{1:00}:{2:00}", ts.Hours, ts.Minutes, ts.Seconds);
            lab_TakeTimeAll.Text = takeTime;

            // Indexes the four-entry arrays up to ZipManager.ThreadNum, so this relies on
            // ZipManager using no more than four workers.
            for (int i = 0; i < ZipManager.ThreadNum; i++) {
                bar_Downloads[i].Maximum = 100;
                int valueChildI = 0;
                if (zipInfo.ChildInfoes[i].AllProgress != 0)
                    valueChildI = bar_Downloads[i].Maximum * zipInfo.ChildInfoes[i].NowProgress / zipInfo.ChildInfoes[i].AllProgress;
                if (valueChildI <= bar_Downloads[i].Maximum)
                    bar_Downloads[i].Value = valueChildI;
                else
                    bar_Downloads[i].Value = bar_Downloads[i].Maximum;

                string stateChildI = string.Format("{0}，已解壓完成{1}%", zipInfo.ChildInfoes[i].Message, FileSizeData.PercentValue(zipInfo.ChildInfoes[i].NowProgress, zipInfo.ChildInfoes[i].AllProgress, 100));
                lab_DownloadStates[i].Text = stateChildI;

                TimeSpan ts_child = zipInfo.ChildInfoes[i].Watch.Elapsed;
                string takeTimeChildI = String.Format("{0:00}:{1:00}:{2:00}", ts_child.Hours, ts_child.Minutes, ts_child.Seconds);
                lab_TakeTimes[i].Text = takeTimeChildI;
            }
        }
        /// <summary>
        /// A finished extraction shows full bars and each worker's final message.
        /// </summary>
        private void UpdateZipExtractOverUI() {
            SetBarState(DPbar_DownloadAll, BarState.Normal);
            DPbar_DownloadAll.Maximum = 100;
            DPbar_DownloadAll.Value = 100;
            string stateAll = zipInfo.MainInfo.Message;
            lab_DownloadStateAll.Text = stateAll;

            TimeSpan ts = zipInfo.MainInfo.Watch.Elapsed;
            string takeTime = String.Format("{0:00}:{1:00}:{2:00}", ts.Hours, ts.Minutes, ts.Seconds);
            lab_TakeTimeAll.Text = takeTime;

            for (int i = 0; i < ZipManager.ThreadNum; i++) {
                bar_Downloads[i].Maximum = 100;
                bar_Downloads[i].Value = 100;
                string stateChildI = zipInfo.ChildInfoes[i].Message;
                lab_DownloadStates[i].Text = stateChildI;

                TimeSpan ts_child = zipInfo.ChildInfoes[i].Watch.Elapsed;
                string takeTimeChildI = String.Format("{0:00}:{1:00}:{2:00}", ts_child.Hours, ts_child.Minutes, ts_child.Seconds);
                lab_TakeTimes[i].Text = takeTimeChildI;
            }

        }
        /// <summary>
        /// A failed extraction empties every bar in the error color. ExtractPackageError still
        /// moves the pipeline on.
        /// </summary>
        private void UpdateZipExtractErrorUI() {
            SetBarState(DPbar_DownloadAll, BarState.Error);
            DPbar_DownloadAll.Maximum = 100;
            DPbar_DownloadAll.Value = 0;

            string stateAll = zipInfo.MainInfo.Message;
            lab_DownloadStateAll.Text = stateAll;

            TimeSpan ts = zipInfo.MainInfo.Watch.Elapsed;
            string takeTime = String.Format("{0:00}:{1:00}:{2:00}", ts.Hours, ts.Minutes, ts.Seconds);
            lab_TakeTimeAll.Text = takeTime;

            for (int i = 0; i < ZipManager.ThreadNum; i++) {
                bar_Downloads[i].Maximum = 100;
                bar_Downloads[i].Value = 0;
                string stateChildI = zipInfo.ChildInfoes[i].Message;
                lab_DownloadStates[i].Text = stateChildI;

                TimeSpan ts_child = zipInfo.ChildInfoes[i].Watch.Elapsed;
                string takeTimeChildI = String.Format("{0:00}:{1:00}:{2:00}", ts_child.Hours, ts_child.Minutes, ts_child.Seconds);
                lab_TakeTimes[i].Text = takeTimeChildI;
            }
        }
        /// <summary>
        /// Redrawn on every tick while the phase stays ReadyStartGame, which holds until a manager
        /// event or a cancel changes nowState.
        /// </summary>
        private void UpdateReadyStartGame() {           
            SetBarState(DPbar_DownloadAll, BarState.Normal);
            DPbar_DownloadAll.Maximum = 100;
            DPbar_DownloadAll.Value = 100;
            lab_DownloadStateAll.Text = "下載完成，點擊開始";
        }

        //---------------------------Button State---------------------------
        public void Hint_Downloading() {
            // Swaps the start button to the busy image set with the fourth foreground image and
            // darkens both main buttons.
            btn_StartGame.BackgroundImage_Light = Resources.PATCH_A4_L1;
            btn_StartGame.BackgroundImage_Dark = Resources.PATCH_A4_d1;
            btn_StartGame.BackgroundImage_Normal = Resources.PATCH_A4_m1;
            btn_StartGame.Image_Light = Resources.PATCH_A4_L4;
            btn_StartGame.Image_Dark = Resources.PATCH_A4_d4;
            btn_StartGame.Image_Normal = Resources.PATCH_A4_m4;
            // The current images are assigned explicitly alongside NowState, so the darkened look
            // shows at once.
            btn_StartGame.NowState = ThreeColorButton.LightState.Dark;
            btn_StartGame.BackgroundImage = btn_StartGame.BackgroundImage_Dark;
            btn_StartGame.Image = btn_StartGame.Image_Dark;
            // Both the start and the check-all buttons get ClickAbled set to false while
            // downloading.
            btn_StartGame.ClickAbled = false;
            btn_CheckAll.NowState = ThreeColorButton.LightState.Dark;
            btn_CheckAll.BackgroundImage = btn_CheckAll.BackgroundImage_Dark;
            btn_CheckAll.Image = btn_CheckAll.Image_Dark;
            btn_CheckAll.ClickAbled = false;
        }
        /// <summary>
        /// Same as Hint_Downloading, except that the start button shows the third foreground image
        /// of the busy set during comparisons.
        /// </summary>
        public void Hint_CheckingHint() {
            btn_StartGame.BackgroundImage_Light = Resources.PATCH_A4_L1;
            btn_StartGame.BackgroundImage_Dark = Resources.PATCH_A4_d1;
            btn_StartGame.BackgroundImage_Normal = Resources.PATCH_A4_m1;
            btn_StartGame.Image_Light = Resources.PATCH_A4_L3;
            btn_StartGame.Image_Dark = Resources.PATCH_A4_d3;
            btn_StartGame.Image_Normal = Resources.PATCH_A4_m3;
            btn_StartGame.NowState = ThreeColorButton.LightState.Dark;
            btn_StartGame.BackgroundImage = btn_StartGame.BackgroundImage_Dark;
            btn_StartGame.Image = btn_StartGame.Image_Dark;
            btn_StartGame.ClickAbled = false;
            btn_CheckAll.NowState = ThreeColorButton.LightState.Dark;
            btn_CheckAll.BackgroundImage = btn_CheckAll.BackgroundImage_Dark;
            btn_CheckAll.Image = btn_CheckAll.Image_Dark;
            btn_CheckAll.ClickAbled = false;
        }
        /// <summary>
        /// Restores the start button's designer image set, switches both buttons back to Normal,
        /// and enables them.
        /// </summary>
        public void Hint_ReadyStartGame() {
            btn_StartGame.BackgroundImage_Light = Resources.PATCH_A5_L1;
            btn_StartGame.BackgroundImage_Dark = Resources.PATCH_A5_d1;
            btn_StartGame.BackgroundImage_Normal = Resources.PATCH_A5_m1;
            btn_StartGame.Image_Light = Resources.PATCH_A5_L2;
            btn_StartGame.Image_Dark = Resources.PATCH_A5_d2;
            btn_StartGame.Image_Normal = Resources.PATCH_A5_m2;
            btn_StartGame.NowState = ThreeColorButton.LightState.Normal;
            btn_StartGame.BackgroundImage = btn_StartGame.BackgroundImage_Normal;
            btn_StartGame.Image = btn_StartGame.Image_Normal;
            btn_StartGame.ClickAbled = true;
            btn_CheckAll.NowState = ThreeColorButton.LightState.Normal;
            btn_CheckAll.BackgroundImage = btn_CheckAll.BackgroundImage_Normal;
            btn_CheckAll.Image = btn_CheckAll.Image_Normal;
            btn_CheckAll.ClickAbled = true;
        }
        /// <summary>
        /// Uses the busy background with the fifth foreground image but leaves both buttons
        /// enabled. With patchSuccess false, a click on start then restarts the patch run instead
        /// of launching the game.
        /// </summary>
        public void Hint_ReStartPatch() {
            btn_StartGame.BackgroundImage_Light = Resources.PATCH_A4_L1;
            btn_StartGame.BackgroundImage_Dark = Resources.PATCH_A4_d1;
            btn_StartGame.BackgroundImage_Normal = Resources.PATCH_A4_m1;
            btn_StartGame.Image_Light = Resources.PATCH_A4_L5;
            btn_StartGame.Image_Dark = Resources.PATCH_A4_d5;
            btn_StartGame.Image_Normal = Resources.PATCH_A4_m5;
            btn_StartGame.NowState = ThreeColorButton.LightState.Normal;
            btn_StartGame.BackgroundImage = btn_StartGame.BackgroundImage_Normal;
            btn_StartGame.Image = btn_StartGame.Image_Normal;
            btn_StartGame.ClickAbled = true;
            btn_CheckAll.NowState = ThreeColorButton.LightState.Normal;
            btn_CheckAll.BackgroundImage = btn_CheckAll.BackgroundImage_Normal;
            btn_CheckAll.Image = btn_CheckAll.Image_Normal;
            btn_CheckAll.ClickAbled = true;
        }
        /// <summary>
        /// Launches the game once the terms are accepted. If ExecuteProgram exists, that program is
        /// used; otherwise unity\wedo.exe is used; if neither exists, the user is offered a full
        /// repair.
        /// </summary>
        public void GameStart() {

            // Only the exact value 1 counts as accepted. SetLicenseCheckImage treats any non-zero
            // value as checked.
            if (Program.licenseCheck != 1) {
                UserInfo.MessageOK("請先同意服務條款", "確認", MessageBoxIcon.Asterisk, null);
                return;
            }
            // This branch also needs loginserver.csvZ on disk, and it refuses to launch while
            // either game process is running.
            if (File.Exists(Program.config.ExecuteProgram)) {

                if (File.Exists("loginserver.csvZ")) {

                    // Process names are compared without their extension, for example "wedo" for
                    // unity\wedo.exe.
                    if (ProcessHelper.Instance.Exists(Path.GetFileNameWithoutExtension(Program.config.ExecuteProgram)) || ProcessHelper.Instance.Exists(Path.GetFileNameWithoutExtension("unity\\wedo.exe"))) {
                        UserInfo.MessageOK("遊戲程式已執行", "確認", MessageBoxIcon.Asterisk, null);
                        return;
                    }

                    try {
                        // The arguments are the login server IP and a screen flag. Combo index 0
                        // (full screen) sends 1, and index 1 (windowed) sends 0.
                        string argument = string.Format("{0} {1}", Program.loginServer.GetLoginServerIP(), Program.windowIdx == 0 ? 1 : 0);
                        Process.Start(Program.config.ExecuteProgram, argument);
                        PatchDebug.Log("開始遊戲");
                        // Reports the launch through ProcessLogHelper and saves the registry
                        // values before the form closes.
                        ProcessLogHelper.Instance.SendLog(new GameStart(), null);
                        Program.SetRegistValue();
                        // Closing runs MainForm_Closed, which writes the CRC files, uploads the
                        // log and exits the process.
                        this.Close();
                    }
                    catch (Exception e) {
                        PatchDebug.LogWarning("遊戲開啟失敗:" + e.Message);
                        // Yes runs CheckAll, a full re-verification; No cancels the run and shows
                        // the form.
                        UserInfo.MessageYesNo("遊戲開啟失敗，是否嘗試檔案修補來修正問題?", "警告", MessageBoxIcon.Error, CheckAll, CancelPatchAndShowForm);
                    }

                } else {

                    // A missing login server table is answered with the same repair choice as a
                    // failed launch.
                    UserInfo.MessageYesNo("找不到loginserver.csvZ表格，是否嘗試完整更新來修正問題?", "警告", MessageBoxIcon.Error, CheckAll, CancelPatchAndShowForm);
                    return;
                }
            } else if (File.Exists("unity\\wedo.exe")) {

                // This branch refuses to launch while the same process is already running.
                if (ProcessHelper.Instance.Exists(Path.GetFileNameWithoutExtension("unity\\wedo.exe"))) {
                    UserInfo.MessageOK("遊戲程式已執行", "確認", MessageBoxIcon.Asterisk, null);
                    return;
                }

                try {
                    // This program takes named arguments: the login server IP and port from the
                    // Unity-specific getters, and the same full-screen flag, 1 for combo index 0.
                    string argument = string.Format("-ip {0} -port {1} -screen-fullscreen {2}", Program.loginServer.GetUnityLoginServerIP(), Program.loginServer.GetUnityLoginServerPort(), Program.windowIdx == 0 ? 1 : 0);
                    // Unlike the first branch, a successful launch here leaves the patcher form
                    // open.
                    ProcessStartInfo startInfo = new ProcessStartInfo("unity\\wedo.exe", argument);
                    Process.Start(startInfo);
                    PatchDebug.Log("開始遊戲");
                    ProcessLogHelper.Instance.SendLog(new GameStart(), null);
                    Program.SetRegistValue();
                }
                catch (Exception e) {
                    PatchDebug.LogWarning("遊戲開啟失敗:" + e.Message);
                    UserInfo.MessageYesNo("遊戲開啟失敗，是否嘗試檔案修補來修正問題?", "警告", MessageBoxIcon.Error, CheckAll, CancelPatchAndShowForm);
                }

            } else {
                // Neither executable exists, so the only offered remedy is a full repair through
                // CheckAll.
                UserInfo.MessageYesNo("找不到遊戲主程式，是否嘗試檔案修補來修正問題?", "警告", MessageBoxIcon.Error, CheckAll, CancelPatchAndShowForm);
                return;
            }
        }
        //---------------------------OpenForm---------------------------
        /// <summary>
        /// 當要重新開啟遊戲時，thread 開啟的 message box 視窗不會自動關閉。
        /// 因此要用視窗 Title 找到對應的視窗後再關閉 message box。
        /// </summary>
        private void CloseThreadMessageBox() {
            // Closes the last background message box by its caption, then clears the title so the
            // same box is not searched for again.
            if (msgTitle != null && msgTitle != string.Empty) {
                ProcessHelper.Instance.CloseMessageBox(msgTitle);
                msgTitle = string.Empty;
            }
        }
        /// <summary>
        /// With wait set, the box runs modally on the calling thread and the action runs on OK.
        /// Otherwise the box runs on its own thread and the caller continues at once.
        /// </summary>
        private void MessageOK(string message, string caption, MessageBoxIcon icon, Action action, bool wait) {
            // Both branches use DefaultDesktopOnly, so the box is not owned by this form and still
            // shows while the form is hidden or fully transparent.
            if (wait) {
                if (MessageBox.Show(message,
                                     caption,
                                     MessageBoxButtons.OK,
                                     icon,
                                     MessageBoxDefaultButton.Button1,
                                     MessageBoxOptions.DefaultDesktopOnly) == DialogResult.OK) {
                    if (action != null) {
                        action();
                    }
                }
            }
            else {
                // Only one background box is tracked, so any previous one is closed before a new
                // one opens.
                CloseThreadMessageBox();

                // The action runs on this background thread after OK is pressed, not on the UI
                // thread.
                Thread thMsgOK = new Thread(new ThreadStart(() => {
                    // The caption is recorded from inside the thread, so CloseThreadMessageBox can
                    // later find this box by its title.
                    msgTitle = caption;
                    if (MessageBox.Show(message,
                                     caption,
                                     MessageBoxButtons.OK,
                                     icon,
                                     MessageBoxDefaultButton.Button1,
                                     MessageBoxOptions.DefaultDesktopOnly) == DialogResult.OK) {
                        if (action != null) {
                            action();
                        }
                    }
                })) { IsBackground = true };
                thMsgOK.Start();
            }
        }




        /// <summary>
        /// Blocks the calling thread until the user answers. Because the buttons are Yes and No,
        /// only one of the two actions can run, and either action may be null.
        /// </summary>
        private void MessageYesNo(string message, string caption, MessageBoxIcon icon, Action yesAction = null, Action noAction = null) {

            DialogResult result = MessageBox.Show(message,
                                     caption,
                                     MessageBoxButtons.YesNo,
                                     icon,
                                     MessageBoxDefaultButton.Button1,
                                     MessageBoxOptions.DefaultDesktopOnly);
            // The default button is Yes, so pressing Enter takes the Yes action.
            if (result == DialogResult.Yes) {
                if (yesAction != null) {
                    yesAction();
                }
            }
            if (result == DialogResult.No) {
                if (noAction != null) {
                    noAction();
                }
            }
        }
        //---------------------------Patch 流程---------------------------
        public void FirstDownload() {

            // The first step of every run: it fetches the server's patch CRC list, delete list and
            // source CRC table into the current directory, then continues with ComparePatchCRC.
            try {
                // The start and check-all buttons are darkened and disabled as soon as a run
                // begins.
                Hint_Downloading();
                List<CRCData> filelist = new List<CRCData>();
                // Sizes and checksums are given as zero because these tables are fetched before
                // any list that would describe them.
                filelist.Add(new CRCData(string.Empty, "god_crc_p.txt", 0, 0, string.Empty));
                filelist.Add(new CRCData(string.Empty, "god_del.txt", 0, 0, string.Empty));
                filelist.Add(new CRCData(string.Empty, "god_crc_s.txtZ", 0, 0, string.Empty));
                DownloadManagerParameter downloadManagerParameter
                    = new DownloadManagerParameter(Program.config.HttpServerIPs,
                                                    Program.config.Account,
                                                    Program.config.Passwd,
                                                    DownloadType.FirstDownload,
                                                    filelist,
                                                    ".\\");
                // The completion step and the error handler are handed to the manager here; the
                // rest of this method only logs.
                DownloadManager.Instance.ManagerDownLoadStart(downloadManagerParameter, ComparePatchCRC, FirstDownloadError);
                PatchDebug.Log("FirstDownload開始");
            }
            catch (Exception e) {
                PatchDebug.LogError("FirstDownload失敗:" + e.Message);
                // A failure to start shows a message whose OK action cancels the run and reveals
                // the form.
                UserInfo.MessageOK("更新失敗，請嘗試\"重新更新\"再試一次，或是進行\"檔案修補\"重新檢查檔案的完整性", "警告", MessageBoxIcon.Error, CancelPatchAndShowForm);
            }
        }
        /// <summary>
        /// Used by every download step: a retryable error leads to AutoRestart, and any other error
        /// leads to a message and a cancel.
        /// </summary>
        private void FirstDownloadError(string msg, bool retry) {
            PatchDebug.LogError("FirstDownload失敗:" + msg);
            // The retry flag comes from DownloadManager through UpdateDownloadInfoError.
            if (retry) {
                AutoRestart();
            }
            else {
                UserInfo.MessageOK(msg, "警告", MessageBoxIcon.Error, CancelPatchAndShowForm);
            }
        }
        /// <summary>
        /// Compares the downloaded server patch table with the client patch table. The files found
        /// to differ are read later from CheckCRCManager.Instance.allNeedUpdate by
        /// PatchCoreDownload.
        /// </summary>
        public void ComparePatchCRC() {

            try {
                Hint_CheckingHint();
                CheckManagerParameter checkManagerParameter
                   = new CheckManagerParameter(".\\",
                                                CRCTable.CRCTableType.ServerCRCTable_Patch,
                                                ".\\",
                                                CRCTable.CRCTableType.ClientLzssCRCTable_Patch,
                                                CheckManagerParameter.CheckType.Patch);
                // When the comparison finishes, PatchCoreDownload runs; when it fails,
                // ComparePatchCRCError runs.
                CheckCRCManager.Instance.ManagerCheckStart(checkManagerParameter, PatchCoreDownload, ComparePatchCRCError);
                PatchDebug.Log("ComparePatchCRC開始");
            }
            catch (FileNotFoundException e) {
                // A missing file is handled separately and offers a full repair instead of a plain
                // failure message.
                PatchDebug.LogError("ComparePatchCRC失敗:" + e.Message);
                UserInfo.MessageYesNo("偵測到遺失重要檔案，是否進行檔案修補?", "警告", MessageBoxIcon.Error, CheckAll, CancelPatchAndShowForm);
            }
            catch (Exception e) {
                PatchDebug.LogError("ComparePatchCRC失敗:" + e.Message);
                UserInfo.MessageOK("更新失敗，請嘗試\"重新更新\"再試一次，或是進行\"檔案修補\"重新檢查檔案的完整性", "警告", MessageBoxIcon.Error, CancelPatchAndShowForm);
            }
        }
        /// <summary>
        /// Yes runs the same comparison again; No cancels the run and shows the form.
        /// </summary>
        public void ComparePatchCRCError(string msg) {
            PatchDebug.LogError("ComparePatchCRC失敗:" + msg);
            UserInfo.MessageYesNo(msg, "警告", MessageBoxIcon.Error, ComparePatchCRC, CancelPatchAndShowForm);
        }
        /// <summary>
        /// Called both as the step after PatchCoreDownload and from the cancel paths. In the cancel
        /// paths the token is already cancelled, so only the logo and visibility part runs.
        /// </summary>
        public void ShowForm() {

            if (logo != null) {
                // 如果開啟時間小於2000ms則Wait
                if (watch_logo.Elapsed.TotalSeconds < 2) {
                    // This waits a fixed 1.5 s rather than topping the time up to 2 s. A logo that
                    // has been up for 0.8 s therefore stays up for about 2.3 s in total.
                    Wait(1500);
                }
                // After the first call, logo is null, so later calls skip the logo block.
                logo.Close();
                logo = null;
                // The designer starts the form fully transparent and topmost; it is revealed here
                // and allowed behind other windows.
                this.Opacity = 1;
                this.TopMost = false;
                watch_logo.Stop();
            }
            // Reading the tables starts the second half of the pipeline, so it is skipped once the
            // run is cancelled.
            if (!cts.Token.IsCancellationRequested) {
                ReadTable();
            }
        }
        /// <summary>
        /// Parses the delete table, points the browser at its address, fills the server list, and
        /// then either restarts the patcher or continues with DeleteServerFile.
        /// </summary>
        public void ReadTable() {
            try {
                // A parse failure stops the method here, so the browser, the server list and the
                // later steps keep their previous state.
                delTable = new DelTable("god_del.txt");
                PatchDebug.Log("ReadTable成功");
            }
            catch (Exception e) {
                PatchDebug.LogError("ReadTable失敗:" + e.Message);
                UserInfo.MessageOK("更新失敗，請嘗試\"重新更新\"再試一次，或是進行\"檔案修補\"重新檢查檔案的完整性", "警告", MessageBoxIcon.Error, CancelPatchAndShowForm);
                return;
            }
            // The URL is only assigned when it differs, which avoids reloading the page that is
            // already shown.
            if (webBrowser_Main.Url == null || !webBrowser_Main.Url.Equals(delTable.WEB_ADDRESS)) {
                try {
                    // An invalid address is logged and ignored, and the update continues.
                    webBrowser_Main.Url = new Uri(delTable.WEB_ADDRESS);
                }
                catch (Exception e) {
                    PatchDebug.LogError("設定webBrowser_Main失敗:" + e.Message);
                }
            }
            // InitLoginServer is called outside any try. An exception it throws skips the rest of
            // this method.
            InitLoginServer();
            if (!cts.Token.IsCancellationRequested) {
                // A changed config always restarts. A new patch program restarts only when
                // DriverHelper.CompareOtherVersion on TmpPatchProgram returns true.
                if ((newPatch && DriverHelper.CompareOtherVersion(Program.config.TmpPatchProgram)) || newConfig) {
                    PatchProgramUpdate();
                }
                else {
                    DeleteServerFile();
                }
            }
        }
        /// <summary>
        /// Removes the client CRC files, both plain and Z forms, and clears the tables in memory.
        /// CheckAll calls it between the cancel and the new run.
        /// </summary>
        public void DeleteCRCTable() {
            try {
                if (File.Exists("client.god"))
                    File.Delete("client.god");
                if (File.Exists("client.godZ"))
                    File.Delete("client.godZ");
                if (File.Exists("client_p.god"))
                    File.Delete("client_p.god");
                if (File.Exists("client_p.godZ"))
                    File.Delete("client_p.godZ");
                // Clearing the in-memory tables as well stops CreateCRCTxt from writing them back
                // out on close.
                Program.ClearCRCTable();
                PatchDebug.Log("DelectCRCTable完成");
            }
            catch (Exception e) {
                PatchDebug.LogError("DelectCRCTable失敗:" + e.Message);
                UserInfo.MessageOK("更新失敗，請嘗試\"重新更新\"再試一次，或是進行\"檔案修補\"重新檢查檔案的完整性", "警告", MessageBoxIcon.Error, CancelPatchAndShowForm);
            }
        }
        /// <summary>
        /// Removes the two downloaded tables that are no longer needed and every listed file that
        /// resolves inside the game folder, then starts CompareUnityCRC.
        /// </summary>
        public void DeleteServerFile() {
            try {
                // god_crc_s.txtZ is not deleted here.
                if (File.Exists("god_del.txt"))
                    File.Delete("god_del.txt");
                if (File.Exists("god_crc_p.txt"))
                    File.Delete("god_crc_p.txt");

                // A null delete list is treated as empty.
                foreach (string delFile in delTable.DeleteList ?? new List<string>()) {
                    // Entries that resolve outside the folder are logged and skipped, and the
                    // remaining entries are still processed.
                    if (!IsInGameFolder(delFile)) {
                        PatchDebug.LogWarning("略過遊戲資料夾外的檔案:" + delFile);
                        continue;
                    }
                    if (File.Exists(delFile))
                        File.Delete(delFile);
                }
                PatchDebug.Log("DeleteServerFile完成");
                // The next step is only started if the run was not cancelled while files were
                // being deleted.
                if (!cts.Token.IsCancellationRequested) {
                    CompareUnityCRC();
                }
            }
            catch (Exception e) {
                PatchDebug.LogError("DeleteServerFile失敗:" + e.Message);
                UserInfo.MessageOK("更新失敗，請嘗試\"重新更新\"再試一次，或是進行\"檔案修補\"重新檢查檔案的完整性", "警告", MessageBoxIcon.Error, CancelPatchAndShowForm);
            }
        }
        /// <summary>
        /// True when path resolves inside the current directory. Any exception from path
        /// resolution, such as illegal characters, returns false.
        /// </summary>
        private static bool IsInGameFolder(string path) {
            try {
                // The current directory is the base, the same directory the ".\\" arguments refer
                // to.
                string baseDir = Path.GetFullPath(".");
                // A trailing separator makes the check match whole folder names. Without it,
                // "C:\GameX\a.dat" would pass a base of "C:\Game".
                if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    baseDir += Path.DirectorySeparatorChar;
                // The comparison ignores case. With base "C:\Game\", "data\a.dat" becomes
                // "C:\Game\data\a.dat" and returns true, while "..\x.dll" becomes "C:\x.dll" and
                // returns false.
                return Path.GetFullPath(path).StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception) {
                return false;
            }
        }
        /// <summary>
        /// Loads the server list into Program and rebuilds the combo box from it, selecting either
        /// the first entry or the saved one.
        /// </summary>
        private void InitLoginServer() {
            // This reads loginserver.csvZ on every call, including the calls that come from a
            // restarted run.
            Program.SetLoginServer(new LoginServer("loginserver.csvZ"));
            // Every selection made below fires cbBox_LoginServer_SelectedIndexChanged, which saves
            // the index through Program.SetSelectedServer.
            cbBox_LoginServer.Items.Clear();
            for (int i = 0; i < Program.loginServer.LoginServerInfos.Length; i++) {
                var item = new ComboboxItem(Program.loginServer.LoginServerInfos[i].ServerIP, Program.loginServer.LoginServerInfos[i].ServerName);
                SafeChangeControlTool.AddItemComboBox(cbBox_LoginServer, item);
                // The selection mode comes from the table itself: either always select the first
                // server or restore Program.selectedServer.
                switch (Program.loginServer.BoolSelectGroup) {
                    case LoginServer.BoolSelectGroupType.SelectFirstServer:
                        if (i == 0) {
                            SafeChangeControlTool.ChangeSelectComBox(cbBox_LoginServer, item);
                        }
                        break;
                    case LoginServer.BoolSelectGroupType.NeedSelectServer:
                        // If the saved index is beyond the list, no entry is selected.
                        if (i == Program.selectedServer) {
                            SafeChangeControlTool.ChangeSelectComBox(cbBox_LoginServer, item);
                        }
                        break;
                    default:
                        // An unrecognised mode is logged once per server entry, and nothing is
                        // selected.
                        PatchDebug.Log("不知道" + Program.loginServer.BoolSelectGroup.ToString() + "情況選單該選哪個，所以目前還沒有實作");
                        break;
                }



            }
            PatchDebug.Log("InitLoginServer完成");
        }
        /// <summary>
        /// Shows a notice, marks the restart, and closes; MainForm_Closed then launches the new
        /// program and exits.
        /// </summary>
        public void PatchProgramUpdate() {
            UserInfo.MessageOK("更新程式，程式將關閉後將自動重新啟動，請勿再重複執行!", "警告", MessageBoxIcon.Warning, null);
            // This must be set before Close, because the FormClosed handler reads it.
            this.restarting = true;
            this.Close();
        }
        /// <summary>
        /// Downloads every file that ComparePatchCRC flagged and records whether the patch program
        /// or a config table is among them. ShowForm follows.
        /// </summary>
        public void PatchCoreDownload() {
            try {

                DownloadManagerParameter downloadManagerParameter
                   = new DownloadManagerParameter(Program.config.HttpServerIPs,
                                                   Program.config.Account,
                                                   Program.config.Passwd,
                                                   DownloadType.PatchDownload,
                                                   CheckCRCManager.Instance.allNeedUpdate,
                                                   ".\\");
                // The scan runs before the download starts; the flags it sets are read in
                // ReadTable after the download finishes.
                foreach (CRCData data in CheckCRCManager.Instance.allNeedUpdate) {
                    // File names are compared without regard to case.
                    if (data.FILE.ToLower() == Program.config.PatchProgram.ToLower()) {
                        newPatch = true;
                    }
                    // A file named Config.csvZ, or one matching the configured table name, counts
                    // as a config change.
                    if (data.FILE.ToLower() == "Config.csvZ".ToLower() || data.FILE.ToLower() == Program.config.ConfigTableName.ToLower()) {
                        newConfig = true;
                    }
                }
                DownloadManager.Instance.ManagerDownLoadStart(downloadManagerParameter, ShowForm, PatchCoreDownloadError);
                PatchDebug.Log("PatchCoreDownload開始");
            }
            catch (Exception e) {
                PatchDebug.LogError("PatchCoreDownload失敗:" + e.Message);
                UserInfo.MessageOK("更新失敗，請嘗試\"重新更新\"再試一次，或是進行\"檔案修補\"重新檢查檔案的完整性", "警告", MessageBoxIcon.Error, CancelPatchAndShowForm);
            }
        }
        /// <summary>
        /// A retryable error leads to AutoRestart; any other error shows a message and cancels the
        /// run.
        /// </summary>
        void PatchCoreDownloadError(string msg, bool retry) {
            PatchDebug.LogError("PatchCoreDownload失敗:" + msg);
            if (retry) {
                AutoRestart();
            }
            else {
                UserInfo.MessageOK(msg, "警告", MessageBoxIcon.Error, CancelPatchAndShowForm);
            }
        }

        /// <summary>
        /// Only the presence of ExecuteProgram is checked.
        /// </summary>
        void CheckPlayer() {
            if (File.Exists(Program.config.ExecuteProgram)) {
                this.isNewPlayer = false;
            }
        }
        /// <summary>
        /// Compares the server and client main tables for the second executable's files.
        /// UnityGameFileDownload reads the result from unityNeedUpdate.
        /// </summary>
        private void CompareUnityCRC() {
            try {
                Hint_CheckingHint();
                CheckManagerParameter checkManagerParameter
                      = new CheckManagerParameter(".\\",
                                                   CRCTable.CRCTableType.ServerLzssCRCTable,
                                                   ".\\",
                                                   CRCTable.CRCTableType.ClientLzssCRCTable,
                                                   CheckManagerParameter.CheckType.Unity);
                // When the check finishes, UnityGameFileDownload runs; when it fails,
                // CompareUnityCRCError runs.
                CheckCRCManager.Instance.ManagerCheckStart(checkManagerParameter, UnityGameFileDownload, CompareUnityCRCError);
                PatchDebug.Log("CompareUnityCRC開始");
            }
            catch (Exception e) {
                PatchDebug.LogError("CompareUnityCRC失敗:" + e.Message);
                UserInfo.MessageOK("更新失敗，請嘗試\"重新更新\"再試一次，或是進行\"檔案修補\"重新檢查檔案的完整性", "警告", MessageBoxIcon.Error, CancelPatchAndShowForm);
            }
        }
        /// <summary>
        /// Yes repeats this comparison; No cancels the run and shows the form.
        /// </summary>
        private void CompareUnityCRCError(string msg) {
            PatchDebug.LogError("CompareUnityCRC失敗:" + msg);
            UserInfo.MessageYesNo(msg, "警告", MessageBoxIcon.Error, CompareUnityCRC, CancelPatchAndShowForm);
        }
        /// <summary>
        /// Downloads the files flagged by CompareUnityCRC, then runs UnityGameFileDownloadOver.
        /// </summary>
        public void UnityGameFileDownload() {

            try {
                Hint_Downloading();
                DownloadManagerParameter downloadManagerParameter
                    = new DownloadManagerParameter(Program.config.HttpServerIPs,
                                                    Program.config.Account,
                                                    Program.config.Passwd,
                                                    DownloadType.UnityDownload,
                                                    CheckCRCManager.Instance.unityNeedUpdate,
                                                    ".\\");
                // The completion step is UnityGameFileDownloadOver, not the next comparison
                // directly.
                DownloadManager.Instance.ManagerDownLoadStart(downloadManagerParameter, UnityGameFileDownloadOver, UnityGameFileDownloadError);
                PatchDebug.Log("UnityGameFileDownload開始");
            }
            catch (Exception e) {
                PatchDebug.LogError("UnityGameFileDownload失敗:" + e.Message);
                UserInfo.MessageOK("更新失敗，請嘗試\"重新更新\"再試一次，或是進行\"檔案修補\"重新檢查檔案的完整性", "警告", MessageBoxIcon.Error, CancelPatchAndShowForm);
            }
        }
        /// <summary>
        /// A retryable error leads to AutoRestart; any other error shows a message and cancels the
        /// run.
        /// </summary>
        private void UnityGameFileDownloadError(string msg, bool retry) {
            PatchDebug.LogError("UnityGameFileDownload失敗:" + msg);
            if (retry) {
                AutoRestart();
            }
            else {
                UserInfo.MessageOK(msg, "警告", MessageBoxIcon.Error, CancelPatchAndShowForm);
            }
        }
        /// <summary>
        /// A new player whose second executable now exists can start playing at once, while the
        /// rest of the update carries on.
        /// </summary>
        private void UnityGameFileDownloadOver() {
            if (isNewPlayer && File.Exists("unity\\wedo.exe")) {
                // The false argument passes a non-waiting flag through to UserInfo.MessageOK, so
                // the notice does not hold up the pipeline.
                UserInfo.MessageOK("新世界已開啟，歡迎來到唯舞獨尊", "確認", MessageBoxIcon.Asterisk, null, false);
                ReadyStartGame();
            }
            // Runs in either case; enabling the start button does not end the run.
            CompareSourceCRC();
        }
        /// <summary>
        /// Checks the source packages. For a new player with the second executable present, the
        /// start button stays enabled instead of showing the busy hint.
        /// </summary>
        private void CompareSourceCRC() {
            try {
                // ReadyStartGame also sets nowState, but the next event from the checker
                // overwrites it, so the progress view comes back.
                if (isNewPlayer && File.Exists("unity\\wedo.exe"))
                    ReadyStartGame();
                else
                    Hint_CheckingHint();
                CheckManagerParameter checkManagerParameter
                     = new CheckManagerParameter(".\\",
                                                  CRCTable.CRCTableType.ServerLzssCRCTable_Source,
                                                  ".\\",
                                                  CRCTable.CRCTableType.ClientLzssCRCTable_Source,
                                                  CheckManagerParameter.CheckType.Source);
                // When the check finishes, SourcePackageDownload runs; when it fails,
                // CompareSourceCRCError runs.
                CheckCRCManager.Instance.ManagerCheckStart(checkManagerParameter, SourcePackageDownload, CompareSourceCRCError);
                PatchDebug.Log("CompareSourceCRC開始");
            }
            catch (Exception e) {
                PatchDebug.LogError("CompareSourceCRC失敗:" + e.Message);
                UserInfo.MessageOK("更新失敗，請嘗試\"重新更新\"再試一次，或是進行\"檔案修補\"重新檢查檔案的完整性", "警告", MessageBoxIcon.Error, CancelPatchAndShowForm);
            }
        }
        /// <summary>
        /// Yes repeats this comparison; No cancels the run and shows the form.
        /// </summary>
        private void CompareSourceCRCError(string msg) {

            PatchDebug.LogError("PreCompareSourceCRC失敗:" + msg);
            UserInfo.MessageYesNo(msg, "警告", MessageBoxIcon.Error, CompareSourceCRC, CancelPatchAndShowForm);
        }
        /// <summary>
        /// Downloads the flagged packages whose contents do not seem to be unpacked yet, then
        /// extracts them.
        /// </summary>
        public void SourcePackageDownload() {

            try {
                if (isNewPlayer && File.Exists("unity\\wedo.exe"))
                    ReadyStartGame();
                else
                    Hint_Downloading();

                // The list comes from normalNeedUpdate as filled by the preceding check.
                List<CRCData> needDownload = new List<CRCData>();
                foreach (var dat in CheckCRCManager.Instance.normalNeedUpdate) {
                    // An entry is skipped when a folder named after the file without its extension
                    // exists in the current directory. For example, "maps.zip" is skipped when a
                    // folder "maps" is present, even if the entry has a directory part.
                    if (!Directory.Exists(Path.GetFileNameWithoutExtension(dat.FILE))) {
                        needDownload.Add(dat);
                    }
                }
                {
                    DownloadManagerParameter downloadManagerPara
                        = new DownloadManagerParameter(Program.config.HttpServerIPs,
                                                        Program.config.Account,
                                                        Program.config.Passwd,
                                                        DownloadType.PackageSourceDownload,
                                                        needDownload,
                                                        ".\\");

                    // When the download finishes, ExtractPackage runs; when it fails,
                    // SourcePackageDownloadError runs.
                    DownloadManager.Instance.ManagerDownLoadStart(downloadManagerPara, ExtractPackage, SourcePackageDownloadError);
                    PatchDebug.Log("SourcePackageDownload開始");
                }
            }
            catch (Exception e) {
                PatchDebug.LogError("DownloadSourcePackage失敗:" + e.Message);
                UserInfo.MessageOK("更新失敗，請嘗試\"重新更新\"再試一次，或是進行\"檔案修補\"重新檢查檔案的完整性", "警告", MessageBoxIcon.Error, CancelPatchAndShowForm);
            }
        }
        /// <summary>
        /// A retryable error leads to AutoRestart; any other error shows a message and cancels the
        /// run.
        /// </summary>
        private void SourcePackageDownloadError(string msg, bool retry) {
            PatchDebug.LogError("DownloadSourcePackageError失敗:" + msg);
            if (retry) {
                AutoRestart();
            }
            else {
                UserInfo.MessageOK(msg, "警告", MessageBoxIcon.Error, CancelPatchAndShowForm);
            }
        }
        /// <summary>
        /// Extracts every source package that is on disk. Whether extraction succeeds or fails, the
        /// pipeline continues with DeletePackage and CompareNormalCRC.
        /// </summary>
        void ExtractPackage() {
            if (isNewPlayer && File.Exists("unity\\wedo.exe"))
                ReadyStartGame();
            else
                Hint_Downloading();
            try {
                // Packages are taken from the server source table rather than from the download
                // list, so a package left from an earlier run is extracted as well.
                List<CRCData> packages = new List<CRCData>();
                // The table maps each directory to its files; each inner value is the CRCData that
                // holds DIR and FILE.
                foreach (var dir in Program.serverCRCTable_Source.Datas) {
                    foreach (var file in dir.Value) {
                        if (File.Exists(PathTool.PathCombine(file.Value.DIR, file.Value.FILE))) {
                            packages.Add(file.Value);
                        }
                    }
                }
                {
                    ZipManagerParameter zipPara
                        = new ZipManagerParameter(packages);

                    // The continuation deletes the packages before the main comparison, so
                    // archives never stay next to the unpacked files.
                    ZipManager.Instance.ManagerExtractStart(zipPara, () => { DeletePackage(); CompareNormalCRC(); }, ExtractPackageError);

                    PatchDebug.Log("ExtractPackage開始");
                }
            }
            catch (Exception e) {
                PatchDebug.LogError("ExtractPackage失敗:" + e.Message);
                // Even an exception while starting extraction falls through to cleanup and the
                // next comparison, with no message to the user.
                DeletePackage();
                CompareNormalCRC();
            }
        }
        /// <summary>
        /// An extraction error is only logged; cleanup and the main comparison still run.
        /// </summary>
        public void ExtractPackageError(string msg) {
            PatchDebug.LogError("ExtractPackage失敗:" + msg);
            DeletePackage();
            CompareNormalCRC();
        }
        /// <summary>
        /// Deletes each source package inside the game folder and resets its client table entry.
        /// </summary>
        public void DeletePackage() {
            if (isNewPlayer && File.Exists("unity\\wedo.exe"))
                ReadyStartGame();
            else
                Hint_Downloading();
            try {
                PatchDebug.Log("DeletePackage開始");
                // Any exception, for example a client table that lacks one of the keys, is logged
                // and ends the loop, so the remaining packages stay on disk.
                foreach (var dir in Program.serverCRCTable_Source.Datas) {

                    foreach (var file in dir.Value) {
                        string filePath = PathTool.PathCombine(file.Value.DIR, file.Value.FILE);
                        // The same folder check as DeleteServerFile keeps table paths that resolve
                        // outside the current directory from being deleted.
                        if (IsInGameFolder(filePath) && File.Exists(filePath)) {
                            // After deleting, the client entry is replaced under lowercase keys
                            // with two zero fields and default(DateTime) formatted in en-US, which
                            // gives "Mon Jan 01 00:00:00 0001". The next comparison therefore no
                            // longer treats the package as present.
                            File.Delete(filePath);
                            // 同時更新記憶體中的 client datas。
                            Program.clientCRCTable_Source.Datas[file.Value.DIR.ToLower()][file.Value.FILE.ToLower()]
                                = new CRCData(file.Value.DIR.ToLower(), file.Value.FILE.ToLower(), 0, 0, default(DateTime).ToString("ddd MMM dd HH:mm:ss yyyy", System.Globalization.CultureInfo.CreateSpecificCulture("en-US")));
                        }
                    }
                }
            }
            catch (Exception e) {
                // A failure here is only logged, and the caller continues with CompareNormalCRC.
                PatchDebug.LogError("DeletePackage失敗:" + e.Message);
            }
        }
        /// <summary>
        /// Compares the main server and client tables in Normal mode. NormalGameFileDownload then
        /// reads normalNeedUpdate.
        /// </summary>
        private void CompareNormalCRC() {
            try {
                if (isNewPlayer && File.Exists("unity\\wedo.exe"))
                    ReadyStartGame();
                else
                    Hint_CheckingHint();

                CheckManagerParameter checkManagerParameter
                     = new CheckManagerParameter(".\\",
                                                  CRCTable.CRCTableType.ServerLzssCRCTable,
                                                  ".\\",
                                                  CRCTable.CRCTableType.ClientLzssCRCTable,
                                                  CheckManagerParameter.CheckType.Normal);
                // When the check finishes, NormalGameFileDownload runs; when it fails,
                // CompareNormalCRCError runs.
                CheckCRCManager.Instance.ManagerCheckStart(checkManagerParameter, NormalGameFileDownload, CompareNormalCRCError);
                PatchDebug.Log("CompareNormalCRC開始");
            }
            catch (Exception e) {
                PatchDebug.LogError("CompareNormalCRC失敗:" + e.Message);
                UserInfo.MessageOK("更新失敗，請嘗試\"重新更新\"再試一次，或是進行\"檔案修補\"重新檢查檔案的完整性", "警告", MessageBoxIcon.Error, CancelPatchAndShowForm);
            }
        }
        /// <summary>
        /// Yes repeats this comparison; No cancels the run and shows the form.
        /// </summary>
        private void CompareNormalCRCError(string msg) {
            PatchDebug.LogError("CompareNormalCRC失敗:" + msg);
            UserInfo.MessageYesNo(msg, "警告", MessageBoxIcon.Error, CompareNormalCRC, CancelPatchAndShowForm);
        }
        /// <summary>
        /// Downloads the main game files flagged by CompareNormalCRC, then runs DoExeDownload.
        /// </summary>
        public void NormalGameFileDownload() {
            try {
                if (isNewPlayer && File.Exists("unity\\wedo.exe"))
                    ReadyStartGame();
                else
                    Hint_Downloading();

                DownloadManagerParameter downloadManagerParameter
                    = new DownloadManagerParameter(Program.config.HttpServerIPs,
                                                    Program.config.Account,
                                                    Program.config.Passwd,
                                                    DownloadType.NormalDownload,
                                                    CheckCRCManager.Instance.normalNeedUpdate,
                                                    ".\\");
                // The completion step is DoExeDownload.
                DownloadManager.Instance.ManagerDownLoadStart(downloadManagerParameter, DoExeDownload, NormalGameFileDownloadError);
                PatchDebug.Log("NormalGameFileDownload開始");
            }
            catch (Exception e) {
                PatchDebug.LogError("NormalGameFileDownload失敗:" + e.Message);
                UserInfo.MessageOK("更新失敗，請嘗試\"重新更新\"再試一次，或是進行\"檔案修補\"重新檢查檔案的完整性", "警告", MessageBoxIcon.Error, CancelPatchAndShowForm);
            }
        }
        /// <summary>
        /// A retryable error leads to AutoRestart; any other error shows a message and cancels the
        /// run.
        /// </summary>
        private void NormalGameFileDownloadError(string msg, bool retry) {
            PatchDebug.LogError("NormalGameFileDownload失敗:" + msg);
            if (retry) {
                AutoRestart();
            }
            else {
                UserInfo.MessageOK(msg, "警告", MessageBoxIcon.Error, CancelPatchAndShowForm);
            }
        }
        /// <summary>
        /// The final download, for the files in doNeedUpdate. FinishPatch follows.
        /// </summary>
        public void DoExeDownload() {
            try {
                // This step does not check isNewPlayer, so the start button goes back to busy
                // until FinishPatch enables it again.
                Hint_Downloading();
                DownloadManagerParameter downloadManagerParameter
                        = new DownloadManagerParameter(Program.config.HttpServerIPs,
                                                        Program.config.Account,
                                                        Program.config.Passwd,
                                                        DownloadType.DoDownload,
                                                        CheckCRCManager.Instance.doNeedUpdate,
                                                        ".\\");
                // When the download finishes, FinishPatch runs; when it fails, DoExeDownloadError
                // runs.
                DownloadManager.Instance.ManagerDownLoadStart(downloadManagerParameter, FinishPatch, DoExeDownloadError);
                PatchDebug.Log("DoExeDownload開始");
            }
            catch (Exception e) {
                PatchDebug.LogError("DoExeDownload失敗:" + e.Message);
                UserInfo.MessageOK("更新失敗，請嘗試\"重新更新\"再試一次，或是進行\"檔案修補\"重新檢查檔案的完整性", "警告", MessageBoxIcon.Error, CancelPatchAndShowForm);
            }
        }
        /// <summary>
        /// A retryable error leads to AutoRestart; any other error shows a message and cancels the
        /// run.
        /// </summary>
        private void DoExeDownloadError(string msg, bool retry) {
            PatchDebug.LogError("DoExeDownload失敗:" + msg);
            if (retry) {
                AutoRestart();
            }
            else {
                UserInfo.MessageOK(msg, "警告", MessageBoxIcon.Error, CancelPatchAndShowForm);
            }
        }

        /// <summary>
        /// The end of a successful run: it stops the overall stopwatch and enables the game start.
        /// </summary>
        private void FinishPatch() {
            sw_Form.Stop();
            ReadyStartGame();
        }
        /// <summary>
        /// Enables the start buttons, switches the timer view to the ready screen, and allows a
        /// start click to launch the game.
        /// </summary>
        private void ReadyStartGame() {
            Hint_ReadyStartGame();
            nowState = PatchState.ReadyStartGame;
            // btn_StartGame_Click reads this flag to choose between GameStart and a fresh patch
            // run.
            patchSuccess = true;
        }

        //---------------------------Base Action---------------------------
        private void StartPatch() {
            // A fresh source for each run, so this run's callbacks are not blocked by an earlier
            // cancellation.
            cts = new CancellationTokenSource();
            // The stopwatch only starts when it is not running, so the overall time accumulates
            // across restarts.
            if (!sw_Form.IsRunning)
                sw_Form.Start();
            // Every run, including restarts, begins from the table download.
            FirstDownload();
        }
        /// <summary>
        /// Cancel comes first, so the ShowForm that follows only reveals the form and does not
        /// reach ReadTable.
        /// </summary>
        private void CancelPatchAndShowForm() {
            CancelPatch();
            ShowForm();
        }
        /// <summary>
        /// The order matters. The success flag is cleared and the token cancelled first, so no
        /// pending completion chains a new step. The static evt_Cancel subscribers run next, the
        /// stopwatch stops, and finally the restart hint enables both buttons.
        /// </summary>
        private void CancelPatch() {
            PatchDebug.LogWarning("要求取消當前流程");
            patchSuccess = false;
            // Completion handlers check this token before invoking the next step.
            cts.Cancel();
            Hint_CheckingHint();
            // A static event, so any subscriber, not only this form, hears about the cancel.
            if (evt_Cancel != null)
                evt_Cancel();
            sw_Form.Stop();
            // This replaces the checking hint set two lines earlier, leaving both buttons enabled
            // for a new run.
            Hint_ReStartPatch();
        }
        /// <summary>
        /// Raised by CancelPatch and AutoRestart. It is null when nothing has subscribed.
        /// </summary>
        public static Action evt_Cancel;
        /// <summary>
        /// Used by every download error handler when the manager marks an error as retryable. It
        /// waits, cancels the current run and starts a new one from the beginning.
        /// </summary>
        private void AutoRestart() {
            Hint_Downloading();
            // Waits ten seconds while pumping messages, so the form stays responsive and timer
            // ticks keep redrawing during the pause.
            Wait(1000 * 10);
            PatchDebug.Log("嘗試自動重試");
            patchSuccess = false;
            // Cancelling before ShowForm makes ShowForm skip ReadTable. StartPatch then replaces
            // the cancelled source for the new run.
            cts.Cancel();
            sw_Form.Stop();
            if (evt_Cancel != null)
                evt_Cancel();
            // On the first failure this also removes the logo and reveals the form.
            ShowForm();
            // The whole pipeline begins again from FirstDownload.
            StartPatch();
        }
        /// <summary>
        /// A full repair: it cancels, removes the stored client CRC tables, and starts over.
        /// </summary>
        private void CheckAll() {
            CancelPatchAndShowForm();
            // Runs between the cancel and the restart, so the new run has no stored client tables
            // to compare against.
            DeleteCRCTable();
            StartPatch();
        }
        /// <summary>
        /// Selects the saved screen mode in the combo box. A value outside the item range is reset
        /// to 1, the windowed entry.
        /// </summary>
        private void SetWindowsType() {
            try {
                // The combo box holds two items, so the valid values are 0 and 1.
                if (Program.windowIdx < cbBox_WindowsIdx.Items.Count && Program.windowIdx >= 0) {
                    cbBox_WindowsIdx.SelectedIndex = Program.windowIdx; 
                }
                else {
                    // Setting SelectedIndex afterwards fires
                    // cbBox_WindowsIdx_SelectedIndexChanged, which saves the same index again.
                    Program.SetWindowIdx(1);
                    cbBox_WindowsIdx.SelectedIndex = Program.windowIdx; 

                }
            }
            catch {
                // If selecting throws, only the stored value is reset and the combo box keeps
                // whatever selection it had.
                PatchDebug.LogWarning("設定螢幕選項失敗，內部設為1");
                Program.SetWindowIdx(1);
            }
        }
        /// <summary>
        /// The text comes from the assembly's product version and replaces the designer's
        /// placeholder.
        /// </summary>
        private void SetVersionLab() {
            lab_Version.Text = "Version " + Application.ProductVersion;
        }
        /// <summary>
        /// A flag of 0 clears the check image. Any other value shows it, even though GameStart only
        /// accepts 1.
        /// </summary>
        private void SetLicenseCheckImage() {
            if (Program.licenseCheck == 0) {
                btn_LicenseCheck.Image = null;
            } else {
                btn_LicenseCheck.Image = Resources.PATCH_b2;
            }
        }
        /// <summary>
        /// Created on first use and shown without blocking, so repeated clicks reuse one window.
        /// </summary>
        private void ShowLicense() {
            if (license == null) {
                license = new LicenseForm();
            }
            license.Show();
        }

        /// <summary>
        /// Blocks the caller for the given time while pumping the message queue with DoEvents, so
        /// other handlers, including UpdateUI ticks and button clicks, can run during the wait.
        /// </summary>
        private void Wait(int milliseconds) {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            // A zero or negative time returns at once. The timer created above is never started in
            // that case.
            if (milliseconds == 0 || milliseconds < 0) return;

            timer.Interval = milliseconds;
            timer.Enabled = true;
            timer.Start();

            // The timer's first Tick disables it, which ends the loop below; it is a one-shot.
            timer.Tick += (s, e) => {
                timer.Enabled = false;
                timer.Stop();
            };

            // The Tick is delivered through this thread's queue, so DoEvents is what lets the loop
            // end.
            while (timer.Enabled) {
                Application.DoEvents();
            }
        }

        //---------------------------Form Event---------------------------
        void MainForm_Load(object sender, EventArgs e) {
        }
        private void MainForm_Shown(object sender, EventArgs e) {
        }
        /// <summary>
        /// Hides the form, closes any background box, saves the client CRC tables, logs and
        /// uploads, stops the process log and releases the mutex. When a restart is pending, it
        /// then launches the next program, and finally it ends the process.
        /// </summary>
        private void MainForm_Closed(object sender, FormClosedEventArgs e) {
            // Hiding first means the form is not left on screen during the file writing and log
            // upload that follow.
            this.Hide();
            CloseThreadMessageBox();
            // The client CRC tables are written on every exit, so verification results carry over
            // to the next launch.
            CreateCRCTxt();
            PatchDebug.Log("Patch程式結束");
            PatchDebug.UploadLog();
            ProcessLogHelper.Instance.OnStop(null);
            // The mutex is released before the new process is launched below.
            Program.CloseMutex();
            if (restarting) {
                //程式產生新的程式時，新的程式會送出參數且稍等一下才取消原程序的命名鎖，
                //但當原程序前有執行ProgramUpdate而後面新程式一樣是ProgramUpdate時
                //就會變成同時搶unique的情形，於是造成新程式進入patch流程開啟MainForm這時原程式還
                //正擁有unique意味著還在執行中，這樣就會發生原程式關閉結束後換新程式卻搶unique時，
                //發現不再被unique鎖著而執行ProgramUpdate，如此進入無限loop

                if (File.Exists(Program.config.UpdateProgram) && File.Exists(Program.config.TmpPatchProgram)) {
                    // The arguments are "patch", the patch program, the temp patch program, the
                    // execute program and the config file, in that order, separated by spaces.
                    string param = string.Format("patch {0} {1} {2} {3}", Program.config.PatchProgram, Program.config.TmpPatchProgram, Program.config.ExecuteProgram, Program.configFile);
                    try {
                        // The updater is launched in a normal window.
                        Process p = new Process { StartInfo = { FileName = Program.config.UpdateProgram, Arguments = param, WindowStyle = ProcessWindowStyle.Normal } };
                        p.Start();
                    } catch (Exception e2) {
                        PatchDebug.LogWarning("ProgramUpdate失敗:" + e2.Message);
                        UserInfo.MessageOK("重新開啟遊戲失敗，請再次手動開啟", "警告", MessageBoxIcon.Error, CancelPatchAndShowForm);
                    }
                }
                else {
                    // Without the updater or the temp file, the patcher is simply relaunched with
                    // the parameters it received and the config file.
                    string param = string.Format("{0} {1}", Program.param, Program.configFile);
                    try {
                        // The new patcher is started from Program.config.PatchProgram.
                        Process p = new Process { StartInfo = { FileName = Program.config.PatchProgram, Arguments = param } };
                        p.Start();
                    }
                    catch (Exception e2) {
                        PatchDebug.LogWarning("ProgramUpdate失敗:" + e2.Message);
                        UserInfo.MessageOK("重新開啟遊戲失敗，請再次手動開啟", "警告", MessageBoxIcon.Error, CancelPatchAndShowForm);
                    }
                }
            }
            // Ends the process whatever happened above, including the background message box
            // threads.
            Environment.Exit(Environment.ExitCode);
        }

        /// <summary>
        /// A left-button press begins a drag of the borderless form.
        /// </summary>
        private void MainForm_MouseDown(object sender, MouseEventArgs e) {
            if (e.Button == MouseButtons.Left) {
                this.MousePt = new Point(e.X, e.Y);
                this.canMove = true;
            }

        }
        /// <summary>
        /// e.X and e.Y are relative to the form, which moves with the cursor. A press at (10,10)
        /// followed by a move to (15,12) shifts the form 5 px right and 2 px down, and the next
        /// event is again near (10,10).
        /// </summary>
        private void MainForm_MouseMove(object sender, MouseEventArgs e) {
            if (this.canMove) {
                // Left and Top are adjusted directly, so the offset is applied in screen terms.
                this.Left += e.X - this.MousePt.X;
                this.Top += e.Y - this.MousePt.Y;
            }
        }
        /// <summary>
        /// Only releasing the left button ends the drag.
        /// </summary>
        private void MainForm_MouseUp(object sender, MouseEventArgs e) {
            if (e.Button == MouseButtons.Left) {
                this.canMove = false;
            }
        }
        //---------------------------Button Event---------------------------

        private void btn_Exit_Click(object sender, EventArgs e) {

            // Cancels first, so no pending completion starts a new step before Close runs
            // MainForm_Closed and exits.
            CancelPatch();
            Close();

        }

        /// <summary>
        /// Opens the register page from the delete table through the shell.
        /// </summary>
        private void btn_CreateAccount_Click(object sender, EventArgs e) {
            try {
                // Before ReadTable succeeds, delTable is null. The resulting exception lands in
                // the catch below and is only logged.
                Process.Start(delTable.WEB_ADDRESS_REGISTER);
            }
            catch (Exception ee) {
                PatchDebug.LogWarning("開啟創建帳號網頁失敗:" + ee.Message);
            }
        }

        /// <summary>
        /// After a successful run this launches the game. Otherwise it restarts the patch run from
        /// the beginning.
        /// </summary>
        private void btn_StartGame_Click(object sender, EventArgs e) {
            if (patchSuccess) {
                GameStart();
            } else {
                // Cancelling first stops pending callbacks from the current run from chaining into
                // the new one.
                CancelPatch();
                // The client tables are written before restarting, so checks already finished are
                // kept on disk.
                CreateCRCTxt();
                StartPatch();
            }
        }
        /// <summary>
        /// Saves the selected server index, falling back to 0 when there is no valid selection.
        /// </summary>
        private void cbBox_LoginServer_SelectedIndexChanged(object sender, EventArgs e) {
            try {
                // Clearing the items during InitLoginServer can leave SelectedIndex at -1, which
                // takes the else branch.
                if (cbBox_LoginServer.SelectedIndex >= 0 && cbBox_LoginServer.SelectedIndex < cbBox_LoginServer.Items.Count) {
                    Program.SetSelectedServer(cbBox_LoginServer.SelectedIndex);
                }
                else {
                    Program.SetSelectedServer(0);
                    // On an empty list, indexing Items[0] throws, and the catch below also saves
                    // 0.
                    object item = cbBox_LoginServer.Items[0];
                }
            }
            catch {
                // The fallback is the first server, index 0.
                PatchDebug.LogWarning("設定伺服器選項失敗，將內部設為預設值0");
                Program.SetSelectedServer(0);
            }
        }
        /// <summary>
        /// Out-of-range indexes, such as -1 when nothing is selected, are ignored rather than
        /// saved.
        /// </summary>
        private void cbBox_WindowsIdx_SelectedIndexChanged(object sender, EventArgs e) {
            if (cbBox_WindowsIdx.SelectedIndex >= 0 && cbBox_WindowsIdx.SelectedIndex < cbBox_WindowsIdx.Items.Count) {
                Program.SetWindowIdx(cbBox_WindowsIdx.SelectedIndex);
            }
        }
        /// <summary>
        /// Only Yes leads to CheckAll; No does nothing.
        /// </summary>
        private void btn_CheckAll_Click(object sender, EventArgs e) {
            UserInfo.MessageYesNo("是否重新檢查檔案完整性並進行修補? \n(依電腦配備所需時間不同)", "警告", MessageBoxIcon.Warning, CheckAll);
        }
        /// <summary>
        /// Updates the stored flag through Program.SetLicenseCheck, then redraws the check image
        /// from the new value.
        /// </summary>
        private void btn_LicenseCheck_Click(object sender, EventArgs e)
        {
            Program.SetLicenseCheck();
            SetLicenseCheckImage();
        }
        private void btn_License_Click(object sender, EventArgs e)
        {
            ShowLicense();
        }
        /// <summary>
        /// Attached to the round image buttons in the designer. It clips each button to an ellipse
        /// on every paint.
        /// </summary>
        private void btn_Paint(object sender, PaintEventArgs e) {
            Button btn = sender as Button;
            using (System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath()) {
                // The bounding box starts 3 px up and left of the button and is 3 px larger. For
                // the 84 × 89 create-account button it spans (-3,-3) to (84,89), so the ellipse is
                // shifted up and left.
                path.AddEllipse(new Rectangle(-3, -3, btn.Size.Width + 3, btn.Size.Height + 3));
                // The old region is kept so it can be disposed once the new one is assigned, which
                // stops a region object from piling up on every paint.
                Region oldRegion = btn.Region;
                btn.Region = new Region(path);
                // The first paint has no region to dispose.
                if (oldRegion != null)
                    oldRegion.Dispose();
            }
        }

        /// <summary>
        /// Native SendMessage, used only by SetBarState to change the progress bar state.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern IntPtr SendMessage(IntPtr hWnd, UInt32 Msg, IntPtr w, IntPtr l);

        /// <summary>
        /// Changes the bar's display state, but only when it differs from the last state that was
        /// sent.
        /// </summary>
        private void SetBarState(ProgressBar pBar, BarState state) {
            // This comparison lets each UI tick call SetBarState freely without sending a message
            // every 100 ms.
            if (state != nowBarState) {
                try {
                    // If the call throws, the cached state is left unchanged and the exception is
                    // swallowed, so the next call tries again.
                    SendMessage(pBar.Handle, WM_SETPROGRESSBARSTATE, (IntPtr)state, IntPtr.Zero);
                    nowBarState = state;
                }
                catch {
                }
            }
        }
    }
}
