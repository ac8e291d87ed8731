using System;

namespace EtherSPY
{
    /// <summary>
    /// Sync payload: sync offset, status bits, then eight three-byte neighbour entries, then a
    /// seen-frame count.
    /// </summary>
    public class emSyncFrame : emFrame
    {
        private const byte kNeighborTableSize = 8;
        protected int SyncHeaderOffset { get { return FrameHeaderOffset + 4; } } //addr+type+seq

        protected int HeaderSize;

        public byte[] data
        {
            get { return GetBytes(SyncHeaderOffset, HeaderSize); }
            set { SetBytes(SyncHeaderOffset, value); }
        }

        public byte syncOffset { get { return Byte(SyncHeaderOffset); } }
        public byte statusBits { get { return Byte(SyncHeaderOffset + 1); } }

        public emNeighborTable neighborTable { get { return new emNeighborTable(this, SyncHeaderOffset + 2); } }

        /// <summary>
        /// Count follows the fixed table: 2 + 8*3 = 26 bytes past the sync header.
        /// </summary>
        public byte seenFrameCount { get { return Byte(SyncHeaderOffset + 2 + (kNeighborTableSize * 3)); } }

        public emSyncFrame(byte[] data)
            : base(data)
        {
            // HeaderSize is measured from the end of the buffer back to the sync header start.
            HeaderSize = data.Length - SyncHeaderOffset;
        }

        public emSyncFrame(Frame frame)
            : base(frame)
        {
            HeaderSize = frame.data.Length - SyncHeaderOffset;
        }

        public emSyncFrame(emFrame em)
            : base((Frame)em)
        {
            HeaderSize = ((Frame)em).data.Length - SyncHeaderOffset;
        }
    }
}
