/*
 * Holds one message addressed by a main and a sub id byte. It carries either a decoded object or
 * raw bytes, plus an encryption flag. The two ids combine into a 16-bit key, exposed both as
 * opcode and as KeyID.
 */
using ETModel;

namespace ETModel
{
    public class MessageItem : System.ICloneable
    {
        public int Error { get; set; }
        public string Message { get; set; }


        public byte idMain { get; set; }
        public byte idSub { get; set; }
        
        public ushort opcode
        {
            // The main id is the high byte, so idMain 0x12 with idSub 0x34 gives 0x1234.
            get { return (ushort)((idMain << 8) + idSub); }
        }

        public object msg { get; set; }


        public byte[] msgBytes { get; set; }
      
        public bool isEncryption { get; set; }
        public bool parsed
        {
            // This is true unless msg still holds raw bytes, so a null msg also counts as parsed.
            get { return !(msg is byte[]); }
        }

        public static int GetKeyID(byte id1, byte id2)
        {
            // This gives the same value as opcode, as an int; the OR works because id2 fills only
            // the low 8 bits.
            return id1 << 8 | id2;
        }

        public int KeyID
        {
            get { return GetKeyID(idMain, idSub); }
        }

        public MessageItem(byte idMain, byte idSub, object msg, byte[] retByte, bool isEncryption = false)
        {
            this.idMain = idMain;
            this.idSub = idSub;
            this.msg = msg;
            this.msgBytes = retByte;            
            this.isEncryption = isEncryption;
        }

        public MessageItem(byte mainId, byte subId,object data, bool isEncryption = false)
        {
            idMain = mainId;
            idSub = subId;
            this.isEncryption = isEncryption;

            this.msg = data;
            // msgBytes is set only when data is a byte array; otherwise it stays null.
            if (data is byte[])
            {
                msgBytes=(byte[])data;
            }
        }
        public override string ToString()
        {
            return string.Format("MessageItem| idMain=0x{0:X2}, idSub=0x{1:X2}, {2}", idMain, idSub, msg);
        }
       

        #region  Clone

        public object Clone()
        {            
            // The clone shares the same msg and msgBytes references rather than copying them.
            return new MessageItem(idMain, idSub, msg, msgBytes, isEncryption);
        }

        public static MessageItem Clone(MessageItem item)
        {
            return (MessageItem)item.Clone();
        }

        public static MessageItem Clone(object obj)
        {
            // A non-MessageItem obj throws InvalidCastException here.
            return (MessageItem)((MessageItem)obj).Clone();
        }

        #endregion
    }
}
