/*
 * Internal contract for writing one block of NVM data at a byte offset.
 */
namespace FwUpdateDriverApi
{
    interface INvmBlockWriter
    {
        void WriteNvmDataBlock(uint offset, byte[] wrData);
    }
}
