/*
 * Tests the proxy factory and ControlDeviceAdapter against FileDeviceAdaptersFactory, which reads
 * controllers from a text file, one per line, as semicolon-separated device path, name, location
 * and control device.
 */
using System.IO;
using FwUpdateTool;
using ThunderboltUwdAdminProxy;
using Xunit;

namespace FwUpdate.Tests
{
    public class ThunderboltDriverAdminProxyTests
    {
        static FileDeviceAdaptersFactory Factory(params string[] lines)
        {
            // Each call writes its own temporary file; with no lines it is empty.
            string path = Path.GetTempFileName();
            File.WriteAllLines(path, lines);
            return new FileDeviceAdaptersFactory(path);
        }

        [Fact]
        public void TwoControllersGiveTwoProxiesOnTheirControlDevices()
        {
            var proxies = ThunderboltDriverAdminProxiesFactory.CreateProxies(Factory("dev0;Ctl A;loc0;ctl0", "dev1;Ctl B;loc1;ctl1"));

            Assert.Equal(2, proxies.Count);
            for (int i = 0; i < 2; i++)
            {
                var adapter = proxies[i].GetAdapter();
                // Name and control field come from the line's own fields; path and location pass
                // through unchanged.
                Assert.Equal("Ctl " + "AB"[i] + " Control Device", adapter.GetDeviceName());
                Assert.Equal("dev" + i, adapter.GetDevicePath());
                Assert.Equal("loc" + i, adapter.GetDeviceLocation());
                Assert.Contains("\\\\.\\ctl" + i, adapter.GetFullName());
            }
        }

        [Fact]
        public void ControllerWithoutDriverGivesNull()
        {
            // One "-" control field makes the whole result null, even though the first controller
            // is valid.
            Assert.Null(ThunderboltDriverAdminProxiesFactory.CreateProxies(Factory("dev0;Ctl A;loc0;ctl0", "dev1;Ctl B;loc1;-")));
        }

        [Fact]
        public void MainDeviceRemovalReachesControlAdapterUntilDisposed()
        {
            var main = new FileDeviceAdapter("dev0", "Ctl A", "loc0", "ctl0");
            var control = new ControlDeviceAdapter(main, Factory(), "\\\\.\\ctl0");
            int removed = 0;
            control.DeviceRemoved += (sender, e) => removed++;

            main.Remove();
            Assert.Equal(1, removed);

            // After Dispose, removing the main device no longer raises DeviceRemoved on the
            // control adapter.
            control.Dispose();
            main.Remove();
            Assert.Equal(1, removed);
        }
    }
}
