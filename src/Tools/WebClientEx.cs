/*
 * A WebClient whose requests are FTP requests with configurable keep-alive and passive mode, both
 * on by default. The override keeps the last request so that CloseFTPResponse can fetch and close
 * its response.
 */
using System;
using System.Net;

namespace DoPatch.Tools
{
    /// <summary>
    /// 延伸原始的Webclient
    /// </summary>
    public class WebClientEx : System.Net.WebClient
    {
        // 是否持續連線
        private bool _keepAlive = true;  
        public bool keepAlive
        {
            get { return _keepAlive; }
            set { _keepAlive = value; }
        }

        // 是否使用被動方式
        private bool _usePassive = true;  
        public bool usePassive
        {
            get { return _usePassive; }
            set { _usePassive = value; }
        }
        
        // 紀錄FTP用的WebRequest
        private System.Net.FtpWebRequest _ftpWebRequest;  

        // 建構式
        public WebClientEx() { }

        /// <summary>
        /// 關閉與FTP的請求連線
        /// </summary>
        public void CloseFTPResponse()
        {
            if (_ftpWebRequest != null)
            {
                try
                {
                    // Fetches the stored request's response and closes it; any error is logged
                    // rather than thrown.
                    _ftpWebRequest.GetResponse().Close();
                }
                catch (Exception ex)
                {
                    PatchDebug.LogWarning("CloseFTPRespone 方法出現錯誤" + ex.Message);
                }
            }
        }

        /// <summary>
        /// 延伸覆寫原版的GetWebRequest
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        protected override System.Net.WebRequest GetWebRequest(System.Uri address)
        {
            // The cast expects an ftp address, so any other scheme throws here. Each new request
            // replaces the stored one.
            System.Net.FtpWebRequest request = _ftpWebRequest = (System.Net.FtpWebRequest)base.GetWebRequest(address);
            request.KeepAlive = _keepAlive;
            request.UsePassive = _usePassive;
            // 回傳FtpWebRequest
            return request; 
        }
    }
}
