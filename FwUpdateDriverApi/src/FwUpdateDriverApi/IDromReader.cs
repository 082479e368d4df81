/*
 * Internal contract for reading a range of DROM bytes, given a byte offset and a length.
 */
namespace FwUpdateDriverApi
{
    interface IDromReader
    {
        byte[] ReadDrom(uint byteOffset, uint lengthInByte);
    }
}
