using System;
using System.Collections.Generic;
using System.Linq;
using TelneVo.Library;

namespace TelneVo.Data
{
    /// <summary>
    /// The board: its slaves, their registers and the registers' bit fields, built in code. Current
    /// is the board the program works on.
    /// </summary>
    public partial class ProgramData
    {
        #region Board

        public static ProgramData Current { get; set; } = new ProgramData();

        /// <summary>
        /// The scripts that come with the board.
        /// </summary>
        public static List<BatchCmd> BatchCmds { get; } = new List<BatchCmd>();

        public HeaderType Header { get; } = new HeaderType();

        public List<Slave> Slaves { get; } = new List<Slave>();

        public class HeaderType
        {
            /// <summary>
            /// The values that "$name" stands for in inline expressions.
            /// </summary>
            public EnvVarCollection EnvVars { get; } = new EnvVarCollection("ENV");
        }

        #endregion



        #region Expressions

        // Expression syntax (names in any case; a number, "0x"/"0b"/decimal, may stand for an address):
        //   slave     SLAVE                        a slave of Current by name or address
        //   register  REG | SLAVE.REG              REG alone: in the default slave, else in any slave of Current
        //   bit       REG.BIT | SLAVE.REG.BIT      BIT by name
        //   range     REG | REG:REG                all registers of the first one's slave from the first
        //                                          address to the second, e.g. "DEV.CTRL:0x03"

        public static bool TryParseSlaveExpression(string expr, out Slave slave)
        {
            slave = Current.Slaves.FirstOrDefault(_slave => _slave.Is(expr));
            return slave != null;
        }

        public static bool TryParseRegisterExpression(string expr, out Register register, Slave defaultSlave = null)
        {
            var parts = (expr ?? string.Empty).Split('.').Select(_part => _part.Trim()).ToArray();
            var slaves = parts.Length == 2 ? Current.Slaves.Where(_slave => _slave.Is(parts[0])) : defaultSlave != null ? new[] { defaultSlave } : Current.Slaves.AsEnumerable();
            register = parts.Length > 2 ? null : slaves.SelectMany(_slave => _slave.Registers).FirstOrDefault(_register => _register.Is(parts.Last()));
            return register != null;
        }

        public static bool TryParseBitExpression(string expr, out Bit bit, Slave defaultSlave = null)
        {
            bit = null;
            var i = (expr ?? string.Empty).LastIndexOf('.');
            if (i < 0 || !TryParseRegisterExpression(expr.Substring(0, i), out var register, defaultSlave)) return false;
            bit = register.Bits.NamedSingle(expr.Substring(i + 1).Trim());
            return bit != null;
        }

        public static Bit ParseBitExpression(string expr, Slave defaultSlave = null) => TryParseBitExpression(expr, out var bit, defaultSlave) ? bit : throw Exceptions.New<FormatException>("\"{0}\" names no bit.", expr);

        public static bool TryParseRegisterRangeExpression(string expr, out Register[] registers, Slave defaultSlave = null)
        {
            registers = null;
            var parts = (expr ?? string.Empty).Split(':');
            if (parts.Length > 2 || !TryParseRegisterExpression(parts[0], out var first, defaultSlave)) return false;
            var last = first;
            if (parts.Length == 2 && !(TryParseRegisterExpression(parts[1], out last, first.Slave) && last.Slave == first.Slave)) return false;
            registers = first.Slave.Registers.Where(_register => _register.Address >= first.Address && _register.Address <= last.Address).OrderBy(_register => _register.Address).ToArray();
            return true;
        }

        #endregion



        public partial class Slave : INameable
        {
            public string Name { get; }
            public BusType Bus { get; }
            public int Address { get; }
            /// <summary>
            /// The registers of the board's slave; a register joins only when added here.
            /// </summary>
            public List<Register> Registers { get; } = new List<Register>();

            public Slave(string name, BusType bus, int address)
            {
                Name = name;
                Bus = bus;
                Address = address;
            }

            internal bool Is(string expr) => Name.InsensitivelyEquals(expr?.Trim()) || (expr.TryConvertSigned(out int address) && address == Address);

            public override string ToString() => Name;
        }



        public partial class Register : INameable, IAttributable, IBufferrable
        {
            public Slave Slave { get; }
            public string Name { get; }
            public int Address { get; }
            public AttrCollection Attrs { get; }
            public string Description { get; set; }
            /// <summary>
            /// The register's bit fields; a bit joins only when added here.
            /// </summary>
            public List<Bit> Bits { get; } = new List<Bit>();
            /// <summary>
            /// The buffered value: the last value read from or written to the device.
            /// </summary>
            public int IntValue { get; set; }

