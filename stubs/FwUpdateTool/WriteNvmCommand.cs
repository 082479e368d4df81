using System;
using System.IO;
using FwUpdateDriverApi;

namespace FwUpdateTool
{
    partial class Program
    {
        /// <summary>
        /// write-nvm &lt;image file&gt; &lt;nvm file&gt;: writes one image into the NVM stand-in,
        /// printing each progress event.
        /// </summary>
        static int WriteNvm(string[] args)
        {
            if (args.Length != 3 || !File.Exists(args[1]))
            {
                Console.WriteLine(args.Length != 3 ? "Usage: write-nvm <image file> <nvm file>" : $"No image file {args[1]}");
                return 1;
            }
            var image = File.ReadAllBytes(args[1]);
            var progress = FirmwareUpdateProgress.Instance;
            progress.NumOfImagesToUpdate = 1;
            progress.ProgressUpdated += (sender, e) => Console.WriteLine($"Progress {e.Progress}%");
            new NvmWriter(new FileNvmBlockWriter(args[2]), new ConsoleLogger()).WriteNvm(image);
            Console.WriteLine($"Wrote {image.Length - Utilities.GetField(BitConverter.ToUInt32(image, 0), 0, 24)} payload bytes");
            return 0;
        }
    }
}
