// Stand-in for the control processor's SIMPL# SDK and SIMPL+ runtime (namespace Crestron.SimplSharp):
// the error log and console write to this machine's console, timers and locks hand on to System.Threading.
using System;
using System.Net;
using System.Threading;

namespace Crestron.SimplSharp
{
    public static class ErrorLog
    {
        public static void Error(string format, params object[] args) { Write("Error", format, args); }

        public static void Warn(string format, params object[] args) { Write("Warning", format, args); }

        public static void Notice(string format, params object[] args) { Write("Notice", format, args); }

        static void Write(string level, string format, object[] args)
        {
            Console.WriteLine("{0}: {1}", level, string.Format(format, args));
        }
    }

    public static class CrestronConsole
    {
        // Answers "ver" as the processor does, with this machine's host name as its serial.
        public static bool SendControlSystemCommand(string command, ref string response)
        {
            if (command != "ver")
                return false;

            response = string.Format("Control system stand-in [v1.0.0 #{0}]", Dns.GetHostName());
            return true;
        }
    }

    public class CTimer
    {
        readonly Timer timer;

        // Calls the callback once, dueTime milliseconds from now.
        public CTimer(TimerCallback callback, long dueTime)
        {
            timer = new Timer(callback, null, dueTime, Timeout.Infinite);
        }
    }

    public class SimplSharpString
    {
        readonly string value;

        public SimplSharpString(string value)
        {
            this.value = value;
        }

        public override string ToString()
        {
            return value;
        }
    }

    public class CCriticalSection
    {
        readonly object lockObject = new object();

        public void Enter() { Monitor.Enter(lockObject); }

        public void Leave() { Monitor.Exit(lockObject); }
    }

    public class CEvent
    {
        readonly AutoResetEvent handle = new AutoResetEvent(false);

        public void Close() { handle.Close(); }

        public bool Reset() { return handle.Reset(); }

        public bool Set() { return handle.Set(); }

        public bool Wait(int timeOutInMs) { return handle.WaitOne(timeOutInMs); }
    }

    public class CMutex
    {
        readonly Mutex mutex = new Mutex();

        public void Close() { mutex.Close(); }

        public void ReleaseMutex() { mutex.ReleaseMutex(); }

        public bool WaitForMutex() { return mutex.WaitOne(); }
    }
}
