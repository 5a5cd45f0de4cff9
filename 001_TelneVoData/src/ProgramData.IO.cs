using System;
using System.Collections.Generic;
using System.Linq;

using TelneVo.Library;

namespace TelneVo.Data
{
    /// <summary>
    /// Register reads and writes through the CMOD: the public calls, and what the transfers need of
    /// slaves and registers.
    /// </summary>
    public partial class ProgramData
    {
        #region Register I/O

        /// <summary>
        /// Gets how much of a transfer is done, in percent. Returning false stops the transfer.
        /// </summary>
        public delegate bool IOProgressCallbackType(int progress);

        /// <summary>
        /// Without a callback the transfer goes on.
        /// </summary>
        public static bool CallbackIOProgress(IOProgressCallbackType progressCallback, int progress)
        {
            return progressCallback == null || progressCallback(progress);
        }

        private static bool s_CmodTransferInitialized = false;

        private static void initializeCmodTransfer()
        {
            if (s_CmodTransferInitialized) return;
            CmodTransfer.Initialize();
            s_CmodTransferInitialized = true;
        }

        /// <summary>
        /// Reads the registers from the device into their buffered values, in bursts where the bus
        /// allows. With masks (one per register; null or empty for none) only the masked bits change.
        /// </summary>
        public static void ReadRegisters(IEnumerable<Register> registers, IEnumerable<int> masks = null, IOProgressCallbackType progressCallback = null)
        {
            initializeCmodTransfer();
            CmodTransfer.BurstReadRegisters(registers, masks, progressCallback);
        }

        /// <summary>
        /// Writes the registers' buffered values to the device. With masks only the masked bits of
        /// each register are written; the others keep the device's value.
        /// </summary>
        public static void WriteRegisters(IEnumerable<Register> registers, IEnumerable<int> masks = null, IOProgressCallbackType progressCallback = null)
        {
            initializeCmodTransfer();
            CmodTransfer.BurstWriteRegisters(registers, masks, progressCallback);
        }

        #endregion



        public partial class Slave
        {
            /// <summary>
            /// Bytes of a register address and of a register's data. Register addresses count bytes.
            /// </summary>
            public int RegisterAddressByteLength { get; set; } = 1;
            public int RegisterDataByteLength { get; set; } = 1;
            /// <summary>
            /// Burst buffers hold whole words.
            /// </summary>
            public int WordByteWidth { get; set; } = 1;
            /// <summary>
            /// Byte order of addresses and data in messages.
            /// </summary>
            public bool IsLittleEndian { get; set; } = false;
            public bool BurstReadSupported { get; set; } = true;
            public bool BurstWriteSupported { get; set; } = true;
            /// <summary>
            /// The slave steps the address itself, so one message reads or writes a span of registers.
            /// </summary>
            public bool SequentialMultiReadSupported { get; set; } = true;
            public bool SequentialMultiWriteSupported { get; set; } = true;

            public byte[] GetAddressBytes() => ValueToBytes(Address, 1);

            internal byte[] ValueToBytes(int value) => ValueToBytes(value, RegisterDataByteLength);

            internal byte[] ValueToBytes(int value, int length) => value.ToShortestBytes(IsLittleEndian).Resize(length, IsLittleEndian).ToArray();

            internal int BytesToValue(IEnumerable<byte> bytes)
            {
                return (IsLittleEndian ? bytes.Reverse() : bytes).Aggregate(0, (_value, _byte) => (_value << 8) | _byte);
            }
        }



        /// <summary>
        /// Attributes read here: FAKECLEAR ("Y": a read-clear register read together with the one
        /// before it), and the message formats per bus, e.g. I2C_RDMSG and I2C_WRMSG.
        /// </summary>
        public partial class Register
        {
            public BusType Bus => Slave.Bus;

            public string FakeClear => attr("FAKECLEAR");

            public byte[] GetAddressBytes() => Slave.ValueToBytes(Address, Slave.RegisterAddressByteLength);

            public int ByteDistanceTo(Register other) => other.Address - Address;

            public bool HasReadMessageFormat(BusType bus) => ReadMessageFormat(bus).IsMeaningful();
            public bool HasWriteMessageFormat(BusType bus) => WriteMessageFormat(bus).IsMeaningful();
            public string ReadMessageFormat(BusType bus) => attr(bus + "_RDMSG");
            public string WriteMessageFormat(BusType bus) => attr(bus + "_WRMSG");

            /// <summary>
            /// The device's value goes into the buffer, only under the mask when one is given.
            /// </summary>
            public void UpdateBufferredOnRead(int value, int? mask) => IntValue = mask == null ? value : IntValue.UpdateBits(mask.Value, value);
            public void UpdateBufferredOnWrite(int value, int? mask) => UpdateBufferredOnRead(value, mask);

            private string attr(string name) => Attrs.ContainsKey(name) ? Attrs[name] : "";
        }
    }



    public static class RegisterCollectionExtension
    {
        public static IEnumerable<ProgramData.Slave> Slaves(this IEnumerable<ProgramData.Register> registers) => registers.Select(_register => _register.Slave).Distinct();

        public static IEnumerable<ProgramData.Register> ChildrenOf(this IEnumerable<ProgramData.Register> registers, ProgramData.Slave slave) => registers.Where(_register => _register.Slave == slave);

        public static IOrderedEnumerable<ProgramData.Register> OrderByAddress(this IEnumerable<ProgramData.Register> registers) => registers.OrderBy(_register => _register.Address);

        /// <summary>
        /// Bytes from the first register's address to the end of the last register.
        /// </summary>
        public static int SequentialMemorySize(this IEnumerable<ProgramData.Register> registers)
        {
            var ordered = registers.OrderByAddress();
            return ordered.First().ByteDistanceTo(ordered.Last()) + ordered.Last().Slave.RegisterDataByteLength;
        }
    }
}
