using System.Collections.Generic;
using System.Linq;
using System.Threading;
using TelneVo.Data;
using TelneVo.Library;
using Xunit;
using static TelneVo.Data.ProgramData;

namespace TelneVo.Tests
{
    /// <summary>
    /// Job 11: register reads and writes through ProgramData's public calls, on each bus, against the
    /// CMOD stand-in's register memory.
    /// </summary>
    public class RegisterIOTests
    {
        #region Board

        private static readonly BusType[] s_Buses = { BusType.I2C, BusType.SPI, BusType.DWI, BusType.SWIRE };

        public static TheoryData<BusType> Buses => new TheoryData<BusType>(s_Buses);

        public static TheoryData<BusType, bool> BusesAndFlag
        {
            get
            {
                var data = new TheoryData<BusType, bool>();
                foreach (var bus in s_Buses) { data.Add(bus, true); data.Add(bus, false); }
                return data;
            }
        }

        private static int s_SlaveAddress = 0x10;

        /// <summary>
        /// A slave of an address of its own, so that the stand-in's memory starts empty for it. Widths
        /// (address, data, byte order) differ per bus: I2C 1/1, SPI 2/2 big-endian, DWI 1/2
        /// little-endian, SWIRE 1/1.
        /// </summary>
        private static Slave slave(BusType bus, bool burst = true, bool sequential = true) => new Slave("S", bus, Interlocked.Increment(ref s_SlaveAddress))
        {
            RegisterAddressByteLength = bus == BusType.SPI ? 2 : 1,
            RegisterDataByteLength = bus == BusType.SPI || bus == BusType.DWI ? 2 : 1,
            IsLittleEndian = bus == BusType.DWI,
            BurstReadSupported = burst,
            BurstWriteSupported = burst,
            SequentialMultiReadSupported = sequential,
            SequentialMultiWriteSupported = sequential,
        };

        /// <summary>
        /// Registers "R{index}" at index * data width, each with value[index]; attrs go to the first.
        /// </summary>
        private static Register[] registers(Slave slave, int[] indexes, params (string, string)[] attrs)
        {
            var regs = indexes.Select((_index, _i) => new Register(slave, "R" + _index, _index * slave.RegisterDataByteLength,
                new AttrCollection("R", _i == 0 ? attrs.ToDictionary(_attr => _attr.Item1, _attr => _attr.Item2) : null))).ToArray();
            slave.Registers.AddRange(regs);
            foreach (var reg in regs) reg.IntValue = value(reg);
            return regs;
        }

        private static int value(Register reg) => (0x5AA5 ^ (reg.Address * 0x0F0F)) & reg.BitMask();

        /// <summary>
        /// Clears the buffered values, reads them from the device and gives them.
        /// </summary>
        private static int[] read(Register[] regs, IEnumerable<int> masks = null, IOProgressCallbackType progress = null)
        {
            foreach (var reg in regs) reg.IntValue = 0;
            ReadRegisters(regs, masks, progress);
            return regs.Select(_reg => _reg.IntValue).ToArray();
        }

        #endregion

        [Theory, MemberData(nameof(BusesAndFlag))]
        public void Job11_WriteThenRead(BusType bus, bool burst)
        {
            var regs = registers(slave(bus, burst), new[] { 0, 1, 2 });
            var written = regs.Select(value).ToArray();
            WriteRegisters(regs);
            Assert.Equal(written, read(regs));
        }

        [Theory, MemberData(nameof(BusesAndFlag))]
        public void MaskedWriteAndRead_KeepOtherBits(BusType bus, bool burst)
        {
            var regs = registers(slave(bus, burst), new[] { 0, 1 });
            WriteRegisters(regs);
            var device = regs.Select(_reg => value(_reg)).ToArray();
            regs[0].IntValue = 0;
            regs[1].IntValue = -1;
            WriteRegisters(regs, new[] { 0x0F, 0xF0 });
            device = new[] { device[0] & ~0x0F, device[1] | 0xF0 };
            Assert.Equal(device, read(regs));

            // A masked read changes only the masked bits of the buffered value.
            foreach (var reg in regs) reg.IntValue = reg.BitMask();
            ReadRegisters(regs, new[] { 0x0F, 0xF0 });
            Assert.Equal(new[] { (regs[0].BitMask() & ~0x0F) | (device[0] & 0x0F), (regs[1].BitMask() & ~0xF0) | (device[1] & 0xF0) }, regs.Select(_reg => _reg.IntValue));
        }

