using System;

namespace EtherSPY
{
    /// <summary>
    /// Mesh header sits right after the link header and two one-byte fields, cdst then csrc.
    /// </summary>
    public class emFrame : LinkFrame
    {
        protected const int HeaderSize = 4; //addr+type+seq

        /// <summary>
        /// Offset example: with LinkHeaderOffset 0, addr is bytes 2-3, type byte 4 and seq byte 5.
        /// </summary>
        protected int FrameHeaderOffset { get { return LinkHeaderOffset + 2; } } //cdst+csrc

        public byte[] data
        {
            // Returns only the four header bytes: addr, type and seq.
            get { return GetBytes(FrameHeaderOffset, HeaderSize); }
            set { SetBytes(FrameHeaderOffset, value); }
        }

        public ushort addr
        {
            get { return Wyde(FrameHeaderOffset); }
            set { Wyde(FrameHeaderOffset, value); }
        }

        public emTypes type
        {
            get { return (emTypes)Byte(FrameHeaderOffset + 2); }
            set { Byte(FrameHeaderOffset + 2, (byte)value); }
        }

        public byte seq
        {
            get { return Byte(FrameHeaderOffset + 3); }
            set { Byte(FrameHeaderOffset + 3, value); }
        }

        public emFrame(byte[] frame)
            : base(frame)
        {
        }

        /// <summary>
        /// Allocates room for the header plus size, then replaces the buffer with the given frame.
        /// </summary>
        public emFrame(byte[] frame, int size)
            : base(HeaderSize + size)
        {
            this.frame = frame;
        }

        public emFrame(object device, byte[] frame, int size)
            : this(frame, size)
        {
            this.device = device;
        }

        public emFrame(Frame frame)
            : base(frame)
        {
        }

        public emFrame(emFrame em)
            : this((Frame)em)
        {
        }

        /// <summary>
        /// Builds a header-only frame, so only the type byte is set here.
        /// </summary>
        public emFrame(emTypes type)
            : base(HeaderSize)
        {
            this.type = type;
        }

        public emFrame(emTypes type, int size)
            : base(HeaderSize + size)
        {
            this.type = type;
        }
    }
}
