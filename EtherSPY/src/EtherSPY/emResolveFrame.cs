using System;
using System.Text;

namespace EtherSPY
{
    /// <summary>
    /// Resolve payload: forwarder address, one type byte, a two-byte address, then a 32-byte name
    /// field.
    /// </summary>
    public class emResolveFrame : emFrame
    {
        protected int ResolveHeaderOffset { get { return FrameHeaderOffset + 4; } } //addr+type+seq
        protected int HeaderSize;

        public byte[] data
        {
            get { return GetBytes(ResolveHeaderOffset, HeaderSize); }
            set { SetBytes(ResolveHeaderOffset, value); }
        }
        public ushort fwd
        {
            get { return Wyde(ResolveHeaderOffset + 0); }
            set { Wyde(ResolveHeaderOffset + 0, value); }
        }
        public byte rType
        {
            get { return Byte(ResolveHeaderOffset + 2); }
        }
        public ushort addr
        {
            get { return Wyde(ResolveHeaderOffset + 3); }
            set { Wyde(ResolveHeaderOffset + 3, value); }
        }
        public string name
        {
            get
            {
                // Name occupies bytes 5 to 36 past the resolve header, so shorter frames cannot
                // supply it.
                string s = Encoding.ASCII.GetString(GetBytes(ResolveHeaderOffset + 5, 32));
                // Only NUL padding is stripped from both ends; other whitespace is kept.
                return s.Trim(new char[] { '\0' });
            }
        }

        public emResolveFrame(byte[] data)
            : base(data)
        {
            // Derived the same way for every constructor: buffer length minus the resolve header
            // offset.
            HeaderSize = data.Length - ResolveHeaderOffset;
        }

        public emResolveFrame(Frame frame)
            : base(frame)
        {
            HeaderSize = frame.data.Length - ResolveHeaderOffset;
        }

        public emResolveFrame(emFrame em)
            : base((Frame)em)
        {
            HeaderSize = ((Frame)em).data.Length - ResolveHeaderOffset;
        }
    }
}
