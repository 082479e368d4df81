using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace ThunderboltDesktopDeviceAdapter
{
    /// <summary>
    /// Watches plug-and-play changes to one device interface class, passed as a GUID to the base
    /// watcher.
    /// </summary>
    class DesktopDeviceInterfaceEventWatcher : DesktopDeviceWatcher
    {
        public DesktopDeviceInterfaceEventWatcher(Guid deviceInterface) : base(deviceInterface)
        {}

        public event EventHandler<CmNotifyEventDataDeviceInterface> DeviceInterfaceEvent
        {
            add
            {
                // Every add calls the registration, and every remove calls the unregistration, so
                // each subscribe should be matched by exactly one unsubscribe.
                RegisterDevicePnpNotification();

                DeviceInterfaceEventHandler += value;
            }

            remove
            {
                DeviceInterfaceEventHandler -= value;

                // The handler is detached before unregistering, so this subscriber is already gone
                // from the delegate when the registration is dropped.
                UnregisterDevicePnpNotification();
            }
        }
    }

    /// <summary>
    /// Watches plug-and-play changes to the device behind an open file handle.
    /// </summary>
    class DesktopDeviceHandleEventWatcher : DesktopDeviceWatcher
    {
        public DesktopDeviceHandleEventWatcher(SafeFileHandle fileHandle) : base(fileHandle)
        {}

        public event EventHandler<CmNotifyEventDataDeviceHandle> DeviceHandleEvent
        {
            add
            {
                RegisterDevicePnpNotification();

                DeviceHandleEventHandler += value;
            }

            remove
            {
                DeviceHandleEventHandler -= value;

                UnregisterDevicePnpNotification();
            }
        }
    }

    /// <summary>
    /// Watches plug-and-play changes to a single device instance, named by its instance ID string.
    /// </summary>
    class DesktopDeviceInstanceEventWatcher : DesktopDeviceWatcher
    {
        public DesktopDeviceInstanceEventWatcher(String deviceInstanceId) : base(deviceInstanceId)
        {}

        public event EventHandler<CmNotifyEventDataDeviceInstance> DeviceInstanceEvent
        {
            add
            {
                RegisterDevicePnpNotification();

                DeviceInstanceEventHandler += value;
            }

            remove
            {
                DeviceInstanceEventHandler -= value;

                UnregisterDevicePnpNotification();
            }
        }
    }

    /// <summary>
    /// Event details for a handle watcher: the action, the event GUID, and the raw event bytes with
    /// a name offset.
    /// </summary>
    class CmNotifyEventDataDeviceHandle : EventArgs
    {
        public CM_NOTIFY_ACTION action;
        public Guid eventGuid;
        public Int32 NameOffset;
        public Byte[] data;
    }

    class CmNotifyEventDataDeviceInterface : EventArgs
    {
        public CM_NOTIFY_ACTION action;
        public Guid classGuid;
        public String symbolicLink;
    }

    class CmNotifyEventDataDeviceInstance : EventArgs
    {
        public CM_NOTIFY_ACTION action;
        public String instnaceId;
    }
}
