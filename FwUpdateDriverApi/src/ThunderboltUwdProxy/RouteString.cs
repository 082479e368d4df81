/*
 * Holds a route as a byte array that becomes valid once Value is set. It prints the route in
 * dotted decimal and compares routes byte by byte.
 */
using System.Linq;

namespace ThunderboltUwdProxy
{
    class RouteString
    {
        private byte[] m_route;

        public bool Valid = false;

        public byte[] Value
        {
            get
            {
                return m_route;
            }

            set
            {
                m_route = value;
                Valid = true;
            }
        }
        
        public override string ToString()
        {
            if (Valid)
            {
                string strRes = "";

                // Index of the last byte: the loop writes each earlier byte followed by a dot, so
                // bytes {0, 1, 3} print as "0.1.3"; a valid route needs at least one byte.
                int nNumOfBytes = m_route.Length - 1;

                for (int i = 0; i < nNumOfBytes; i++)
                {
                    strRes += m_route.ElementAt(i).ToString();
                    strRes += ".";
                }
                strRes += m_route.ElementAt(nNumOfBytes).ToString();

                return strRes;
            }
            else
            {
                return "Invalid";
            }
        }

        public bool Equals(RouteString other)
        {
            // An unset route never equals anything, nor is anything equal to it, even another
            // unset route.
            if (!Valid || !other.Valid)
                return false;

            // A route never equals a longer one that starts with the same bytes, so 0.1 differs
            // from 0.1.3.
            if (m_route.Length != other.m_route.Length)
                return false;

            for (int i = 0; i < m_route.Length; i++)
            {
                if (m_route[i] != other.m_route[i])
                    return false;
            }

            return true;
        }
    }
}
