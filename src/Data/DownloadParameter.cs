/*
 * Hands one download thread its settings: its thread number plus server addresses with optional
 * ports, a login name and password, the download type, the CRC entry list and the local root
 * directory. The two constructors differ only in whether server ports are given.
 */
using System;
using System.Collections.Generic;

namespace DoPatch.Data
{
	/// <summary>
	/// 下載時用的參數。
	/// </summary>
	public class DownloadParameter
	{
		private int _ThreadNum;
		public int ThreadNum { get { return _ThreadNum; } }

		private string[] _ServerIPs;
		public string[] ServerIPs { get { return _ServerIPs; } }

		/// <summary>
		/// The constructor without ports leaves this array null. Both constructors set every other
		/// value the same way.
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
		/// The list is stored by reference. When several threads are given the same list instance,
		/// they all read one shared list.
		/// </summary>
		private List<CRCData> _CRCDatas;
		public List<CRCData> CRCDatas { get { return _CRCDatas; } }

		private string _LocalRoot;
		public string LocalRoot { get { return _LocalRoot; } }

		/// <summary>
		/// 下載時用的參數。
		/// </summary>
		public DownloadParameter(int ThreadNum, string[] ServerIPs, int[] ServerPorts, string UserID, string Password, DownloadType Type, List<CRCData> CRCDatas, string LocalRoot)
		{
			_ThreadNum = ThreadNum;
			_ServerIPs = ServerIPs;
			_ServerPorts = ServerPorts;
			_UserID = UserID;
			_Password = Password;
			_Type = Type;
			_CRCDatas = CRCDatas;
			_LocalRoot = LocalRoot;
		}

		/// <summary>
		/// 下載時用的參數。
		/// </summary>
		public DownloadParameter(int ThreadNum, string[] ServerIPs, string UserID, string Password, DownloadType Type, List<CRCData> CRCDatas, string LocalRoot)
		{
			_ThreadNum = ThreadNum;
			_ServerIPs = ServerIPs;
			_UserID = UserID;
			_Password = Password;
			_Type = Type;
			_CRCDatas = CRCDatas;
			_LocalRoot = LocalRoot;
		}
	}
}
