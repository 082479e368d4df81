using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace FwUpdateDriverApi.Usb
{
    class ExposeGrWinusbInterface : IExposeInterfaceMethod
    {
        static readonly Guid _usbHubGuid = new Guid("f18a0e88-c30c-11d0-8815-00a0c906bed8"); // "Universal Serial Bus hub device interface GUID"

        /// <summary>
        /// Expose the GR WinUSB interface by adding "HubFWUpdateProtocol" DWord REG_DWORD in the registry of each of the GR device
        /// </summary>
        public void ExposeWinusbInterface(string pid)
        {
            foreach (var device in GetPresentGRDevices(_usbHubGuid, pid))
            {
                // Device paths look like "usb#vid_..&pid_..#instance#{guid}": dropping the last
                // '#' segment removes the interface GUID, and the remaining '#' become '\' to form
                // the Enum instance path.
                var regPath = device.Remove(device.LastIndexOf('#')).Replace('#', '\\');

                // Refresh only when the value was newly written; a hub that already had it is left
                // alone.
                if (AddRegistryKeyToGR(regPath)) //regkey was not present
                {
                    UsbDriverNativeMethods.RefreshDeviceState(_usbHubGuid, device);
                }
            }
        }

        private IList<string> GetPresentGRDevices(Guid usbHubGuid, string pid)
        {
            return UsbDriverNativeMethods.GetDevicesPathList(usbHubGuid)
                .FindAll(path => path.Contains("pid_" + pid)) //ie. "pid_2806"
                .Select(dpath => dpath.Substring(dpath.IndexOf("usb")))
                .ToList();
        }

        private bool AddRegistryKeyToGR(string currentGrPath)
        {
            var hwReg = $@"SYSTEM\CurrentControlSet\Enum\{currentGrPath}\Device Parameters";
            // CreateSubKey opens the key or creates it, and needs write access to HKLM.
            var key = Registry.LocalMachine.CreateSubKey(hwReg);

            if (key.GetValue("HubFWUpdateProtocol") == null)
            {
                key.SetValue("HubFWUpdateProtocol", 1, RegistryValueKind.DWord);
                key.Close();

                return true;
            }

            key.Close();
            return false;
        }
    }
}
