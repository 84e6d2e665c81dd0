/*
 * Serves as the patcher's entry point and as a process-wide static store. Main takes a named
 * global mutex so that a second copy stops early. It then resolves the working folder, reads up to
 * three command-line arguments, loads the config table (falling back to built-in defaults) and
 * refuses to start if the configured executable is already running. After that it starts the
 * process log, loads saved settings from the current user's registry, relaxes HTTP header parsing
 * and runs MainForm on its own STA thread until the form closes. The static properties expose
 * state that other classes change through the Set methods: login server, server index, window
 * index, license flag and six CRC tables keyed by table type.
 */
using DoPatch.Tables;
using DoPatch.Tools;
using WelviLin;
using Microsoft.Win32;
using System;
using System.IO;
using System.Linq;
using System.Net.Configuration;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
namespace DoPatch
{
    static class Program
    {
        public static object locker = new object();

        /// <summary>
        /// Stays empty until Main stores the folder returned by DriverHelper.SetCurrDir. Main
        /// treats an empty result as failure and logs the error text that call reports.
        /// </summary>
        private static string _currDir =string.Empty;
        public static string currDir
        {
            get { return _currDir; }
        }

        /// <summary>
        /// _param, _configFile and _threadNum are filled by Main from the arguments. They hold null
        /// or -1 only before that step runs.
        /// </summary>
        private static string _param = null;
        public static string param
        {
            get { return _param; }
        }

        private static string _configFile = null;
        public static string configFile
        {
            get { return _configFile; }
        }

        private static int _threadNum = -1;
        public static int threadNum
        {
            get { return _threadNum; }
        }

        /// <summary>
        /// Never null once Main's load step has run, because a CSVException from the file falls
        /// back to the parameterless Config defaults.
        /// </summary>
        private static Config _config = null;
        public static Config config
        {
            get { return _config; }
        }

        private static LoginServer _loginServer = null;
        public static LoginServer loginServer
        {
            get { return _loginServer; }
        }

        /// <summary>
        /// There are six slots, one per table family. SetCRCTable and GetCRCTable map both the
        /// plain and the Lzss variant of each CRCTableType to the same slot, so the two variants
        /// share storage.
        /// </summary>
        private static CRCTable _serverCRCTable_Patch = null;
        public static CRCTable serverCRCTable_Patch
        {
            get { return _serverCRCTable_Patch; }
        }
        private static CRCTable _clientCRCTable_Patch = null;
        public static CRCTable clientCRCTable_Patch
        {
            get { return _clientCRCTable_Patch; }
        }

        private static CRCTable _serverCRCTable = null;
        public static CRCTable serverCRCTable
        {
            get { return _serverCRCTable; }
        }
        private static CRCTable _clientCRCTable = null;
        public static CRCTable clientCRCTable
        {
            get { return _clientCRCTable; }
        }

        private static CRCTable _serverCRCTable_Source = null;
        public static CRCTable serverCRCTable_Source
        {
            get { return _serverCRCTable_Source; }
        }
        private static CRCTable _clientCRCTable_Source = null;
        public static CRCTable clientCRCTable_Source
        {
            get { return _clientCRCTable_Source; }
        }

        /// <summary>
        /// Starts as a placeholder that does not parse as a GUID, so the first read of deviceID
        /// always goes to the registry.
        /// </summary>
        private static string _deviceID = "unkown device";
        public static string deviceID
        {
            get
            {
                RegistryKey regkey = Registry.CurrentUser;
                Guid guidResult = Guid.Empty;
                // The getter touches the registry only while the cached value fails to parse as a
                // GUID. Once a valid GUID is cached, later reads return it directly.
                if (!Guid.TryParse(_deviceID, out guidResult))
                {
                    object value = null;
                    Guid guid;
                    if (RegistTool.GetValue(regkey, "Software\\DALVEREX\\IDO", "DeviceID", out value))
                    {
                        _deviceID = ((string)value);
                        // A stored value that is not a GUID is replaced: a new GUID is generated,
                        // written back under the same name and cached.
                        if (!Guid.TryParse(_deviceID, out guidResult))
                        {
                            guid = Guid.NewGuid();
                            string strGuid = guid.ToString();
                            RegistTool.SetValue(regkey, "Software\\DALVEREX\\IDO", "DeviceID", strGuid);
                            _deviceID = strGuid;
                        }
                    }
                    else
                    {
                        // Having no stored value at all takes the same path, so the registry ends
                        // up holding a GUID either way.
                        guid = Guid.NewGuid();
                        string strGuid = guid.ToString();
                        RegistTool.SetValue(regkey, "Software\\DALVEREX\\IDO", "DeviceID", strGuid);
                        _deviceID = strGuid;
                    }
                }
                return _deviceID;
            }
        }

