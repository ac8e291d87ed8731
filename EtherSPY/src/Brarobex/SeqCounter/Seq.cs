using System;

namespace Brarobex.SeqCounter {
    /// <summary>
    /// A 7-bit counter that wraps at 128, plus a random byte that is drawn on each increment and
    /// breaks ties.
    /// </summary>
    public class Seq : IComparable {
        private static byte kSeqRange = 128;
        /// <summary>
        /// kSeqLO is 32 and kSeqHI is 96. These bound the zones used to detect a wrap.
        /// </summary>
        private static byte kSeqLO = (byte)(kSeqRange / 4);
        private static byte kSeqHI = (byte)(kSeqLO*3);

        private byte _seq;
        private byte _rnd;
        private bool _new;
        private static Random rand = new Random();

        public byte seq {
            get {
                return _seq;
            }
        }
        public byte rnd {
            get {
                return _rnd;
            }
        }
        public Seq( byte seq , byte rnd ) {
            _seq = seq;
            _rnd = rnd;
        }
       
        /// <summary>
        /// Mutates and returns the same instance, so every reference to this Seq sees the new
        /// value.
        /// </summary>
        public static Seq operator ++(Seq s) {
            s._new = true;
            s._seq ++;
            s._seq %= kSeqRange;
            s._rnd = ( byte ) rand.Next( 256 );
            return s;
        }

        public int CompareTo(object obj) {
            if ( !( obj is Seq ) )
                throw new ArgumentException( "expected type Seq!" );

            Seq s = ( Seq ) obj;
            // Treats a low value as newer than a high one after a wrap. For example, 5 versus 120
            // gives 5+128=133 > 120, so the result is 2, and 120 versus 5 gives -1.
            if ( ( _seq < kSeqLO ) && ( s._seq > kSeqHI ) ) {
                // the other sequence is close to the top of the range
                if ( ( _seq + kSeqRange ) > s._seq ) {
                    return 2;
                }
            }
            else if ( ( _seq > kSeqHI ) && ( s._seq < kSeqLO ) ) {
                // this sequence is close to the top of the range and the other has wrapped
                return -1;
            }
            else if ( _seq > s._seq ) {
                return 2;
            }
            if ( _seq == s._seq && _rnd > s._rnd )
                return 1;
            if ( _seq > s._seq )
                return 1;
            else if ( _seq < s._seq )
                return -1;
            return 0;
        }
        /// <summary>
        /// Only &gt; and &gt;= are usable. &lt; and &lt;= always throw.
        /// </summary>
        public static bool operator <( Seq s1 , Seq s2 ) {
            throw new ApplicationException( "invalid Seq operator!" );
        }
        /// <summary>
        /// True only for a result of 2, meaning the sequence number itself is ahead. A tie won on
        /// rnd alone returns 1 and does not count.
        /// </summary>
        public static bool operator >( Seq s1 , Seq s2 ) {
            return s1.CompareTo( s2 ) > 1;
        }
        public static bool operator <=( Seq s1 , Seq s2 ) {
            throw new ApplicationException( "invalid Seq operator!" );
        }
        public static bool operator >=( Seq s1 , Seq s2 ) {
            return s1.CompareTo( s2 ) >= 0;
        }
        public override string ToString ( ) {
            return _seq + "," + _rnd;
        }
    }
}
