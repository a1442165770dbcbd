// Stand-in for the pendant framework's error types: GeneralException (the controller API's exception,
// whose HResult carries the error code) and ExceptionHelp (log, and rethrow only where asked).
using System;

namespace DRAVEVIO.Robotics
{
    public class GeneralException : ApplicationException
    {
        public GeneralException(int hresult, string message) : base(message)
        {
            HResult = hresult;
        }
    }
}

namespace DRAVEVIO.Robotics.Dcl
{
    public static class ExceptionHelp
    {
        /// <summary>Where the log goes; standard error unless a host sets it.</summary>
        public static System.IO.TextWriter Log = Console.Error;

        private static void Write(object source, string method, string text)
        {
            Log.WriteLine("[" + (source is string ? source : source?.GetType().Name) + "." + method + "] " + text);
        }

        public static void GenerateException(object source, string method, Exception e) { Write(source, method, e.ToString()); }
        public static void GenerateException(object source, string method, string message) { Write(source, method, message); }
        public static void HandleException(object source, string method, Exception e) { Write(source, method, e.ToString()); }
        public static void HandleException(object source, string method, Exception e, string extra) { Write(source, method, extra + " " + e); }
        public static void TraceHandledSystemExceptions(object source, string method, Exception e) { Write(source, method, "handled: " + e.Message); }
        public static void TraceUnhandledSystemExceptions(object source, string method, Exception e) { Write(source, method, "unhandled: " + e.Message); }

        public static void ReThrowException(object source, string method, Exception e)
        {
            Write(source, method, e.Message);
            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e).Throw();
        }
    }
}
