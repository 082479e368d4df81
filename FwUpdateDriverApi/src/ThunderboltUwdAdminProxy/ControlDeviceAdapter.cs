/*
 * Presents a driver's control device as a device adapter layered on a main adapter. The
 * constructor asks the factory for a second adapter at the given symbolic link, names it after the
 * main device with a " Control Device" suffix, gives it the main device's location, and subscribes
 * to the main adapter's removal event. Opening, closing, I/O control, names, reference count and
 * last error go to the control adapter, while the device path comes from the main one. Until
 * Dispose runs, the main adapter's event keeps a reference to this wrapper.
 */
using System;
using TbtDeviceAdapter;

namespace ThunderboltUwdAdminProxy
{
    class ControlDeviceAdapter : IDeviceAdapter, IDisposable
    {
        /// <summary>
        /// Supplies the device path and the removal event; this class never opens it.
        /// </summary>
        IDeviceAdapter m_mainAdapter;
        IDeviceAdapter m_controlDeviceAdapter;
        /// <summary>
        /// Kept so Dispose detaches the same handler the constructor attached.
        /// </summary>
        EventHandler m_mainDeviceRemoved;

        public ControlDeviceAdapter(IDeviceAdapter mainAdapter, IDeviceAdaptersFactory factory, string symbolicLink)
        {
            m_mainAdapter = mainAdapter;

            m_controlDeviceAdapter = factory.CreateAdapter(symbolicLink, mainAdapter.GetDeviceName() + " Control Device", mainAdapter.GetDeviceLocation());
            m_mainDeviceRemoved = OnMainDeviceRemoved;
            m_mainAdapter.DeviceRemoved += m_mainDeviceRemoved;
        }

        public override void Dispose()
        {
            m_mainAdapter.DeviceRemoved -= m_mainDeviceRemoved;
        }

        /// <summary>
        /// Raises this adapter's own removal event when the main device goes away, so listeners on
        /// the wrapper hear of it.
        /// </summary>
        void OnMainDeviceRemoved(object sender, EventArgs e)
        {
            OnDeviceRemoved();
        }

        public override OpenStatus Open()
        {
            return m_controlDeviceAdapter.Open();
        }
        public override bool Close()
        {
            return m_controlDeviceAdapter.Close();
        }
        /// <summary>
        /// Returns the main device's path, not the control device's, unlike the other getters.
        /// </summary>
        public override string GetDevicePath()
        {
            return m_mainAdapter.GetDevicePath();
        }

        public override string GetDeviceName()
        {
            return m_controlDeviceAdapter.GetDeviceName();
        }

        public override string GetDeviceLocation()
        {
            return m_controlDeviceAdapter.GetDeviceLocation();
        }

        public override string GetFullName()
        {
            return m_controlDeviceAdapter.GetFullName();
        }

        public override bool IoControl(IoctlCode dwIoControlCode, IntPtr lpInBuffer, uint nInBufferSize, IntPtr lpOutBuffer, uint nOutBufferSize, bool noOpenClose = false)
        {
            return m_controlDeviceAdapter.IoControl(dwIoControlCode, lpInBuffer, nInBufferSize, lpOutBuffer, nOutBufferSize, noOpenClose);
        }

        public override int GetRefCount()
        {
            return m_controlDeviceAdapter.GetRefCount();
        }
        public override int GetLastError()
        {
            return m_controlDeviceAdapter.GetLastError();
        }
    }
}
