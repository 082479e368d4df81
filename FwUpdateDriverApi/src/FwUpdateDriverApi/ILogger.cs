using System.Runtime.CompilerServices;

namespace FwUpdateDriverApi
{
    /// Logger API for FW update library
    public interface ILogger
    {
        /// Generate information log
        /// This method is called internally when driver API functions are invoked
        /// @params[in] strMessage Log message
        void LogInfo(string strMessage, [CallerMemberName] string member = "",
            [CallerFilePath] string filepath = "",
            [CallerLineNumber] int line = 0);

        /// Generate warning log
        /// This method is called internally when driver API functions are invoked
        /// @params[in] strMessage Log message
        void LogWarn(string strMessage, [CallerMemberName] string member = "",
            [CallerFilePath] string filepath = "",
            [CallerLineNumber] int line = 0);

        /// Generate error log
        /// This method is called internally when driver API functions are invoked
        /// @params[in] strMessage Log message
        void LogErr(string strMessage, [CallerMemberName] string member = "",
            [CallerFilePath] string filepath = "",
            [CallerLineNumber] int line = 0);
    }
}
