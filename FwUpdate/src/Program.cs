/*
 * Sets bit 0 of a memory-mapped 32-bit register through the imported driver calls, pauses one
 * second, then launches FwUpdateTool.exe without waiting for it to exit.
 */
using System;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.Threading;
using System.Security.Principal;
using System.Diagnostics;

namespace FwUpdate
{
    class Program
    {
        const uint TBT_TRIG_ADDRESS = 0xFD6D0630;
        [DllImport("eHMTIoDriverLibrary.dll", EntryPoint = "MemRead32")]
        static extern UInt32 MemRead32(
        UInt32 index);

        [DllImport("eHMTIoDriverLibrary.dll", EntryPoint = "MemWrite32")]
        static extern UInt32 MemWrite32(
        UInt32 index , UInt32 data);

        static void Main(string[] args)
        {
            setTBTHi();
            System.Threading.Thread.Sleep(1000);
            Process.Start("FwUpdateTool.exe");
        }

        static void setTBTHi()
        {
            uint enable = 1;
            Console.Write("Set TBT Force Power to High \n");
            // Reading first and ORing in 1 keeps every other bit as read; a read of 0x10 is
            // written back as 0x11.
            MemWrite32(TBT_TRIG_ADDRESS, MemRead32(TBT_TRIG_ADDRESS) | enable);
        }
    }
}
