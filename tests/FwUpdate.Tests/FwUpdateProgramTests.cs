/*
 * Runs FwUpdate.exe under mono in a fresh temporary folder that holds copies of the built files
 * and a registers.txt. It then checks that the program raised the force power bit and started the
 * update tool.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

namespace FwUpdate.Tests
{
    public class FwUpdateProgramTests
    {
        [Fact]
        public void SetsForcePowerBitAndStartsTheUpdateTool()
        {
            var output = Path.GetDirectoryName(typeof(FwUpdateProgramTests).Assembly.Location);
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            foreach (var file in new[] { "FwUpdate.exe", "libeHMTIoDriverLibrary.so", "FwUpdateTool.exe", "FwUpdateDriverApi.dll" })
                File.Copy(Path.Combine(output, file), Path.Combine(folder, file));
            File.WriteAllText(Path.Combine(folder, "registers.txt"), "00001000 12345678\nFD6D0630 80000010\n");

            var start = new ProcessStartInfo("mono", "FwUpdate.exe") { WorkingDirectory = folder, UseShellExecute = false, RedirectStandardOutput = true };
            // With EHMT_REGISTER_FILE removed, the run is expected to use the registers.txt in its
            // working folder.
            start.EnvironmentVariables.Remove("EHMT_REGISTER_FILE");
            string text;
            using (var process = Process.Start(start))
            {
                text = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
            }

            Assert.Contains("Set TBT Force Power to High", text);
            Assert.Contains("FwUpdateTool started", text);
            // Only bit 0 of the register at FD6D0630 changes, from 80000010 to 80000011; the other
            // line stays as written.
            Assert.Equal("00001000 12345678\nFD6D0630 80000011\n", File.ReadAllText(Path.Combine(folder, "registers.txt")));
            Directory.Delete(folder, true);
        }
    }
}
