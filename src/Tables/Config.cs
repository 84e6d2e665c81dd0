/*
 * Holds launcher and patch settings, either from hard-coded defaults or from a CSV table read
 * through CSVTool. The file constructor reads a header row, then the count of setting rows, then
 * walks those rows and matches each row's numeric id to one field. After them come an FTP server
 * count with address and port rows, then an HTTP server count with address rows; the private row
 * properties compute their positions from StartRow, ConfigureNum and FtpServerNum. Every getter
 * returns a field that is set only in a constructor, so a Config does not change after it is
 * built.
 */
using System;
using System.Collections.Generic;

using DoPatch.Tools;

namespace DoPatch.Tables
{
	public class Config
	{
		/// <summary>
		/// Read-only views; a setting whose id never appears in the file keeps its field
		/// initializer, so strings stay empty and numbers and flags stay zero and false.
		/// </summary>
		public string ConfigTableName { get { return _ConfigTableName;} }
		public string FormCaption { get { return _FormCaption;} }
		public string MutexName { get { return _MutexName;} }
		public string PatchProgram { get { return _PatchProgram;} }
		public string TmpPatchProgram { get { return _TmpPatchProgram;} }
		public string UpdateProgram { get { return _UpdateProgram;} }
		public string Account { get { return _Account;} }
		public string Passwd { get { return _Passwd;} }
		public string Account_Large { get { return _Account_Large;} }
		public string Passwd_Large { get { return _Passwd_Large;} }
		public string Account_2 { get { return _Account_2;} }
		public string Passwd_2 { get { return _Passwd_2;} }
		public string ExecuteProgram { get { return _ExecuteProgram;} }
		public string ProgramArgument { get { return _ProgramArgument;} }
		public string LicenseTrad { get { return _LicenseTrad;} }
		public string LangTrad { get { return _LangTrad;} }
		public string LicenseSimp { get { return _LicenseSimp;} }
		public string LangSimp { get { return _LangSimp;} }
		public int DialogMode { get { return _DialogMode;} }
		public bool Auto_Patch { get { return _Auto_Patch;} }
		public bool Auto_Run { get { return _Auto_Run;} }
		public int License_Width1 { get { return _License_Width1;} }
		public int License_Height1 { get { return _License_Height1;} }
		public int Html_Width2 { get { return _Html_Width2;} }
		public int Html_Height2 { get { return _Html_Height2;} }
		public int Html_Width3 { get { return _Html_Width3;} }
		public int Html_Height3 { get { return _Html_Height3;} }
		public bool Html_Show3 { get { return _Html_Show3;} }
		public bool MoveWindow { get { return _MoveWindow;} }
		public bool UseSkinMagic { get { return _UseSkinMagic;} }
		public string SkinMagicFile { get { return _SkinMagicFile;} }
		public string SkinWin1 { get { return _SkinWin1;} }
		public string SkinWin2 { get { return _SkinWin2;} }
		public string SkinWin3 { get { return _SkinWin3;} }
		public string BmpFileName { get { return _BmpFileName;} }
		public string MultisampleType { get { return _MultisampleType;} }
		public string SkinWin4 { get { return _SkinWin4;} }
		public string PatchLogIP { get { return _PatchLogIP;} }
		public int PatchLogPort { get { return _PatchLogPort;} }
		public string PatchLogAccount { get { return _PatchLogAccount;} }
		public string PatchLogPassword { get { return _PatchLogPassword;} }
		public string UnityEventLogAddress { get { return _UnityEventLogAddress; } }
		public string[] FtpServerIPs { get { return _FtpServerIPs;} }
		public int[] FtpServerPorts { get { return _FtpServerPorts;} }
		public string[] HttpServerIPs { get { return _HttpServerIPs;} }
		
		/// <summary>
		/// Holds only the file name part of the path given to the file constructor, or the default
		/// name.
		/// </summary>
		private string _ConfigTableName;
		private string _FormCaption = "";
		private string _MutexName = "";
		
		private string _PatchProgram = "";
		private string _TmpPatchProgram = "";
		private string _UpdateProgram = "";

