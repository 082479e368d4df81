using System.Linq;

namespace ThunderboltUwdProxy
{
    /// <summary>
    /// Unique identifier of a device or host router as raw bytes, printed as hex groups.
    /// </summary>
    class UniqueId
    {
        private byte[] m_uniqueId;
        public bool Valid = false;

        public byte[] Value
        {
            get
            {
                return m_uniqueId;
            }

            set
            {
                m_uniqueId = value;
                Valid = true;
            }
        }

        public override string ToString()
        {
            if (Valid)
            {
                string strRes = "";

                int nByteCount = 0;
                int nNumOfBytes = m_uniqueId.Length - 1;
                for (int i = 0; i < nNumOfBytes; i++)
                {
                    // Each byte is padded to two hex digits and a colon follows every fourth byte,
                    // so eight bytes print as "00112233:44556677".
                    string strNum = m_uniqueId.ElementAt(i).ToString("X");
                    if (strNum.Length == 1)
                    {
                        strNum = strNum.Insert(0, "0");
                    }
                    strRes += strNum;
                    nByteCount++;
                    if (nByteCount % 4 == 0)
                    {
                        strRes += ":";
                    }
                }
                // The last byte is padded too, so a final byte of 0x05 prints as "05".
                strRes += m_uniqueId.ElementAt(nNumOfBytes).ToString("X2");

                return strRes;
            }
            else
            {
                return "Invalid";
            }
        }
    }

}
