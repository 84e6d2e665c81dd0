/*
 * Gives one shared instance with helpers that count lines, read text from files or streams, and
 * write text files. Reads default to Big5. Except for GetStreamLineCount, the reads catch their
 * own exceptions and return 0 or an empty string. The write methods clear a read-only flag first
 * and report success as a bool. GetTextContentAt relies on GetStreamLineCount to rewind the stream
 * before its own reads.
 */
using System;
using System.Text;
using System.IO;
using System.Web;



namespace DoPatch.Tools
{
    /// <summary>
    /// Stream 資料存取
    /// </summary>
    public class StreamHelper
    {
        #region Instance

        /// <summary>
        /// The instance is created on first access under Program.locker, so callers racing on first
        /// use still get one instance. The lock is taken on every access.
        /// </summary>
        static StreamHelper _Instance;
        public static StreamHelper Instance
        {
            get
            {
                lock (Program.locker)
                {
                    if (_Instance == null)
                    {
                        _Instance = new StreamHelper();
                    }
                }
                return _Instance;

            }
        }
        #endregion

        /// <summary>
        /// 取得檔案行數
        /// </summary>
        /// <param name="path">檔案路徑</param>
        /// <returns></returns>
        public int GetFileLineCount(string path)
        {
            try
            {
                // Loads the whole file to count its lines. Any failure, such as a missing file,
                // also yields 0, so 0 can't tell an empty file from an unreadable one.
                return File.ReadAllLines(path).Length;
            }
            catch { }
            return 0;
        }

        /// <summary>
        /// 取得 Stream 行數
        /// </summary>
        /// <param name="stream">檔案 Stream</param>
        /// <returns></returns>
        public int GetStreamLineCount(Stream stream)
        {
            int fileLineCount = 0;
            // The reader uses its default UTF-8 decoding. Both "a\nb" and "a\nb\n" count 2, and an
            // empty stream counts 0.
            StreamReader sr = new StreamReader(stream);
            while (sr.ReadLine() != null)
            {
                fileLineCount++;
            }
            // Dropping the reader's buffer and seeking to 0 lets the stream be read again from the
            // start, and a stream that can't seek throws here. The reader is never disposed, so
            // the caller's stream stays open.
            sr.DiscardBufferedData();
            sr.BaseStream.Seek(0, SeekOrigin.Begin);
            return fileLineCount;
        }

        /// <summary>
        ///  取得 Stream 內容
        /// </summary>
        /// <param name="stream">檔案 Stream</param>
        /// <param name="encoding">編碼</param>
        /// <returns></returns> 
        public string GetTextContent(Stream stream, Encoding encoding)
        {
            string text = string.Empty;
            try
            {
                // Reads from the stream's current position to its end, and any error gives an
                // empty string.
                text = new StreamReader(stream, encoding).ReadToEnd();
            }
            catch { };
            return text;
        }


        /// <summary>
        /// 取得 Stream 內容 (Encoding:big5)
        /// </summary>
        /// <param name="stream">檔案 Stream</param>
        /// <returns></returns>
        public string GetTextContent(Stream stream)
        {
            return GetTextContent(stream, Encoding.GetEncoding("big5"));
        }

        /// <summary>
        /// 取得檔案內容 (行數:Index 編碼:big5)
        /// </summary>
        /// <param name="path">檔案路徑</param>
        /// <param name="index">行數 </param>
        /// <returns></returns>
        public string GetTextContentAt(string path, int index)
        {
            return GetTextContentAt(path, index, Encoding.GetEncoding("big5"));
        }

