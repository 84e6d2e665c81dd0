/*
 * Static helpers that read machine facts for the patcher. They cover free and total space on the
 * drive holding the current directory, memory and OS figures from the Visual Basic ComputerInfo
 * class, video adapter names through WMI, the external IP from a web service, the user name and
 * default encoding, and a four-part file-version comparison. The disk methods share static fields:
 * GetRootHardDiskName records the current directory and its root, and GetHardDiskSpace records
 * both free-space figures so that SpaceEnough can log them. The disk lookups log and rethrow on
 * error, while most of the other getters catch errors and return an empty string, zero or a
 * partial list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Management;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using System.Net;

namespace DoPatch.Tools
{
    //硬體及基礎方法類
    public static class DriverHelper
    {
        /// <summary>
        /// Set by GetRootHardDiskName and read by SpaceEnough's warning. They hold the result of
        /// the most recent lookup.
        /// </summary>
        private static string currentDirectory;
        private static string rootHardDiskName;

        /// <summary>
        /// 當前磁盤可用空間
        /// </summary>
        private static long totalFreeSize;
        /// <summary>
        /// 當前磁盤總可用空間（考慮磁盤配額）
        /// </summary>
        private static long availableFreeSize;

        /// <summary>
        /// 電腦硬體資訊類
        /// </summary>
        private static Microsoft.VisualBasic.Devices.ComputerInfo _info;

        /// <summary>
        /// 電腦硬體資訊類
        /// </summary>
        public static Microsoft.VisualBasic.Devices.ComputerInfo info
        {
            get
            {
                // Created on first use, then reused by the OS and memory getters below.
                if (_info == null)
                {
                    _info = new Microsoft.VisualBasic.Devices.ComputerInfo();
                }
                return _info;
            }
        }

        /// <summary>
        /// 檢驗硬碟空間是否足夠
        /// </summary>
        /// <param name="needSize"></param>
        /// <returns></returns>
        public static bool SpaceEnough(long needSize)
        {
            bool spaceEnough = false;
            // Compares against AvailableFreeSpace, which respects the user's disk quota, rather
            // than TotalFreeSpace.
            long totalCanUseSize = GetHardDiskSpace();
            // An equal value counts as not enough. For example, needing 500 bytes with 500
            // available returns false, while needing 499 returns true.
            if (needSize >= totalCanUseSize)
            {
                spaceEnough = false;
                PatchDebug.LogWarning(
                    string.Format(
                    "空間不足，目前運行位置為{0}，根目錄為{1}，全可用空間為{2} byte，限制後可用空間為{3} byte，要求空間為{4} byte",
                    currentDirectory, rootHardDiskName, totalFreeSize, availableFreeSize, needSize));
            }
            else
            {
                spaceEnough = true;
            }

            return spaceEnough;
        }

        /// <summary>
        /// 取得目前硬碟名稱
        /// </summary>
        /// <returns></returns>
        public static string GetRootHardDiskName()
        {
            try
            {
                currentDirectory = Environment.CurrentDirectory;
                // Path.GetPathRoot gives the drive root of the working directory, for example C:\
                // for a folder on that drive. SetCurrDir changes the working directory, so the
                // order of calls decides which drive is measured.
                rootHardDiskName = Path.GetPathRoot(currentDirectory);
            }
            catch (System.Exception e)
            {
                PatchDebug.LogWarning("取得硬碟名稱失敗:" + e.Message);
                // Logs, then rethrows, so callers such as SpaceEnough get the exception instead of
                // a default value.
                throw e;
            }
            return rootHardDiskName;
        }

        /// <summary>
        /// 取得硬碟總空間大小
        /// </summary>
        /// <returns></returns>
        public static long GetHardDiskTotalSpace()
        {
            return GetHardDiskTotalSpace(GetRootHardDiskName());
        }

        /// <summary>
        /// 取得硬碟總空間大小
        /// </summary>
        /// <param name="str_HardDiskName"></param>
        /// <returns></returns>
        public static long GetHardDiskTotalSpace(string str_HardDiskName)
        {
            long totalSize = 0;

            try
            {
                DriveInfo drive = new DriveInfo(str_HardDiskName);
                totalSize = drive.TotalSize;
            }
            catch (System.Exception e)
            {
                PatchDebug.LogWarning("取得磁碟剩餘空間失敗:" + e.Message);
                throw e;
            }

            return totalSize;
        }

        /// <summary>
        /// 取得硬碟可用的空間大小(磁碟配額)
        /// </summary>
        /// <returns></returns>
        public static long GetHardDiskSpace()
        {
            return GetHardDiskSpace(GetRootHardDiskName());
        }

        /// <summary>
        /// 取得硬碟可用的空間大小(磁碟配額)
        /// </summary>
        /// <returns></returns>
        public static long GetHardDiskSpace(string str_HardDiskName)
        {
            // Both figures are zeroed before the lookup, so the fields never keep a previous
            // call's numbers.
            totalFreeSize = 0;
            availableFreeSize = 0;

            try
            {
                DriveInfo drive = new DriveInfo(str_HardDiskName);
                // The quota-limited AvailableFreeSpace is the value returned; TotalFreeSpace is
                // kept only for SpaceEnough's log.
                availableFreeSize = drive.AvailableFreeSpace;
                totalFreeSize = drive.TotalFreeSpace;
            }
            catch (System.Exception e)
            {
                PatchDebug.LogWarning("取得磁碟剩餘空間失敗:" + e.Message);
                throw e;
            }

            return availableFreeSize;
        }

        /// <summary>
        /// 取得外部IP
        /// </summary>
        /// <returns></returns>
        public static string GetExternalIpAddress()
        {
            string ipAddress = "";
            string ipCheckUrl = "https://ip-check.example/ip/";
            try
            {
                // Returns the response body as sent, without parsing it. Any failure, including no
                // network, leaves the empty string.
                using (WebClient client = new WebClient())
                {

                    client.Headers.Add("user-agent", "Mozilla/5.0 (Windows NT 10.0; WOW64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/51.0.2704.103 Safari/537.36");
                    ipAddress = client.DownloadString(ipCheckUrl);

                }
            }
            catch (Exception)
            {
            }
            return ipAddress;
        }

        /// <summary>
        /// 取得作業系統名稱
        /// </summary>
        /// <returns></returns>
        public static string GetOSName()
        {
            try
            {
                // Joins the OS full name, the service pack text and the version number in
                // brackets; with no service pack, the middle part is empty.
                return string.Format("{0}{1}({2})", info.OSFullName, Environment.OSVersion.ServicePack, info.OSVersion);
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 取得並設定當前目錄
        /// </summary>
        /// <param name="errorMsg"></param>
        /// <returns></returns>
        public static string SetCurrDir(out string errorMsg)
        {
            string currDir = string.Empty;
            errorMsg = string.Empty;
            try
            {
                string startupPath = Application.StartupPath;

                // Only a non-empty startup path becomes the working directory. Otherwise the
                // directory stays unchanged and only the error text is set.
                if (startupPath != string.Empty)
                {
                    // From here on, relative paths and GetRootHardDiskName resolve against the
                    // program's folder.
                    Environment.CurrentDirectory = startupPath;
                    currDir = startupPath;
                }
                else
                {
                    errorMsg = "currDir為空";
                }
            }
            catch (Exception e)
            {
                errorMsg = e.Message;
            }
            return currDir;
        }

        /// <summary>
        /// 取得預設編碼
        /// </summary>
        /// <returns></returns>
        public static string GetDefEncoding()
        {
            // Returns the display name of Encoding.Default, which depends on the runtime and the
            // system settings.
            return Encoding.Default.EncodingName;
        }

        /// <summary>
        /// 取得使用者名稱
        /// </summary>
        /// <returns></returns>
        public static string GetUserName()
        {
            try
            {
                return Environment.UserName;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 取得總實體記憶體
        /// </summary>
        /// <returns></returns>
        public static ulong GetTotalPhysicalMemory()
        {
            try
            {
                return info.TotalPhysicalMemory;
            }
            catch
            {
                // Zero stands for "unknown" in all four memory getters.
                return 0;
            }
        }

        /// <summary>
        /// 取得可用實體記憶體
        /// </summary>
        /// <returns></returns>
        public static ulong GetAvailablePhysicalMemory()
        {
            try
            {
                return info.AvailablePhysicalMemory;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// 取得總虛擬記憶體
        /// </summary>
        /// <returns></returns>
        public static ulong GetTotalVirtualMemory()
        {
            try
            {
                return info.TotalVirtualMemory;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// 取得可用虛擬記憶體
        /// </summary>
        /// <returns></returns>
        public static ulong GetAvailableVirtualMemory()
        {
            try
            {
                return info.AvailableVirtualMemory;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// 取得顯示驅動程式名稱
        /// </summary>
        /// <returns></returns>
        public static string[] GetVideoDescription()
        {
            List<string> driverNames = new List<string>();
            try
            {
                // Queries every video controller through WMI; each result object is disposed after
                // its Description is read.
                using (ManagementObjectSearcher searcher =
                    new ManagementObjectSearcher("Select * from Win32_VideoController"))
                using (ManagementObjectCollection results = searcher.Get())
                {
                    foreach (ManagementObject wmi in results)
                    {
                        using (wmi)
                        {
                            // A controller with no Description makes ToString throw, which ends
                            // the loop in the catch below.
                            driverNames.Add(wmi["Description"].ToString());
                        }
                    }
                }
            }
            catch
            {
                // Returning the partial list keeps the adapters read before a later one failed.
                return driverNames.ToArray();
            }
            return driverNames.ToArray();
        }

        /// <summary>
        /// 比較其他檔案的版號是否比自己新
        /// </summary>
        /// <param name="exePath"></param>
        /// <returns></returns>
        public static bool CompareOtherVersion(string exePath)
        {
            // Defaults to true, so a missing or unreadable file counts as newer.
            bool isNew = true;
            try
            {
                var myFVI = System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
                var compareFVI = System.Diagnostics.FileVersionInfo.GetVersionInfo(exePath);

                PatchDebug.Log(string.Format("目前版號為:{0},比較的版號為:{1}", myFVI.FileVersion, compareFVI.FileVersion));
                if (myFVI.FileMajorPart > compareFVI.FileMajorPart)
                {
                    PatchDebug.Log("目前版號較新");
                    isNew = false;
                }
                else if (myFVI.FileMajorPart == compareFVI.FileMajorPart && myFVI.FileMinorPart > compareFVI.FileMinorPart)
                {
                    PatchDebug.Log("目前版號較新");
                    isNew = false;
                }
                else if (myFVI.FileMajorPart == compareFVI.FileMajorPart && myFVI.FileMinorPart == compareFVI.FileMinorPart && myFVI.FileBuildPart > compareFVI.FileBuildPart)
                {
                    PatchDebug.Log("目前版號較新");
                    isNew = false;
                }
                else if (myFVI.FileMajorPart == compareFVI.FileMajorPart && myFVI.FileMinorPart == compareFVI.FileMinorPart && myFVI.FileBuildPart == compareFVI.FileBuildPart && myFVI.FilePrivatePart > compareFVI.FilePrivatePart)
                {
                    PatchDebug.Log("目前版號較新");
                    isNew = false;
                }
                else
                {
                    PatchDebug.Log("目前版號較舊");
                }
            }
            catch (System.Exception ex)
            {
                PatchDebug.LogWarning(string.Format("取得版號資訊失敗:{0}", ex.Message));
            }

            return isNew;
        }
    }
}
