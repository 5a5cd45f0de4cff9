using System.Collections.Generic;
using System.Linq;

namespace TelneVo.Data
{
    /// <summary>
    /// A Bit made of other bits, kept in the order given; a bit left out (null) stays null in Bits.
    /// It belongs to no register, and its length is the sum of its bits' lengths.
    /// </summary>
    public class BitTuple : ProgramData.Bit
    {
        private readonly ProgramData.Bit[] m_Bits;

        public virtual IEnumerable<ProgramData.Bit> Bits => m_Bits;

        public override int BitLength => m_Bits.Where(_bit => _bit != null).Sum(_bit => _bit.BitLength);

        public BitTuple(string displayName, IEnumerable<ValueDescriptor> valueDescriptors, params ProgramData.Bit[] bits)
            : base(null, displayName, 0, 0)
        {
            m_Bits = bits;
            ValueDescriptors = valueDescriptors?.ToArray() ?? new ValueDescriptor[0];
        }
    }
}
