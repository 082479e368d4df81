// Stand-in for the OS device manager's calls (SetupAPI) that the library makes: the present device
// interface paths are read from a plain text file, one path a line, named by the environment
// variable FWUPDATE_USB_DEVICES (default usb_devices.txt in the working folder); a refresh is
// printed. Compiled into FwUpdateDriverApi.dll for this build.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace FwUpdateDriverApi.Usb
{
    static class UsbDriverNativeMethods
    {
        /// <summary>
        /// The present device interface paths of the class interfaceGuid.
        /// </summary>
        public static List<string> GetDevicesPathList(Guid interfaceGuid)
        {
            var file = Environment.GetEnvironmentVariable("FWUPDATE_USB_DEVICES") ?? "usb_devices.txt";
            var classTail = "#{" + interfaceGuid.ToString("D") + "}";
            return File.ReadAllLines(file)
                .Select(line => line.Trim())
                .Where(path => path.EndsWith(classTail, StringComparison.OrdinalIgnoreCase))
                .ToList();
        }

        /// <summary>
        /// Restarts the device so that it reads its new settings.
        /// </summary>
        public static void RefreshDeviceState(Guid interfaceGuid, string devicePath)
        {
            Console.WriteLine($"Refreshed {devicePath}");
        }
    }
}
