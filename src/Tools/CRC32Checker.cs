/*
 * Computes a CRC-32 for one file and wraps it in a CRCData with the file's byte length and last
 * write time, reporting progress through three optional callbacks. Each CalFileCRCData call first
 * resets the shared stopwatch and cancellation source. It then raises evt_Update for the Start and
 * Init steps, and for the Checking step when the file exists. It ends with evt_Done on success or
 * evt_Error on failure or cancellation. The first overload reads the file in chunks, while the
 * second takes a known CRC and only looks up the write time. CalCRC lets callers build a CRC chunk
 * by chunk, and Cancel stops a read in progress.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using DoPatch.Data;

namespace DoPatch.Tools
{
	public class CRC32Checker
	{
        /// <summary>
        /// Each callback receives a CheckThreadInfo holding threadNum, the stopwatch, the step and
        /// a message, and each call is skipped while the callback is null.
        /// </summary>
        public Action<object> evt_Update;
        public Action<object> evt_Error;
        public Action<object> evt_Done;

        /// <summary>
        /// These values are passed as the current step, and Done (3) is passed as the maximum in
        /// every report these methods build.
        /// </summary>
        enum Progress
        {
            Cancel = -1 ,
            Start = 0,
            Init = 1 , 
            Checking = 2,
            Done = 3,
        }

        private int _threadNum ;
        public int threadNum
        {
            get
            {
                return _threadNum;
            }
        }

        /// <summary>
        /// Each read asks for 102,400 bytes, so a 250,000-byte file takes reads of 102,400, 102,400
        /// and 45,200 bytes, then a read of 0 that ends the loop.
        /// </summary>
        const int bufferSize = 1024 * 100;
        
        /// <summary>
        /// Every call on this instance shares these two fields, because each CalFileCRCData call
        /// resets the stopwatch and replaces the token source.
        /// </summary>
        System.Diagnostics.Stopwatch watch = new System.Diagnostics.Stopwatch();
        System.Threading.CancellationTokenSource cts = new CancellationTokenSource();

        public CRC32Checker(int threadNum)
        {
            _threadNum = threadNum;
        }
        
        public CRCData CalFileCRCData (string dirName , string fileName)
        {
            watch.Reset();
            watch.Start();
            cts = new CancellationTokenSource();

            CRCData result = null;
            CheckThreadInfo updateInfo = new CheckThreadInfo(threadNum , watch , (int)Progress.Start , (int)Progress.Done, MainForm.PatchState.Checking, fileName + "檢查開始");
            if( evt_Update != null)
            {
                evt_Update(updateInfo);
            }

            try
            {
                string filePath = PathTool.PathCombine(dirName, fileName);
                long fileLength = 0;
                uint fileCRC = 0;
                // A missing file keeps this default DateTime text ("Mon Jan 01 00:00:00 0001"),
                // along with length 0 and CRC 0, and still gets a CRCData.
                string lastWriteTime = default(DateTime).ToString("ddd MMM dd HH:mm:ss yyyy", CultureInfo.CreateSpecificCulture("en-US"));
   
                updateInfo.UpdateInfo((int)Progress.Init, (int)Progress.Done, MainForm.PatchState.Checking, "初始化");
                if (evt_Update != null)
                {
                    evt_Update(updateInfo);
                }

                if (File.Exists(filePath))
                {
                    updateInfo.UpdateInfo((int)Progress.Checking, (int)Progress.Done, MainForm.PatchState.Checking, fileName + "檔案存在，更新資料");
                    if( evt_Update != null )
                    {
                        evt_Update(updateInfo);
                    }

                    int readCount = 0;
                    using (FileStream sourceStream = File.OpenRead(filePath))
                    {
                        byte[] buffer = new byte[bufferSize];
                        do
                        {
                            // The token is checked before each read. After Cancel, evt_Error gets
                            // a new report at the Start step and evt_Done is not raised. The
                            // CRCData returned covers only the bytes read so far and has the
                            // default write time.
                            if (cts.IsCancellationRequested)
                            {
                                PatchDebug.LogWarning(filePath + "檢查CRC被中止");
                                updateInfo = new CheckThreadInfo(threadNum, watch, (int)Progress.Start, (int)Progress.Done, MainForm.PatchState.Checking, fileName + "檢查CRC被中止");
                                if (evt_Error != null)
                                {
                                    evt_Error(updateInfo);
                                }
                                return new CRCData(dirName, fileName, fileLength, fileCRC, lastWriteTime);
                            }

                            // Only readCount bytes go into the CRC and the length. The final read
                            // of 0 appends nothing and stops the loop.
                            readCount = sourceStream.Read(buffer, 0, bufferSize);
                            fileCRC = Force.Crc32.Crc32Algorithm.Append(fileCRC, buffer, 0, readCount);
                            fileLength += readCount;


                            Thread.Sleep(0);
                        } while (readCount > 0);
                        if (sourceStream != null)
                        {
                            sourceStream.Flush();
                            sourceStream.Close();

                        }
                    }

                    // The write time is read after the CRC, in local time, and en-US names keep
                    // the text the same on any machine culture.
                    lastWriteTime = File.GetLastWriteTime(filePath).ToString("ddd MMM dd HH:mm:ss yyyy", CultureInfo.CreateSpecificCulture("en-US"));
                }
                result = new CRCData(dirName, fileName, fileLength, fileCRC, lastWriteTime);

                updateInfo.UpdateInfo((int)Progress.Done, (int)Progress.Done, MainForm.PatchState.Checking, fileName + "檢查完成");
                if( evt_Done != null)
                {
                    evt_Done(updateInfo);
                }
            }
            catch (Exception exc)
            {
                PatchDebug.LogWarning("CalFileCRCData方法出現錯誤" + exc.Message);
                updateInfo.UpdateInfo((int)Progress.Done, (int)Progress.Done, MainForm.PatchState.CheckError, fileName + "檢查出現錯誤");
                if( evt_Error != null)
                {
                    evt_Error(updateInfo);
                }
                // The error is reported and then rethrown, so a failing call returns no result,
                // and the finally block still stops the stopwatch.
                throw exc;
            }
            finally
            {
                watch.Stop();
            }
            return result;
        }

        /// <summary>
        /// Builds a CRCData from the given CRC without opening the file. The length stays 0 even
        /// when the file exists, and only the write time comes from disk.
        /// </summary>
        public CRCData CalFileCRCData(string dirName, string fileName , uint crc )
        {
            watch.Reset();
            watch.Start();
            cts = new CancellationTokenSource();

            CRCData result = null;
            CheckThreadInfo updateInfo = new CheckThreadInfo(threadNum, watch, (int)Progress.Start, (int)Progress.Done, MainForm.PatchState.Checking, fileName + "檢查開始");
            if (evt_Update != null)
            {
                evt_Update(updateInfo);
            }

            try
            {
                string filePath = PathTool.PathCombine(dirName, fileName);
                long fileLength = 0;
                string lastWriteTime = default(DateTime).ToString("ddd MMM dd HH:mm:ss yyyy", CultureInfo.CreateSpecificCulture("en-US"));

                updateInfo.UpdateInfo((int)Progress.Init, (int)Progress.Done, MainForm.PatchState.Checking, "初始化");
                if (evt_Update != null)
                {
                    evt_Update(updateInfo);
                }

                if (File.Exists(filePath))
                {
                    updateInfo.UpdateInfo((int)Progress.Checking, (int)Progress.Done, MainForm.PatchState.Checking, fileName + "檔案存在，更新資料");
                    if (evt_Update != null)
                    {
                        evt_Update(updateInfo);
                    }

                    lastWriteTime = File.GetLastWriteTime(filePath).ToString("ddd MMM dd HH:mm:ss yyyy", CultureInfo.CreateSpecificCulture("en-US"));
                }
                result = new CRCData(dirName, fileName, fileLength, crc, lastWriteTime);

                updateInfo.UpdateInfo((int)Progress.Done, (int)Progress.Done, MainForm.PatchState.Checking, fileName + "檢查完成");
                if (evt_Done != null)
                {
                    evt_Done(updateInfo);
                }
            }
            catch (Exception exc)
            {
                PatchDebug.LogWarning("CalFileCRCData方法出現錯誤" + exc.Message);
                updateInfo.UpdateInfo((int)Progress.Done, (int)Progress.Done, MainForm.PatchState.CheckError, fileName + "檢查出現錯誤");
                if (evt_Error != null)
                {
                    evt_Error(updateInfo);
                }
                throw exc;
            }
            finally
            {
                watch.Stop();
            }
            return result;
        }


        /// <summary>
        /// Appends readCount bytes to a running CRC. Start with 0 and feed each result back as
        /// crcOffset to match one pass over all the bytes.
        /// </summary>
        public static uint CalCRC( byte[] fileData , int readCount , uint crcOffset )
        {
            uint result = crcOffset;
            try
            {
                result = Force.Crc32.Crc32Algorithm.Append(crcOffset, fileData, 0, readCount);
            }
            catch( Exception exc )
            {
                PatchDebug.LogWarning("CalCRC方法出現錯誤" + exc.Message);
                throw exc;
            }
            return result;
        }

        /// <summary>
        /// Signals only the current source; each CalFileCRCData call makes a new one, so a Cancel
        /// before a call starts has no effect, and the crc overload never checks it.
        /// </summary>
        public void Cancel ()
        {
            cts.Cancel();
        }
    }
}
