// Stand-in for the maker's log library (Talralor.DotNETLibrary.Log): loggers writing to System.Diagnostics.Trace.
using System;
using System.Diagnostics;

namespace Talralor.DotNETLibrary.Log
{
    public interface ILog
    {
        void Info(string message);
        void InfoFormat(string format, params object[] args);
        void Warn(string message);
        void WarnFormat(string format, params object[] args);
        void Error(string message);
        void Error(string message, Exception exception);
    }

    public static class LogManager
    {
        public static ILog GetLogger(Type type) => new TraceLog(type.Name);

        private class TraceLog(string name) : ILog
        {
            public void Info(string message) => Trace.TraceInformation(name + ": " + message);
            public void InfoFormat(string format, params object[] args) => Info(string.Format(format, args));
            public void Warn(string message) => Trace.TraceWarning(name + ": " + message);
            public void WarnFormat(string format, params object[] args) => Warn(string.Format(format, args));
            public void Error(string message) => Trace.TraceError(name + ": " + message);
            public void Error(string message, Exception exception) => Error(message + " " + exception);
        }
    }
}
