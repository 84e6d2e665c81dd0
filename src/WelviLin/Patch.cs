/*
 * Empty marker event types nested in Patch. EventLogBase turns each one into the IDs Patch plus
 * its own name, so Patch.Stop gives {Patch, Stop}. ProcessLogBase's On* methods send these events.
 */
using System;

namespace WelviLin
{
    public class Patch : EventLogBase
    {
        public class GameStart : EventLogBase
        {
        }

        public class Start : EventLogBase
        {
        }

        public class ReStart : EventLogBase
        {
        }

        public class Resume : EventLogBase
        {
        }

        public class Pause : EventLogBase
        {
        }

        public class Stop : EventLogBase
        {
        }

        public class AppDestroy : EventLogBase
        {
        }

        public class Error : EventLogBase
        {
        }

        public class Exception : EventLogBase
        {
        }
    }
}
