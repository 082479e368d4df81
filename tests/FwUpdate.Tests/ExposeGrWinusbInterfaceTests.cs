using System;
using System.IO;
using FwUpdateDriverApi.Usb;
using Microsoft.Win32;
using Xunit;

namespace FwUpdate.Tests
{
    public class ExposeGrWinusbInterfaceTests
    {
        [Fact]
        public void WritesTheValueAndRefreshesOnlyNewlyExposedHubsOfThePid()
        {
            // A random vendor id keeps these hub entries and their registry keys apart from any
            // real device.
            var vid = "vid_" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var list = Path.GetTempFileName();
            File.WriteAllLines(list, new[]
            {
                $@"\\?\usb#{vid}&pid_0b40#5&1&0&1#{{f18a0e88-c30c-11d0-8815-00a0c906bed8}}",
                $@"\\?\usb#{vid}&pid_0b40#5&1&0&2#{{f18a0e88-c30c-11d0-8815-00a0c906bed8}}",
                $@"\\?\usb#{vid}&pid_0b41#5&1&0&3#{{f18a0e88-c30c-11d0-8815-00a0c906bed8}}",
            });
            // GetDevicesPathList reads its paths from the file that this variable names.
            Environment.SetEnvironmentVariable("FWUPDATE_USB_DEVICES", list);
            var console = Console.Out;
            var firstRun = new StringWriter();
            var secondRun = new StringWriter();
            try
            {
                IExposeInterfaceMethod method = new ExposeGrWinusbInterface();
                Console.SetOut(firstRun);
                method.ExposeWinusbInterface("0b40");
                Console.SetOut(secondRun);
                // The second call finds both hubs already exposed and "0c00" matches no path, so
                // secondRun must stay empty.
                method.ExposeWinusbInterface("0b40");
                method.ExposeWinusbInterface("0c00");
            }
            finally
            {
                Console.SetOut(console);
            }

            var enumKey = @"SYSTEM\CurrentControlSet\Enum\usb\";
            foreach (var instance in new[] { "1", "2" })
            {
                using (var key = Registry.LocalMachine.OpenSubKey($@"{enumKey}{vid}&pid_0b40\5&1&0&{instance}\Device Parameters"))
                {
                    Assert.Equal(1, key.GetValue("HubFWUpdateProtocol"));
                    Assert.Equal(RegistryValueKind.DWord, key.GetValueKind("HubFWUpdateProtocol"));
                }
                Assert.Contains($"{vid}&pid_0b40#5&1&0&{instance}#", firstRun.ToString());
            }
            // The pid 0b41 hub is neither written nor refreshed.
            Assert.Null(Registry.LocalMachine.OpenSubKey($"{enumKey}{vid}&pid_0b41"));
            Assert.DoesNotContain("pid_0b41", firstRun.ToString());
            Assert.Equal("", secondRun.ToString());
            Registry.LocalMachine.DeleteSubKeyTree($"{enumKey}{vid}&pid_0b40");
            File.Delete(list);
        }
    }
}
