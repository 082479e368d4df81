// Stand-in for the firmware update tool that FwUpdate.exe starts: a small console program that
// also serves as the example of FwUpdateDriverApi, one command per library job (each command in
// a file of its own beside this one).
using System;

namespace FwUpdateTool
{
    partial class Program
    {
        static int Main(string[] args)
        {
            switch (args.Length > 0 ? args[0] : "")
            {
                case "write-nvm": return WriteNvm(args);
                case "expose-hub": return ExposeHub(args);
                case "proxies": return Proxies(args);
                case "watch": return Watch(args);
            }
            Console.WriteLine("FwUpdateTool started. Commands:");
            Console.WriteLine("  write-nvm <image file> <nvm file>");
            Console.WriteLine("  expose-hub <pid>");
            Console.WriteLine("  proxies <controllers file>");
            Console.WriteLine("  watch interface <class guid> | handle <file> | instance <instance id>");
            return args.Length == 0 ? 0 : 1;
        }
    }
}
