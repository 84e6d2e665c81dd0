/*
 * Wraps the list of CRC entries a compression manager works on; the list is kept by reference.
 */
using System.Collections.Generic;

namespace DoPatch.Data
{
	public class ZipManagerParameter
	{
		private List<CRCData> _Datas;
		public List<CRCData> Datas { get { return _Datas; } }

		public ZipManagerParameter(List<CRCData> Datas)
		{
			_Datas = Datas;
		}
	}
}
