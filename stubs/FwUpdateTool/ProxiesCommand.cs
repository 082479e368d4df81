using System;
using System.IO;
using ThunderboltUwdAdminProxy;

namespace FwUpdateTool
{
    partial class Program
    {
        /// <summary>
        /// proxies &lt;controllers file&gt;: prints the admin proxy of each listed controller.
        /// </summary>
        static int Proxies(string[] args)
        {
            if (args.Length < 2 || !File.Exists(args[1]))
            {
                Console.WriteLine("Controllers file not found.");
                return 1;
            }
            var proxies = ThunderboltDriverAdminProxiesFactory.CreateProxies(new FileDeviceAdaptersFactory(args[1]));
            if (proxies == null)
            {
                Console.WriteLine("No admin proxies: a controller gave no control device link.");
                return 1;
            }
            foreach (var proxy in proxies)
            {
                var adapter = proxy.GetAdapter();
                Console.WriteLine("Name:      " + adapter.GetDeviceName());
                Console.WriteLine("Path:      " + adapter.GetDevicePath());
                Console.WriteLine("Location:  " + adapter.GetDeviceLocation());
                Console.WriteLine("Full name: " + adapter.GetFullName());
            }
            return 0;
        }
    }
}
