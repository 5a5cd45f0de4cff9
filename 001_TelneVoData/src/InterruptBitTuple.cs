/*
 * Groups an interrupt bit, its mask bit and its clear bit into one tuple, stored in that order in
 * the base Bits, and keeps an integer value for each that defaults to 1. The name and description
 * accessors pass through to the bits and give null when a bit is absent.
 */
using System.Linq;

namespace TelneVo.Data
{
    public class InterruptBitTuple : BitTuple
    {
        /// <summary>
        /// ElementAtOrDefault gives null when Bits is shorter than the position.
        /// </summary>
        public ProgramData.Bit IntBit { get { return Bits.ElementAtOrDefault(0); } }
        public ProgramData.Bit MaskBit { get { return Bits.ElementAtOrDefault(1); } }
        public ProgramData.Bit ClrBit { get { return Bits.ElementAtOrDefault(2); } }

        public int IntVal { get; private set; }
        public int MaskVal { get; private set; }
        public int ClrVal { get; private set; }

        public string IntBitName { get { return IntBit?.Name; } }
        public string IntBitDesc { get { return IntBit?.Description; } }
        public string MaskBitName { get { return MaskBit?.Name; } }
        public string MaskBitDesc { get { return MaskBit?.Description; } }
        public string ClrBitName { get { return ClrBit?.Name; } }
        public string ClrBitDesc { get { return ClrBit?.Description; } }

        public InterruptBitTuple(string displayName, ProgramData.Bit intBit, ProgramData.Bit maskBit, ProgramData.Bit clrBit, int intVal = 1, int maskVal = 1, int clrVal = 1)
            : base(displayName, null, intBit, maskBit, clrBit)
        {
            IntVal = intVal;
            MaskVal = maskVal;
            ClrVal = clrVal;
        }
    }
}
