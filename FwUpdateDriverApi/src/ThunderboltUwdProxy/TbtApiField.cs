/*
 * Pairs a value with a flag that only the Value setter raises, even when the value is a default.
 * Writing m_Value directly leaves the flag untouched, and ToString prints "Invalid" until the flag
 * is set.
 */
namespace ThunderboltUwdProxy
{
    public class TbtApiField<T>
    {
        public T m_Value;

        public T Value
        {
            get
            {
                return m_Value;
            }
            set
            {
                m_Value = value;
                Valid = true;
            }
        }

        public bool Valid = false;

        public override string ToString()
        {
            if (Valid)
            {
                return m_Value.ToString();
            }
            else
            {
                return "Invalid";
            }
        }
    }
}