        /// <summary>
        /// A small gap stays inside a burst chunk (read across, written apart); index 0x50 lies beyond
        /// the 64-byte burst buffer and starts a new chunk.
        /// </summary>
        [Theory, MemberData(nameof(BusesAndFlag))]
        public void Burst_WithAndWithoutWideGaps(BusType bus, bool sequential)
        {
            var regs = registers(slave(bus, true, sequential), new[] { 0, 1, 2, 5, 0x50, 0x51 });
            var written = regs.Select(value).ToArray();
            WriteRegisters(regs);
            Assert.Equal(written, read(regs));
        }

        /// <summary>
        /// R1 reads and writes through R9's address by its message formats; R0 beside it falls back to
        /// plain reads, since the group cannot burst.
        /// </summary>
        [Theory, MemberData(nameof(Buses))]
        public void MessageFormats_ReadAndWriteThroughThem(BusType bus)
        {
            var s = slave(bus);
            var r0 = registers(s, new[] { 0 });
            var r1 = registers(s, new[] { 1 }, (bus + "_RDMSG", "[R9, $DATA]"), (bus + "_WRMSG", "R9,$DATA"));
            var r9 = registers(s, new[] { 9 });
            WriteRegisters(r0.Concat(r9));
            Assert.Equal(new[] { value(r0[0]), value(r9[0]) }, read(r0.Concat(r1).ToArray()));

            r1[0].IntValue = 0x3C;
            WriteRegisters(r1);
            Assert.Equal(new[] { 0, 0x3C }, read(r1.Concat(r9).Select(_reg => new Register(s, "N", _reg.Address, null)).ToArray()));
        }

        /// <summary>
        /// FAKECLEAR "Y" in a group that cannot burst: the register is read in a burst with the one
        /// before it, or alone where its slave cannot burst, and progress never goes down.
        /// </summary>
        [Theory, MemberData(nameof(BusesAndFlag))]
        public void FakeClear_ReadWithItsNeighbour(BusType bus, bool burst)
        {
            var s = slave(bus, burst);
            var neighbour = registers(s, new[] { 3 });
            var fake = registers(s, new[] { 4 }, ("FAKECLEAR", "Y"));
            var formatted = registers(s, new[] { 6 }, (bus + "_RDMSG", "$REG,$DATA"));
            WriteRegisters(neighbour.Concat(fake).Concat(formatted));
            neighbour[0].IntValue = 0;
            var progress = new List<int>();

            var values = read(fake.Concat(formatted).ToArray(), new[] { 0xFF, -1 }, _p => { progress.Add(_p); return true; });

            Assert.Equal(new[] { value(fake[0]) & 0xFF, value(formatted[0]) }, values);
            Assert.Equal(0, neighbour[0].IntValue);
            Assert.Equal(progress.OrderBy(_p => _p), progress);
        }

        /// <summary>
        /// Returning false stops after the first chunk (burst) or the first register, and no later
        /// slave is transferred; 100 comes last.
        /// </summary>
        [Theory, MemberData(nameof(BusesAndFlag))]
        public void Progress_FalseStops(BusType bus, bool burst)
        {
            var regs = registers(slave(bus, burst), new[] { 0, 1, 0x50 }).Concat(registers(slave(bus, burst), new[] { 0 })).ToArray();
            var progress = new List<int>();
            WriteRegisters(regs, null, _p => { progress.Add(_p); return false; });

            Assert.Equal(100, progress.Last());
            Assert.Equal(regs.Select((_reg, _i) => _i < (burst ? 2 : 1) ? value(_reg) : 0), read(regs));
        }
    }
}
