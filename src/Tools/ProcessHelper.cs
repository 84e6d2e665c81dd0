/*
 * Process utilities: one method checks whether any process with a given name is running, and the
 * other closes a window found by its title by posting WM_CLOSE through user32. Both methods
 * swallow errors. Exists logs and returns false, and CloseMessageBox does nothing when no window
 * matches.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace DoPatch.Tools
{
    public class ProcessHelper
    {

        #region 變數宣告
        /// <summary>
        /// 單件變數
        /// </summary>
        static ProcessHelper _Instance;
        #endregion

        [DllImport("user32.dll", EntryPoint = "FindWindow", CharSet = CharSet.Auto)]
        static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
        /// <summary>
        /// WM_CLOSE asks the window to close; PostMessage queues it and returns without waiting.
        /// </summary>
        public const int WM_CLOSE = 0x10;

        [DllImport("user32.dll", EntryPoint = "PostMessage", CharSet = CharSet.Auto)]
        public static extern int PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// 單件變數
        /// </summary>
        public static ProcessHelper Instance
        {
            get 
            {
                // Unlike the other singletons here, every access takes the lock, not only the
                // first one.
                lock (Program.locker)
                {
                    if (_Instance == null)
                    {
                        _Instance = new ProcessHelper();
                    }
                }
                return _Instance; 
            }
        }

        /// <summary>
        /// 取得進程是否存在
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool Exists(string name)
        {
            bool exists = false;
            try
            {
                // GetProcessesByName takes the name without a path or extension; an empty array
                // means no such process is running.
                Process[] myProcesses = Process.GetProcessesByName(name);

                if (myProcesses != null && myProcesses.Length > 0)
                {
                    exists = true;
                }
            }
            catch
            {
                PatchDebug.LogWarning("取得Process資訊失敗");
            }

            return exists;
        }
       
        /// <summary>
        /// 關閉MsgBox
        /// </summary>
        /// <param name="msgboxTitle"></param>
        public void CloseMessageBox(string msgboxTitle)
        {

            IntPtr ptr = IntPtr.Zero;
            try
            {
                // A null class name matches any window class, so the window chosen is one whose
                // title equals msgboxTitle.
                ptr = FindWindow(null, msgboxTitle);

            }
            catch
            {

            }
            if (ptr != IntPtr.Zero)
            {
                try
                {
                    PostMessage(ptr, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
                }
                catch
                { 
                }

            }
        }
    }
}