        /// <summary>
        /// 取得檔案內容 (行數:Index 編碼:Encoing)
        /// </summary>
        /// <param name="path">檔案路徑</param>
        /// <param name="index">行數 </param>
        /// <param name="encoding">編碼</param>
        /// <returns></returns>
        public string GetTextContentAt(string path, int index, Encoding encoding)
        {
            string text = string.Empty;
            try
            {
                // FileShare.ReadWrite allows the open while another process has the file open for
                // writing.
                using (Stream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    using (StreamReader reader = new StreamReader(fs, encoding))
                    {
                        // The reader exists but has read nothing yet, and counting rewinds fs to
                        // 0, so the reader then starts at the first line.
                        int lineCount = GetStreamLineCount(fs);
                        // Reads index + 1 lines and keeps the last one, which is the line at
                        // zero-based index. For lines a, b, c, index 1 gives b, while index 5
                        // stops after three reads and gives c. A negative index gives an empty
                        // string.
                        for (int i = 0; i <= index && i < lineCount; i++)
                        {
                            text = reader.ReadLine();
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
            return text;
        }
        /// <summary>
        /// 取得 Stream 行數 
        /// </summary>
        /// <param name="stream">檔案 Stream</param>
        /// <param name="index">行數 </param>
        /// <returns></returns>
        public string GetTextContentAt(Stream stream, int index)
        {
            return GetTextContentAt(stream, index, Encoding.GetEncoding("big5"));
        }

        /// <summary>
        /// 取得 Stream 行數 
        /// </summary>
        /// <param name="stream">檔案 Stream</param>
        /// <param name="index">行數 </param>
        /// <param name="encoding">編碼</param>
        /// <returns></returns>
        public string GetTextContentAt(Stream stream, int index, Encoding encoding)
        {
            string text = string.Empty;
            try
            {
                // Disposing this reader also closes the caller's stream.
                using (StreamReader reader = new StreamReader(stream, encoding))
                {
                    int lineCount = GetStreamLineCount(stream);
                    for (int i = 0; i <= index && i < lineCount; i++)
                    {
                        text = reader.ReadLine();
                    }
                }
            }
            catch{}
            return text;
        }

        /// <summary>
        /// 建立檔案 
        /// </summary>
        /// <param name="path">檔案路徑</param>
        /// <param name="content">檔案內容</param>
        /// <returns></returns>
        public bool TextCreate(string path, string content)
        {
            bool result = false;
            try
            {
                if (File.Exists(path))
                {
                    var fileInfo = new FileInfo(path);
                    // A read-only file is made writable first so that the writer below can open
                    // it.
                    if (fileInfo.IsReadOnly)
                    {
                        fileInfo.IsReadOnly = false;
                    }
                }

                // StreamWriter(path) creates or overwrites the file in UTF-8 by default, and
                // WriteLine adds a line terminator after the content.
                using (StreamWriter sw = new StreamWriter(path))
                {
                    sw.WriteLine(content);
                    result = true;
                }
            }
            catch (Exception)
            {

            }

            return result;
        }

        /// <summary>
        /// 檔案加入一行
        /// </summary>
        /// <param name="path">檔案路徑</param>
        /// <param name="content">內容</param>
        /// <returns></returns>
        public bool TextWriteLine(string path, string content)
        {
            bool result = false;
            try
            {
                if (File.Exists(path))
                {
                    var fileInfo = new FileInfo(path);
                    if (fileInfo.IsReadOnly)
                    {
                        fileInfo.IsReadOnly = false;
                    }
                }

                // Opens in append mode, which creates a missing file and adds the content and a
                // line terminator at the end.
                using (StreamWriter sw = new StreamWriter(path, true))
                {
                    sw.WriteLine(content);
                    result = true;
                }
            }
            catch { }
            return result;
        }

        /// <summary>
        /// 檔案加入一字串
        /// </summary>
        /// <param name="path">檔案路徑</param>
        /// <param name="content">內容</param>
        /// <returns></returns>
        public bool TextWrite(string path, string content)
        {
            bool result = false;
            try
            {
                if (File.Exists(path))
                {
                    var fileInfo = new FileInfo(path);
                    if (fileInfo.IsReadOnly)
                    {
                        fileInfo.IsReadOnly = false;
                    }
                }

                // Appends the content with no line terminator, so consecutive calls run together
                // on one line.
                using (StreamWriter sw = new StreamWriter(path, true))
                {
                    sw.Write(content);
                    result = true;
                }
            }
            catch { }
            return result;
        }
    }
}
