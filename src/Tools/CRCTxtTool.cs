using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using DoPatch.Data;
using DoPatch.Tables;

namespace DoPatch.Tools
{
    /// <summary>
    /// CRC表格的讀寫。每行一個檔案：DIR,FILE,SIZE,CRC,DATE；檔名以Z結尾者為LZSS壓縮檔，文字為Big5。
    /// </summary>
    public static class CRCTxtTool
    {
        public static Action<object> evt_CreateUpdate;
        public static Action<object> evt_CreateDone;
        public static Action<object> evt_CreateError;

        /// <summary>
        /// Reading and writing use the same Big5 encoding, so a written table reads back unchanged.
        /// </summary>
        private static Encoding encoding { get { return Encoding.GetEncoding("big5"); } }

        public static Dictionary<string, Dictionary<string, CRCData>> ReadCRCFile(string filePath)
        {
            using (Stream stream = CSVTool.OpenText(filePath))
            {
                return ReadCRCStream(stream);
            }
        }

        public static Dictionary<string, Dictionary<string, CRCData>> ReadCRCStream(Stream fileStream)
        {
            Dictionary<string, Dictionary<string, CRCData>> datas = new Dictionary<string, Dictionary<string, CRCData>>();
            // The reader is not disposed here; the caller owns the stream, and ReadCRCFile closes
            // it.
            StreamReader reader = new StreamReader(fileStream, encoding);
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                // Blank lines are skipped, such as the one after the final line break written by
                // CreateCRCFile.
                if (line == string.Empty)
                {
                    continue;
                }
                // At most five cells: DATE takes the rest of the line, so a comma inside it is
                // kept.
                string[] cells = line.Split(new char[] { ',' }, 5);
                if (cells.Length < 5)
                {
                    throw new PatchException.CheckException("CRC表格格式錯誤:" + line);
                }
                // SIZE and CRC must be decimal numbers, or Convert throws FormatException or
                // OverflowException.
                CRCData data = new CRCData(cells[0], cells[1], Convert.ToInt64(cells[2]), Convert.ToUInt32(cells[3]), cells[4]);
                if (!datas.ContainsKey(data.DIR))
                {
                    datas.Add(data.DIR, new Dictionary<string, CRCData>());
                }
                // A repeated DIR and FILE pair overwrites the earlier record, so the last line
                // wins.
                datas[data.DIR][data.FILE] = data;
            }
            return datas;
        }

        /// <summary>
        /// 將表格寫入 dir，檔名取自 crcTableType 的 Description。
        /// </summary>
        public static void CreateCRCFile(Dictionary<string, Dictionary<string, CRCData>> datas, CRCTable.CRCTableType crcTableType, string dir)
        {
            StringBuilder sb = new StringBuilder();
            // DIR and FILE are written as the table keys them: a client table keys its records
            // in lower case, as CheckCRCManager looks them up.
            foreach (var files in datas)
            {
                foreach (var file in files.Value)
                {
                    sb.Append(string.Join(",", files.Key, file.Key, file.Value.SIZE, file.Value.CRC, file.Value.DATE)).Append("\r\n");
                }
            }
            string fileName = EnumExtenstions.GetDescription(crcTableType);
            byte[] bytes = encoding.GetBytes(sb.ToString());
            // Only names ending in upper-case Z are compressed here, while OpenText accepts either
            // case.
            if (fileName.EndsWith("Z"))
            {
                List<byte> encoded;
                LZSS.Instance.Encode(bytes, out encoded);
                bytes = encoded.ToArray();
            }
            File.WriteAllBytes(PathTool.PathCombine(dir, fileName), bytes);
        }

        /// <summary>
        /// 依伺服器表格列出的檔案，計算 clientRootDir 下本地檔案的CRC並寫成表格。
        /// </summary>
        public static void CreateCRCFile(string serverCRCPath, CRCTable.CRCTableType crcTableType, string clientRootDir)
        {
            Dictionary<string, Dictionary<string, CRCData>> serverDatas = ReadCRCFile(serverCRCPath);
            int allProgress = 0;
            // All files are counted first so progress can be reported as done out of all.
            foreach (var files in serverDatas.Values)
            {
                allProgress += files.Count;
            }
            CreateCRCTxtInfo info = new CreateCRCTxtInfo(Stopwatch.StartNew(), 0, allProgress, MainForm.PatchState.Createing, "產生CRC文本開始");
            CRC32Checker checker = new CRC32Checker(0);
            Dictionary<string, Dictionary<string, CRCData>> datas = new Dictionary<string, Dictionary<string, CRCData>>();
            int nowProgress = 0;
            try
            {
                foreach (var files in serverDatas)
                {
                    datas.Add(files.Key, new Dictionary<string, CRCData>());
                    foreach (CRCData serverData in files.Value.Values)
                    {
                        info.UpdateInfo(nowProgress, allProgress, MainForm.PatchState.Createing, serverData.FILE + "檢查中");
                        evt_CreateUpdate?.Invoke(info);
                        // The local file is looked up under the client root plus the server
                        // record's DIR.
                        CRCData local = checker.CalFileCRCData(PathTool.PathCombine(clientRootDir, serverData.DIR), serverData.FILE);
                        // DIR and FILE come from the server record; only SIZE, CRC and DATE are
                        // measured locally.
                        datas[files.Key][serverData.FILE] = new CRCData(serverData.DIR, serverData.FILE, local.SIZE, local.CRC, local.DATE);
                        nowProgress++;
                        info.UpdateInfo(nowProgress, allProgress, MainForm.PatchState.Createing, serverData.FILE + "檢查完成");
                        evt_CreateDone?.Invoke(info);
                    }
                }
                // Written only after every file is checked, so a failure partway leaves no new
                // table.
                CreateCRCFile(datas, crcTableType, clientRootDir);
            }
            catch (Exception e)
            {
                info.UpdateInfo(nowProgress, allProgress, MainForm.PatchState.CreateError, e.Message);
                evt_CreateError?.Invoke(info);
                // Listeners hear of the error, and the exception still reaches the caller.
                throw;
            }
        }
    }
}
