using System;
using System.Runtime.InteropServices;
using FwUpdateDriverApi;
using TbtDeviceAdapter;

namespace ThunderboltUwdProxy
{
    /// <summary>
    /// Talks to a controller's driver through its device adapter.
    /// </summary>
    class ThunderboltDriverProxy
    {
        IDeviceAdapter m_adapter;

        public ThunderboltDriverProxy(IDeviceAdapter adapter)
        {
            m_adapter = adapter;
        }

        public IDeviceAdapter GetAdapter()
        {
            return m_adapter;
        }

        /// <summary>
        /// Returns the object that sends requests to the driver, or null when the device does not
        /// open (no driver interface).
        /// </summary>
        public DriverApi GetProxy()
        {
            if (m_adapter.Open() != OpenStatus.Success)
            {
                return null;
            }
            m_adapter.Close();
            return new DriverApi(m_adapter);
        }

        /// <summary>
        /// Returns the driver's control device link name as it comes, or null when no driver
        /// interface is available.
        /// </summary>
        public virtual string GetControlDeviceSymbolicLink()
        {
            return GetProxy()?.GetControlDeviceSymbolicLink();
        }
    }

    /// <summary>
    /// Sends requests to a controller's driver through the adapter's IoControl.
    /// </summary>
    class DriverApi
    {
        const uint LinkBufferSize = 512;
        IDeviceAdapter m_adapter;

        public DriverApi(IDeviceAdapter adapter)
        {
            m_adapter = adapter;
        }

        /// <summary>
        /// Returns the link name the driver writes back as a NUL-terminated UTF-16 string.
        /// </summary>
        public string GetControlDeviceSymbolicLink()
        {
            IntPtr buffer = Marshal.AllocHGlobal((int)LinkBufferSize);
            try
            {
                if (!m_adapter.IoControl(IoctlCode.GetControlDeviceSymbolicLink, IntPtr.Zero, 0, buffer, LinkBufferSize))
                {
                    throw new FuDrvApiException(ErrorCode.SDK_DRIVER_COMMUNICATION_ERROR);
                }
                return Marshal.PtrToStringUni(buffer);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }
    }
}
