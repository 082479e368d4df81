using System;

namespace TbtDeviceAdapter
{
    /// <summary>
    /// Result of opening a device.
    /// </summary>
    enum OpenStatus
    {
        Success,
        Failure,
    }

    /// <summary>
    /// Requests sent to a controller's driver.
    /// </summary>
    enum IoctlCode
    {
        GetControlDeviceSymbolicLink,
    }

    /// <summary>
    /// A device and its driver, reached through requests.
    /// </summary>
    abstract class IDeviceAdapter : IDisposable
    {
        /// <summary>
        /// Raised when the device is removed.
        /// </summary>
        public event EventHandler DeviceRemoved;

        public abstract OpenStatus Open();
        public abstract bool Close();
        public abstract string GetDevicePath();
        public abstract string GetDeviceName();
        public abstract string GetDeviceLocation();
        public abstract string GetFullName();

        /// <summary>
        /// Sends a request to the driver; false when it fails. With noOpenClose the device is
        /// expected to be open already.
        /// </summary>
        public abstract bool IoControl(IoctlCode dwIoControlCode, IntPtr lpInBuffer, uint nInBufferSize, IntPtr lpOutBuffer, uint nOutBufferSize, bool noOpenClose = false);
        public abstract int GetRefCount();
        public abstract int GetLastError();
        public abstract void Dispose();

        protected void OnDeviceRemoved()
        {
            DeviceRemoved?.Invoke(this, EventArgs.Empty);
        }
    }
}
