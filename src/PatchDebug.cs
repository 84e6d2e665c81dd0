/*
 * Writes the patcher's text log to patchLog.txt and passes each message to optional listeners.
 * Every method here takes one static lock, so a header block, a line or an upload never
 * interleaves with another thread's write. FirstLog writes a block of machine details and then the
 * message. Log, LogWarning and LogError each call their listener and then write one formatted
 * line. LogError then calls UploadLog, which copies the log under the device ID's name, encodes
 * the copy with LZSS, uploads the encoded file to a configured or version-chosen endpoint, and
 * deletes both files.
 */
using System;
using System.Windows.Forms;
using System.IO;
using DoPatch.Tools;
using DoPatch.Data;

namespace DoPatch
{
    public static class PatchDebug
    {
        /// <summary>
        /// Held by every logging method. Monitor locks are re-entrant, so calls that nest on one
        /// thread reuse the lock.
        /// </summary>
        public static object locker = new object();

        /// <summary>
        /// Optional listeners, each called inside the lock before its line is written. A null
        /// listener leaves only the file write.
        /// </summary>
        public static Action<string> evt_Log;
        public static Action<string> evt_LogWarning;
        public static Action<string> evt_LogError;

        /// <summary>
        /// Relative path, so the log is written to the process's current directory.
        /// </summary>
        private static string patchLogPath = "patchLog.txt";

        private static string guidPath = PathTool.PathCombine("\\unity", "guid.sav");
        private static string dateFormat = "yyyy/MM/dd HH:mm:ss";
        private static string messageFormat = "[{0}] version:{1,-10} [{2}]: {3}";

        /// <summary>
        /// Writes a blank line, the user, OS, encoding, disk, memory and each video adapter, then a
        /// blank line and the message. The lock keeps this block together in the file.
        /// </summary>
        public static void FirstLog(string message)
        {
            lock (locker)
            {
                LogHelper.Instance.WriteLog(patchLogPath, "", false);
                LogHelper.Instance.WriteLog(patchLogPath, "使用者: " + DriverHelper.GetUserName(), false);
                LogHelper.Instance.WriteLog(patchLogPath, "作業系統: " + DriverHelper.GetOSName(), false);
                LogHelper.Instance.WriteLog(patchLogPath, "系統編碼: " + DriverHelper.GetDefEncoding(), false);
                // Any failure reading or formatting disk space skips only that line.
                try
                {
                    LogHelper.Instance.WriteLog(patchLogPath, "硬碟空間: " + new FileSizeData(DriverHelper.GetHardDiskSpace()).General + "/ " + new FileSizeData(DriverHelper.GetHardDiskTotalSpace()).General, false);
                }
                catch { }
                LogHelper.Instance.WriteLog(patchLogPath, "記憶體空間: " + new FileSizeData(DriverHelper.GetAvailablePhysicalMemory()).General + "/ " + new FileSizeData(DriverHelper.GetTotalPhysicalMemory()).General, false);
                // An empty array writes only the heading line.
                string[] drivers = DriverHelper.GetVideoDescription();
                LogHelper.Instance.WriteLog(patchLogPath, "顯示卡: ", false);
                for (int i = 0; i < drivers.Length; i++)
                {
                    LogHelper.Instance.WriteLog(patchLogPath, drivers[i], false);
                }
                LogHelper.Instance.WriteLog(patchLogPath, "", false);
                // Uses the same format as Log, but evt_Log is not called.
                LogHelper.Instance.WriteLog(patchLogPath, string.Format(messageFormat, DateTime.Now.ToString(dateFormat), Application.ProductVersion, "訊息", message), false);
            }
        }

        /// <summary>
        /// The listener runs while the lock is held, so a listener that waits on another thread
        /// that logs here would block both threads.
        /// </summary>
        public static void Log(string message)
        {
            lock (locker)
            {
                if (evt_Log != null)
                {
                    evt_Log(message);
                }
                LogHelper.Instance.WriteLog(patchLogPath, string.Format(messageFormat, DateTime.Now.ToString(dateFormat), Application.ProductVersion, "訊息", message), false);
            }
        }

        public static void LogWarning(string message)
        {
            lock (locker)
            {
                if (evt_LogWarning != null)
                {
                    evt_LogWarning(message);
                }
                LogHelper.Instance.WriteLog(patchLogPath, string.Format(messageFormat, DateTime.Now.ToString(dateFormat), Application.ProductVersion, "警告", message), false);
            }
        }

