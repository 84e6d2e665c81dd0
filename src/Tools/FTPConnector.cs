/*
 * Downloads single files from an FTP server with FluentFTP, writes them under a local root folder
 * and reports progress through three callback fields. Download opens a new client for each file,
 * while Downloads reuses the long-lived client field that ConnectClient opens and DisconnectClient
 * closes, so a batch runs Downloads once per file and ends with DisconnectClient. Both download
 * methods map the download type to a remote path and a local path, check that the local path stays
 * inside the root, and stream the file in fixed-size chunks while updating a running CRC32. Each
 * then compares the CRC and the byte count with the expected values. GetFtpServerIP and
 * GetRandomFtpServerIP choose a reachable server through TryConnectServer, and Cancel cancels the
 * token that the read loops check.
 */
using DoPatch;
using DoPatch.Data;
using DoPatch.PatchException;
using FluentFTP;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace DoPatch.Tools
{
    /// <summary>
    /// Each instance keeps its own thread number, stopwatch, token source and persistent client.
    /// Download, Downloads and GetSize all reset the stopwatch and replace the token source, so an
    /// instance runs one operation at a time.
    /// </summary>
    public class FTPConnector
    {
        /// <summary>
        /// Each callback receives a DownloadThreadInfo. evt_Update fires after every chunk,
        /// including the last read, which returns zero bytes.
        /// </summary>
        public Action<object> evt_Update;
        /// <summary>
        /// Raised once, with state DownloadOver, after a download passes both the CRC check and the
        /// size check.
        /// </summary>
        public Action<object> evt_Done;
        /// <summary>
        /// Raised when a download is cancelled, when a download throws, or when ConnectClient fails
        /// to connect. The info then carries sizes 0 and 100 and state DownloadError.
        /// </summary>
        public Action<object> evt_Error;

        /// <summary>
        /// 執行緒編號
        /// </summary>
        private int _threadNum = -1;

        /// <summary>
        /// 執行緒編號
        /// </summary>
        public int threadNum
        {
            get
            {
                // Set only by the constructor and copied into every DownloadThreadInfo that this
                // instance creates.
                return _threadNum;
            }
        }

        /// <summary>
        /// 取消下載標記
        /// </summary>
        public bool isCancel
        {
            get
            {
                // True once the current token has been cancelled. Download, Downloads,
                // ConnectClient and GetSize each replace cts with a new source, so the value goes
                // back to false when the next of them starts.
                return cts == null || cts.IsCancellationRequested;
            }
        }

        /// <summary>
        /// 下載耗時
        /// </summary>
        private Stopwatch watch = new Stopwatch();

        /// <summary>
        /// ftp連線逾時設定(毫秒)
        /// </summary>
        private const int timeout = 30000;

        /// <summary>
        /// 每一次讀寫檔的記憶體緩衝區長度
        /// </summary>
        private const int bufferSize = 32768;

        /// <summary>
        /// 取消連線
        /// </summary>
        private CancellationTokenSource cts = new CancellationTokenSource();

        /// <summary>
        /// ftp客戶端(只存線下版本用)
        /// </summary>
        private FtpClient client;

        /// <summary>
        /// 建構子
        /// </summary>
        /// <param name="threadNum">執行緒編號</param>
        public FTPConnector(int threadNum)
        {
            _threadNum = threadNum;
        }

        /// <summary>
        /// 下載檔案
        /// </summary>
        /// <param name="nowDownloadType">目前下載類型</param>
        /// <param name="ftpServerIP">ftp的ip</param>
        /// <param name="ftpPort">ftp使用的port</param>
        /// <param name="ftpUserID">登入使用的帳號</param>
        /// <param name="ftpPassword">登入使用的密碼</param>
        /// <param name="fileSize">檔案大小</param>
        /// <param name="fileDir">下載檔案的資料夾</param>
        /// <param name="fileName">下載檔案的名稱</param>
        /// <param name="localRoot">下載檔案存放的本地資料夾路徑</param>
        /// <param name="crc">檔案目前CRC，透過程式計算</param>
        /// <param name="fileCrc">檔案的CRC32，透過列表獲得</param>
        public void Download(DownloadType nowDownloadType, string ftpServerIP, int ftpPort, string ftpUserID, string ftpPassword,
                             long fileSize, string fileDir, string fileName, string localRoot, uint crc = 0, uint fileCrc = 0)
        {
            //修改取消下載旗標為false
            cts = new CancellationTokenSource();

            // Reset comes before Start, so the elapsed time covers only this call. The same
            // Stopwatch object is passed to every DownloadThreadInfo, so listeners read a running
            // clock until the finally block stops it.
            watch.Reset();
            watch.Start();

            // Declared before try so the catch can put the remote path in its log message. The
            // path is still null there if the failure happens before the switch assigns it.
            string ftpFilePath = null;
            // Kept outside the using statement so the finally block can call Disconnect whether
            // the method returns, is cancelled or throws.
            FtpClient ftp = null;
            //檔案目前CRC，透過程式計算
            uint fileNowCrc = crc;

            try
            {
                // Both paths start empty. A DownloadType that no case handles reaches
                // CheckLocalPath with an empty file path, which that method checks as the current
                // directory.
                string localPath = string.Empty;
                string localFilePath = string.Empty;

                switch (nowDownloadType)
                {
                    // FirstDownload uses fileName alone as the remote path, with no Data folder
                    // and no fileDir, and creates localRoot without a folder check. The full file
                    // path is still checked after the switch.
                    case DownloadType.FirstDownload:
                        //取得ftp資料夾路徑
                        ftpFilePath = PathTool.PathCombine(fileName);
                        //取得本地端資料夾路徑
                        localPath = PathTool.PathCombine(localRoot);
                        //若本地資料夾不存在則建立資料夾
                        if (!System.IO.Directory.Exists(localPath))
                        {
                            System.IO.Directory.CreateDirectory(localPath);
                        }
                        //取得本地端檔案路徑
                        localFilePath = PathTool.PathCombine(localPath, ftpFilePath);
                        break;
                    // This case and the four below read from \Data\fileDir on the server and
                    // mirror fileDir below localRoot on disk.
                    case DownloadType.PackageSourceDownload:
                        //取得ftp資料夾路徑
                        ftpFilePath = PathTool.PathCombine("\\Data", fileDir, fileName);
                        //取得本地端資料夾路徑
                        localPath = PathTool.PathCombine(localRoot, fileDir);
                        // The folder is checked before it is created, so a fileDir that climbs out
                        // of the root throws before any directory is made.
                        CheckLocalPath(localRoot, localPath);
                        //若本地資料夾不存在則建立資料夾
                        if (!System.IO.Directory.Exists(localPath))
                        {
                            System.IO.Directory.CreateDirectory(localPath);
                        }
                        //取得本地端檔案路徑
                        localFilePath = PathTool.PathCombine(localPath, fileName);
                        break;
                    // These four types share one path layout. They differ from
                    // PackageSourceDownload only in the renamed patch program, and only
                    // PackageSourceDownload can later resume a partial file.
                    case DownloadType.PatchDownload:
                    case DownloadType.UnityDownload:
                    case DownloadType.NormalDownload:
                    case DownloadType.DoDownload:
                        //取得ftp資料夾路徑
                        ftpFilePath = PathTool.PathCombine("\\Data", fileDir, fileName);
                        //取得本地端資料夾路徑
                        localPath = PathTool.PathCombine(localRoot, fileDir);
                        CheckLocalPath(localRoot, localPath);
                        //若本地資料夾不存在則建立資料夾
                        if (!System.IO.Directory.Exists(localPath))
                        {
                            System.IO.Directory.CreateDirectory(localPath);
                        }
                        //取得本地端檔案路徑
                        if (fileName.ToLower() == Program.config.PatchProgram.ToLower())
                        {
                            // When fileName matches the configured PatchProgram name, ignoring
                            // case, the bytes are written under TmpPatchProgram in the same
                            // folder. The local file named PatchProgram is then left untouched by
                            // this download.
                            localFilePath = PathTool.PathCombine(localPath, Program.config.TmpPatchProgram);
                        }
                        else
                        {
                            localFilePath = PathTool.PathCombine(localPath, fileName);
                        }
                        break;
                }
                // The full file path is checked as well, since fileName can still lead outside the
                // root after combining. For example, root C:\Game and file C:\Game\..\Other\a.dat
                // resolve to C:\Other\a.dat, and the call throws.
                CheckLocalPath(localRoot, localFilePath);

                //將路徑轉換成>FluentFTP可使用的方式
                string ftpFilePathFix = PathTool.PathFix(ftpFilePath);

                //已經下載的大小
                long nowFileSize = 0;
                //總檔案大小
                long totalFileSize = 0;

                //通知有新執行緒開始進行檔案下載
                var threadInfo = new DownloadThreadInfo(threadNum, nowDownloadType, watch, nowFileSize, totalFileSize,
                                                        fileDir, fileName, fileNowCrc, MainForm.PatchState.Downloading,
                                                        "開始下載" + localFilePath);

                // Set by GetReply after the transfer. It is read only when a check fails, to add
                // the server's numeric reply code to the exception message.
                FtpReply status;

                //建立客戶端
                using (ftp = new FtpClient(ftpServerIP, ftpPort,
                    new NetworkCredential(ftpUserID, ftpPassword)))
                {
                    //修正讀取亂碼問題
                    ftp.ConnectTimeout = timeout;
                    // The same 30-second limit applies to connecting and to reading, on both the
                    // control connection and the data connection.
                    ftp.ReadTimeout = timeout;
                    ftp.DataConnectionConnectTimeout = timeout;
                    ftp.DataConnectionReadTimeout = timeout;
                    // The Big5 encoding is used for the file names and replies on the control
                    // connection.
                    ftp.Encoding = Encoding.GetEncoding("big5");

                    //連線
                    ftp.Connect();

                    // An existing local file decides where the transfer starts. nowFileSize
                    // becomes the resume offset, and fileNowCrc is the running CRC of the bytes
                    // already on disk. The read-only flag is cleared so that Create or Append can
                    // open the file for writing.
                    if (File.Exists(localFilePath))
                    {
                        //檢查本地的檔案，是否跟版控中(csv)的檔案一致
                        FileInfo fileInfo = new FileInfo(localFilePath);
                        //如果檔案設定為唯讀
                        if (fileInfo.IsReadOnly)
                        {
                            //則設定成不是唯讀
                            fileInfo.IsReadOnly = false;
                        }
                        //若是下載package，服務器大小大於本地大小
                        if (nowDownloadType == DownloadType.PackageSourceDownload
                            && fileInfo.Length < fileSize)
                        {
                            //則繼續進行下載
                            nowFileSize = fileInfo.Length;
                        }
                        else
                        {
                            // Any other existing file is rewritten from byte 0, so the CRC
                            // restarts from 0 instead of the passed-in crc. For
                            // PackageSourceDownload this includes a local file that is already as
                            // long as fileSize or longer. When no local file exists, fileNowCrc
                            // keeps the caller's crc.
                            fileNowCrc = 0;
                        }
                    }

                    // OpenRead asks the server to start at nowFileSize, so a resumed package
                    // transfers only the missing tail. For a 100000-byte package with 60000 bytes
                    // on disk, the request starts at offset 60000 and the loop reads the last
                    // 40000 bytes.
                    using (Stream fileStreamSource = ftp.OpenRead(ftpFilePathFix, FtpDataType.Binary, nowFileSize))
                    {
                        //開啟或建立本地端檔案，
                        var fileWriteMode = nowFileSize == 0 ? FileMode.Create : FileMode.Append;
                        // Create truncates the file when the transfer starts at 0, and Append
                        // keeps the existing prefix when it resumes. FileShare.Read lets other
                        // code open the file for reading while it is written.
                        using (FileStream fileStream = new FileStream(localFilePath, fileWriteMode, FileAccess.Write, FileShare.Read))
                        {
                            //總檔案大小
                            totalFileSize = fileSize;

                            //實際取得的檔案大小
                            int fileRead = 0;

                            //分AatchSize大小的記憶體緩衝區
                            byte[] buffer = new byte[bufferSize];

                            // Each pass reads up to bufferSize bytes, and the loop ends after a
                            // read returns 0. That last pass still writes, hashes and reports zero
                            // bytes. For 100000 bytes and full reads, the passes return 32768,
                            // 32768, 32768, 1696 and 0.
                            do
                            {
                                // Cancellation is checked once per chunk, so Cancel takes effect
                                // only after the current read completes. The partial file stays on
                                // disk, and the method returns normally after raising evt_Error,
                                // without throwing.
                                if (cts.IsCancellationRequested)
                                {
                                    PatchDebug.LogWarning(ftpFilePath + "下載被中止");
                                    // A new info object is built here, with sizes 0 and 100 and
                                    // state DownloadError, matching the one built in the catch.
                                    threadInfo = new DownloadThreadInfo(threadNum, nowDownloadType, watch, 0, 100,
                                                                        fileDir, fileName, fileNowCrc, MainForm.PatchState.DownloadError,
                                                                        ftpFilePath + "下載被中止");
                                    // Each callback is checked for null before it is invoked, so
                                    // callers may leave any of the three unset.
                                    if (evt_Error != null)
                                    {
                                        evt_Error(threadInfo);
                                    }
                                    // Returning here skips the CRC check, the size check and
                                    // evt_Done. The using blocks close both streams, and the
                                    // finally block disconnects.
                                    return;
                                }

                                //將檔案讀取到buffer
                                fileRead = fileStreamSource.Read(buffer, 0, bufferSize);
                                //將buffer寫到檔案
                                fileStream.Write(buffer, 0, fileRead);

                                //計算CRC
                                fileNowCrc = CRC32Checker.CalCRC(buffer, fileRead, fileNowCrc);
                                //修改實際檔案大小
                                nowFileSize = nowFileSize + fileRead;

                                //通知目前執行緒下載狀況
                                threadInfo.UpdateInfo(nowDownloadType, nowFileSize, totalFileSize, fileDir, fileName,
                                                     fileNowCrc, MainForm.PatchState.Downloading, "下載" + localFilePath + "中");
                                // Listeners get one update per chunk, with the total byte count
                                // and the CRC so far. When a package resumes, the CRC continues
                                // from the crc passed in, so it can match fileCrc only if that
                                // value was the CRC of the bytes already on disk.
                                if (evt_Update != null)
                                {
                                    evt_Update(threadInfo);
                                }
                                // Sleep(0) gives the rest of the time slice to other ready threads
                                // between chunks, without adding a fixed delay.
                                Thread.Sleep(0);
                            } while (fileRead > 0);
                        }
                    }

                    // The server's reply for the finished transfer is read after both streams are
                    // closed. Its Success and Code values are used only in the checks below.
                    status = ftp.GetReply();
                }

                // Checked only when the list gives a non-zero CRC. The CRC comparison runs before
                // the size comparison, so a file of the wrong length with a listed CRC is usually
                // reported as a CRC mismatch.
                if (fileCrc != 0 && fileCrc != fileNowCrc)
                {
                    // When the server's final reply is a failure with a numeric code, the
                    // exception message includes that code.
                    if (status.Code != null && !status.Success)
                    {
                        int err_code;
                        if (int.TryParse(status.Code, out err_code))
                        {
                            throw new DownloadException("下載的檔案與CRC表上檔案crc不同，"
                                + "表上crc為:" + (fileCrc.ToString() + "，")
                                + "實際crc為:" + (fileNowCrc.ToString() + "，")
                                + "錯誤代碼:" + err_code.ToString());
                        }
                    }
                    // Reached when the reply succeeded, had no code, or had a code that is not a
                    // number.
                    throw new DownloadException("下載的檔案與CRC表上檔案crc不同，"
                                            + "表上crc為:" + (fileCrc.ToString() + "，")
                                            + "實際crc為:" + fileNowCrc.ToString());
                }

                // A fileSize of 0 skips this check. nowFileSize includes any resumed prefix, so it
                // is compared with the size of the whole file.
                if (fileSize != 0 && fileSize != nowFileSize)
                {
                    if (status.Code != null && !status.Success)
                    {
                        int err_code;
                        if (int.TryParse(status.Code, out err_code))
                        {
                            throw new DownloadException("下載的檔案與CRC表上檔案大小不同，"
                                                + "表上大小為:" + (fileSize.ToString() + "，")
                                                + "實際大小為:" + (nowFileSize.ToString() + "，")
                                                + "錯誤代碼:" + err_code.ToString());
                        }
                    }
                    throw new DownloadException("下載的檔案與CRC表上檔案大小不同，"
                        + "表上大小為:" + (fileSize.ToString() + "，")
                        + "實際大小為:" + nowFileSize.ToString());
                }
                //通知執行緒檔案下載已結束
                threadInfo.UpdateInfo(nowDownloadType, nowFileSize, totalFileSize, fileDir, fileName,
                                         fileNowCrc, MainForm.PatchState.DownloadOver, "下載" + localFilePath + "完成");
                // evt_Done runs only after both checks pass. A DownloadException from the checks
                // goes to the catch, which raises evt_Error instead.
                if (evt_Done != null)
                {
                    evt_Done(threadInfo);
                }
                return;
            }
            catch (Exception ex)
            {
                //紀錄下載失敗
                PatchDebug.LogWarning(ftpFilePath + "下載失敗:" + ex.Message);

                // Every exception from the try block raises evt_Error and is then rethrown,
                // including those from CheckLocalPath and from the checks. Callers therefore get
                // both the callback and the exception.
                var threadInfo = new DownloadThreadInfo(threadNum, nowDownloadType, watch, 0, 100,
                                                        fileDir, fileName, fileNowCrc, MainForm.PatchState.DownloadError,
                                                        ftpFilePath + "下載失敗");
                if (evt_Error != null)
                {
                    evt_Error(threadInfo);
                }
                throw ex;
            }
            finally
            {
                // ftp is non-null only if the code reached the FtpClient construction in the using
                // statement.
                if (ftp != null)
                {
                    ftp.Disconnect();
                }
                // Stopping the watch here fixes the elapsed time seen through the last
                // DownloadThreadInfo.
                watch.Stop();
            }
        }

        /// <summary>
        /// 連接ftp(只存線下模式使用)
        /// </summary>
        /// <param name="nowDownloadType">下載類型</param>
        /// <param name="ftpServerIP">ftpIP</param>
        /// <param name="ftpPort">ftp連線埠</param>
        /// <param name="ftpUserID">ftp帳號</param>
        /// <param name="ftpPassword">ftp密碼</param>
        public void ConnectClient(DownloadType nowDownloadType,
            string ftpServerIP, int ftpPort, string ftpUserID, string ftpPassword)
        {
            // The token source is replaced even when an existing connection is reused, so a Cancel
            // issued before this call has no effect on later reads.
            try
            {
                //修改取消下載旗標為false
                cts = new CancellationTokenSource();

                //如果已經存在client，而且連線中，則不重複連線
                if (client != null && client.IsConnected)
                {
                    return;
                }

                // Reached only when no client is connected. A previous client object whose
                // connection has dropped is replaced by this new one.
                client = new FtpClient(ftpServerIP, ftpPort, new NetworkCredential(ftpUserID, ftpPassword));
                //用持續連線不中斷避免可能的連接中斷問題
                client.SocketKeepAlive = true;
                //修正讀取亂碼問題
                client.ConnectTimeout = timeout;
                // Uses the same limits and encoding as the per-file clients in Download, GetSize
                // and TryConnectServer.
                client.ReadTimeout = timeout;
                client.DataConnectionConnectTimeout = timeout;
                client.DataConnectionReadTimeout = timeout;
                client.Encoding = Encoding.GetEncoding("big5");

                //連線
                client.Connect();
            }
            catch (Exception ex)
            {
                //紀錄連線失敗
                PatchDebug.LogWarning("ftp連線失敗:" + ex.Message);

                // No file is known at this point, so the error info carries an empty fileDir, an
                // empty fileName and a CRC of 0.
                var threadInfo = new DownloadThreadInfo(threadNum, nowDownloadType, watch, 0, 100,
                                                        "", "", 0, MainForm.PatchState.DownloadError,
                                                        "ftp連線失敗");
                if (evt_Error != null)
                {
                    evt_Error(threadInfo);
                }
                // If Connect fails, client stays assigned but not connected, so the next Downloads
                // call tries to connect again.
                throw ex;
            }
        }

        /// <summary>
        /// 斷線(只存線下模式使用)
        /// </summary>
        public void DisconnectClient()
        {
            //如果client存在，則中斷ftp連線
            if (client != null)
            {
                //中斷ftp連線
                client.Disconnect();
                // Clearing the field makes the next Downloads call build a new client through
                // ConnectClient instead of reusing this one.
                client = null;
            }
        }

        /// <summary>
        /// 下載檔案
        /// </summary>
        /// <param name="nowDownloadType">目前下載類型</param>
        /// <param name="ftpServerIP">ftp的ip</param>
        /// <param name="ftpPort">ftp使用的port</param>
        /// <param name="ftpUserID">登入使用的帳號</param>
        /// <param name="ftpPassword">登入使用的密碼</param>
        /// <param name="fileSize">檔案大小</param>
        /// <param name="fileDir">下載檔案的子資料夾，與ftpDir可做合併，但個別有不同的使用方式需求</param>
        /// <param name="fileName">下載檔案的名稱</param>
        /// <param name="localRoot">下載檔案存放的本地資料夾路徑</param>
        /// <param name="crc">檔案目前CRC，透過程式計算</param>
        /// <param name="fileCrc">檔案的CRC32，透過列表獲得</param>
        public void Downloads(DownloadType nowDownloadType, string ftpServerIP, int ftpPort, string ftpUserID, string ftpPassword,
                             long fileSize, string fileDir, string fileName, string localRoot, uint crc = 0, uint fileCrc = 0)
        {
            //修改取消下載旗標為false
            cts = new CancellationTokenSource();

            // Runs the same flow as Download, but the transfer uses the shared client field, which
            // stays connected afterwards. The local file is examined before any connection is
            // made.
            watch.Reset();
            watch.Start();

            string ftpFilePath = null;
            //檔案目前CRC，透過程式計算
            uint fileNowCrc = crc;

            try
            {
                string localPath = string.Empty;
                string localFilePath = string.Empty;

                switch (nowDownloadType)
                {
                    case DownloadType.FirstDownload:
                        //取得ftp資料夾路徑
                        ftpFilePath = PathTool.PathCombine(fileName);
                        //取得本地端資料夾路徑
                        localPath = PathTool.PathCombine(localRoot);
                        //若本地資料夾不存在則建立資料夾
                        if (!System.IO.Directory.Exists(localPath))
                        {
                            System.IO.Directory.CreateDirectory(localPath);
                        }
                        //取得本地端檔案路徑
                        localFilePath = PathTool.PathCombine(localPath, ftpFilePath);
                        break;
                    case DownloadType.PackageSourceDownload:
                        //取得ftp資料夾路徑
                        ftpFilePath = PathTool.PathCombine("\\Data", fileDir, fileName);
                        //取得本地端資料夾路徑
                        localPath = PathTool.PathCombine(localRoot, fileDir);
                        CheckLocalPath(localRoot, localPath);
                        //若本地資料夾不存在則建立資料夾
                        if (!System.IO.Directory.Exists(localPath))
                        {
                            System.IO.Directory.CreateDirectory(localPath);
                        }
                        //取得本地端檔案路徑
                        localFilePath = PathTool.PathCombine(localPath, fileName);
                        break;
                    case DownloadType.PatchDownload:
                    case DownloadType.UnityDownload:
                    case DownloadType.NormalDownload:
                    case DownloadType.DoDownload:
                        //取得ftp資料夾路徑
                        ftpFilePath = PathTool.PathCombine("\\Data", fileDir, fileName);
                        //取得本地端資料夾路徑
                        localPath = PathTool.PathCombine(localRoot, fileDir);
                        CheckLocalPath(localRoot, localPath);
                        //若本地資料夾不存在則建立資料夾
                        if (!System.IO.Directory.Exists(localPath))
                        {
                            System.IO.Directory.CreateDirectory(localPath);
                        }
                        //取得本地端檔案路徑
                        if (fileName.ToLower() == Program.config.PatchProgram.ToLower())
                        {
                            localFilePath = PathTool.PathCombine(localPath, Program.config.TmpPatchProgram);
                        }
                        else
                        {
                            localFilePath = PathTool.PathCombine(localPath, fileName);
                        }
                        break;
                }
                CheckLocalPath(localRoot, localFilePath);

                //將路徑轉換成>FluentFTP可使用的方式
                string ftpFilePathFix = PathTool.PathFix(ftpFilePath);

                //已經下載的大小
                long nowFileSize = 0;
                //總檔案大小
                long totalFileSize = 0;

                //通知有新執行緒開始進行檔案下載
                var threadInfo = new DownloadThreadInfo(threadNum, nowDownloadType, watch, nowFileSize, totalFileSize,
                                                        fileDir, fileName, fileNowCrc, MainForm.PatchState.Downloading,
                                                        "開始下載" + localFilePath);

                // The resume decision follows the same rules as in Download, and it is made before
                // connecting. Only a PackageSourceDownload whose local file is shorter than
                // fileSize resumes.
                if (File.Exists(localFilePath))
                {
                    //檢查本地的檔案，是否跟版控中(csv)的檔案一致
                    FileInfo fileInfo = new FileInfo(localFilePath);
                    //如果檔案設定為唯讀
                    if (fileInfo.IsReadOnly)
                    {
                        //則設定成不是唯讀
                        fileInfo.IsReadOnly = false;
                    }
                    //若是下載package，服務器大小大於本地大小
                    if (nowDownloadType == DownloadType.PackageSourceDownload
                        && fileInfo.Length < fileSize)
                    {
                        //則繼續進行下載
                        nowFileSize = fileInfo.Length;
                    }
                    else
                    {
                        fileNowCrc = 0;
                    }
                }

                //如果client沒有連線
                if (client == null || !client.IsConnected)
                {
                    //連線client
                    ConnectClient(
                        nowDownloadType,
                        ftpServerIP,
                        ftpPort,
                        ftpUserID,
                        ftpPassword
                    );
                }

                // If the client was already connected, this read runs on the existing control
                // connection. Otherwise ConnectClient has just connected it and replaced cts
                // again.
                using (Stream fileStreamSource = client.OpenRead(ftpFilePathFix, FtpDataType.Binary, nowFileSize))
                {
                    //開啟或建立本地端檔案，
                    var fileWriteMode = nowFileSize == 0 ? FileMode.Create : FileMode.Append;
                    using (FileStream fileStream = new FileStream(localFilePath, fileWriteMode, FileAccess.Write, FileShare.Read))
                    {
                        //總檔案大小
                        totalFileSize = fileSize;

                        //實際取得的檔案大小
                        int fileRead = 0;

                        //分AatchSize大小的記憶體緩衝區
                        byte[] buffer = new byte[bufferSize];

                        // A cancelled transfer leaves the shared client connected, because nothing
                        // in this method disconnects it.
                        do
                        {
                            if (cts.IsCancellationRequested)
                            {
                                PatchDebug.LogWarning(ftpFilePath + "下載被中止");
                                threadInfo = new DownloadThreadInfo(threadNum, nowDownloadType, watch, 0, 100,
                                                                    fileDir, fileName, fileNowCrc, MainForm.PatchState.DownloadError,
                                                                    ftpFilePath + "下載被中止");
                                if (evt_Error != null)
                                {
                                    evt_Error(threadInfo);
                                }
                                return;
                            }

                            //將檔案讀取到buffer
                            fileRead = fileStreamSource.Read(buffer, 0, bufferSize);
                            //將buffer寫到檔案
                            fileStream.Write(buffer, 0, fileRead);

                            //計算CRC
                            fileNowCrc = CRC32Checker.CalCRC(buffer, fileRead, fileNowCrc);
                            //修改實際檔案大小
                            nowFileSize = nowFileSize + fileRead;

                            //通知目前執行緒下載狀況
                            threadInfo.UpdateInfo(nowDownloadType, nowFileSize, totalFileSize, fileDir, fileName,
                                                 fileNowCrc, MainForm.PatchState.Downloading, "下載" + localFilePath + "中");
                            if (evt_Update != null)
                            {
                                evt_Update(threadInfo);
                            }
                            Thread.Sleep(0);
                        } while (fileRead > 0);
                    }
                }

                // Unlike in Download, the reply is read outside any using block, so the shared
                // client stays open for the next file.
                FtpReply status = client.GetReply();

                if (fileCrc != 0 && fileCrc != fileNowCrc)
                {
                    if (status.Code != null && !status.Success)
                    {
                        int err_code;
                        if (int.TryParse(status.Code, out err_code))
                        {
                            throw new DownloadException("下載的檔案與CRC表上檔案crc不同，"
                                + "表上crc為:" + (fileCrc.ToString() + "，")
                                + "實際crc為:" + (fileNowCrc.ToString() + "，")
                                + "錯誤代碼:" + err_code.ToString());
                        }
                    }
                    throw new DownloadException("下載的檔案與CRC表上檔案crc不同，"
                                            + "表上crc為:" + (fileCrc.ToString() + "，")
                                            + "實際crc為:" + fileNowCrc.ToString());
                }

                if (fileSize != 0 && fileSize != nowFileSize)
                {
                    if (status.Code != null && !status.Success)
                    {
                        int err_code;
                        if (int.TryParse(status.Code, out err_code))
                        {
                            throw new DownloadException("下載的檔案與CRC表上檔案大小不同，"
                                                + "表上大小為:" + (fileSize.ToString() + "，")
                                                + "實際大小為:" + (nowFileSize.ToString() + "，")
                                                + "錯誤代碼:" + err_code.ToString());
                        }
                    }
                    throw new DownloadException("下載的檔案與CRC表上檔案大小不同，"
                        + "表上大小為:" + (fileSize.ToString() + "，")
                        + "實際大小為:" + nowFileSize.ToString());
                }
                //通知執行緒檔案下載已結束
                threadInfo.UpdateInfo(nowDownloadType, nowFileSize, totalFileSize, fileDir, fileName,
                                         fileNowCrc, MainForm.PatchState.DownloadOver, "下載" + localFilePath + "完成");
                if (evt_Done != null)
                {
                    evt_Done(threadInfo);
                }
                return;
            }
            catch (Exception ex)
            {
                //紀錄下載失敗
                PatchDebug.LogWarning(ftpFilePath + "下載失敗:" + ex.Message);

                var threadInfo = new DownloadThreadInfo(threadNum, nowDownloadType, watch, 0, 100,
                                                        fileDir, fileName, fileNowCrc, MainForm.PatchState.DownloadError,
                                                        ftpFilePath + "下載失敗");
                if (evt_Error != null)
                {
                    evt_Error(threadInfo);
                }
                throw ex;
            }
            finally
            {
                // Only the stopwatch is stopped here. The shared client stays connected until
                // DisconnectClient is called.
                watch.Stop();
            }
        }

        /// <summary>
        /// 測試ftp中的檔案是否存在(不會開啟也不鎖定檔案)
        /// </summary>
        /// <param name="nowDownloadType">目前下載類型</param>
        /// <param name="serverIP">ftp的ip</param>
        /// <param name="serverPort">ftp使用的port</param>
        /// <param name="ftpUserID">登入使用的帳號</param>
        /// <param name="ftpPassword">登入使用的密碼</param>
        /// <param name="size">傳回取得的檔案大小，若-1則表示連線失敗</param>
        /// <param name="fileDir">檔案的遠端資料夾路徑</param>
        /// <param name="fileName">檔案的檔名</param>
        /// <returns></returns>
        public bool GetSize(DownloadType nowDownloadType, string serverIP, int serverPort, string ftpUserID, string ftpPassword,
                             string fileDir, string fileName, out long size)
        {
            //檔案大小, -1則連線失敗
            size = 0;
            // GetFileSize overwrites the initial 0 in size. The result is true only for a size
            // other than 0 and -1, so an empty remote file also returns false.
            bool result = false;

            //修改取消下載旗標為false
            cts = new CancellationTokenSource();

            watch.Reset();
            watch.Start();

            string ftpFilePath = null;

            // Uses the same remote path rules as the download methods, with no local path work. A
            // type that no case handles leaves ftpFilePath null.
            switch (nowDownloadType)
            {
                case DownloadType.FirstDownload:
                    //取得ftp資料夾路徑
                    ftpFilePath = PathTool.PathCombine(fileName);
                    break;
                case DownloadType.PackageSourceDownload:
                    //取得ftp資料夾路徑
                    ftpFilePath = PathTool.PathCombine("\\Data", fileDir, fileName);
                    break;
                case DownloadType.PatchDownload:
                case DownloadType.UnityDownload:
                case DownloadType.NormalDownload:
                case DownloadType.DoDownload:
                    //取得ftp資料夾路徑
                    ftpFilePath = PathTool.PathCombine("\\Data", fileDir, fileName);
                    break;
            }

            //將路徑轉換成>FluentFTP可使用的方式
            string ftpFilePathFix = PathTool.PathFix(ftpFilePath);

            //建立客戶端
            using (var ftpClient = new FtpClient(serverIP, serverPort, new NetworkCredential(ftpUserID, ftpPassword)))
            {
                //修正讀取亂碼問題
                ftpClient.ConnectTimeout = timeout;
                // There is no try block here, so a failed connection or size query throws to the
                // caller.
                ftpClient.ReadTimeout = timeout;
                ftpClient.DataConnectionConnectTimeout = timeout;
                ftpClient.DataConnectionReadTimeout = timeout;
                ftpClient.Encoding = Encoding.GetEncoding("big5");

                //連線
                ftpClient.Connect();

                size = ftpClient.GetFileSize(ftpFilePathFix);

                ftpClient.Disconnect();

                if (size != 0 && size != -1)
                {
                    result = true;
                }
            }
            watch.Stop();

            return result;
        }

        /// <summary>
        /// 找一個可以使用的IP (若都沒反應則回傳-1)
        /// </summary>
        /// <param name="serverIPs">ip群</param>
        /// <param name="serverPorts">port群</param>
        /// <param name="ftpUserID">ftp登入帳號</param>
        /// <param name="ftpPassword">ftp登入密碼</param>
        /// <returns></returns>
        public int GetFtpServerIP(string[] serverIPs, int[] serverPorts, string ftpUserID, string ftpPassword)
        {
            // Probes the servers in array order and returns the index of the first one that
            // accepts a connection, or -1. Ports are paired with IPs by index, so serverPorts
            // needs at least as many entries as serverIPs. An empty serverIPs returns -1 after the
            // warning.
            int idxIP = -1;
            for (int i = 0; i < serverIPs.Length; i++)
            {
                // Each probe opens and closes its own connection, so every unreachable server can
                // cost up to the 30-second connect timeout.
                if (TryConnectServer(serverIPs[i], serverPorts[i], ftpUserID, ftpPassword))
                {
                    idxIP = i;
                    break;
                }
            }
            //若全部都失敗則記錄警告
            if (idxIP == -1)
            {
                PatchDebug.LogWarning("找不到可用下載IP");
            }
            //有找到則回傳相對應的位置
            return idxIP;
        }

        /// <summary>
        /// 隨機找一個可以使用的IP (若都沒反應則回傳-1)
        /// </summary>
        /// <param name="serverIPs">ip群</param>
        /// <param name="serverPorts">port群</param>
        /// <param name="ftpUserID">ftp登入帳號</param>
        /// <param name="ftpPassword">ftp登入密碼</param>
        /// <returns></returns>
        public int GetRandomFtpServerIP(string[] serverIPs, int[] serverPorts, string ftpUserID, string ftpPassword)
        {
            int idxIP = -1;

            //將serverIP的index從0~最後加入陣列中
            int[] serverIPIdx = new int[serverIPs.Length];
            // serverIPIdx starts as 0..n-1 and holds the indices not yet drawn. At step i, its
            // first n-i entries are the remaining pool.
            for (int i = 0; i < serverIPIdx.Length; i++)
            {
                serverIPIdx[i] = i;
            }

            //建立一個存放隨機之後的serverIP的index的陣列
            int[] newServerIPIdx = new int[serverIPs.Length];

            //建立亂數產生器
            Random random = new Random();

            //將serverIP的index內容亂數排序放置到新陣列
            for (int i = 0; i < newServerIPIdx.Length; i++)
            {
                //一開始先將起始位置從serverIPIdx陣列末端和亂數產生的index位置數量做出入
                int idx = random.Next(serverIPs.Length - i);

                //新陣列插入亂數產生的serverIP index
                newServerIPIdx[i] = serverIPIdx[idx];

                //將serverIPIdx陣列中剛剛選出的值做覆蓋
                for (int j = idx; j < serverIPIdx.Length - 1; j++)
                {
                    // Shifting left removes the drawn index from the pool. The duplicate left at
                    // the tail lies outside the shrinking range, so it is never drawn. With n=3,
                    // pool [0,1,2]: drawing idx 1 gives 1 and leaves [0,2,2]; drawing idx 1 of 2
                    // gives 2; drawing idx 0 of 1 gives 0. The order is [1,2,0].
                    serverIPIdx[j] = serverIPIdx[j + 1];
                }
            }

            // Servers are probed in the shuffled order, but the method returns the position in the
            // original arrays, so callers index serverIPs and serverPorts with it directly.
            for (int i = 0; i < serverIPs.Length; i++)
            {
                int ipIndex = newServerIPIdx[i];
                if (TryConnectServer(serverIPs[ipIndex], serverPorts[ipIndex], ftpUserID, ftpPassword))
                {
                    idxIP = ipIndex;
                    break;
                }
            }
            //若全部都失敗則記錄警告
            if (idxIP == -1)
            {
                PatchDebug.LogWarning("找不到可用下載IP");
            }
            //有找到則回傳相對應的位置
            return idxIP;
        }

        /// <summary>
        /// 啟動ftp連線
        /// </summary>
        /// <param name="serverIP"></param>
        /// <param name="serverPort"></param>
        /// <param name="ftpUserID"></param>
        /// <param name="ftpPassword"></param>
        /// <returns></returns>
        public bool TryConnectServer(string serverIP, int serverPort, string ftpUserID, string ftpPassword)
        {
            bool result = false;
            FtpClient ftp = null;
            try
            {
                // A successful Connect is the whole test; no command or file access follows.
                // result becomes true only after Connect returns.
                using (ftp = new FtpClient(serverIP, serverPort, new NetworkCredential(ftpUserID, ftpPassword)))
                {
                    //修正讀取亂碼問題
                    ftp.ConnectTimeout = timeout;
                    ftp.ReadTimeout = timeout;
                    ftp.DataConnectionConnectTimeout = timeout;
                    ftp.DataConnectionReadTimeout = timeout;
                    ftp.Encoding = Encoding.GetEncoding("big5");

                    //連線
                    ftp.Connect();

                    result = true;
                }
            }
            catch (WebException ex)
            {
                // Every catch only logs and leaves result false, so this method reports failure
                // for any exception type instead of throwing.
                PatchDebug.Log("IP:" + serverIP + ",Port:" + serverPort + ",無法連線:" + ex);
            }
            catch (SocketException ex)
            {
                PatchDebug.Log("IP:" + serverIP + ",Port:" + serverPort + ",無法連線:" + ex);
            }
            catch (TimeoutException ex)
            {
                PatchDebug.Log("IP:" + serverIP + ",Port:" + serverPort + ",無法連線:" + ex);
            }
            catch (InvalidOperationException ex)
            {
                PatchDebug.Log("IP:" + serverIP + ",Port:" + serverPort + ",無法連線:" + ex);
            }
            catch (Exception ex)
            {
                PatchDebug.Log("IP:" + serverIP + ",Port:" + serverPort + ",無法連線:" + ex);
            }
            finally
            {
                if (ftp != null)
                {
                    // Runs on both success and failure, after the using block has ended.
                    ftp.Disconnect();
                }
            }
            return result;
        }

        /// <summary>
        /// 取消下載
        /// </summary>
        public void Cancel()
        {
            // Cancels the current token, which Download and Downloads see at their next chunk
            // boundary. Each operation starts with a new token source, so a call made before an
            // operation starts does not affect it.
            cts.Cancel();
        }

        /// <summary>
        /// 確認本地路徑位於下載資料夾內
        /// </summary>
        private static void CheckLocalPath(string localRoot, string path)
        {
            // Both paths are made absolute and lose any trailing separators, so C:\Game\ and
            // C:\Game compare equal. An empty value stands for the current directory.
            string rootPath = PathTool.PathCombine(localRoot);
            string fullRoot = Path.GetFullPath(string.IsNullOrEmpty(rootPath) ? "." : rootPath)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string fullPath = Path.GetFullPath(string.IsNullOrEmpty(path) ? "." : path)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            // Adding the separator before StartsWith makes a sibling such as C:\GameData fail
            // against root C:\Game. The root itself and anything below it pass, and case is
            // ignored.
            if (!string.Equals(fullPath, fullRoot, StringComparison.OrdinalIgnoreCase)
                && !fullPath.StartsWith(fullRoot + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
            {
                throw new DownloadException("本地路徑不在下載資料夾內:" + path);
            }
        }
    }
}
