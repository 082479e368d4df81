using System;
using System.Runtime.CompilerServices;
using FwUpdateDriverApi;

namespace FwUpdateTool
{
    /// <summary>
    /// The tool's logger for the library: each log line goes to the standard error stream, so the
    /// tool's own output stays apart.
    /// </summary>
    class ConsoleLogger : ILogger
    {
        public void LogInfo(string strMessage, [CallerMemberName] string member = "", [CallerFilePath] string filepath = "", [CallerLineNumber] int line = 0)
        {
            Console.Error.WriteLine($"INFO  {member}: {strMessage}");
        }

        public void LogWarn(string strMessage, [CallerMemberName] string member = "", [CallerFilePath] string filepath = "", [CallerLineNumber] int line = 0)
        {
            Console.Error.WriteLine($"WARN  {member}: {strMessage}");
        }

        public void LogErr(string strMessage, [CallerMemberName] string member = "", [CallerFilePath] string filepath = "", [CallerLineNumber] int line = 0)
        {
            Console.Error.WriteLine($"ERROR {member}: {strMessage}");
        }
    }
}
