/*
 * Hands one extraction thread its number and the list of CRC entries it should unpack. The list is
 * stored by reference, not copied.
 */
using System.Collections.Generic;

namespace DoPatch.Data
{
	/// <summary>
	/// 解開檔案時用的參數。
	/// </summary>
	public class ZipExtractParameter
	{
		private int _ThreadNum;
		public int ThreadNum { get { return _ThreadNum; } }

		private List<CRCData> _Datas;
		public List<CRCData> Datas { get { return _Datas; } }

		/// <summary>
		/// 解開檔案時用的參數。
		/// </summary>
		/// <param name="ThreadNum">執行緒編號</param>
		/// <param name="Datas">CRCData的集合</param>
		public ZipExtractParameter(int ThreadNum, List<CRCData> Datas)
		{
			_ThreadNum = ThreadNum;
			_Datas = Datas;
		}
	}
}
