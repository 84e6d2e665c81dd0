/*
 * Bundles the inputs for computing one file's CRC: its directory, its file name, and the CRC table
 * types to read as input and to write as output. All four values are set only in the constructor
 * and are exposed read-only.
 */
using DoPatch.Tables;

namespace DoPatch.Data
{
	/// <summary>
	/// 計算CRC時所需要的參數。
	/// </summary>
	public class CheckCRCParameter
	{
		private string _FileDir;
		public string FileDir { get { return _FileDir; } }

		private string _FileName;
		public string FileName { get { return _FileName; } }

		private CRCTable.CRCTableType _InputType;
		public CRCTable.CRCTableType InputType { get { return _InputType; } }

		private CRCTable.CRCTableType _OutputType;
		public CRCTable.CRCTableType OutputType { get { return _OutputType; } }

		/// <summary>
		/// 計算CRC時所需要的參數。
		/// </summary>
		/// <param name="FileDir">要計算CRC的檔案的目錄</param>
		/// <param name="FileName">要計算CRC的檔案的名稱</param>
		/// <param name="InputType">傳入的格式</param>
		/// <param name="OutputType">輸出的格式</param>
		public CheckCRCParameter(string FileDir, string FileName, CRCTable.CRCTableType InputType, CRCTable.CRCTableType OutputType)
		{
			_FileDir = FileDir;
			_FileName = FileName;
			_InputType = InputType;
			_OutputType = OutputType;
		}
	}
}
