/*
 * Holds one file's entry for a CRC table: directory, file name, size, CRC value and a date string.
 * Directory, name and date are set only by the constructor, while size and CRC can also be
 * replaced later through SetCRC.
 */
using DoPatch.Tools;

namespace DoPatch.Data
{
    public class CRCData
    {
        private string _DIR;
        public string DIR { get { return _DIR; } }

        private string _FILE;
        public string FILE { get { return _FILE; } }

        private long _SIZE;
        public long SIZE { get { return _SIZE; } }

        private uint _CRC;
        public uint CRC { get { return _CRC; } }

        private string _DATE;
        public string DATE { get { return _DATE; } }

        /// <summary>
        /// CRCTable用的資料格式。
        /// </summary>
        /// <param name="dir">目錄</param>
        /// <param name="file">檔名</param>
        /// <param name="size">檔案大小</param>
        /// <param name="crc">CRC值</param>
        /// <param name="date">日期</param>
        public CRCData(string dir, string file, long size, uint crc, string date)
        {
            _DIR = dir;
            _FILE = file;
            _SIZE = size;
            _CRC = crc;
            _DATE = date;
        }

        /// <summary>
        /// 設定大小與CRC值
        /// </summary>
        /// <param name="size">檔案大小</param>
        /// <param name="crc">CRC值</param>
        public void SetCRC(long size, uint crc)
        {
            // Size and CRC are the only values that can change after construction. Both are
            // overwritten together, so an existing entry takes new values without being rebuilt.
            this._SIZE = size;
            this._CRC = crc;
        }
    }
}
