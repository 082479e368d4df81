// The watch command: subscribes a device watcher, plays each line of standard input as a device
// event through the CfgMgr32 stand-in, and prints the events that the watcher raises.
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using ThunderboltDesktopDeviceAdapter;

namespace FwUpdateTool
{
    partial class Program
    {
        [DllImport("CfgMgr32.dll")]
        static extern Int32 PlayDeviceEvent(Int32 filterType, Byte[] target, Int32 targetSize,
            CM_NOTIFY_ACTION action, ref Guid eventGuid, Int32 nameOffset, Byte[] data, Int32 dataSize);

        /// <summary>
        /// Plays an event to the watchers of a class GUID (data: the UTF-16 symbolic link), a
        /// SafeHandle (data: the event's bytes) or an instance ID; returns how many were called.
        /// </summary>
        internal static Int32 Play(Object target, CM_NOTIFY_ACTION action, Byte[] data = null,
            Guid eventGuid = default(Guid), Int32 nameOffset = -1)
        {
            Byte[] bytes = target is Guid guid ? guid.ToByteArray()
                : target is SafeHandle handle ? BitConverter.GetBytes(handle.DangerousGetHandle().ToInt64())
                : Encoding.Unicode.GetBytes(target + "\0");
            data = data ?? new Byte[0];
            return PlayDeviceEvent(target is Guid ? 0 : target is SafeHandle ? 1 : 2, bytes, bytes.Length,
                action, ref eventGuid, nameOffset, data, data.Length);
        }

        /// <summary>
        /// Prints an event's fields on one line.
        /// </summary>
        static void Print(Object sender, EventArgs e) => Console.WriteLine(String.Join(" ",
            e.GetType().GetFields().Select(f => f.GetValue(e) is Byte[] b ? BitConverter.ToString(b) : f.GetValue(e))));

        static int Watch(string[] args)
        {
            String kind = args.Length == 3 ? args[1] : "";
            Object target = args.Length == 3 ? args[2] : "";
            Action unsubscribe;
            if (kind == "interface")
            {
                var watcher = new DesktopDeviceInterfaceEventWatcher((Guid)(target = new Guid(args[2])));
                watcher.DeviceInterfaceEvent += Print;
                unsubscribe = () => watcher.DeviceInterfaceEvent -= Print;
            }
            else if (kind == "handle")
            {
                var file = File.OpenRead(args[2]);
                var watcher = new DesktopDeviceHandleEventWatcher(file.SafeFileHandle);
                target = file.SafeFileHandle;
                watcher.DeviceHandleEvent += Print;
                unsubscribe = () => { watcher.DeviceHandleEvent -= Print; file.Dispose(); };
            }
            else if (kind == "instance")
            {
                var watcher = new DesktopDeviceInstanceEventWatcher(args[2]);
                watcher.DeviceInstanceEvent += Print;
                unsubscribe = () => watcher.DeviceInstanceEvent -= Print;
            }
            else
            {
                Console.WriteLine("watch interface <class guid> | handle <file> | instance <instance id>");
                return 1;
            }
            // A line: an action (name or number); for an interface, a symbolic link and optionally
            // another class GUID to play the event for.
            for (String line; (line = Console.ReadLine()) != null;)
            {
                String[] words = (line + "  ").Split(' ');
                try
                {
                    var action = (CM_NOTIFY_ACTION)Enum.Parse(typeof(CM_NOTIFY_ACTION), words[0]);
                    if (target is Guid)
                        Play(words[2] != "" ? new Guid(words[2]) : target, action, Encoding.Unicode.GetBytes(words[1]));
                    else
                        Play(target, action);
                }
                catch (Exception e) when (e is ArgumentException || e is FormatException)
                {
                    Console.WriteLine($"bad line: {line} ({e.Message})");
                }
            }
            unsubscribe();
            return 0;
        }
    }
}
