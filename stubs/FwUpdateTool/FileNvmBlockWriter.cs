// Stand-in for the device's NVM: each block is written into a plain file at its offset, taking a
// moment as a device takes to program a block, so that the progress of a write can be seen.
using System.IO;
using System.Threading;
using FwUpdateDriverApi;

namespace FwUpdateTool
{
    class FileNvmBlockWriter : INvmBlockWriter
    {
        private readonly string m_path;

        public FileNvmBlockWriter(string path)
        {
            m_path = path;
        }

        public void WriteNvmDataBlock(uint offset, byte[] wrData)
        {
            using (var file = new FileStream(m_path, FileMode.OpenOrCreate, FileAccess.Write))
            {
                file.Position = offset;
                file.Write(wrData, 0, wrData.Length);
            }
            Thread.Sleep(2);
        }
    }
}
