/*
 * Treats several bits as one multi-bit field. Integer value, override mask, override value and
 * reset value are read by joining the bits' own values from most to least significant, and written
 * by splitting the value back, starting at the least significant bit. The order given at
 * construction tells which end of the supplied list is most significant. BitsMSBFirst and
 * BitsLSBFirst reverse the stored list as needed, and Bits keeps the supplied order.
 */
using System;
using System.Runtime.CompilerServices;

using System.Collections.Generic;
using System.Linq;

using TelneVo.Library;

namespace TelneVo.Data
{
    public class OrderedBitTuple : BitTuple
    {
        public new enum Order { MSBFirst, LSBFirst }

        private Order m_Order;

        public override IEnumerable<ProgramData.Bit> Bits
        {
            get
            {
                return (m_Order == Order.MSBFirst) ? BitsMSBFirst : BitsLSBFirst;
            }
        }

        public override int IntValue
        {
            get { return getFromEachBit(_bit => _bit.IntValue); }
            set { setToEachBit(value, (_bit, _val) => { _bit.IntValue = _val; }); }
        }
        public override bool HasSignBit { get { return Bits.Any(_bit => _bit.HasSignBit); } }

        public override int BitShift { get { return 0; } }
        public override string BitName { get { return "null"; } }

        public override int OvrMask
        {
            get { return getFromEachBit(_bit => _bit.OvrMask); }
            set { setToEachBit(value, (_bit, _val) => { _bit.OvrMask = _val; }); }
        }
        public override int OvrValue
        {
            get { return getFromEachBit(_bit => _bit.OvrValue); }
            set { setToEachBit(value, (_bit, _val) => { _bit.OvrValue = _val; }); }
        }

        public override int? ResetValue
        {
            get
            {
                // One bit without a reset value makes the whole field's reset value unknown.
                if (Bits.Any(_bit => !_bit.ResetValue.HasValue)) return null;
                return getFromEachBit(_bit => _bit.ResetValue.Value);
            }
        }

        public override AttrCollection Attrs { get { throw Exceptions.TBD; } }

        public IEnumerable<ProgramData.Bit> BitsMSBFirst { get { return (m_Order == Order.MSBFirst) ? base.Bits : base.Bits.Reverse(); } }
        public IEnumerable<ProgramData.Bit> BitsLSBFirst { get { return (m_Order == Order.LSBFirst) ? base.Bits : base.Bits.Reverse(); } }

        public OrderedBitTuple(string displayName, IEnumerable<ValueDescriptor> valueDescriptors, Order order, params ProgramData.Bit[] bits) : base(displayName, valueDescriptors, bits)
        {
            m_Order = order;
        }

        private int getFromEachBit(Func<ProgramData.Bit, int> get)
        {
            // Example: MSB-first bits of lengths 2 and 3 with values 2 and 5 give (2 << 3) | 5 =
            // 21.
            var result = 0;
            foreach (var bit in BitsMSBFirst)
            {
                result <<= bit.BitLength;
                result |= get(bit);
            }
            return result;
        }

        private void setToEachBit(int init, Action<ProgramData.Bit, int> set)
        {
            // Walks from the least significant bit, passing each bit the remaining value and then
            // shifting out that bit's width; writing 21 to the example field passes 21 to the
            // 3-bit part, then 2 to the 2-bit part.
            foreach (var bit in BitsLSBFirst)
            {
                set(bit, init);
                init >>= bit.BitLength;
            }
        }
    }
}
