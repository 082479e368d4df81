using System;

namespace FwUpdateDriverApi
{
    /// <summary>
    /// The library's exception; its catcher reads back the ErrorCode it was made from.
    /// </summary>
    public class FuDrvApiException : Exception
    {
        public ErrorCode ErrorCode { get; }

        public FuDrvApiException(ErrorCode errorCode)
            : base($"Firmware update driver API error {errorCode} ({(uint)errorCode})")
        {
            ErrorCode = errorCode;
        }
    }
}
