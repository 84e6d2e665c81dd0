/*
 * Hands one comparison thread its work: its thread number, the list of CRC entries it should
 * compare, and the CRC table type used to read server files.
 */
using System.Collections.Generic;
using DoPatch.Tables;

namespace DoPatch.Data
{
	/// <summary>
	/// 比對用執行緒參數
	/// </summary>
	public class CheckThreadParameter
	{
		private int _ThreadNum;
		public int ThreadNum { get { return _ThreadNum; } }

		private List<CRCData> _CRCDatas;
		public List<CRCData> CRCDatas { get { return _CRCDatas; } }

		private CRCTable.CRCTableType _ServerTableType;
		public CRCTable.CRCTableType ServerTableType { get { return _ServerTableType; } }

		/// <summary>
		/// 比對用執行緒參數
		/// </summary>
		/// <param name="ThreadNum">執行緒編號</param>
		/// <param name="CRCDatas">要比對的檔案</param>
		/// <param name="ServerTableType">伺服器端檔案比對時使用的壓縮類型(將以此類型為主要讀取檔案類型)</param>
		public CheckThreadParameter(int ThreadNum, List<CRCData> CRCDatas, CRCTable.CRCTableType ServerTableType)
		{
			_ThreadNum = ThreadNum;
			// The list reference is stored as given, not copied, so later changes the caller makes
			// to that list remain visible through CRCDatas.
			_CRCDatas = CRCDatas;
			_ServerTableType = ServerTableType;
		}
	}
}
