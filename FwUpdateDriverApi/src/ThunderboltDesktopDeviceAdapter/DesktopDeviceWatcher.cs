/*
 * Subscribes to Windows Configuration Manager Plug and Play notifications and forwards them as
 * .NET events. A subclass picks a filter kind (device interface class, open device handle or
 * device instance ID), and the base constructor packs it into a CM_NOTIFY_FILTER byte buffer.
 * Adding a handler counts a subscriber, and the first one registers the native notification;
 * removing handlers counts down, and the last one unregisters it. Callbacks arrive in the shared
 * static OnNotification, which recovers the watcher from its context, decodes the event data by
 * filter type and raises the matching handler with a typed EventArgs.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace ThunderboltDesktopDeviceAdapter
{
    /// <summary>
    /// The Configuration Manager's notify actions, numbered as in the Windows SDK.
    /// </summary>
    enum CM_NOTIFY_ACTION
    {
        /// <summary>
        /// Values run from 0 in steps of one, so the native action converts directly; inserting or
        /// reordering members would mislabel events.
        /// </summary>
        CM_NOTIFY_ACTION_DEVICEINTERFACEARRIVAL = 0,
        CM_NOTIFY_ACTION_DEVICEINTERFACEREMOVAL,
        CM_NOTIFY_ACTION_DEVICEQUERYREMOVE,
        CM_NOTIFY_ACTION_DEVICEQUERYREMOVEFAILED,
        CM_NOTIFY_ACTION_DEVICEREMOVEPENDING,
        CM_NOTIFY_ACTION_DEVICEREMOVECOMPLETE,
        CM_NOTIFY_ACTION_DEVICECUSTOMEVENT,
        CM_NOTIFY_ACTION_DEVICEINSTANCEENUMERATED,
        CM_NOTIFY_ACTION_DEVICEINSTANCESTARTED,
        CM_NOTIFY_ACTION_DEVICEINSTANCEREMOVED
    }

    /// <summary>
    /// Base of the watchers: holds one Configuration Manager notification, with the filter of its
    /// kind, while it has subscribers, and raises the handler of its kind for each event.
    /// </summary>
    class DesktopDeviceWatcher
    {
        /// <summary>
        /// Matches the native callback signature; OnNotification returns 0 to Configuration Manager
        /// for every event.
        /// </summary>
        delegate UInt32 CmNotifyCallback(IntPtr hNotify, IntPtr context, CM_NOTIFY_ACTION action,
            IntPtr eventData, UInt32 eventDataSize);

        [DllImport("CfgMgr32.dll")]
        static extern UInt32 CM_Register_Notification(Byte[] pFilter, IntPtr pContext,
            CmNotifyCallback pCallback, out IntPtr pNotifyContext);

        [DllImport("CfgMgr32.dll")]
        static extern UInt32 CM_Unregister_Notification(IntPtr NotifyContext);

        /// <summary>
        /// Every registration's callback, kept alive here; its context is a GCHandle to the
        /// watcher, which keeps the watcher alive while registered.
        /// </summary>
        static readonly CmNotifyCallback _callback = OnNotification;

        /// <summary>
        /// There is one field per filter kind, and each subclass fills only its own, so the others
        /// stay null and the ?.Invoke in OnNotification skips them.
        /// </summary>
        protected EventHandler<CmNotifyEventDataDeviceInterface> DeviceInterfaceEventHandler;
        protected EventHandler<CmNotifyEventDataDeviceHandle> DeviceHandleEventHandler;
        protected EventHandler<CmNotifyEventDataDeviceInstance> DeviceInstanceEventHandler;

        /// <summary>
        /// CM_NOTIFY_FILTER: cbSize (416), Flags, FilterType (0 interface, 1 handle, 2 instance),
        /// Reserved, then at offset 16 the class GUID, HANDLE or WCHAR[200] instance ID.
        /// </summary>
        readonly Byte[] m_filter = new Byte[416];
        /// <summary>
        /// m_subscribers counts successful adds not yet matched by removes; m_notification and
        /// m_context hold live values only while it is above zero.
        /// </summary>
        Int32 m_subscribers;
        IntPtr m_notification;
        GCHandle m_context;

        /// <summary>
        /// Guid.ToByteArray gives the 16 bytes in the GUID struct's memory order, filling offsets
        /// 16 to 31.
        /// </summary>
        protected DesktopDeviceWatcher(Guid deviceInterface) : this(0, deviceInterface.ToByteArray())
        {}

        /// <summary>
        /// The handle goes in as 8 bytes in machine byte order via ToInt64 and BitConverter.
        /// </summary>
        protected DesktopDeviceWatcher(SafeFileHandle fileHandle)
            : this(1, BitConverter.GetBytes(fileHandle.DangerousGetHandle().ToInt64()))
        {}

        /// <summary>
        /// The ID is written as UTF-16 with no terminator; the zero-filled buffer supplies one for
        /// IDs up to 199 characters, and an ID over 200 characters needs more than the 400 bytes
        /// after offset 16, so CopyTo throws.
        /// </summary>
        protected DesktopDeviceWatcher(String deviceInstanceId)
            : this(2, System.Text.Encoding.Unicode.GetBytes(deviceInstanceId))
        {}

        DesktopDeviceWatcher(Int32 filterType, Byte[] target)
        {
            // cbSize is set to the whole buffer length, 416; Flags and Reserved stay zero.
            BitConverter.GetBytes(m_filter.Length).CopyTo(m_filter, 0);
            m_filter[8] = (Byte)filterType;
            target.CopyTo(m_filter, 16);
        }

        /// <summary>
        /// Counts a subscriber; the first registers the notification.
        /// </summary>
        protected void RegisterDevicePnpNotification()
        {
            lock (m_filter)
            {
                if (m_subscribers == 0)
                {
                    m_context = GCHandle.Alloc(this);
                    UInt32 cr = CM_Register_Notification(m_filter, GCHandle.ToIntPtr(m_context), _callback,
                        out m_notification);
                    // On failure the handle is freed and the count stays at zero, so the next add
                    // tries to register again.
                    if (cr != 0)
                    {
                        m_context.Free();
                        throw new InvalidOperationException("CM_Register_Notification: CONFIGRET " + cr);
                    }
                }
                m_subscribers++;
            }
        }

        /// <summary>
        /// Drops a subscriber; the last unregisters the notification.
        /// </summary>
        protected void UnregisterDevicePnpNotification()
        {
            lock (m_filter)
            {
                // With no subscribers this returns without unregistering; otherwise it decrements,
                // and only the drop from 1 to 0 reaches the unregister call.
                if (m_subscribers == 0 || --m_subscribers > 0)
                    return;
                // Unregistering waits for running callbacks, so the context can go after it.
                CM_Unregister_Notification(m_notification);
                m_context.Free();
            }
        }

        /// <summary>
        /// Reads CM_NOTIFY_EVENT_DATA (FilterType, Reserved, then its union at offset 8) into the
        /// event data of its kind and raises that kind's handler.
        /// </summary>
        static UInt32 OnNotification(IntPtr hNotify, IntPtr context, CM_NOTIFY_ACTION action,
            IntPtr eventData, UInt32 eventDataSize)
        {
            // The context is the GCHandle pointer passed at registration, so Target is the watcher
            // that registered.
            var watcher = (DesktopDeviceWatcher)GCHandle.FromIntPtr(context).Target;
            // FilterType at offset 0 picks the union layout; any value other than 0 or 1 is read
            // as an instance event.
            Int32 filterType = Marshal.ReadInt32(eventData);
            if (filterType == 0)
                watcher.DeviceInterfaceEventHandler?.Invoke(watcher, new CmNotifyEventDataDeviceInterface
                    { action = action, classGuid = Marshal.PtrToStructure<Guid>(eventData + 8),
                      symbolicLink = Marshal.PtrToStringUni(eventData + 24) });
            else if (filterType == 1)
            {
                // For handle events, offset 24 holds NameOffset, 28 the data size and 32 the data
                // itself; the size read here sets how many bytes are copied.
                var data = new Byte[Marshal.ReadInt32(eventData, 28)];
                Marshal.Copy(eventData + 32, data, 0, data.Length);
                watcher.DeviceHandleEventHandler?.Invoke(watcher, new CmNotifyEventDataDeviceHandle
                    { action = action, eventGuid = Marshal.PtrToStructure<Guid>(eventData + 8),
                      NameOffset = Marshal.ReadInt32(eventData, 24), data = data });
            }
            else
                watcher.DeviceInstanceEventHandler?.Invoke(watcher, new CmNotifyEventDataDeviceInstance
                    { action = action, instanceId = Marshal.PtrToStringUni(eventData + 8) });
            return 0;
        }
    }

    class DesktopDeviceInterfaceEventWatcher : DesktopDeviceWatcher
    {
        public DesktopDeviceInterfaceEventWatcher(Guid deviceInterface) : base(deviceInterface)
        {}

        public event EventHandler<CmNotifyEventDataDeviceInterface> DeviceInterfaceEvent
        {
            add
            {
                // Registering before attaching means a failed registration throws before the
                // handler is added.
                RegisterDevicePnpNotification();

                DeviceInterfaceEventHandler += value;
            }

            remove
            {
                // The handler is detached before the count drops, so when the last subscriber
                // leaves the callback has no handler left to call, even before unregistering
                // finishes.
                DeviceInterfaceEventHandler -= value;

                UnregisterDevicePnpNotification();
            }
        }
    }

    class DesktopDeviceHandleEventWatcher : DesktopDeviceWatcher
    {
        public DesktopDeviceHandleEventWatcher(SafeFileHandle fileHandle) : base(fileHandle)
        {}

        public event EventHandler<CmNotifyEventDataDeviceHandle> DeviceHandleEvent
        {
            add
            {
                // Same order as the interface watcher: register first, then attach.
                RegisterDevicePnpNotification();

                DeviceHandleEventHandler += value;
            }

            remove
            {
                // Detach first, then count down, as in the interface watcher.
                DeviceHandleEventHandler -= value;

                UnregisterDevicePnpNotification();
            }
        }
    }

    class DesktopDeviceInstanceEventWatcher : DesktopDeviceWatcher
    {
        public DesktopDeviceInstanceEventWatcher(String deviceInstanceId) : base(deviceInstanceId)
        {}

        public event EventHandler<CmNotifyEventDataDeviceInstance> DeviceInstanceEvent
        {
            add
            {
                // Register first so a failure leaves no handler attached.
                RegisterDevicePnpNotification();

                DeviceInstanceEventHandler += value;
            }

            remove
            {
                // Detach first, then count down, as in the other watchers.
                DeviceInstanceEventHandler -= value;

                UnregisterDevicePnpNotification();
            }
        }
    }

    /// <summary>
    /// NameOffset and data carry the custom event's fields; data holds exactly the byte count read
    /// from offset 28.
    /// </summary>
    class CmNotifyEventDataDeviceHandle : EventArgs
    {
        public CM_NOTIFY_ACTION action;
        public Guid eventGuid;
        public Int32 NameOffset;
        public Byte[] data;
    }

    /// <summary>
    /// classGuid and symbolicLink come from offsets 8 and 24 of the event data.
    /// </summary>
    class CmNotifyEventDataDeviceInterface : EventArgs
    {
        public CM_NOTIFY_ACTION action;
        public Guid classGuid;
        public String symbolicLink;
    }

    /// <summary>
    /// instanceId is read as a null-terminated UTF-16 string from offset 8.
    /// </summary>
    class CmNotifyEventDataDeviceInstance : EventArgs
    {
        public CM_NOTIFY_ACTION action;
        public String instanceId;
    }
}
