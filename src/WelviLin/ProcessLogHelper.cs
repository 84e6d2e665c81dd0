/*
 * Concrete singleton that sends LogJson records and routes send results to PatchDebug's log file
 * instead of the console. High-frequency sends are ignored.
 */
namespace WelviLin
{
    public class ProcessLogHelper : ProcessLogBase<ProcessLogHelper, LogJson>
    {
        protected override void OnSendFail(string message)
        {
            DoPatch.PatchDebug.LogWarning("SendLog Fail: " + message);
        }

        protected override void OnSendSuccess()
        {
            DoPatch.PatchDebug.Log("SendLog Success!");
        }

        protected override void OnHighFreq()
        {
        }
    }
}
