/*
 * Bundles the settings for comparing a server-side file tree with a client-side one. It holds each
 * side's root directory, the CRC table type each side is read with, and which kind of comparison
 * to run. Every value is set only by the constructor and exposed read-only.
 */
using System;
using DoPatch.Tables;

namespace DoPatch.Data
{
	/// <summary>
	/// 比對用管理器的參數
	/// </summary>
	public class CheckManagerParameter
	{
		/// <summary>
		/// Kind of comparison requested; the values are only named here and carry no behavior
		/// inside this class.
		/// </summary>
		public enum CheckType
		{
			Patch,
			Unity,
			Source,
			Normal,
		}

		private string _ServerFileDir;
		/// <summary>
		/// 用來比對的伺服器端檔案根目錄
		/// </summary>
		public string ServerFileDir { get { return _ServerFileDir; } }

		private CRCTable.CRCTableType _ServerFileType;
		/// <summary>
		/// 伺服器端檔案比對時使用的壓縮類型(將以此類型為主要讀取檔案類型)
		/// </summary>
		public CRCTable.CRCTableType ServerFileType { get { return _ServerFileType; } }

		private string _ClientFileDir;
		/// <summary>
		/// 用來比對的客戶端檔案根目錄
		/// </summary>
		public string ClientFileDir { get { return _ClientFileDir; } }

		private CRCTable.CRCTableType _ClientFileType;
		/// <summary>
		/// 客戶端檔案比對時使用的壓縮類型(將以此類型為主要讀取檔案類型)
		/// </summary>
		public CRCTable.CRCTableType ClientFileType { get { return _ClientFileType; } }
		
		private CheckType _Type;
		public CheckType Type { get { return _Type; } }

		/// <summary>
		/// 比對用管理器的參數
		/// </summary>
		/// <param name="ServerFileDir">伺服器檔案目錄</param>
		/// <param name="ServerFileType">伺服器檔案壓縮類型</param>
		/// <param name="ClientFileDir">客戶端檔案目錄</param>
		/// <param name="ClientFileType">客戶端檔案壓縮類型</param>
		/// <param name="Type">比對類型</param>
		public CheckManagerParameter(string ServerFileDir, CRCTable.CRCTableType ServerFileType, string ClientFileDir, CRCTable.CRCTableType ClientFileType,CheckType Type)
		{
			_ServerFileDir = ServerFileDir;
			_ServerFileType = ServerFileType;
			_ClientFileDir = ClientFileDir;
			_ClientFileType = ClientFileType;
			_Type = Type;
		}
	}
}
