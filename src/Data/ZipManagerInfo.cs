/*
 * Groups compression progress records: one for the manager and one for each worker thread, indexed
 * by thread number.
 */
using System.Diagnostics;

namespace DoPatch.Data
{
    /// <summary>
    /// 壓縮管理器的資訊。
    /// </summary>
    public class ZipManagerInfo
    {
        /// <summary>
        /// 管理器的資訊。
        /// </summary>
        public ZipThreadInfo MainInfo;
        /// <summary>
        /// 執行緒的資訊。
        /// </summary>
        public ZipThreadInfo[] ChildInfoes;

        /// <summary>
        /// 壓縮管理器的資訊。
        /// </summary>
        /// <param name="mainInfo">管理器的資訊</param>
        /// <param name="childNum">執行緒的數目</param>
        public ZipManagerInfo(ZipThreadInfo mainInfo, int childNum)
        {
            this.MainInfo = mainInfo;
            this.ChildInfoes = new ZipThreadInfo[childNum];
            // Each child gets its index as thread number, a new Stopwatch, progress 0 of 100,
            // empty directory and file names, state None and an empty message. A childNum of 0
            // gives an empty array.
            for (int a = 0; a < childNum; a++)
            {
                this.ChildInfoes[a] = new ZipThreadInfo(a, new Stopwatch(), 0, 100, string.Empty, string.Empty, MainForm.PatchState.None, string.Empty);
            }
        }
    }
}
