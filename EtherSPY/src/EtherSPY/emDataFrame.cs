namespace EtherSPY
{
    /// <summary>
    /// Data payload: forwarder address, destination address, then the routed payload bytes.
    /// </summary>
    public class emDataFrame : emFrame
    {
        protected int DataHeaderOffset { get { return FrameHeaderOffset + 4; } } //addr+type+seq
        protected int HeaderSize;

        public byte[] data
        {
            get { return GetBytes(DataHeaderOffset, HeaderSize); }
            set { SetBytes(DataHeaderOffset, value); }
        }

        public ushort fwd
        {
            get { return Wyde(DataHeaderOffset + 0); }
            set { Wyde(DataHeaderOffset + 0, value); }
        }
        public ushort dst
        {
            get { return Wyde(DataHeaderOffset + 2); }
            set { Wyde(DataHeaderOffset + 2, value); }
        }
        public byte[] payload
        {
            // Payload starts four bytes in, after fwd and dst.
            get { return GetBytes(DataHeaderOffset + 4, HeaderSize - 4); }
            set { SetBytes(DataHeaderOffset + 4, value); }
        }

        public emDataFrame(byte[] data)
            : base(data)
        {
            // Buffer length minus the data header offset, as in the other constructors.
            HeaderSize = data.Length - DataHeaderOffset;
        }

        public emDataFrame(Frame frame)
            : base(frame)
        {
            HeaderSize = frame.data.Length - DataHeaderOffset;
        }

        public emDataFrame(emFrame em)
            : base((Frame)em)
        {
            HeaderSize = ((Frame)em).data.Length - DataHeaderOffset;
        }
    }
}
