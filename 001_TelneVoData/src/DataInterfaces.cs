namespace TelneVo.Data
{
    public interface IAccessRightCapable
    {
        bool Readable { get; }
        bool Writeable { get; }
        bool ReadBurstable { get; }
        bool WriteBurstable { get; }
        bool Clearable { get; }
    }

    public interface IResetable
    {
        bool Resetable { get; }
    }

    public interface IAttributable
    {
        AttrCollection Attrs { get; }
    }

    public interface IValueDescriptable
    {
        ValueDescriptor ValueDescriptor { get; }
    }

    /// <summary>
    /// The buffered value: a register's whole word, or a bit field's own value (unshifted).
    /// </summary>
    public interface IBufferrable
    {
        int IntValue { get; set; }
    }

    /// <summary>
    /// A field of BitLength bits; the int arguments are field values, unshifted.
    /// </summary>
    public interface IBitwiseOperable
    {
        int BitLength { get; }
        int BitMask();
        /// <summary>
        /// The field value moved to its place in the register word.
        /// </summary>
        int Shift(int value);
        int SignedIntValue(int value);
        int UnsignedIntValue(int value);
        /// <summary>
        /// Signed for a field with a sign bit, unsigned otherwise.
        /// </summary>
        int DecodedIntValue(int value);
        int DecodedIntValueMin();
        int DecodedIntValueMax();
        string GetBitValueString(int value, string format);
        string GetBitValueBinString(int value);
        string GetBitValueHexString(int value);
    }
}