            public string FullID => Slave.Name + "." + Name;

            /// <summary>
            /// The register does not join its slave's Registers by itself.
            /// </summary>
            public Register(Slave slave, string name, int address, AttrCollection attrs)
            {
                Slave = slave;
                Name = name;
                Address = address;
                Attrs = attrs ?? new AttrCollection(name);
            }

            /// <summary>
            /// All the bits of the register's data width.
            /// </summary>
            public int BitMask() => (int)((1L << (8 * Slave.RegisterDataByteLength)) - 1);
            public int BitMask(int mask) => mask & BitMask();

            internal bool Is(string expr) => Name.InsensitivelyEquals(expr) || (expr.TryConvertSigned(out int address) && address == Address);

            public override string ToString() => FullID;
        }



        /// <summary>
        /// A field of BitLength bits at BitShift in its register; IntValue reads and writes that
        /// field of the register's buffered IntValue.
        /// </summary>
        public partial class Bit : INameable, IAccessRightCapable, IResetable, IAttributable, IValueDescriptable, IBitwiseOperable, IBufferrable
        {
            public Register Register { get; }
            public string Name { get; }
            public string Description { get; set; }

            public virtual int BitShift { get; }
            public virtual int BitLength { get; }
            /// <summary>
            /// The field is two's complement: its top bit is the sign.
            /// </summary>
            public virtual bool HasSignBit { get; set; }
            /// <summary>
            /// The field's place, e.g. "[7:4]", or "[3]" for one bit.
            /// </summary>
            public virtual string BitName => BitLength > 1 ? $"[{BitShift + BitLength - 1}:{BitShift}]" : $"[{BitShift}]";

            public virtual int IntValue
            {
                get => (Register.IntValue >> BitShift) & BitMask();
                set => Register.IntValue = Register.IntValue.UpdateBits(Shift(-1), Shift(value));
            }

            public virtual int OvrMask { get; set; }
            public virtual int OvrValue { get; set; }
            public virtual int? ResetValue { get; set; }
            public bool Resetable => ResetValue.HasValue;
            public virtual AttrCollection Attrs { get; set; }

            public bool Readable { get; set; } = true;
            public bool Writeable { get; set; } = true;
            public bool ReadBurstable { get; set; } = true;
            public bool WriteBurstable { get; set; } = true;
            public bool Clearable { get; set; }

            /// <summary>
            /// The first available descriptor describes the value.
            /// </summary>
            public ValueDescriptor[] ValueDescriptors { get; set; } = new ValueDescriptor[0];
            public ValueDescriptor ValueDescriptor => ValueDescriptors?.FirstOrDefault(_vd => _vd.IsAvailable);

            /// <summary>
            /// The bit does not join its register's Bits by itself.
            /// </summary>
            public Bit(Register register, string name, int bitShift, int bitLength)
            {
                Register = register;
                Name = name;
                BitShift = bitShift;
                BitLength = bitLength;
                Attrs = new AttrCollection(name);
            }

            public int BitMask() => (int)((1L << BitLength) - 1);
            public int Shift(int value) => (value & BitMask()) << BitShift;
            public int UnsignedIntValue(int value) => value & BitMask();
            /// <summary>
            /// Sign-extends the field, e.g. 0xE in 4 bits gives -2.
            /// </summary>
            public int SignedIntValue(int value) => BitLength >= 32 ? value : (UnsignedIntValue(value) ^ (1 << (BitLength - 1))) - (1 << (BitLength - 1));
            public int DecodedIntValue(int value) => HasSignBit ? SignedIntValue(value) : UnsignedIntValue(value);
            public int DecodedIntValueMin() => HasSignBit ? SignedIntValue(1 << (BitLength - 1)) : 0;
            public int DecodedIntValueMax() => HasSignBit ? SignedIntValue(BitMask() >> 1) : BitMask();

            public string GetBitValueString(int value, string format) => UnsignedIntValue(value).ToString(format);
            /// <summary>
            /// "0x" and a digit for every four bits, e.g. "0x0A" for 10 in 5 bits.
            /// </summary>
            public string GetBitValueHexString(int value) => "0x" + GetBitValueString(value, "X" + BitLength.DivRoundUp(4));
            public string GetBitValueBinString(int value) => "0b" + Convert.ToString(UnsignedIntValue(value), 2).PadLeft(BitLength, '0');

            public override string ToString() => Name;
        }
    }
}
