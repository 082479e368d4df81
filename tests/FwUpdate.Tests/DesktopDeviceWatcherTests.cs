/*
 * Drives the three device watchers with events played through the tool's Play, which returns how
 * many watchers each event reached. The first test plays once to each watcher's own target and
 * once to a target the watcher does not watch, then checks the fields that arrive. The second test
 * adds and removes handlers on one watcher and counts both the watchers reached and the handler
 * calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ThunderboltDesktopDeviceAdapter;
using Xunit;
using static FwUpdateTool.Program;
using static ThunderboltDesktopDeviceAdapter.CM_NOTIFY_ACTION;

namespace FwUpdate.Tests
{
    /// <summary>
    /// The device watchers, fed events played through the CfgMgr32 stand-in.
    /// </summary>
    public class DesktopDeviceWatcherTests
    {
        [Fact]
        public void EachKindDeliversItsFields()
        {
            Guid classGuid = Guid.NewGuid(), eventGuid = Guid.NewGuid();
            String id = @"USB\VID_8087&PID_0B40\" + classGuid.ToString("N");
            var events = new List<EventArgs>();
            void Add(Object sender, EventArgs e) => events.Add(e);

            var interfaceWatcher = new DesktopDeviceInterfaceEventWatcher(classGuid);
            interfaceWatcher.DeviceInterfaceEvent += Add;
            // Only the first play matches the watched class GUID; the second, for a fresh GUID,
            // must reach no handler.
            Play(classGuid, CM_NOTIFY_ACTION_DEVICEINTERFACEREMOVAL, Encoding.Unicode.GetBytes("link"));
            Play(Guid.NewGuid(), CM_NOTIFY_ACTION_DEVICEINTERFACEARRIVAL, Encoding.Unicode.GetBytes("other"));
            interfaceWatcher.DeviceInterfaceEvent -= Add;
            using (var file = File.OpenRead(typeof(DesktopDeviceWatcherTests).Assembly.Location))
            {
                var handleWatcher = new DesktopDeviceHandleEventWatcher(file.SafeFileHandle);
                handleWatcher.DeviceHandleEvent += Add;
                // The data 1, 2, 3, the name offset 1 and eventGuid must come back unchanged in
                // the handle event.
                Play(file.SafeFileHandle, CM_NOTIFY_ACTION_DEVICECUSTOMEVENT, new Byte[] { 1, 2, 3 }, eventGuid, 1);
                handleWatcher.DeviceHandleEvent -= Add;
            }
            var instanceWatcher = new DesktopDeviceInstanceEventWatcher(id);
            instanceWatcher.DeviceInstanceEvent += Add;
            Play(id, CM_NOTIFY_ACTION_DEVICEINSTANCESTARTED);
            // An id with one extra character is another instance, so only the first play is
            // delivered, which makes three events in all.
            Play(id + "0", CM_NOTIFY_ACTION_DEVICEINSTANCEREMOVED);
            instanceWatcher.DeviceInstanceEvent -= Add;

            Assert.Equal(3, events.Count);
            var face = (CmNotifyEventDataDeviceInterface)events[0];
            Assert.Equal((CM_NOTIFY_ACTION_DEVICEINTERFACEREMOVAL, classGuid, "link"),
                (face.action, face.classGuid, face.symbolicLink));
            var handle = (CmNotifyEventDataDeviceHandle)events[1];
            Assert.Equal((CM_NOTIFY_ACTION_DEVICECUSTOMEVENT, eventGuid, 1, "01-02-03"),
                (handle.action, handle.eventGuid, handle.NameOffset, BitConverter.ToString(handle.data)));
            var instance = (CmNotifyEventDataDeviceInstance)events[2];
            Assert.Equal((CM_NOTIFY_ACTION_DEVICEINSTANCESTARTED, id), (instance.action, instance.instanceId));
        }

        [Fact]
        public void SubscribersShareOneRegistrationUntilTheLastLeaves()
        {
            Guid classGuid = Guid.NewGuid();
            int first = 0, second = 0;
            void First(Object sender, EventArgs e) => first++;
            void Second(Object sender, EventArgs e) => second++;
            int Arrive() => Play(classGuid, CM_NOTIFY_ACTION_DEVICEINTERFACEARRIVAL, Encoding.Unicode.GetBytes("link"));

            var watcher = new DesktopDeviceInterfaceEventWatcher(classGuid);
            watcher.DeviceInterfaceEvent += First;
            watcher.DeviceInterfaceEvent += Second;
            // Play counts the watchers it reached, so 1 with two handlers means both handlers
            // share the watcher's one registration, and each handler still runs.
            Assert.Equal((1, 1), (Arrive(), Arrive()));
            watcher.DeviceInterfaceEvent -= First;
            Assert.Equal(1, Arrive());
            watcher.DeviceInterfaceEvent -= Second;
            // Once the last handler leaves, the event reaches no watcher; First saw two arrivals
            // and Second saw three.
            Assert.Equal(0, Arrive());
            Assert.Equal((2, 3), (first, second));
        }
    }
}
