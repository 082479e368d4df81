/*
 * Builds admin proxies that reach each driver through its control device. For every adapter the
 * factory returns, it first wraps the raw adapter in a proxy only to ask for the control device's
 * link. It then wraps that link in a ControlDeviceAdapter and keeps a second proxy built on it.
 */
using System.Collections.Generic;
using TbtDeviceAdapter;
using System.Runtime.CompilerServices;
using FwUpdateDriverApi;
using ThunderboltUwdProxy;

namespace ThunderboltUwdAdminProxy
{
    static class ThunderboltDriverAdminProxiesFactory
    {
        public static List<ThunderboltDriverAdminProxy> CreateProxies(IDeviceAdaptersFactory deviceAdaptersFactory)
        {
            var adapters = deviceAdaptersFactory.GetDeviceAdapters("");
            var proxies = new List<ThunderboltDriverAdminProxy>();
            foreach (IDeviceAdapter adapter in adapters)
            {
                var proxy = new ThunderboltDriverAdminProxy(adapter);
                string symbolicLink = proxy.GetControlDeviceSymbolicLink();
                // One adapter without a link makes the whole call return null rather than a
                // partial list; with no adapters the result is an empty list.
                if (symbolicLink == null)
                {
                    return null;
                }
                var controlDeviceAdapter = new ControlDeviceAdapter(proxy.GetAdapter(), deviceAdaptersFactory, symbolicLink);
                proxies.Add(new ThunderboltDriverAdminProxy(controlDeviceAdapter));
            }

            return proxies;
        }
    }

    class ThunderboltDriverAdminProxy : ThunderboltDriverProxy
    {
        public ThunderboltDriverAdminProxy(IDeviceAdapter adapter)
            : base(adapter)
        {
        }

        public override string GetControlDeviceSymbolicLink()
        {
            var driverApi = GetProxy();

            if (driverApi == null)
            {
                return null;
            }
            else
            {
                // Prefixes the Win32 device namespace, so a returned name X becomes the path
                // \\.\X.
                return "\\\\.\\" + driverApi.GetControlDeviceSymbolicLink();
            }
        }
    }
}
