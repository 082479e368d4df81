/*
 * Carries a unique ID, a pre-boot flag and reserved integer and string fields as a request.
 * Serialization appends these fields after the base class's own data, and deserialization always
 * returns false.
 */
using tbt_drivers_api;

namespace tbt_drivers_api_7_6
{
    internal class ModifyApprovedConnection : IDriverApiData
    {
        public byte[] m_uniqueID;
        public bool   m_inPreBoot;
        public uint   m_reserved1;
        public uint   m_reserved2;
        public uint   m_reserved3;
        public uint   m_reserved4;
        /// <summary>
        /// Both reserved strings start as "Reserved", so they hold that text unless reassigned.
        /// </summary>
        public string m_reservedStr1 = "Reserved";
        public string m_reservedStr2 = "Reserved";

        public ModifyApprovedConnection() : base(1)
        {
        }

        public override bool _Serialize(DriverApiOutputStream outputStream)
        {
            // Every write runs through & rather than &&, so one failure still lets later writes
            // run, and the method returns false.
            return base._Serialize(outputStream) &
                outputStream.WriteField(m_uniqueID) &
                outputStream.Write(m_inPreBoot) &
                outputStream.Write(m_reserved1) &
                outputStream.Write(m_reserved2) &
                outputStream.Write(m_reserved3) &
                outputStream.Write(m_reserved4) &
                outputStream.Write(m_reservedStr1) &
                outputStream.Write(m_reservedStr2);
        }

        public override bool _Deserialize(DriverApiInputStream inputStream)
        {
            return false;
        }
    }
}
