using System;

namespace EtherSPY
{
    public class emNeighbor
    {
        public ushort addr;
        public char rssi;

        /// <summary>
        /// Each neighbour entry is three bytes: a two-byte address then one signal-strength byte.
        /// </summary>
        public emNeighbor(emSyncFrame sync, int index)
        {
            addr = sync.Wyde(index);
            rssi = (char)sync.Byte(index + 2);
        }
    }

    public class emNeighborTable
    {
        protected int HeaderOffset;
        private emSyncFrame sync;

        public emNeighbor this[int i]
        {
            // Entry i starts at HeaderOffset + 3*i, so entry 2 begins six bytes in. The index is
            // not range-checked.
            get { return new emNeighbor(sync, HeaderOffset + (i * 3)); }
            set { }
        }
        public emNeighborTable(emSyncFrame sync, int offset)
        {
            this.sync = sync;
            HeaderOffset = offset;
        }
    }
}
