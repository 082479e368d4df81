/*
 * Internal contract for reading a range of NVM bytes, given a byte offset and a length.
 */
namespace FwUpdateDriverApi
{
    interface INvmReader
    {
        byte[] ReadNvm(uint byteOffset, uint lengthInByte);
    }
}
