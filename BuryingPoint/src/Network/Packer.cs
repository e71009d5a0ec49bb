/*
 * Holds a process-wide connect signal and a packer base that turns byte buffers into message
 * objects. MsgConnEvent lets one thread publish a connect result and another thread wait for it;
 * the flag is written before the event fires, so a woken waiter reads the new result. Packer
 * passes its unpack calls to the base class with false as the second argument and keeps a
 * 1024-byte working buffer. CreateObject builds a Packer subclass by reflection, sizing the copy
 * from the type's _SIZE constant through Utils.SizeOfStruct.
 */
using System;
using BuryingPoint.Log;

namespace BuryingPoint.Network
{
    public static class MsgConnEvent
    {
        /// <summary>
        /// volatile, so a thread that reads ConnectOk sees the latest value written by Set or Reset
        /// on another thread.
        /// </summary>
        private static volatile bool mConnectOk = false;
        /// <summary>
        /// Starts unsignalled; an auto-reset event releases one waiter per Set and then returns to
        /// unsignalled.
        /// </summary>
        private static System.Threading.AutoResetEvent arEvent = new System.Threading.AutoResetEvent(false);

        public static bool ConnectOk
        {
            get
            {
                return mConnectOk;
            }
        }

        /// <summary>
        /// The timeout is in milliseconds (10 ms by default). On timeout it returns false and
        /// ConnectOk keeps whatever value was last stored.
        /// </summary>
        public static bool WaitOne(int timeout = 10)
        {
            return arEvent.WaitOne(timeout);
        }

        public static void Set(bool connResult)
        {
            // The flag is stored before the event is signalled, so the thread released by Set
            // reads this result.
            mConnectOk = connResult;
            arEvent.Set();
        }

        public static void Reset()
        {
            // A pending signal is cleared first, so a stale Set cannot satisfy the next WaitOne.
            arEvent.Reset();
            mConnectOk = false;
        }
    }

    class Packer : MsgUnknownPacker
    {
        /// <summary>
        /// Working buffer of 1024 bytes, the same limit CreateObject and Utils.SizeOfStruct cap
        /// sizes to.
        /// </summary>
        protected byte[] m_buf = new byte[1024];

        protected override void packBegin()
        {
            // Each pack starts writing again from offset 0.
            m_offset = 0;
        }

        protected override void packEnd()
        {
        }

        protected override void unpackBegin()
        {
        }

        protected int unpackField<T>(T[] ary)
        {
            return base.unpackField<T>(ary, false);
        }

        protected void unpackField(byte[] ary)
        {
            unpackField(ary, false);
        }

        protected void unpackField(sbyte[] ary)
        {
            base.unpackField<sbyte>(ary, false);
        }

        protected void unpackField(int[] ary)
        {
            unpackField(ary, false);
        }

        protected void unpackField(uint[] ary)
        {
            unpackField(ary, false);
        }
        private int sizeOf<T>()
        {
            return Utils.sizeOf<T>();
        }

        /// <summary>
        /// Maps System type names to widths of 1, 2 or 4. A type outside System leaves len at 0, so
        /// the loop is skipped and 0 is returned.
        /// </summary>
        private ValueType valueOf(Type tp, out int len)
        {
            len = 0;

            if (tp.Namespace.Contains("System"))
            {
                // value type and system-level type.
                switch (tp.Name)
                {
                    case "bool": case "Char": case "Byte": case "SByte": case "Boolean":    //1
                        len = 1;
                        break;
                    case "Int16": case "UInt16": //2
                        len = 2;
                        break;
                    case "Int32": case "UInt32": //4
                        len = 4;
                        break;
                    default:
                        len = 1;
                        break;
                }
            }

            int temp = 0;
            for (int i = 0; i < len; ++i)
            {
                // Reads len bytes starting at m_offset without advancing m_offset.
                temp += m_buf[m_offset + i];
            }
            return temp;
        }

        internal static T CreateObject<T>(byte[] data, int dataLen = 0)
        {
            // T needs a constructor taking (byte[], int). A dataLen of 0 stands for the whole
            // array.
            return (T)Activator.CreateInstance(typeof(T), data, (0 == dataLen) ? data.Length : dataLen);
        }

        internal static object CreateObject(Type tp, byte[] data, int offset = 0)
        {
            int size = Utils.SizeOfStruct(tp);
            int copyLen = data.Length - offset;
            // The copy length is the smaller of the bytes left after offset and the type's size.
            // For example, 50 bytes at offset 10 with _SIZE 32 leave 40, so 32 bytes are unpacked.
            copyLen = copyLen > size ? size : copyLen;
            if (copyLen > 1024)
            {
                copyLen = 1024; //just be safe
            }
            object obj = null;
            try
            {
                // tp needs a public parameterless constructor.
                obj = Activator.CreateInstance(tp);
                (obj as Packer).Unpack(data, copyLen, offset);
            }
            catch (Exception e)
            {
                // If tp is not a Packer, the as-cast yields null and the Unpack call throws. The
                // exception is logged here, and the method returns the unfilled instance, or null
                // if construction itself threw.
                Common.Log.Exception("CreateObject(exception) ==> {0}", e, obj);
            }
            return obj;
        }
    }
}
