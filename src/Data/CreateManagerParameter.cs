/*
 * Bundles the inputs for building a CRC table: the path of the server-side CRC table, the table
 * type to produce and the client root directory. All three values are set only by the constructor
 * and exposed read-only.
 */
using DoPatch.Tables;
using DoPatch.Tools;

namespace DoPatch.Data
{
	/// <summary>
	/// 建立CRCTable的參數，管理器用。
	/// </summary>
	public class CreateManagerParameter
	{
		private string _ServerCRCPath;
		public string ServerCRCPath { get { return _ServerCRCPath; } }

		private CRCTable.CRCTableType _CRCTableType;
		public CRCTable.CRCTableType CRCTableType { get { return _CRCTableType; } }

		private string _ClientRootDir;
		public string ClientRootDir { get { return _ClientRootDir; } }

		/// <summary>
		/// 建立CRCTable的參數，管理器用。
		/// </summary>
		/// <param name="ServerCRCPath">伺服器端的CRCTable位置</param>
		/// <param name="CRCTableType">欲輸出CRCTable的類型</param>
		/// <param name="ClientRootDir">客戶端的根目錄</param>
		public CreateManagerParameter(string ServerCRCPath, CRCTable.CRCTableType CRCTableType, string ClientRootDir)
		{
			_ServerCRCPath = ServerCRCPath;
			_CRCTableType = CRCTableType;
			_ClientRootDir = ClientRootDir;
		}
	}
}
