using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using DoPatch.PatchException;

namespace DoPatch.Tools
{
    /// <summary>
    /// 讀取CSV表格：一行一列，以逗號分格；檔名以Z結尾者為LZSS壓縮檔。
    /// </summary>
    public static class CSVTool
    {
        /// <summary>
        /// 讀取表格，讀取或解壓失敗時丟出 CSVException。
        /// </summary>
        public static string[][] OpenReadCSV(string path)
        {
            try
            {
                List<string[]> rows = new List<string[]>();
                using (StreamReader reader = new StreamReader(OpenText(path), Encoding.GetEncoding("big5")))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        // No limit on cells and no quoting: an empty line gives one empty cell.
                        rows.Add(line.Split(','));
                    }
                }
                return rows.ToArray();
            }
            catch (Exception e)
            {
                throw new CSVException("無法讀取" + path + "表格:" + e.Message);
            }
        }

        /// <summary>
        /// 開啟文字檔，檔名以Z或z結尾時先以LZSS解壓。
        /// </summary>
        internal static Stream OpenText(string path)
        {
            // Both .csvZ and .txtz names are decompressed.
            if (!path.EndsWith("Z", StringComparison.OrdinalIgnoreCase))
            {
                return File.OpenRead(path);
            }
            Stream decoded;
            if (!LZSS.Instance.DecodeToStream(path, out decoded))
            {
                throw new LzssException(path + "解壓失敗");
            }
            return decoded;
        }
    }
}
