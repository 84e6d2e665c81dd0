/*
 * Holds checksum records grouped as category, then file name, then CRCData, loaded through
 * CRCTxtTool from a path or a stream. It finds which server-side entries a client lacks or holds
 * with a different CRC. The enum ties each table kind to a file name through its Description
 * attribute, and each name also appears in a form ending in Z.
 */
using System.IO;
using System.Collections.Generic;
using DoPatch.Data;
using DoPatch.Tools;

namespace DoPatch.Tables
{
	public class CRCTable
	{
		public enum CRCTableType
		{
			None = 0,
			[System.ComponentModel.Description("god_crc.txt")]	 			ServerCRCTable = 1, 
			[System.ComponentModel.Description("god_crc.txtZ")]  			ServerLzssCRCTable = 2,
		    [System.ComponentModel.Description("god_crc_p.txt")] 			ServerCRCTable_Patch = 3,
		    [System.ComponentModel.Description("god_crc_p.txtZ")]			ServerLzssCRCTable_Patch = 4,
			[System.ComponentModel.Description("god_crc_s.txt")] 			ServerCRCTable_Source = 5,
			[System.ComponentModel.Description("god_crc_s.txtZ")] 		ServerLzssCRCTable_Source = 6,

			[System.ComponentModel.Description("client.god")]				ClientCRCTable = 7,
			[System.ComponentModel.Description("client.godZ")] 				ClientLzssCRCTable = 8,
			[System.ComponentModel.Description("client_p.god")] 			ClientCRCTable_Patch = 9,
			[System.ComponentModel.Description("client_p.godZ")] 		ClientLzssCRCTable_Patch = 10,
			[System.ComponentModel.Description("client_s.god")] 			ClientCRCTable_Source = 11,
			[System.ComponentModel.Description("client_s.godZ")] 		ClientLzssCRCTable_Source = 12,
		};

		/// <summary>
		/// Outer key is the category and inner key is the file name; the default constructor leaves
		/// both levels empty.
		/// </summary>
		private Dictionary<string, Dictionary<string, CRCData>> _Datas;
		public Dictionary<string, Dictionary<string, CRCData>> Datas { get { return _Datas; } }

		public CRCTable()
		{
			_Datas = new Dictionary<string, Dictionary<string, CRCData>>();
		}


		//讀取CRCTable 檔案
		public CRCTable(string filePath)
		{
			_Datas = CRCTxtTool.ReadCRCFile(filePath);
		}
		//讀取CRCTable 資料流
		public CRCTable(Stream fileStream)
		{
			_Datas = CRCTxtTool.ReadCRCStream(fileStream);
		}

		//比較兩個CRCTable ，回傳不同的資料
		//serverTable & clientTable 要比較的兩個CRCTable
		public static Dictionary<string, Dictionary<string, CRCData>> CompareCRC(Dictionary<string, Dictionary<string, CRCData>> serverTable, Dictionary<string, Dictionary<string, CRCData>> clientTable)
		{
			// Example: server category A holds f1 with CRC 5 and f2 with CRC 7, and client A holds
			// f1 with CRC 5 and f2 with CRC 8, so the result's A holds only f2; a category missing
			// from the client passes all its files.
			Dictionary<string, Dictionary<string, CRCData>> crctable = new Dictionary<string, Dictionary<string, CRCData>>();
			Dictionary<string, CRCData> files = null;

			foreach ( KeyValuePair<string, Dictionary<string, CRCData>> kvpCategory in serverTable)
			{
				files = new Dictionary<string, CRCData>();
				foreach ( KeyValuePair<string, CRCData> kvpFile in kvpCategory.Value)
				{
					if( (!clientTable.ContainsKey(kvpCategory.Key)) || 
							(!clientTable[kvpCategory.Key].ContainsKey(kvpFile.Key)) ||
							(clientTable[kvpCategory.Key][kvpFile.Key].CRC != kvpFile.Value.CRC) )
					{
						files.Add(kvpFile.Key,kvpFile.Value);
					}
				}
				// Added even when empty, so every server category appears in the result; entries
				// found only in clientTable never do.
				crctable.Add(kvpCategory.Key, files);
			}
			return crctable;
		}
		
		public Dictionary<string, Dictionary<string, CRCData>> CompareCRC( Dictionary<string, Dictionary<string, CRCData>> clientTable)
		{
			// This table plays the server side.
			return CompareCRC(_Datas, clientTable);
		}
	}
}
