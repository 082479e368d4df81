using System;
using System.Linq;
using FwUpdateDriverApi.Usb;
using Microsoft.Win32;

namespace FwUpdateTool
{
    partial class Program
    {
        /// <summary>
        /// expose-hub &lt;pid&gt;: exposes the update interface of the hubs with that pid and
        /// prints the value each then holds.
        /// </summary>
        static int ExposeHub(string[] args)
        {
            if (args.Length != 2)
            {
                Console.WriteLine("Usage: expose-hub <pid>");
                return 1;
            }
            IExposeInterfaceMethod method = new ExposeGrWinusbInterface();
            method.ExposeWinusbInterface(args[1]);

            var hubGuid = new Guid("f18a0e88-c30c-11d0-8815-00a0c906bed8");
            foreach (var path in UsbDriverNativeMethods.GetDevicesPathList(hubGuid).Where(p => p.Contains("pid_" + args[1])))
            {
                var device = path.Substring(path.IndexOf("usb"));
                var instance = device.Remove(device.LastIndexOf('#')).Replace('#', '\\');
                var value = Registry.GetValue($@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Enum\{instance}\Device Parameters", "HubFWUpdateProtocol", null);
                Console.WriteLine($"{path}: HubFWUpdateProtocol = {value ?? "(none)"}");
            }
            return 0;
        }
    }
}