        private static int _selectedServerGroup = 0;
        public static int selectedServerGroup
        {
            get { return _selectedServerGroup;}
        }

        private static int _selectedServer = 0;
        public static int selectedServer
        {
            get { return _selectedServer; }
        }

        /// <summary>
        /// Defaults to 1, and GetRegistValue keeps any restored value within 0..1.
        /// </summary>
        private static int _windowIdx = 1;
        public static int windowIdx
        {
            get { return _windowIdx; }
        }

        private static int _multisampleType = 0;
        public static int multisampleType
        {
            get { return _multisampleType; }
        }

        /// <summary>
        /// SetLicenseCheck() only produces 1 or 0, but the int overload and GetRegistValue store
        /// whatever value they are given.
        /// </summary>
        public static int _licenseCheck = 1;
        public static int licenseCheck
        {
            get { return _licenseCheck; }
        }
        /// <summary>
        /// Held from the start of Main until CloseMutex. The Global prefix puts the name in the
        /// machine-wide namespace, so instances in every user session see the same object.
        /// </summary>
        public static Mutex mutex;
        public  const string appGuid="{6907765d-00b0-4053-98ff-233b30b0c593}";
        [STAThread]
        static void Main(string[] args)
        {
            string constErrMess = "";
            // The out parameter carries the error text that is logged below when the returned
            // folder is empty.
            _currDir = DriverHelper.SetCurrDir(out constErrMess);
            bool createNew = true;
            bool mutexSuccess = false;
            // If constructing the mutex throws, createNew keeps its initial true. Main then
            // carries on as the first instance and only logs the failure.
            try
            {
                
                /*建立Menex 防止重複開啟*/
                mutex = new Mutex(true, "Global\\" + appGuid, out createNew);
                mutexSuccess = true;
            }
            catch
            {
                mutexSuccess = false;
            }
           
            if (createNew)
            {
                PatchDebug.FirstLog("Patch程式開始執行");
                if(!mutexSuccess)
                {
                    PatchDebug.Log("建立Mutex失敗");
                }
               
                if (currDir != string.Empty)
                {
                    PatchDebug.Log("成功設定當前路徑:" + currDir);
                }
                else
                {
                    PatchDebug.LogWarning("設定當前路徑失敗:"+constErrMess);
                }
                //處理啟動參數
                if (args != null)
                {
                    // Each argument counts only when it is present and non-empty; otherwise its
                    // default applies. For example, running with no arguments gives param "step",
                    // configFile "Config.csvZ" and threadNum 4.
                    if (args.Length >= 1 && args[0] != null && args[0] != "")
                    {
                        _param = args[0];
                    }
                    else
                    {
                       _param = "step";
                    }

                    if (args.Length >= 2 && args[1] != null && args[1] != "")
                    {
                        _configFile = args[1];
                    }
                    else
                    {
                        _configFile = "Config.csvZ";
                    }
                    if (args.Length >= 3 && args[2] != null && args[2] != "")
                    {
                        // TryParse leaves 0 in _threadNum on failure, and the <= 0 test catches
                        // that as well as negative input. So "abc", "0" and "-2" each end as 4
                        // after a warning box, while "8" gives 8.
                        if (!int.TryParse(args[2], out _threadNum) || _threadNum <= 0)
                        {
                            _threadNum = 4;
                            MessageBox.Show("第三個參數(threadNum)格式錯誤，輸入值為" + args[2]+"，應輸入大於0的整數，目前為預設線程數"+_threadNum, "警告", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                        }
                    }
                    else
                    {
                        _threadNum = 4;
                    }
                }
                else
                {
                    _param = "step";
                    _configFile = "Config.csvZ";
                    _threadNum = 4;
                }
                // The config must be loaded before the steps below, which read ExecuteProgram and
                // UnityEventLogAddress from it. Only CSVException is caught here; any other load
                // error leaves Main.
                try
                {
                    _config = new Config(configFile);
                }
                catch (DoPatch.PatchException.CSVException)
                {
                    PatchDebug.LogError("讀取"+configFile+"檔案失敗");
                    _config = new Config();
                    PatchDebug.LogWarning("使用內存的預設表格");
                }
                // Process names are compared without folder or extension; a configured path
                // "bin\\x.exe", for example, is checked as "x". The second check uses a fixed path
                // under the unity folder. Either match releases the mutex and ends Main before any
                // form is shown.
                if (ProcessHelper.Instance.Exists(Path.GetFileNameWithoutExtension(config.ExecuteProgram)) || ProcessHelper.Instance.Exists(Path.GetFileNameWithoutExtension("unity\\wedo.exe")))
                {
                    CloseMutex();
                    PatchDebug.LogWarning("唯舞程式已在執行，啟動Pathc失敗");
                    MessageBox.Show("遊戲已經在執行了", "警告", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                    return;
                }
                

                // The process log is created with the config's event-log address and the
                // application version, then started. Its OnStop is called after the form thread
                // ends, or from Form_ThreadException.
                WelviLin.ProcessLogBase<WelviLin.ProcessLogHelper, WelviLin.LogJson>.Instance.OnCreate(config.UnityEventLogAddress,
                    Application.ProductVersion, -1);
                WelviLin.ProcessLogBase<WelviLin.ProcessLogHelper, WelviLin.LogJson>.Instance.OnStart(null);
              
                // Loads the window index, server index and license flag before the form thread
                // starts, so form code sees the saved values.
                GetRegistValue();

                //使HTTP能解析不合法的HTTP頭
              
                if (!EnableUnsafeHeaderParsing())
                {
                    PatchDebug.Log("設定useUnsafeHeaderParsing失敗");
                }


                // WinForms needs a single-threaded apartment, so the UI runs on a new thread
                // marked STA. Join blocks Main until Application.Run returns when MainForm closes,
                // and only then are the process log stopped and the mutex released.
                Thread t =new Thread(new ThreadStart(() =>
                  {
                      Application.EnableVisualStyles();
                      Application.ThreadException += new ThreadExceptionEventHandler(Form_ThreadException);//+=只能寫在UI線程裡，否則無效
                      Application.SetCompatibleTextRenderingDefault(false);
                      Application.Run(new MainForm());
                  }));
                t.ApartmentState = ApartmentState.STA;
                t.IsBackground = true;
                t.Start();
                t.Join();
                WelviLin.ProcessLogBase<WelviLin.ProcessLogHelper, WelviLin.LogJson>.Instance.OnStop(null);

                CloseMutex();
            }
            else
            {
                // Another instance owns the named mutex, so this copy closes its own handle and
                // exits after a warning.
                CloseMutex();
                PatchDebug.LogWarning("Patch程式已在執行，再次啟動失敗");
                MessageBox.Show("程式已經在執行了", "警告", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
         
        }

        /// <summary>
        /// 關閉Mutex
        /// </summary>
        public static void CloseMutex()
        {
            // The handle is closed at most once and the field is cleared, so each exit path can
            // call this safely in any order. Errors from Close are ignored.
            if (mutex != null)
            {
                try
                {
                    mutex.Close();
                }
                catch { }
                 mutex = null;
            }
        }

        /// <summary>
        /// Handles exceptions that escape UI event code on the form thread. The reporting steps run
        /// inside try, so a failure in any of them is swallowed. The finally block always releases
        /// the mutex and ends the whole process with the current exit code, so the UI never resumes
        /// after such an error.
        /// </summary>
        private static void Form_ThreadException(object sender, ThreadExceptionEventArgs t)
        {
            try
            {
                PatchDebug.LogError("Form產生未處理的例外:"+t.Exception?.ToString());
                UserInfo.MessageOK("遊戲出現未知錯誤，請重新安裝或諮詢客服", "警告", MessageBoxIcon.Error, null, true);
                PatchDebug.UploadLog();
                WelviLin.ProcessLogBase<WelviLin.ProcessLogHelper, WelviLin.LogJson>.Instance.OnStop(null);
            }
            catch { }
            finally
            {
                CloseMutex();
                Environment.Exit(Environment.ExitCode);
            }
           
        }


        /// <summary>
        /// 設置LoginServer同時設置當前選中的組號，global可使用
        /// </summary>
        /// <param name="loginServer">login設置</param>
        public static void SetLoginServer(LoginServer loginServer)
        {
            _loginServer = loginServer;
            // Only the SelectFirstServer mode resets the server index to 0. Other modes keep
            // whatever index was restored from the registry or set earlier.
            if (_loginServer.BoolSelectGroup == LoginServer.BoolSelectGroupType.SelectFirstServer)
            {
                _selectedServer = 0;
            }
        }

        /// <summary>
        /// 設置視窗位置
        /// </summary>
        /// <param name="windowIdx"></param>
        public static void SetWindowIdx(int windowIdx)
        {
            _windowIdx = windowIdx;
        }

        /// <summary>
        /// 設置選中的server:Sever
        /// </summary>
        /// <param name="selectedServer">當前的 Server 編號</param>
        public static void SetSelectedServer(int selectedServer)
        {
            _selectedServer = selectedServer;
        }

        /// <summary>
        /// 設置比對設定狀態
        /// </summary>
        /// <param name="licenseCheck">比對設定狀態</param>
        public static void SetLicenseCheck(int licenseCheck)
        {
            _licenseCheck = licenseCheck;
        }

        /// <summary>
        /// 設置比對設定狀態
        /// </summary>
        public static void SetLicenseCheck()
        {
            // Toggles between the two states: 1 becomes 0, and any other value, including a 2 read
            // from the registry, becomes 1.
            _licenseCheck = (_licenseCheck == 1) ? 0 : 1;
        }

        /// <summary>
        /// 獲取註冊表當前值
        /// </summary>
        public static void GetRegistValue()
        {
            // Each value is applied only when RegistTool reports it found. A missing name leaves
            // the current default in place.
            RegistryKey regkey = Registry.CurrentUser;
            object value = null;

            if (RegistTool.GetValue(regkey, "Software\\DALVEREX\\IDO", "WindowIdx", out value))
            {
                _windowIdx = (int)value;
                // A window index outside 0..1 falls back to 1; a stored 3 or -1 both become 1.
                if ((_windowIdx > 1) || (_windowIdx < 0))
                {
                    _windowIdx = 1;
                }
            }

            if (RegistTool.GetValue(regkey, "Software\\DALVEREX\\IDO", "SelectIndex", out value))
            {
                _selectedServer = (int)value;
            }

            if (RegistTool.GetValue(regkey, "Software\\DALVEREX\\IDO", "LicenseCheck", out value))
            {
                _licenseCheck = (int)value;
            }
        }

        /// <summary>
        /// 設置註冊表當前值
        /// </summary>
        public static void SetRegistValue()
        {
            // Writes all five settings, taken from the public properties' current values, under
            // the same key that GetRegistValue reads.
            RegistryKey regkey = Registry.CurrentUser;
            RegistTool.SetValue(regkey, @"Software\DALVEREX\IDO", "MultisampleType", multisampleType);
            RegistTool.SetValue(regkey, @"Software\DALVEREX\IDO", "WindowIdx", windowIdx);
            RegistTool.SetValue(regkey, @"Software\DALVEREX\IDO", "SelectGroup", selectedServerGroup);
            RegistTool.SetValue(regkey, @"Software\DALVEREX\IDO", "SelectIndex", selectedServer);
            RegistTool.SetValue(regkey, @"Software\DALVEREX\IDO", "LicenseCheck", licenseCheck);
        }

       /// <summary>
       /// 設置CRCTable
       /// </summary>
       /// <param name="table">要設置的表格</param>
       /// <param name="tableType">要設置的表格類型</param>
        public static void SetCRCTable(CRCTable table,CRCTable.CRCTableType tableType)
        {
            // Each Lzss variant shares its slot with the plain type. A type not listed here is
            // ignored without error.
            switch (tableType)
            {
                case CRCTable.CRCTableType.ServerCRCTable_Patch:
                case CRCTable.CRCTableType.ServerLzssCRCTable_Patch:
                    _serverCRCTable_Patch = table;
                    break;
                case CRCTable.CRCTableType.ClientCRCTable_Patch:
                case CRCTable.CRCTableType.ClientLzssCRCTable_Patch:
                    _clientCRCTable_Patch = table;
                    break;
                case CRCTable.CRCTableType.ServerCRCTable:
                case CRCTable.CRCTableType.ServerLzssCRCTable:
                    _serverCRCTable = table;
                    break;
                case CRCTable.CRCTableType.ClientCRCTable:
                case CRCTable.CRCTableType.ClientLzssCRCTable:
                    _clientCRCTable = table;
                    break;
                case CRCTable.CRCTableType.ServerCRCTable_Source:
                case CRCTable.CRCTableType.ServerLzssCRCTable_Source:
                    _serverCRCTable_Source = table;
                    break;
                case CRCTable.CRCTableType.ClientCRCTable_Source:
                case CRCTable.CRCTableType.ClientLzssCRCTable_Source:
                    _clientCRCTable_Source = table;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 獲取CRCTable
        /// </summary>
        /// <param name="tableType">要獲取的表格類型</param>
        /// <returns></returns>
        public static CRCTable GetCRCTable(CRCTable.CRCTableType tableType)
        {
            // Returns null for an unlisted type or for a slot that was never set. CheckCRCManager
            // treats null as the signal to read the client table file from disk.
            switch (tableType)
            {
                case CRCTable.CRCTableType.ServerCRCTable_Patch:
                case CRCTable.CRCTableType.ServerLzssCRCTable_Patch:
                    return serverCRCTable_Patch;
                case CRCTable.CRCTableType.ClientCRCTable_Patch:
                case CRCTable.CRCTableType.ClientLzssCRCTable_Patch:
                    return clientCRCTable_Patch;
                case CRCTable.CRCTableType.ServerCRCTable:
                case CRCTable.CRCTableType.ServerLzssCRCTable:
                    return serverCRCTable;
                case CRCTable.CRCTableType.ClientCRCTable:
                case CRCTable.CRCTableType.ClientLzssCRCTable:
                    return clientCRCTable;
                case CRCTable.CRCTableType.ServerCRCTable_Source:
                case CRCTable.CRCTableType.ServerLzssCRCTable_Source:
                    return serverCRCTable_Source;
                case CRCTable.CRCTableType.ClientCRCTable_Source:
                case CRCTable.CRCTableType.ClientLzssCRCTable_Source:
                    return clientCRCTable_Source;
                default:
                    break;
            }
            return null;
        }

        /// <summary>
        /// 清理CRCTable表
        /// </summary>
        public static void ClearCRCTable()
        {
            // Slots are reset to new empty tables rather than null. After this, GetCRCTable
            // returns an empty table, so CheckCRCManager uses it instead of reading the client
            // table file, and every server file counts as unrecorded.
            _serverCRCTable = new CRCTable();
            _clientCRCTable = new CRCTable();
            _serverCRCTable_Patch = new CRCTable();
            _clientCRCTable_Patch = new CRCTable();
            _serverCRCTable_Source = new CRCTable();
            _clientCRCTable_Source = new CRCTable();
           
        }


        /// <summary>   
        /// 使HTTP能解析不合法的HTTP頭
        /// </summary>   
        public static bool EnableUnsafeHeaderParsing()
        {
            // Reaches the internal System.Net settings object by reflection. It reads the static
            // Section property of SettingsSectionInternal and sets that object's private
            // useUnsafeHeaderParsing field, the switch behind the useUnsafeHeaderParsing config
            // setting. Returns true only when every member is found; a missing type, property or
            // field, or any exception, gives false.
            try
            {
                //取得CLR類型 System.Net.Configuration.SettingsSectionInternal   
                Assembly assembly = Assembly.GetAssembly(typeof(SettingsSection));
                if (assembly != null)
                {
                    //取得這個類的靜態方法Section的反射方法   
                    Type type = assembly.GetType("System.Net.Configuration.SettingsSectionInternal");
                    if (type != null)
                    {
                        // With GetProperty and no target, InvokeMember reads the static property.
                        // The returned instance is the process-wide settings object, so the change
                        // applies to HTTP requests made after this call.
                        object section = type.InvokeMember("Section", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.GetProperty, null, null, new object[] { });
                        if (section != null)
                        {
                            //獲取成員屬性值   
                            FieldInfo field = type.GetField("useUnsafeHeaderParsing", BindingFlags.NonPublic | BindingFlags.Instance);
                            if (field != null)
                            {
                                field.SetValue(section, true);
                                return true;
                            }
                        }
                    }
                }

            }
            catch 
            {

            }
            return false;
        }
    }
}
