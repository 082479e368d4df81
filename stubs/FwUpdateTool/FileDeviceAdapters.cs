// Stand-in for the controllers' devices and their driver: the controllers are listed in a plain
// text file, one a line as "path;name;location;link", where link is the control device link
// that the driver reports, or "-" when the driver isn't there.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using TbtDeviceAdapter;

namespace FwUpdateTool
{
    /// <summary>
    /// Makes adapters of the controllers listed in a file.
    /// </summary>
    class FileDeviceAdaptersFactory : IDeviceAdaptersFactory
    {
        string m_path;

        public FileDeviceAdaptersFactory(string path)
        {
            m_path = path;
        }

        public List<IDeviceAdapter> GetDeviceAdapters(string filter)
        {
            var adapters = new List<IDeviceAdapter>();
            foreach (string line in File.ReadAllLines(m_path))
            {
                string[] fields = line.Split(';');
                if (fields.Length == 4 && fields[0].Contains(filter))
                {
                    adapters.Add(new FileDeviceAdapter(fields[0], fields[1], fields[2], fields[3] == "-" ? null : fields[3]));
                }
            }
            return adapters;
        }

        /// <summary>
        /// The adapter of a control device; its driver is there.
        /// </summary>
        public IDeviceAdapter CreateAdapter(string symbolicLink, string name, string location)
        {
            return new FileDeviceAdapter(symbolicLink, name, location, "");
        }
    }

    /// <summary>
    /// A device whose driver reports a control device link, or none (null) when it isn't there.
    /// </summary>
    class FileDeviceAdapter : IDeviceAdapter
    {
        string m_path;
        string m_name;
        string m_location;
        string m_link;
        int m_refCount;

        public FileDeviceAdapter(string path, string name, string location, string link)
        {
            m_path = path;
            m_name = name;
            m_location = location;
            m_link = link;
        }

        /// <summary>
        /// Raises DeviceRemoved, as when the device is unplugged.
        /// </summary>
        public void Remove()
        {
            OnDeviceRemoved();
        }

        public override OpenStatus Open()
        {
            if (m_link == null)
            {
                return OpenStatus.Failure;
            }
            m_refCount++;
            return OpenStatus.Success;
        }

        public override bool Close()
        {
            m_refCount--;
            return true;
        }

        public override string GetDevicePath()
        {
            return m_path;
        }

        public override string GetDeviceName()
        {
            return m_name;
        }

        public override string GetDeviceLocation()
        {
            return m_location;
        }

        public override string GetFullName()
        {
            return m_name + " (" + m_location + ") " + m_path;
        }

        /// <summary>
        /// Answers the link request as the driver would: the link as UTF-16 with a NUL, when it fits.
        /// </summary>
        public override bool IoControl(IoctlCode dwIoControlCode, IntPtr lpInBuffer, uint nInBufferSize, IntPtr lpOutBuffer, uint nOutBufferSize, bool noOpenClose = false)
        {
            byte[] reply = Encoding.Unicode.GetBytes(m_link + "\0");
            if (m_link == null || dwIoControlCode != IoctlCode.GetControlDeviceSymbolicLink || reply.Length > nOutBufferSize)
            {
                return false;
            }
            Marshal.Copy(reply, 0, lpOutBuffer, reply.Length);
            return true;
        }

        public override int GetRefCount()
        {
            return m_refCount;
        }

        public override int GetLastError()
        {
            return 0;
        }

        public override void Dispose()
        {
        }
    }
}
