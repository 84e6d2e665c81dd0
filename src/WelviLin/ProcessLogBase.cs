/*
 * Queues game-event records and POSTs them one at a time as JSON to an address given at creation.
 * T1 is the subclass, which gets its own singleton, and T2 fixes the record's JSON shape. New
 * events wait in eventLogQueue and become T2 JSON only when sent. lastEventLogQueue holds raw JSON
 * lines reloaded from processLog.log and is drained first. SendRequest sends asynchronously and
 * chains the next entry from the response callback, while a timer retries whatever is left.
 * SendLogUntilDone aborts that chain, sends synchronously with retries and writes anything unsent
 * to processLog.log. Init, run through OnCreate, must come first.
 */
using System;
using System.Net;
using System.Timers;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace WelviLin
{
    /// <summary>
    /// Log傳送流程Class
    /// </summary>
    /// <typeparam name="T1">程序Class</typeparam>
    /// <typeparam name="T2">Log Json Class</typeparam>
    public abstract class ProcessLogBase<T1, T2> where T1 : ProcessLogBase<T1, T2>, new() where T2 : LogJsonBase, new()
    {
        /// <summary>
        /// A static field of a generic type exists once per closed type, so each subclass has its
        /// own singleton.
        /// </summary>
        protected static T1 _Instance;
        protected string dateFormat = "yyyy/MM/dd HH:mm:ss";
        protected string logAddress = "";
        protected string _guid = "";
        protected string _platform = "Windows";
        protected int roleNo = -1;
        protected string clientVersion = "";
        /// <summary>
        /// In milliseconds. Only the constructor reads it, so assigning it later leaves the timer's
        /// interval unchanged.
        /// </summary>
        protected int autoSendInterval = 10000; //定時上傳時間
        /// <summary>
        /// In seconds. Sends closer together than this call OnHighFreq, but the send still goes
        /// ahead.
        /// </summary>
        protected float highFreq = 0.1f; //最高頻率(二次發送不能小於此時間)

        /// <summary>
        /// Total attempts per entry in SendRequestUntilDone, not extra retries; 2 means at most two
        /// POSTs.
        /// </summary>
        protected int retry = 2;
        protected bool isInit = false;

        /// <summary>
        /// Set by OnLogin. OnLogOut saves the queues to disk only while this is true.
        /// </summary>
        private bool isLogin = false;
        /// <summary>
        /// 登入時前的事件Queue
        /// </summary>
        private Queue<string> lastEventLogQueue = new Queue<string>();
        /// <summary>
        /// 一般Queue
        /// </summary>
        private Queue<EventKeyValue> eventLogQueue = new Queue<EventKeyValue>();

        public string platform
        {
            get
            {
                return _platform;
            }
        }

        /// <summary>
        /// Creates T1 lazily under the static _lock. The new() constraint lets it call T1's
        /// parameterless constructor, which also starts the timer.
        /// </summary>
        public static T1 Instance
        {
            get
            {
                lock (_lock)
                {
                    if (_Instance == null)
                    {
                        _Instance = new T1();
                    }
                }

                return _Instance;
            }
        }

        /// <summary>
        /// Starts at DateTime.MinValue, so the first send is never treated as too frequent.
        /// </summary>
        protected DateTime lastSendTime;
        private Timer UpdateTimer;
        /// <summary>
        /// True from the moment a send claims the queues until its callback or loop ends. volatile
        /// makes writes from one thread visible to the timer and callback threads.
        /// </summary>
        private volatile bool isSending;
        /// <summary>
        /// The request in flight. The response callback compares its own request to this field to
        /// tell whether SendLogUntilDone has replaced it.
        /// </summary>
        private HttpWebRequest request;
        /// <summary>
        /// Guards isSending, request and the queues between the UI, the timer and the response
        /// callbacks.
        /// </summary>
        private readonly object sendLock = new object();

        /// <summary>
        /// The timer starts here, before Init, and Update ignores ticks until isInit is set.
        /// </summary>
        protected ProcessLogBase()
        {
            UpdateTimer = new Timer(autoSendInterval);
            UpdateTimer.Elapsed += new ElapsedEventHandler(Update);
            UpdateTimer.Start();
        }

        protected virtual void Init(string logAddress, string clientVersion, int roleNo)
        {
            this.logAddress = logAddress;
            this.roleNo = roleNo;
            this.clientVersion = clientVersion;
            isInit = true;
        }

        /// <summary>
        /// Runs on a thread-pool thread at each interval. It is the only retry after a failed
        /// asynchronous send, because a failure does not chain another SendRequest.
        /// </summary>
        private void Update(object sender, System.EventArgs myEventArgs)
        {
            if (!isInit)
            {
                return;
            }
            if (!isSending)
            {
                SendRequest();
            }
        }

        /// <summary>
        /// With needDetail false the isInit check is skipped, leaving only the address check.
        /// lastSendTime is updated even when the high-frequency hook fires.
        /// </summary>
        private bool CheckCanSend(bool needDetail)
        {
            if (needDetail)
            {
                if (!isInit)
                {
                    OnSendFail("ProcessLogBase尚未初始化!");
                    return false;
                }
            }

            if (string.IsNullOrEmpty(logAddress))
            {
                OnSendFail("尚未定義logAddress");
                return false;
            }

            //觸發頻率太快防護
            if ((DateTime.Now - lastSendTime).TotalSeconds < highFreq)
            {
                OnHighFreq();
            }

            lastSendTime = DateTime.Now;
            return true;
        }

        /// <summary>
        /// Queues the event under sendLock and starts a send unless one is running. The isSending
        /// check here is only a shortcut, because SendRequest checks it again under the lock.
        /// </summary>
        public void SendLog(EventLogBase logClass, object value = null)
        {
            if (!CheckCanSend(true))
            {
                return;
            }

            // Each On* method passes a new event object, so the EventKeyValue cached in that
            // object carries this call's time.
            var addEvent = logClass.GetEventKeyValue(DateTime.Now.ToString(dateFormat), value);
            lock (sendLock)
            {
                eventLogQueue.Enqueue(addEvent);
            }
            if (!isSending)
            {
                SendRequest();
            }
        }

        private void SendRequest()
        {
            // Only one send runs at a time, whether the timer, SendLog or a callback starts it.
            lock (sendLock)
            {
                if (isSending)
                {
                    return;
                }
                isSending = true;
            }

            // Releases the claim before returning, so a later call can try again once an address
            // is set.
            if (string.IsNullOrEmpty(logAddress))
            {
                OnSendFail("尚未定義logAddress");
                isSending = false;
                return;
            }
            string sendData = "";
            LogQueueType queueType = LogQueueType.None;

            // Each pass only peeks at one queue's head. The entry is removed when the server
            // answers, or when a reloaded line fails to parse.
            while (lastEventLogQueue.Count > 0 || eventLogQueue.Count > 0)
            {
                try
                {
                    if (lastEventLogQueue.Count > 0)
                    {
                        // Each reloaded line is test-parsed as T2. A line that fails is dropped
                        // and the next head is tried, so a corrupt file line cannot stall the
                        // queue.
                        sendData = lastEventLogQueue.Peek();
                        try
                        {
                            Newtonsoft.Json.JsonConvert.DeserializeObject<T2>(sendData);
                        }
                        catch
                        {
                            OnSendFail("jsonLog格式錯誤，將其訊息跳過");
                            lastEventLogQueue.Dequeue();
                            continue;
                        }
                        queueType = LogQueueType.Last;
                    }
                    else if (eventLogQueue.Count > 0)
                    {
                        // The JSON is built at send time, so it carries the GUID, version and
                        // roleNo current at sending, not those current when the event was queued.
                        var eventKeyValue = eventLogQueue.Peek();
                        var logJson = new T2();
                        logJson.Init(eventKeyValue.time, GetGuid(), platform, clientVersion, roleNo, eventKeyValue.IDs, eventKeyValue
                            .value);
                        sendData = Newtonsoft.Json.JsonConvert.SerializeObject(logJson);
                        queueType = LogQueueType.Normal;
                    }
                    else
                    {
                        OnSendFail("Undefined condition");
                        isSending = false;
                        break;
                    }
                }
                catch (Exception e)
                {
                    OnSendFail("SendRequest Exception:" + e.Message);
                    isSending = false;
                    break;
                }

                byte[] dataByte = Encoding.UTF8.GetBytes(sendData);

                request = (HttpWebRequest)WebRequest.Create(logAddress);
                request.Method = "POST";
                request.ContentType = "application/json";
                request.Timeout = 2000;

                try
                {
                    // The body is written synchronously. A connect or write failure lands in the
                    // catch below and ends the loop with the entry still queued.
                    using (System.IO.Stream sendStream = request.GetRequestStream())
                    {
                        sendStream.Write(dataByte, 0, dataByte.Length);
                    }

                    // The method returns right after starting the response. queueType is captured,
                    // so the callback dequeues from the queue this pass read from, and at most one
                    // entry is in flight.
                    request.BeginGetResponse(asynchronousResult =>
                    {
                        // AsyncState is the request passed as the state argument to
                        // BeginGetResponse.
                        HttpWebRequest sentRequest = (HttpWebRequest)asynchronousResult.AsyncState;
                        bool answered = false;
                        try
                        {
                            sentRequest.EndGetResponse(asynchronousResult).Close();
                            answered = true;
                        }
                        catch (Exception e)
                        {
                            // An error status, a timeout or an abort leaves the entry queued.
                            OnSendFail(e);
                        }
                        lock (sendLock)
                        {
                            // A request that SendLogUntilDone aborted is no longer this send's.
                            if (sentRequest != request)
                            {
                                return;
                            }
                            if (answered)
                            {
                                switch (queueType)
                                {
                                    case LogQueueType.Last:
                                        lastEventLogQueue.Dequeue();
                                        break;
                                    case LogQueueType.Normal:
                                        eventLogQueue.Dequeue();
                                        break;
                                }
                            }
                            // Clearing both fields lets the timer or the next SendLog start again.
                            // After a failure nothing is chained, so the entry waits for the next
                            // timer tick.
                            request = null;
                            isSending = false;
                        }
                        if (answered)
                        {
                            OnSendSuccess();
                            // The next entry is sent only once this one is answered, so no entry
                            // is sent twice and none is dequeued twice.
                            SendRequest();
                        }
                    }, request);
                    return;
                }
                catch (Exception e)
                {
                    OnSendFail(e);
                    isSending = false;
                    break;
                }
            }

            // Reached when the queues are empty, or when a pass fails before its response is
            // awaited.
            lastSendTime = DateTime.Now;
            isSending = false;
        }

        /// <summary>
        /// Synchronous counterpart of SendRequest. Each entry gets up to retry POSTs with a
        /// blocking GetResponse. The first entry that fails every attempt stops the loop, leaving
        /// it and everything after it queued for SaveRecordLog.
        /// </summary>
        private void SendRequestUntilDone()
        {
            isSending = true;

            if (string.IsNullOrEmpty(logAddress))
            {
                OnSendFail("尚未定義logAddress");
                isSending = false;
                return;
            }
            string sendData = "";
            LogQueueType queueType = LogQueueType.None;

            while (lastEventLogQueue.Count > 0 || eventLogQueue.Count > 0)
            {
                try
                {
                    if (lastEventLogQueue.Count > 0)
                    {
                        sendData = lastEventLogQueue.Peek();
                        try
                        {
                            Newtonsoft.Json.JsonConvert.DeserializeObject<T2>(sendData);
                        }
                        catch
                        {
                            OnSendFail("jsonLog格式錯誤，將其訊息跳過");
                            lastEventLogQueue.Dequeue();
                            continue;
                        }

                        queueType = LogQueueType.Last;
                    }
                    else if (eventLogQueue.Count > 0)
                    {
                        var eventKeyValue = eventLogQueue.Peek();
                        var logJson = new T2();
                        logJson.Init(eventKeyValue.time, GetGuid(), platform, clientVersion, roleNo, eventKeyValue.IDs, eventKeyValue
                            .value);
                        sendData = Newtonsoft.Json.JsonConvert.SerializeObject(logJson);
                        queueType = LogQueueType.Normal;
                    }
                    else
                    {
                        OnSendFail("Undefined condition");
                        isSending = false;
                        break;
                    }
                }
                catch (Exception e)
                {
                    OnSendFail("SendRequest Exception:" + e.Message);
                    isSending = false;
                    break;
                }

                byte[] dataByte = Encoding.UTF8.GetBytes(sendData);

                bool isSuccess = false;
                for (int i = 0; i < retry; i++)
                {
                    request = (HttpWebRequest)WebRequest.Create(logAddress);
                    request.Method = "POST";
                    request.ContentType = "application/json";
                    request.Timeout = 2000;
                    try
                    {
                        using (System.IO.Stream sendStream = request.GetRequestStream())
                        {
                            sendStream.Write(dataByte, 0, dataByte.Length);
                        }

                        // The empty block only disposes the response. GetResponse throws on an
                        // error status or a timeout, so reaching the next line means the server
                        // answered.
                        using (var response = (HttpWebResponse)request.GetResponse())
                        {
                        }
                        isSuccess = true;
                        switch (queueType)
                        {
                            case LogQueueType.Last:
                                lastEventLogQueue.Dequeue();
                                break;
                            case LogQueueType.Normal:
                                eventLogQueue.Dequeue();
                                break;
                        }
                        OnSendSuccess();
                    }
                    catch (Exception e)
                    {
                        OnSendFail(e);
                        isSending = false;
                    }
                    if (isSuccess)
                    {
                        break;
                    }
                }

                // For example, with retry 2 and both POSTs timing out, two failures are reported
                // and the loop ends with the entry still queued.
                if (!isSuccess)
                {
                    break;
                }
            }

            lastSendTime = DateTime.Now;
            isSending = false;
        }

        /// <summary>
        /// Queues the event and aborts any asynchronous send in flight. The aborted entry was only
        /// peeked, so it is still at its queue's head, and the synchronous loop sends it again.
        /// </summary>
        public void SendLogUntilDone(EventLogBase logClass, object value = null)
        {
            if (!CheckCanSend(false))
            {
                return;
            }

            var addEvent = logClass.GetEventKeyValue(DateTime.Now.ToString(dateFormat), value);
            lock (sendLock)
            {
                eventLogQueue.Enqueue(addEvent);
                if (isSending && request != null)
                {
                    request.Abort();
                }
                // The aborted request's late answer then dequeues nothing.
                request = null;
            }
            SendRequestUntilDone();
            // Whatever is still queued is written to processLog.log, which LoadRecordLog reads on
            // the next OnCreate or OnLogin.
            SaveRecordLog();
        }

        /// <summary>
        /// Supplies the id field of each record built from eventLogQueue; a subclass can override
        /// it.
        /// </summary>
        protected virtual string GetGuid()
        {
            return DoPatch.Program.deviceID;
        }

        #region 遊戲紀錄

        /// <summary>
        /// Moves each line of processLog.log into lastEventLogQueue, deletes the file so the lines
        /// are not loaded twice, then starts a send. Lines are queued unchecked, and SendRequest
        /// drops any that fail to parse.
        /// </summary>
        private void LoadRecordLog()
        {
            string recordLogPath = "processLog.log";
            if (File.Exists(recordLogPath))
            {
                try
                {
                    using (StreamReader read = new StreamReader(recordLogPath, Encoding.UTF8))
                    {
                        string line;
                        while ((line = read.ReadLine()) != null)
                        {
                            lastEventLogQueue.Enqueue(line);
                        }
                    }
                    File.Delete(recordLogPath);

                    if (!isSending)
                    {
                        SendRequest();
                    }
                }
                catch (System.Exception ex)
                {
                    DoPatch.PatchDebug.LogWarning("Load RecordLog Fail:" + ex.Message);
                }
            }
        }

        /// <summary>
        /// Appends the file's existing lines to the queue first so that rewriting the file loses
        /// none. It then empties both queues into the file: raw lines first, then pending events
        /// serialized as T2. With both queues empty, no file is written.
        /// </summary>
        private void SaveRecordLog()
        {
            string recordLogPath = "processLog.log";
            try
            {
                string line;
                if (File.Exists(recordLogPath))
                {
                    using (StreamReader read = new StreamReader(recordLogPath, Encoding.UTF8))
                    {
                        while ((line = read.ReadLine()) != null)
                        {
                            lastEventLogQueue.Enqueue(line);
                        }
                    }
                    File.Delete(recordLogPath);
                }
                if(lastEventLogQueue.Count == 0 && eventLogQueue.Count == 0)
                {
                    return;
                }
                // false overwrites the file; the old file was already deleted after its lines were
                // read.
                using (StreamWriter sw = new StreamWriter(recordLogPath, false, Encoding.UTF8))
                {
                    while (lastEventLogQueue.Count > 0)
                    {
                        line = lastEventLogQueue.Dequeue();
                        sw.WriteLine(line);
                    }
                    while (eventLogQueue.Count > 0)
                    {
                        var eventKeyValue = eventLogQueue.Dequeue();
                        var logJson = new T2();
                        logJson.Init(eventKeyValue.time, GetGuid(), platform, clientVersion, roleNo, eventKeyValue.IDs, eventKeyValue.value);
                        line = Newtonsoft.Json.JsonConvert.SerializeObject(logJson);
                        sw.WriteLine(line);
                    }
                }
            }
            catch (System.Exception ex)
            {
                DoPatch.PatchDebug.LogWarning("Save RecordLog Fail:" + ex.Message);
            }
        }
        #endregion

        #region 事件寫在這裡
        /// <summary>
        /// Sets the address, version and role through Init, then queues and sends records saved by
        /// an earlier run.
        /// </summary>
        public virtual void OnCreate(string logAddress, string version, int roleNo = -1)
        {
            Init(logAddress, version, roleNo);
            LoadRecordLog();
        }

        public virtual void OnStart(object value = null)
        {
            SendLog(new Patch.Start(), value);
        }

        public virtual void OnReStart(object value = null)
        {
            SendLog(new Patch.ReStart(), value);
        }

        public virtual void OnResume(object value = null)
        {
            SendLog(new Patch.Resume(), value);
        }

        public virtual void OnPause(object value = null)
        {
            SendLog(new Patch.Pause(), value);
        }

        /// <summary>
        /// Stop and AppDestroy block until their events are sent or saved to disk. The other events
        /// only queue and start an asynchronous send.
        /// </summary>
        public virtual void OnStop(object value = null)
        {
            SendLogUntilDone(new Patch.Stop(), value);
        }

        public virtual void OnAppDestroy(object value = null)
        {
            SendLogUntilDone(new Patch.AppDestroy(), value);
        }

        public virtual void OnError(object value = null)
        {
            SendLog(new Patch.Error(), value);
        }

        public virtual void OnException(object value = null)
        {
            SendLog(new Patch.Exception(), value);
        }

        /// <summary>
        /// Reloaded lines keep the roleNo stored in their JSON. Events still in eventLogQueue take
        /// the new roleNo when they are serialized.
        /// </summary>
        public virtual void OnLogin(int roleNo)
        {
            LoadRecordLog();
            this.roleNo = roleNo;
            isLogin = true;
        }

        /// <summary>
        /// After a login, writes every pending record to processLog.log, which empties both queues,
        /// then resets roleNo to -1. Without a prior login it only resets roleNo.
        /// </summary>
        public virtual void OnLogOut()
        {
            if (!isLogin)
            {
                roleNo = -1;
                return;
            }
            SaveRecordLog();
            roleNo = -1;
            isLogin = false;
        }
        #endregion

        protected virtual void OnSendSuccess()
        {
            Console.WriteLine("SendLog Success!");
        }

        /// <summary>
        /// Passes on only the exception message.
        /// </summary>
        protected void OnSendFail(Exception exception)
        {
            OnSendFail(exception.Message);
        }

        protected virtual void OnSendFail(string message)
        {
            Console.WriteLine("SendLog Fail: " + message);
        }

        protected virtual void OnHighFreq()
        {
        }

        /// <summary>
        /// Guards only singleton creation in Instance.
        /// </summary>
        static object _lock = new Object();

        /// <summary>
        /// Tells the response handling which queue the sent entry came from; None dequeues nothing.
        /// </summary>
        private enum LogQueueType
        {
            None,
            Last,
            Normal,
        }
    }

    /// <summary>
    /// Holds one event's time, ID path and value. SetValue lets a cached instance take a new value.
    /// </summary>
    public class EventKeyValue
    {
        public string time { get { return _time; } }
        public string[] IDs { get { return _IDs; } }
        public string value { get { return _value; } }
        private string _time;
        private string[] _IDs;
        private string _value;

        public EventKeyValue(string time, string[] IDs, string value)
        {
            _time = time;
            _IDs = IDs;
            _value = value;
        }

        public void SetValue(string value)
        {
            _value = value;
        }
    }

    public abstract class EventLogBase
    {
        private EventKeyValue _event;

        protected EventLogBase()
        {
        }

        /// <summary>
        /// 取得此事件名稱
        /// </summary>
        public string GetEventName()
        {
            // Strips the namespace and splits the nested type names at '+', returning the
            // outermost name. WelviLin.Patch+Start gives [Patch, Start], so Patch is returned.
            var type = GetType();
            List<string> hierarchy;

            if (type.Namespace == null)
                hierarchy = type.FullName.Split('+').ToList();
            else
                hierarchy = type.FullName.Substring(type.Namespace.Length + 1).Split('+').ToList();

            return hierarchy[0];
        }

        /// <summary>
        /// 取得此事件
        /// </summary>
        public string GetEventKey()
        {
            // Joins every name after the first with ':'. FirstLog+SencondLog+ThirdLog gives
            // "SencondLog:ThirdLog", and a top-level type gives an empty string.
            StringBuilder keyValue = new StringBuilder();
            var type = GetType();
            List<string> hierarchy;

            if (type.Namespace == null)
                hierarchy = type.FullName.Split('+').ToList();
            else
                hierarchy = type.FullName.Substring(type.Namespace.Length + 1).Split('+').ToList();

            for (int i = 1; i < hierarchy.Count; i++)
            {
                if (i == 1)
                {
                    keyValue.Append(hierarchy[i]);
                }
                else
                {
                    keyValue.Append(string.Format(":{0}", hierarchy[i]));
                }
            }

            return keyValue.ToString();
        }

        /// <summary>
        /// The result is built once per instance from the first nowTime. Later calls keep that time
        /// and those IDs and replace the value only when a new one is given, so reusing an instance
        /// resends its first timestamp.
        /// </summary>
        public EventKeyValue GetEventKeyValue(string nowTime, object value = null)
        {
            if (_event == null)
            {
                var type = GetType();
                List<string> hierarchy;

                if (type.Namespace == null)
                    hierarchy = type.FullName.Split('+').ToList();
                else
                    hierarchy = type.FullName.Substring(type.Namespace.Length + 1).Split('+').ToList();

                // The IDs include the outermost type, for example {Patch, Stop}.
                var IDs = hierarchy.ToArray();
                string valueStr;
                if (value != null)
                {
                    valueStr = value.ToString();
                }
                else
                {
                    valueStr = "";
                }
                _event = new EventKeyValue(nowTime, IDs, valueStr);
            }
            else if (value != null)
            {
                _event.SetValue(value.ToString());
            }


            return _event;
        }
    }

    /// <summary>
    /// Shared JSON fields. Init must fill them, because the record is serialized right after Init
    /// in both SendRequest and SaveRecordLog.
    /// </summary>
    public abstract class LogJsonBase
    {
        public string date;
        public string id;
        public string platform;
        public string version;
        public int roleNo;
        protected string value;

        public abstract void Init(string date, string id, string platform, string version, int roleNo, string[] logIDs,
            string logValue);
    }
}
