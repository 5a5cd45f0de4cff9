using System.Collections.Generic;
using System.Linq;
using static TelneVo.Data.ProgramData;

namespace TelneVo.Data
{
    /// <summary>
    /// A register with a value for it (a mask, or data to write).
    /// </summary>
    public class RegisterValuePair<T>
    {
        public Register Register { get; }
        public T Value { get; }

        public RegisterValuePair(Register register, T value)
        {
            Register = register;
            Value = value;
        }
    }

    /// <summary>
    /// Pairs registers with values in order; the shorter list sets the count.
    /// </summary>
    public class RegisterValuePairList<T> : List<RegisterValuePair<T>>
    {
        public RegisterValuePairList(IEnumerable<Register> registers, IEnumerable<T> values)
            : base(registers.Zip(values, (_register, _value) => new RegisterValuePair<T>(_register, _value)))
        {
        }

        public IEnumerable<Register> Registers => this.Select(_pair => _pair.Register);

        /// <summary>
        /// The value paired with register; a register not in the list throws.
        /// </summary>
        public T this[Register register] => this.First(_pair => _pair.Register == register).Value;
    }

    /// <summary>
    /// The pairs sorted by register address.
    /// </summary>
    public class RegisterValuePairSortedList<T> : RegisterValuePairList<T>
    {
        public RegisterValuePairSortedList(IEnumerable<Register> registers, IEnumerable<T> values)
            : base(registers, values)
        {
            Sort((_x, _y) => _x.Register.Address.CompareTo(_y.Register.Address));
        }
    }

    /// <summary>
    /// Registers of one slave with the data to write to each: the write buffer is the registers'
    /// data, in order, each RegisterDataByteLength bytes in the slave's byte order.
    /// </summary>
    public class RegisterDataPairCollection : RegisterValuePairList<int>
    {
        public Slave Slave { get; }

        public RegisterDataPairCollection(Slave slave, IEnumerable<Register> registers, IEnumerable<int> data)
            : base(registers, data)
        {
            Slave = slave;
        }

        public Register LastRegister => this.Last().Register;

        public int BufferColumnByteWidth => Slave.RegisterDataByteLength;

        public int BufferLength => Count * BufferColumnByteWidth;

        public IEnumerable<byte> Buffer => Registers.SelectMany(BufferColumn);

        public IEnumerable<byte> BufferColumn(Register register) => Slave.ValueToBytes(this[register]);
    }
}