        /// <summary>
        /// Every error also uploads the whole log. The lock is re-entrant, so the LogWarning calls
        /// inside UploadLog do not deadlock.
        /// </summary>
        public static void LogError(string message)
        {
            lock (locker)
            {
                if (evt_LogError != null)
                {
                    evt_LogError(message);
                }
                LogHelper.Instance.WriteLog(patchLogPath, string.Format(messageFormat, DateTime.Now.ToString(dateFormat), Application.ProductVersion, "錯誤", message), false);
                // The upload runs while the lock is still held, so logging from other threads
                // waits until the whole upload finishes.
                UploadLog();
            }
        }

        /// <summary>
        /// patchLog.txt itself is neither encoded nor sent. A copy named after Program.deviceID is
        /// used, and the true flag lets it replace a copy left from an earlier run.
        /// </summary>
        public static void UploadLog()
        {
            lock (locker)
            {
                //再來做Log Backup 上傳為 GUID.txt
                string patchLogName = string.Format("{0}.txt", Program.deviceID);
                // Name of the encoded output, which is the file actually uploaded.
                string zipPatchLogName = string.Format("{0}.txtZ", Program.deviceID);
                try
                {
                    System.IO.File.Copy(patchLogPath, patchLogName, true);
                    LZSS.Instance.EncodeFile(patchLogName, zipPatchLogName);
                }
                catch
                {
                    // Returns before the upload when the copy or the encoding fails; a copy
                    // already made is removed.
                    LogWarning("產生Log的加密複製文件失敗，上傳失敗");
                    try { System.IO.File.Delete(patchLogName); } catch { }
                    return;
                }
                try
                {
                    // A loaded config with a non-empty PatchLogIP chooses the endpoint. Otherwise
                    // the product version decides.
                    if (Program.config != null && Program.config.PatchLogIP != string.Empty)
                    {
                        UploadTool.Instance.Upload(Program.config.PatchLogIP, Program.config.PatchLogPort, Program.config.PatchLogAccount, Program.config.PatchLogPassword, zipPatchLogName, "", "");
                    }
                    else
                    {
                        // Takes the lowercased first character of the fourth dot-separated version
                        // field; "1.0.0.R5" gives 'r'. A version with fewer than four fields, or
                        // an empty fourth field, throws, and the catch below logs that as an
                        // upload failure.
                        char registEnvironment = char.ToLower(Application.ProductVersion.Split('.')[3].ToCharArray()[0]);
                        // 'r', 'c' and any unlisted character share one account pair, 'a' and 'b'
                        // share a second, and 'd' uses a third.
                        switch (registEnvironment)
                        {
                            case 'r':
                                UploadTool.Instance.Upload("203.0.113.10", 21, "UPLOAD_ACCOUNT_RELEASE", "UPLOAD_PASSWORD_RELEASE", zipPatchLogName, "", "");
                                break;
                            case 'c':
                                UploadTool.Instance.Upload("203.0.113.10", 21, "UPLOAD_ACCOUNT_RELEASE", "UPLOAD_PASSWORD_RELEASE", zipPatchLogName, "", "");
                                break;
                            case 'a':
                            case 'b':
                                UploadTool.Instance.Upload("203.0.113.10", 21, "UPLOAD_ACCOUNT_C3", "UPLOAD_PASSWORD_C3", zipPatchLogName, "", "");
                                break;
                            case 'd':
                                UploadTool.Instance.Upload("203.0.113.10", 21, "UPLOAD_ACCOUNT_DEBUG", "UPLOAD_PASSWORD_DEBUG", zipPatchLogName, "", "");
                                break;
                            default:
                                UploadTool.Instance.Upload("203.0.113.10", 21, "UPLOAD_ACCOUNT_RELEASE", "UPLOAD_PASSWORD_RELEASE", zipPatchLogName, "", "");
                                break;
                        }
                    }
                }
                catch (Exception e)
                {
                    // An upload failure is only logged; execution continues to the deletes below.
                    LogWarning("Log上傳失敗:" + e.Message);
                }
                // Both temporary files are deleted whether or not the upload succeeded.
                System.IO.File.Delete(patchLogName);
                System.IO.File.Delete(zipPatchLogName);
            }
        }
    }
}
