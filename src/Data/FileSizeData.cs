namespace DoPatch.Data
{
    /// <summary>
    /// 檔案大小，以Byte計算；General 為顯示用的文字，例如 "12.5 MB"。
    /// </summary>
    public class FileSizeData
    {
        private static readonly string[] units = { "B", "KB", "MB", "GB", "TB" };

        private long _realByte;
        public long realByte { get { return _realByte; } }

        public FileSizeData()
        {
        }

        public FileSizeData(long realByte)
        {
            _realByte = realByte;
        }

        public FileSizeData(ulong realByte)
        {
            // The cast keeps the bits, so a ulong above long.MaxValue becomes a negative size.
            _realByte = (long)realByte;
        }

        public void Add(long size)
        {
            _realByte += size;
        }

        public string General
        {
            get
            {
                double size = _realByte;
                int unit = 0;
                // Divides until under 1024 or at TB: 1536 bytes give "1.5 KB", and 5000 TB stay in
                // TB.
                while (size >= 1024 && unit < units.Length - 1)
                {
                    size /= 1024;
                    unit++;
                }
                // Plain bytes are shown whole; larger units keep at most one decimal.
                return size.ToString(unit == 0 ? "0" : "0.#") + " " + units[unit];
            }
        }

        /// <summary>
        /// now 佔 total 的比例換算到 max；total 為 0 時回傳 0。
        /// </summary>
        public static int PercentValue(FileSizeData now, FileSizeData total, int max)
        {
            return PercentValue(now.realByte, total.realByte, max);
        }

        public static int PercentValue(long now, long total, int max)
        {
            // A total of 0 or less gives 0 instead of dividing by zero.
            if (total <= 0)
            {
                return 0;
            }
            // Multiplying before dividing keeps integer division from rounding to 0: 512 of 2048
            // with max 100 gives 25.
            return (int)(now * max / total);
        }
    }
}
