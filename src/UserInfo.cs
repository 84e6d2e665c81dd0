/*
 * Lets callers ask for a message box through two static delegates; the assigned handler decides
 * how the box is shown and when the yes, no or completion actions run. With no handler assigned, a
 * call does nothing and its actions never run.
 */
using System;
using System.Windows.Forms;

namespace DoPatch
{
    public class UserInfo
    {
        public static Action<string, string, MessageBoxIcon, Action, bool> evt_MessageOK;
        public static Action<string, string, MessageBoxIcon, Action, Action> evt_MessageYesNo;

        public static void MessageOK(string message, string caption, MessageBoxIcon icon, Action action = null, bool wait = true)
        {
            if (evt_MessageOK != null)
            {
                evt_MessageOK(message, caption, icon, action,wait);
            }
        }

        public static void MessageYesNo(string message, string caption, MessageBoxIcon icon, Action yesAction = null, Action noAction = null)
        {
            if (evt_MessageYesNo != null)
            {
                evt_MessageYesNo(message, caption, icon, yesAction, noAction);
            }
        }

    }
}
