/*
 * Bundles the settings for a download run: server addresses with optional ports, a login name and
 * password, the download type, the list of CRC entries to fetch and the local root directory to
 * write into. The two constructors differ only in whether ports are supplied. Values are set only
 * in the constructors and exposed read-only.
 */
using System;
using System.Collections.Generic;

namespace DoPatch.Data
{
	/// <summary>
	/// 下載管理器用的參數。
	/// </summary>
	public class DownloadManagerParameter
	{
		private string[] _ServerIPs;
		public string[] ServerIPs { get { return _ServerIPs; } }

		/// <summary>
		/// This array stays null when the object is built with the constructor that takes no ports,
		/// so readers get null in that case.
		/// </summary>
		private int[] _ServerPorts;
		public int[] ServerPorts { get { return _ServerPorts; } }

		private string _UserID;
		public string UserID { get { return _UserID; } }

		private string _Password;
		public string Password { get { return _Password; } }

		private DownloadType _Type;
		public DownloadType Type { get { return _Type; } }

		/// <summary>
		/// The caller's list is kept by reference, so entries the caller adds or changes later also
		/// show up here.
		/// </summary>
		private List<CRCData> _CRCDatas;
		public List<CRCData> CRCDatas { get { return _CRCDatas; } }

		private string _LocalRoot;
		public string LocalRoot { get { return _LocalRoot; } }

		/// <summary>
		/// 下載用的參數。
		/// </summary>
		/// <param name="ServerIPs">伺服器IP</param>
		/// <param name="ServerPorts">伺服器Port</param>
		/// <param name="UserID">用戶名</param>
		/// <param name="Password">密碼</param>
		/// <param name="Type">下載檔案類型</param>
		/// <param name="CRCDatas">要下載的檔案</param>
		/// <param name="LocalRoot">下載到客戶端的根目錄</param>
		public DownloadManagerParameter(string[] ServerIPs, int[] ServerPorts, string UserID, string Password, DownloadType Type, List<CRCData> CRCDatas, string LocalRoot)
		{
			_ServerIPs = ServerIPs;
			_ServerPorts = ServerPorts;
			_UserID = UserID;
			_Password = Password;
			_Type = Type;
			_CRCDatas = CRCDatas;
			_LocalRoot = LocalRoot;
		}

		/// <summary>
		/// 下載用的參數。
		/// </summary>
		/// <param name="ServerIPs">伺服器IP</param>
		/// <param name="UserID">用戶名</param>
		/// <param name="Password">密碼</param>
		/// <param name="Type">下載檔案類型</param>
		/// <param name="CRCDatas">要下載的檔案</param>
		/// <param name="LocalRoot">下載到客戶端的根目錄</param>
		public DownloadManagerParameter(string[] ServerIPs, string UserID, string Password, DownloadType Type, List<CRCData> CRCDatas, string LocalRoot)
		{
			_ServerIPs = ServerIPs;
			_UserID = UserID;
			_Password = Password;
			_Type = Type;
			_CRCDatas = CRCDatas;
			_LocalRoot = LocalRoot;
		}
	}
}
