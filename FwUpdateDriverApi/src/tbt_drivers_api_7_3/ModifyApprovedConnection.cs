/*
 * Holds an identifier byte array, a pre-boot flag, four reserved integers and two reserved
 * strings, and writes them after the base data to a driver output stream; deserializing it always
 * returns false.
 */
using tbt_drivers_api;

namespace tbt_drivers_api_7_3
{
    class ModifyApprovedConnection : IDriverApiData
    {
        public byte[] m_uniqueID = null;
        public bool m_inPreBoot = false;
        public uint m_reserved1 = 0;
        public uint m_reserved2 = 0;
        public uint m_reserved3 = 0;
        public uint m_reserved4 = 0;
        public string m_reservedStr1 = "Reserved";
        public string m_reservedStr2 = "Reserved";

        public ModifyApprovedConnection() : base(1)
        {

        }

        public override bool _Serialize(DriverApiOutputStream outputStream)
        {
            // Every write runs, because & does not short-circuit, so a failed field still leaves
            // later fields written; the combined result is true only if each write reports
            // success.
            return(
                base._Serialize(outputStream) &
                outputStream.WriteField(m_uniqueID) &
                outputStream.Write(m_inPreBoot) &
                outputStream.Write(m_reserved1) &
                outputStream.Write(m_reserved2) &
                outputStream.Write(m_reserved3) &
                outputStream.Write(m_reserved4) &
                outputStream.Write(m_reservedStr1) &
                outputStream.Write(m_reservedStr2)
                );
        }

        public override bool _Deserialize(DriverApiInputStream inputStream)
        {
            return false;
        }
    }
}
