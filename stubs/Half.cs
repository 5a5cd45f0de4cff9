// Stand-in for System.Half (.NET 5 and later), which net48 lacks and no served package gives. It holds
// IEEE 754 half-precision bits: the explicit conversion from ushort that InlineValue uses, and ToString
// of the value those bits stand for.
namespace System
{
    public readonly struct Half
    {
        private readonly ushort m_Bits;

        private Half(ushort bits) => m_Bits = bits;

        public static explicit operator Half(ushort bits) => new Half(bits);

        /// <summary>
        /// Sign bit, 5 exponent bits (bias 15) and 10 fraction bits; exponent 0 is subnormal and 31
        /// is infinity or NaN.
        /// </summary>
        public static explicit operator float(Half value)
        {
            int exponent = (value.m_Bits >> 10) & 0x1F;
            int fraction = value.m_Bits & 0x3FF;
            float magnitude = exponent == 0x1F ? (fraction == 0 ? float.PositiveInfinity : float.NaN) :
                exponent == 0 ? fraction * (float)Math.Pow(2, -24) :
                (1024 + fraction) * (float)Math.Pow(2, exponent - 25);
            return (value.m_Bits & 0x8000) != 0 ? -magnitude : magnitude;
        }

        public override string ToString() => ((float)this).ToString();
    }
}