		private string _Account = "";
		private string _Passwd = "";
		private string _Account_Large = "";
		private string _Passwd_Large = "";
		private string _Account_2 = "";
		private string _Passwd_2 = "";
		private string _ExecuteProgram = "";
		private string _ProgramArgument = "";
		
		private string _LicenseTrad = "";
		private string _LangTrad = "";
		private string _LicenseSimp = "";
		private string _LangSimp = "";
		
		//設定檔的版本號碼
		private string Version;
		//設定檔開始讀取格式的位置
		private int StartRow;
		//設定檔最後修改時間
		private string LastChangeDate;
		//設定檔設定項目的數量
		private int ConfigureNum;

		//系統設定
		private int _DialogMode;
		/// <summary>
		/// Flags read from the file are true for any text other than exactly "0", so "false" or
		/// "no" counts as true.
		/// </summary>
		private bool _Auto_Patch;
		private bool _Auto_Run;
		
		/// <summary>
		/// Sizes are parsed with Convert.ToInt32; text that is not a whole number ends the load
		/// with a CSVException.
		/// </summary>
		private int _License_Width1;
		private int _License_Height1;
		private int _Html_Width2;
		private int _Html_Height2;
		private int _Html_Width3;
		private int _Html_Height3;
		private bool _Html_Show3;
		
		//介面設定
		private bool _MoveWindow;
		private bool _UseSkinMagic;
		private string _SkinMagicFile = "";
		private string _SkinWin1 = "";
		private string _SkinWin2 = "";
		private string _SkinWin3 = "";
		private string _BmpFileName = "";
		private string _MultisampleType = "";
		private string _SkinWin4 = "";

		//Log回報設定
		private string _PatchLogIP = "";
		private int _PatchLogPort;
		private string _PatchLogAccount = "";
		private string _PatchLogPassword = "";
		private string _UnityEventLogAddress = "";

		//FTP Server的資訊
		private int FtpServerNum;
		/// <summary>
		/// Parallel arrays: the port at index i belongs to the address at index i, and both are
		/// filled from the same FTP row.
		/// </summary>
		private string[] _FtpServerIPs;
		private int[] _FtpServerPorts;

		//Http Server的資訊
		private int HttpServerNum;
		/// <summary>
		/// Filled from column 1 of the rows after the HTTP count row; the file constructor reads no
		/// port for these.
		/// </summary>
		private string[] _HttpServerIPs;

		//FTP server資訊的開始資料行位置
		private int ftpInfoRow { get { return StartRow + ConfigureNum; } }
		/// <summary>
		/// Example with StartRow 4 and ConfigureNum 36: the FTP count sits at row 40 and the first
		/// FTP address at row 41.
		/// </summary>
		private int ftpInfoStartRow { get { return (ftpInfoRow + 1); } }

		//HTTP server資訊的開始資料行位置
		private int httpInfoRow { get { return ftpInfoRow + FtpServerNum + 1; } }
		/// <summary>
		/// Continuing the example with FtpServerNum 3: FTP rows are 41 to 43, the HTTP count is at
		/// row 44 and the first HTTP address is at row 45; the extra 1 in httpInfoRow skips the FTP
		/// count row itself.
		/// </summary>
		private int httpInfoStartRow { get { return httpInfoRow + 1; } }

