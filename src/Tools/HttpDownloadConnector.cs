/*
 * Downloads one file over HTTP or FTP into a local folder and reports progress through three
 * events, each carrying a DownloadThreadInfo. Download chooses the URL and local path from the
 * download type, checks that the target stays under the local root, and reads in 32 KB blocks
 * while updating a running CRC. It then checks the CRC and size against the expected values before
 * raising evt_Done. A partly downloaded package-source file is resumed with a range or offset
 * request, and its CRC continues from the value passed in. Cancel sets a token that is checked
 * before every block read, and GetRandomServer picks a reachable server from a list in random
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.IO;
using DoPatch.Data;

namespace DoPatch.Tools
{
    /// <summary>
    /// HTTP下載器類
    /// </summary>
    class HttpDownloadConnector
    {
        /// <summary>
        /// 更新事件
        /// </summary>
        public Action<object> evt_Update;
        /// <summary>
        /// 完成更新事件
        /// </summary>
        public Action<object> evt_Done;
        /// <summary>
        /// 錯誤事件
        /// </summary>
        public Action<object> evt_Error;

        /// <summary>
        /// 下載中的編號
        /// </summary>
        private int _threadNum;
        /// <summary>
        /// 逾時判別值
        /// </summary>
        private const int timeout = 30000;
        /// <summary>
        /// 區塊大小
        /// </summary>
        private const int bufferSize = 32768;

        /// <summary>
        /// 下載中的編號
        /// </summary>
        public int threadNum
        {
            get { return _threadNum; }
        }

        /// <summary>
        /// 是否取消中
        /// </summary>
        public bool isCancel
        {
            get
            {
                // With no token source, the connector reports itself as cancelled.
                return this.cts == null ? true : this.cts.IsCancellationRequested;
            }
        }

        /// <summary>
        /// 下載計時器
        /// </summary>
        private System.Diagnostics.Stopwatch watch = new System.Diagnostics.Stopwatch();

        /// <summary>
        /// 取消控制器
        /// </summary>
        private System.Threading.CancellationTokenSource cts = new System.Threading.CancellationTokenSource();

        /// <summary>
        /// 建構函式
        /// </summary>
        /// <param name="threadNum"></param>
        public HttpDownloadConnector(int threadNum)
        {
            this._threadNum = threadNum;
        }

        public void Download(DownloadType nowDownloadType, string serverPath, long fileSize, string fileDir, string fileName, string localRoot, uint crc = 0, uint fileCrc = 0)
        {
            // The token source is replaced on each call, so only a Cancel made during this
            // download stops it.
            this.cts = new System.Threading.CancellationTokenSource();

            //開始計時
            watch.Reset();
            watch.Start();

            string urlPath = "";
            // Starting from the caller's crc lets a resumed file's CRC continue over the bytes
            // already on disk. It is reset to 0 below when the file is rewritten from the start.
            uint localCrc = crc;
            try
            {
                string localDir = string.Empty;
                string localFilePath = string.Empty;
                switch (nowDownloadType)
                {
                    // First downloads go straight into localRoot with no subfolder; only the
                    // resulting file path is checked against the root, after the switch.
                    case DownloadType.FirstDownload:
                        //判斷目標目錄是否存在，若否則建立
                        urlPath = PathTool.URLCombine(serverPath, fileName);
                        localDir = PathTool.PathCombine(localRoot);
                        if (!Directory.Exists(localDir))
                        {
                            Directory.CreateDirectory(localDir);
                        }
                        localFilePath = PathTool.PathCombine(localDir, fileName);
                        break;
                    case DownloadType.PackageSourceDownload:
                        //判斷目標目錄是否存在，若否則建立
                        urlPath = PathTool.URLCombine(serverPath, @"\Data", fileDir, fileName);
                        localDir = PathTool.PathCombine(localRoot, fileDir);
                        // Rejects a fileDir that resolves outside localRoot before any folder is
                        // created.
                        EnsureUnderRoot(localRoot, localDir);
                        if (!Directory.Exists(localDir))
                        {
                            Directory.CreateDirectory(localDir);
                        }
                        localFilePath = PathTool.PathCombine(localDir, fileName);
                        break;
                    case DownloadType.PatchDownload:
                    case DownloadType.UnityDownload:
                    case DownloadType.NormalDownload:
                    case DownloadType.DoDownload:
                        //判斷目標目錄是否存在，若否則建立
                        urlPath = PathTool.URLCombine(serverPath, @"\Data", fileDir, fileName);
                        localDir = PathTool.PathCombine(localRoot, fileDir);
                        EnsureUnderRoot(localRoot, localDir);
                        if (!Directory.Exists(localDir))
                        {
                            Directory.CreateDirectory(localDir);
                        }
                        // A file named like the configured patch program is saved under the
                        // configured temporary name instead.
                        if (fileName == Program.config.PatchProgram)
                        {
                            localFilePath = PathTool.PathCombine(localDir, Program.config.TmpPatchProgram);
                        }
                        else
                        {
                            localFilePath = PathTool.PathCombine(localDir, fileName);
                        }
                        break;
                }

                // An unknown download type leaves both paths empty. That skips this check, and
                // creating the request from the empty URL then fails into the catch below.
                if (!string.IsNullOrEmpty(localFilePath))
                {
                    EnsureUnderRoot(localRoot, localFilePath);
                }

                DateTime localNow = DateTime.UtcNow;
                TimeSpan span = localNow.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));
                // Seconds since the Unix epoch, added as a query value to HTTP URLs so that each
                // request URL differs.
                int unixTime = (int)span.TotalSeconds;

                //取得檔案大小
                long totalSize = 0;
                long tmpSize = 0;

                // Built before the file is inspected, so it carries a size of 0 of 0 until the
                // first UpdateInfo call.
                DownloadThreadInfo threadInfo = new DownloadThreadInfo(
                    threadNum, nowDownloadType, watch, tmpSize,
                    totalSize, fileDir, fileName, localCrc,
                    MainForm.PatchState.Downloading, "開始下載" + localFilePath);

                //若本地檔案存在，則撈取本地檔案大小
                if (File.Exists(localFilePath))
                {
                    FileInfo fileInfo = new FileInfo(localFilePath);
                    // A read-only file is made writable so it can be appended to or overwritten
                    // below.
                    if (fileInfo.IsReadOnly)
                    {
                        fileInfo.IsReadOnly = false;
                    }

                    //若為分割檔且前一次下載不完全
                    if (nowDownloadType == DownloadType.PackageSourceDownload && fileInfo.Length < fileSize)
                    {
                        tmpSize = fileInfo.Length;
                    }
                    else
                    {
                        localCrc = 0;
                    }
                }

                #region 使用HttpWebRequest或FtpWebRequest
                // Created once to find out the scheme. An HTTP request is then recreated with the
                // time query, while an FTP request is kept as is.
                WebRequest webRequest = WebRequest.Create(urlPath);
                if (webRequest is HttpWebRequest)
                {
                    webRequest = WebRequest.Create(PathTool.PathFix(string.Format("{0}?time={1}", urlPath, unixTime)));
                    HttpWebRequest httpWebRequest = (HttpWebRequest)webRequest;
                    if (tmpSize > 0)
                    {
                        // AddRange(tmpSize) asks for the rest of the file, starting at that byte.
                        httpWebRequest.AddRange(tmpSize);
                    }
                }
                else if (webRequest is FtpWebRequest)
                {
                    FtpWebRequest ftpWebRequest = (FtpWebRequest)webRequest;
                    if (tmpSize > 0)
                    {
                        // ContentOffset makes the FTP transfer start at that byte.
                        ftpWebRequest.ContentOffset = tmpSize;
                    }
                }
                #endregion

                #region 下載檔案
                using (Stream stream = webRequest.GetResponse().GetResponseStream())
                {
                    // A resumed download appends to the bytes already on disk; otherwise Create
                    // truncates any existing file. FileShare.Read lets other readers open the file
                    // while it is being written.
                    using (FileStream fileStream = tmpSize == 0
                        ? new FileStream(localFilePath, FileMode.Create, FileAccess.Write, FileShare.Read)
                        : new FileStream(localFilePath, FileMode.Append, FileAccess.Write, FileShare.Read))
                    {

                        // totalSize is the expected size from the caller, not the response length.
                        // Because tmpSize already counts the resumed bytes, progress compares like
                        // with like.
                        totalSize = fileSize;
                        int bytesRead = 0;
                        byte[] buffer = new byte[bufferSize];
                        do
                        {
                            // Checked before each read, so a cancel takes effect within one block.
                            // The error event reports 0 of 100, and the method returns without the
                            // size and CRC checks and without throwing.
                            if (cts.IsCancellationRequested)
                            {
                                PatchDebug.LogWarning(urlPath + "下載被中止");

                                threadInfo = new DownloadThreadInfo(
                                    threadNum, nowDownloadType, watch, 0,
                                    100, fileDir, fileName, localCrc,
                                    MainForm.PatchState.DownloadError,
                                    urlPath + "下載被中止");

                                if (this.evt_Error != null)
                                {
                                    this.evt_Error(threadInfo);
                                }
                                return;
                            }
                            bytesRead = stream.Read(buffer, 0, bufferSize);
                            // The final read returns 0. It writes nothing, and the loop ends after
                            // one more update event.
                            fileStream.Write(buffer, 0, bytesRead);

                            //計算當前區塊的CRC
                            localCrc = CRC32Checker.CalCRC(buffer, bytesRead, localCrc);

                            //往前推
                            tmpSize += bytesRead;

                            threadInfo.UpdateInfo(
                                nowDownloadType, tmpSize,
                                totalSize, fileDir, fileName, localCrc,
                                MainForm.PatchState.Downloading,
                                "下載" + localFilePath + "中");

                            if (this.evt_Update != null)
                            {
                                this.evt_Update(threadInfo);
                            }

                            // Sleep(0) gives the rest of the time slice to other ready threads
                            // between blocks.
                            System.Threading.Thread.Sleep(0);
                        }
                        while (bytesRead > 0);
                    }
                }
                #endregion

                // An expected value of zero skips its check. Both failures throw into the catch
                // below, which raises evt_Error and rethrows.
                if (fileCrc != 0 && fileCrc != localCrc)
                {
                    throw new PatchException.DownloadException("下載的檔案與CRC表上檔案crc不同，表上crc為:" + fileCrc + "，實際crc為:" + localCrc);
                }

                if (fileSize != 0 && fileSize != tmpSize)
                {
                    throw new PatchException.DownloadException("下載的檔案與CRC表上檔案大小不同，表上大小為:" + fileSize + "，實際大小為:" + tmpSize);
                }

                threadInfo.UpdateInfo(
                    nowDownloadType, tmpSize,
                    totalSize, fileDir, fileName, localCrc,
                    MainForm.PatchState.DownloadOver,
                    "下載" + localFilePath + "完成");

                if (this.evt_Done != null)
                {
                    this.evt_Done(threadInfo);
                }
            }
            catch (Exception ex)
            {
                PatchDebug.LogWarning(urlPath + "下載失敗:" + ex.Message);

                // Error reports use a fixed progress of 0 of 100 rather than the number of bytes
                // read.
                DownloadThreadInfo threadInfo = new DownloadThreadInfo(
                    threadNum, nowDownloadType, watch, 0,
                    100, fileDir, fileName, localCrc,
                    MainForm.PatchState.DownloadError,
                    urlPath + "下載失敗");

                if (this.evt_Error != null)
                {
                    this.evt_Error(threadInfo);
                }

                // Rethrown after evt_Error, so the caller gets both the event and the exception.
                throw ex;
            }
            finally
            {
                //計時結束
                watch.Stop();

            }
        }

        /// <summary>
        /// 確認路徑位於本地根目錄之內
        /// </summary>
        private static void EnsureUnderRoot(string localRoot, string path)
        {
            // Resolves both paths to full form, drops trailing separators, and accepts the root
            // itself or anything below it, ignoring case. Adding a separator before StartsWith
            // keeps a sibling such as C:\Game2 from matching the root C:\Game. An empty root or
            // path resolves to the working directory.
            char[] seps = new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            string root = Path.GetFullPath(string.IsNullOrEmpty(localRoot) ? "." : localRoot).TrimEnd(seps);
            string full = Path.GetFullPath(string.IsNullOrEmpty(path) ? "." : path).TrimEnd(seps);
            if (!string.Equals(full, root, StringComparison.OrdinalIgnoreCase)
                && !full.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
            {
                throw new PatchException.DownloadException("下載路徑超出本地目錄:" + path);
            }
        }

        /// <summary>
        /// 取得可用Server網址編號
        /// </summary>
        /// <returns></returns>
        public int GetRandomServer(string[] serverPaths)
        {
            int serverNo = -1;
            // Shuffles the indexes by drawing one of the remaining entries at each step and
            // closing the gap, so each index appears exactly once. For example, with three servers
            // and draws 1, 0, 0: from 0,1,2 it takes 1, then from 0,2 it takes 0, then 2, giving
            // the order 1,0,2.
            int[] seedArray = new int[serverPaths.Length];

            for (int i = 0; i < seedArray.Length; i++)
            {
                seedArray[i] = i;
            }

            int[] randNum = new int[serverPaths.Length];

            //隨機打亂Server編號順序
            System.Random rand = new System.Random();
            for (int i = 0; i < randNum.Length; i++)
            {
                int idx = rand.Next(serverPaths.Length - i);

                randNum[i] = seedArray[idx];

                for (int j = idx; j < seedArray.Length - 1; j++)
                {
                    seedArray[j] = seedArray[j + 1];
                }
            }

            //找出可用Server編號
            for (int i = 0; i < serverPaths.Length; i++)
            {
                int urlNum = randNum[i];
                // Servers are tried in the shuffled order and the first one that answers wins. -1
                // means none answered, and an empty list returns -1 straight away.
                if (TryConnectServer(serverPaths[urlNum]))
                {
                    serverNo = urlNum;
                    break;
                }
            }

            if (serverNo == -1)
            {
                PatchDebug.LogWarning("找不到可用下載IP");
            }

            return serverNo;
        }

        /// <summary>
        /// 嘗試連線Server是否可用
        /// </summary>
        /// <param name="serverPath"></param>
        /// <returns></returns>
        public bool TryConnectServer(string serverPath)
        {
            bool available = false;

            try
            {
                // A server counts as usable when a fixed file under its path can be fetched; the
                // response stream is opened and closed without being read.
                WebRequest request = WebRequest.Create(PathTool.URLCombine(serverPath, @"god_crc_p.txt"));
                using (request.GetResponse().GetResponseStream()) { }

                available = true;
            }
            catch (WebException we)
            {
                // Every failure is logged and leaves the result false; the catches differ only in
                // the exception type they name.
                PatchDebug.Log("path:" + serverPath + ",無法連線:" + we.ToString());
            }
            catch (System.Net.Sockets.SocketException se)
            {
                PatchDebug.Log("path:" + serverPath + ",無法連線:" + se.ToString());
            }
            catch (TimeoutException te)
            {
                PatchDebug.Log("path:" + serverPath + ",無法連線:" + te.ToString());
            }
            catch (InvalidOperationException ioe)
            {
                PatchDebug.Log("path:" + serverPath + ",無法連線:" + ioe.ToString());
            }
            catch (Exception e)
            {
                PatchDebug.Log("path:" + serverPath + ",無法連線:" + e.ToString());
            }

            return available;
        }

        /// <summary>
        /// 中止下載
        /// </summary>
        public void Cancel()
        {
            // Only sets the token; the read loop notices it before its next block.
            this.cts.Cancel();
        }

    }
}
