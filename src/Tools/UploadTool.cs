/*
 * Uploads one local file to an FTP server with FluentFTP, overwriting any remote file of the same
 * name. The local and remote paths are built by joining the given folders with the same file name.
 * Connection and data timeouts are 10 seconds, and file names are sent in Big5 encoding. Every
 * outcome is only logged, so the caller learns nothing about success or failure.
 */
using System;
using System.Text;
using System.Net;
using System.Net.Sockets;
using FluentFTP;


namespace DoPatch.Tools
{
    public class UploadTool
    {
        const int timeout = 10000;

        private static UploadTool _Instance;
        public static UploadTool Instance
        {
            get
            {
                if (_Instance == null)
                {
                    lock (Program.locker)
                    {
                        if (_Instance == null)
                        {
                            _Instance = new UploadTool();
                        }
                    }
                }
                return _Instance;
            }
        }

        public void Upload(string ftpServerIP, int ftpPort, string ftpUserID, string ftpPassword, string fileName, string localDir = "", string remoteDir = "")
        {
            FtpClient client = null;

            string localPath = PathTool.PathCombine(localDir, fileName);
            string remotePath = PathTool.PathCombine(remoteDir, fileName);

            try
            {
                using (client = new FtpClient(ftpServerIP, ftpPort, new NetworkCredential(ftpUserID, ftpPassword)))
                {
                    client.ConnectTimeout = timeout;//毫秒  
                    client.ReadTimeout = timeout;//毫秒  
                    client.DataConnectionConnectTimeout = timeout;
                    client.DataConnectionReadTimeout = timeout;
                    client.Encoding = Encoding.GetEncoding("big5");
                    client.Connect();
                
                    // false means no remote folders are created, so a missing remote folder fails
                    // the upload. FtpVerify.None skips checking the file afterwards.
                    FtpStatus uploadStatus = client.UploadFile(localPath, remotePath, FtpRemoteExists.Overwrite, false, FtpVerify.None);
                    // A status that is neither success nor failure, such as a skipped upload, logs
                    // nothing.
                    if (uploadStatus.IsSuccess())
                    {
                        PatchDebug.Log(fileName + "上傳成功");
                    }
                    else if (uploadStatus.IsFailure())
                    {
                        PatchDebug.LogWarning(fileName + "上傳失敗");
                    }
                }
            }
            catch (Exception ex)
            {
                PatchDebug.LogWarning(fileName + "上傳失敗:" + ex.Message);
            }
            finally
            {
                if (client != null)
                {
                    client.Disconnect();
                }
            }
        }
    }
}