		/// <summary>
		/// Fills every field without reading a file; the counts set here only describe the built-in
		/// arrays, since the private row properties are read only by the file constructor.
		/// </summary>
		public Config()
		{
			//側端量寫死的預設值
			this._ConfigTableName = "DefaultConfig.csvZ";
			this.Version = "1";
			this.StartRow = 4;
			this.LastChangeDate = "2006/3/7";
			this.ConfigureNum = 36;

			this._FormCaption = "DoPatch";
			this._MutexName = "DoPatch";
			this._PatchProgram = "DoPatch.exe";
			this._TmpPatchProgram = "_DoPatch.exe";
			this._UpdateProgram = "Update_adv.exe";
			this._Account = "patch_user";
			this._Passwd = "<PASSWORD>";
			this._Account_Large = "patch_user_large";
			this._Passwd_Large = "<PASSWORD>";
			this._Account_2 = "patch_user_gov";
			this._Passwd_2 = "<PASSWORD>";
			this._ExecuteProgram = "DO.exe";
			this._ProgramArgument = "203.0.113.10 2594 203.0.113.11  21";
			this._LicenseTrad = "license.txt";
			this._LangTrad = "lang1.csv";
			this._LicenseSimp = "license_gb.txt";
			this._LangSimp = "lang2.csv";

			this._DialogMode = 7;
			this._Auto_Patch = true;
			this._Auto_Run = false;
			this._License_Width1 = 468;
			this._License_Height1 = 446;
			this._Html_Width2 = 597;
			this._Html_Height2 = 472;
			this._Html_Width3 = 597;
			this._Html_Height3 = 380;
			this._Html_Show3 = true;

			this._MoveWindow = true;
			this._UseSkinMagic = true;
			this._SkinMagicFile = "gamewindow1.smf";
			this._SkinWin1 = "Dialog";
			this._SkinWin2 = "Dialog";
			this._SkinWin3 = "SelectLoginServer";
			this._BmpFileName = "beginpicTW.BMP";
			this._MultisampleType = "MultisampleType";
			this._SkinWin4 = "SysSet";

			this._PatchLogIP = "203.0.113.1";
			this._PatchLogPort = 21;
			this._PatchLogAccount = "patch_user_upload_release";
			this._PatchLogPassword = "<PASSWORD>";
			this._UnityEventLogAddress = "https://trace.example:9528/trace";

			// Kept equal to the lengths of the two arrays below.
			this.FtpServerNum = 3;
			this._FtpServerIPs = new string[] {
				"203.0.113.2",
				"203.0.113.3",
				"203.0.113.4"};
			this._FtpServerPorts = new int[] {
				21,
				21,
				21};

			this.HttpServerNum = 1;
			this._HttpServerIPs = new string[] {
				"https://cdn.example/rd3/wedopatch/release/" };
		}
		/// <summary>
		/// Parsing errors of any kind inside the try are logged and replaced by a CSVException
		/// naming the path; the original exception is not kept as its inner exception.
		/// </summary>
		public Config(string configFilePath)
		{
			// Outside the try, so a failure inside CSVTool reaches the caller unwrapped.
			string[][] ConfigData = CSVTool.OpenReadCSV(configFilePath);
			
			try
			{
				this._ConfigTableName = System.IO.Path.GetFileName(configFilePath);
				// Row 0 is the header: column 1 holds the version, column 2 the first setting row
				// and column 3 the change date; rows 1 and 2 are not read.
				this.Version = ConfigData[0][1];
				this.StartRow = Convert.ToInt32(ConfigData[0][2]);
				this.LastChangeDate = ConfigData[0][3];
				// Row 3 column 1 gives how many setting rows follow StartRow, so the settings
				// occupy rows StartRow to StartRow + ConfigureNum - 1.
				this.ConfigureNum = Convert.ToInt32(ConfigData[3][1]);

				for (int i = StartRow; i < (StartRow + ConfigureNum); i++)
				{
					// Rows are matched by their id in column 0, not by position, so their order
					// within the block does not matter; an id outside 1 to 41 is skipped, and a
					// repeated id keeps the later row's value.
					switch ( Convert.ToInt32(ConfigData[i][0]) )
					{
						case 1:
							this._FormCaption = ConfigData[i][1];
							break;
						case 2:
							this._MutexName = ConfigData[i][1];
							break;
						case 3:
							this._PatchProgram = ConfigData[i][1];
							break;
						case 4:
							this._TmpPatchProgram = ConfigData[i][1];
							break;
						case 5:
							this._UpdateProgram = ConfigData[i][1];
							break;
						case 6:
							this._Account = ConfigData[i][1];
							break;
						case 7:
							this._Passwd = ConfigData[i][1];
							break;
						case 8:
							this._Account_Large = ConfigData[i][1];
							break;
						case 9:
							this._Passwd_Large = ConfigData[i][1];
							break;
						case 10:
							this._Account_2 = ConfigData[i][1];
							break;
						case 11:
							this._Passwd_2 = ConfigData[i][1];
							break;
						case 12:
							this._ExecuteProgram = ConfigData[i][1];
							break;
						case 13:
							this._ProgramArgument = ConfigData[i][1];
							break;
						case 14:
							this._LicenseTrad = ConfigData[i][1];
							break;
						case 15:
							this._LangTrad = ConfigData[i][1];
							break;
						case 16:
							this._LicenseSimp = ConfigData[i][1];
							break;
						case 17:
							this._LangSimp = ConfigData[i][1];
							break;
						case 18:
							// A non-number here, or a missing column 1 on any row, throws and ends
							// the whole load.
							this._DialogMode = Convert.ToInt32(ConfigData[i][1]);
							break;
						case 19:
							this._Auto_Patch = ConfigData[i][1] != "0";
							break;
						case 20:
							this._Auto_Run = ConfigData[i][1] != "0";
							break;
						case 21:
							this._License_Width1 = Convert.ToInt32(ConfigData[i][1]);
							break;
						case 22:
							this._License_Height1 = Convert.ToInt32(ConfigData[i][1]);
							break;
						case 23:
							this._Html_Width2 = Convert.ToInt32(ConfigData[i][1]);
							break;
						case 24:
							this._Html_Height2 = Convert.ToInt32(ConfigData[i][1]);
							break;
						case 25:
							this._Html_Width3 = Convert.ToInt32(ConfigData[i][1]);
							break;
						case 26:
							this._Html_Height3 = Convert.ToInt32(ConfigData[i][1]);
							break;
						case 27:
							this._Html_Show3 = ConfigData[i][1] != "0";
							break;
						case 28:
							this._MoveWindow = ConfigData[i][1] != "0";
							break;
						case 29:
							this._UseSkinMagic = ConfigData[i][1] != "0";
							break;
						case 30:
							this._SkinMagicFile = ConfigData[i][1];
							break;
						case 31:
							this._SkinWin1 = ConfigData[i][1];
							break;
						case 32:
							this._SkinWin2 = ConfigData[i][1];
							break;
						case 33:
							this._SkinWin3 = ConfigData[i][1];
							break;
						case 34:
							this._BmpFileName = ConfigData[i][1];
							break;
						case 35:
							this._MultisampleType = ConfigData[i][1];
							break;
						case 36:
							this._SkinWin4 = ConfigData[i][1];
							break;
						case 37:
							this._PatchLogIP = ConfigData[i][1];
							break;
						case 38:
							this._PatchLogPort = Convert.ToInt32(ConfigData[i][1]);
							break;
						case 39:
							this._PatchLogAccount = ConfigData[i][1];
							break;
						case 40:
							this._PatchLogPassword = ConfigData[i][1];
							break;
						case 41:
							this._UnityEventLogAddress = ConfigData[i][1];
							break;
					}
				}
				// The FTP count row lies directly after the settings block.
				FtpServerNum = Convert.ToInt32(ConfigData[ftpInfoRow][1]);

				List<string> ips = new List<string>();
				List<int> ports = new List<int>();
				// Each FTP row holds the address in column 1 and the port in column 2.
				for (int i = ftpInfoStartRow; i < (ftpInfoStartRow + FtpServerNum); i++)
				{
					ips.Add(ConfigData[i][1]);
					// The lists are copied into the fields only after the whole loop, and a bad
					// port throws before that happens.
					ports.Add(Convert.ToInt32(ConfigData[i][2]));
				}
				this._FtpServerIPs = ips.ToArray();
				this._FtpServerPorts = ports.ToArray();

				// Its position depends on the FtpServerNum just read, so the FTP count must be
				// parsed first.
				HttpServerNum = Convert.ToInt32(ConfigData[httpInfoRow][1]);
				List<string> httpips = new List<string>();
				for(int i = httpInfoStartRow; i < (httpInfoStartRow + HttpServerNum); i++)
				{
					httpips.Add(ConfigData[i][1]);
				}
				this._HttpServerIPs = httpips.ToArray();
			}
			catch (Exception ex)
			{
				// Logs the underlying reason before it is replaced by a message about the file.
				PatchDebug.LogWarning("設定Config發生錯誤,錯誤原因:" + ex.Message);
				throw new PatchException.CSVException("無法讀取" + configFilePath + "表格，若檔案不存在請重新下載");
			}
		}
	}
}
