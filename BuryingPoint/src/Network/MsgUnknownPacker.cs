using System;

namespace BuryingPoint.Network
{
    /// <summary>
    /// Base of every message: packMsgBody writes the fields in wire order into this class's own
    /// buffer and unpackMsgBody reads them back, little-endian like Utils.GetInt and the packet
    /// header. m_offset is the next byte to write or read.
    /// </summary>
    abstract class MsgUnknownPacker
    {
        private byte[] m_data = new byte[1024];
        protected int m_offset;

        protected virtual void packBegin()
        {
            m_offset = 0;
        }

        protected virtual void packEnd()
        {
        }

        protected virtual void unpackBegin()
        {
        }

        protected virtual void packMsgBody()
        {
        }

        protected virtual void unpackMsgBody()
        {
        }

        /// <summary>
        /// Returns exactly the bytes packMsgBody wrote.
        /// </summary>
        public byte[] Pack()
        {
            packBegin();
            packMsgBody();
            packEnd();
            byte[] result = new byte[m_offset];
            Array.Copy(m_data, result, m_offset);
            return result;
        }

        /// <summary>
        /// Reads the fields from len bytes of data starting at offset; fields past len read as 0.
        /// </summary>
        public void Unpack(byte[] data, int len, int offset)
        {
            m_data = new byte[Math.Max(len, 1024)];
            Array.Copy(data, offset, m_data, 0, len);
            m_offset = 0;
            unpackBegin();
            unpackMsgBody();
        }

        private void put(long value, int size)
        {
            if (m_offset + size > m_data.Length)
            {
                Array.Resize(ref m_data, Math.Max(m_data.Length * 2, m_offset + size));
            }
            for (int i = 0; i < size; ++i)
            {
                m_data[m_offset++] = (byte)(value >> (8 * i));
            }
        }

        private long get(int size)
        {
            long value = 0;
            for (int i = 0; i < size; ++i)
            {
                value |= (long)m_data[m_offset++] << (8 * i);
            }
            return value;
        }

        protected void packField(byte value) { put(value, 1); }
        protected void packField(short value) { put(value, 2); }
        protected void packField(ushort value) { put(value, 2); }
        protected void packField(int value) { put(value, 4); }
        protected void packField(uint value) { put(value, 4); }

        protected void packField(byte[] value)
        {
            if (value == null)
            {
                return;
            }
            put(0, value.Length);
            Array.Copy(value, 0, m_data, m_offset - value.Length, value.Length);
        }

        protected void unpackField(ref byte value) { value = (byte)get(1); }
        protected void unpackField(ref short value) { value = (short)get(2); }
        protected void unpackField(ref ushort value) { value = (ushort)get(2); }

        /// <summary>
        /// Fills the whole array element by element and returns the count read. Every caller
        /// passes lenFirst false (no count before the elements).
        /// </summary>
        protected int unpackField<T>(T[] ary, bool lenFirst)
        {
            int count = ary.Length;
            int size = Utils.sizeOf<T>();
            for (int i = 0; i < count; ++i)
            {
                long value = get(size);
                object item;
                switch (Type.GetTypeCode(typeof(T)))
                {
                    case TypeCode.SByte: item = (sbyte)value; break;
                    case TypeCode.Int16: item = (short)value; break;
                    case TypeCode.UInt16: item = (ushort)value; break;
                    case TypeCode.Int32: item = (int)value; break;
                    case TypeCode.UInt32: item = (uint)value; break;
                    case TypeCode.Boolean: item = value != 0; break;
                    default: item = (byte)value; break;
                }
                ary[i] = (T)item;
            }
            return count;
        }

        protected void unpackField(byte[] ary, int len)
        {
            Array.Copy(m_data, m_offset, ary, 0, len);
            m_offset += len;
        }
    }
}
