/*
 * Tests bit fields, bit tuples and UI data tables against a small I2C device built in code rather
 * than loaded from files. xUnit makes a new instance for each test, so the constructor rebuilds
 * the device each time and register values written by one test never reach another. Helpers find
 * registers and bits by name and turn key/value cells into a DataTable, which UIData and ExtUIData
 * parse into keyed items. The collection attribute runs these tests one at a time with others in
 * the same collection, because one test swaps the static ProgramData.Current and puts it back
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using TelneVo.Data;
using TelneVo.Library;
using Xunit;
using static TelneVo.Data.ProgramData;

namespace TelneVo.Tests
{
    /// <summary>
    /// Jobs 12-14 of TelneVo.Data (bit field values, bit tuples, UI data tables) on a board built
    /// in code, then the rules they rest on.
    /// </summary>
    [Collection("ProgramData.Current")]
    public class DataModelTests
    {
        #region Board

        // DEV (I2C 0x48): CTRL@0 EN[0] MODE[3:1] GAIN[7:4] (signed); STATUS@1 INT[0] (read-only,
        // clearable) MASK[1] (clearable) CLR[2] (write-only, clearable); DATA@2 LEVEL[7:0].
        private readonly Slave m_Dev = new Slave("DEV", BusType.I2C, 0x48);

        /// <summary>
        /// Every bit name must be unique across the device, since bit() looks names up with Single.
        /// </summary>
        public DataModelTests()
        {
            var ctrl = register("CTRL", 0, ("EN", 0, 1), ("MODE", 1, 3), ("GAIN", 4, 4));
            var status = register("STATUS", 1, ("INT", 0, 1), ("MASK", 1, 1), ("CLR", 2, 1));
            register("DATA", 2, ("LEVEL", 0, 8));
            // Four signed bits give decoded values -8 to 7.
            bit("GAIN").HasSignBit = true;
            bit("GAIN").Attrs = attrs("GAIN", "GROUP", "amp,analog");
            bit("MODE").Attrs = attrs("MODE", "GROUP", "digital");
            // Clearable INT cannot be written, so it counts as clear-on-read. Clearable CLR cannot
            // be read, so it counts as clear-on-write. MASK can be both read and written, so it is
            // in neither list.
            bit("INT").Writeable = false;
            bit("CLR").Readable = false;
            foreach (var name in new[] { "INT", "MASK", "CLR" }) bit(name).Clearable = true;
            // Human value is the bit value times 0.5, in volts. MAX=200 caps the bit values, so
            // the 8-bit field's human range is 0 to 100 instead of 0 to 127.5.
            bit("LEVEL").ValueDescriptors = new[] { ValueDescriptor.Create("VALUE", "x*0.5,UNIT=V,MAX=200", "VALUE") };
        }

        /// <summary>
        /// Each tuple gives a field's lowest bit position (shift) and its width in bits. The
        /// register is added to m_Dev before its bits are created, and each Bit is given the
        /// register as its owner.
        /// </summary>
        private Register register(string name, int address, params (string name, int shift, int length)[] bits)
        {
            var reg = new Register(m_Dev, name, address, null);
            m_Dev.Registers.Add(reg);
            reg.Bits.AddRange(bits.Select(_b => new Bit(reg, _b.name, _b.shift, _b.length)));
            return reg;
        }

        private Register reg(string name) => m_Dev.Registers.Single(_reg => _reg.Name == name);
        private Bit bit(string name) => m_Dev.Registers.SelectMany(_reg => _reg.Bits).Single(_bit => _bit.Name == name);
        private static AttrCollection attrs(string name, string key, string value) => new AttrCollection(name, new Dictionary<string, string> { { key, value } });

        /// <summary>
        /// Cells come in key/value pairs, one row per pair, in order.
        /// </summary>
        private static DataTable table(params string[] cells)
        {
            var dt = new DataTable("T");
            dt.Columns.Add("Key");
            dt.Columns.Add("Value");
            for (int i = 0; i < cells.Length; i += 2) dt.Rows.Add(cells[i], cells[i + 1]);
            return dt;
        }

        #endregion



        #region Jobs

        [Fact]
        public void Job12_BitFieldValues()
        {
            var level = bit("LEVEL");
            level.IntValue = 5;

            // The formula turns 5 into 2.5. Hex shows two digits because the field is 8 bits wide,
            // and binary shows all eight bits.
            Assert.Equal("0x05 = 2.5 V", level.GetBitValueDisplayString());
            Assert.Equal("2.5", level.GetBitValueDisplayStringWithoutStrValue(5, false));
            Assert.Equal("0b00000101", level.GetBitValueBinString());
            Assert.Equal(new double[] { 0, 100 }, level.FindHumanValueLimits());
            // A leading "=" marks a human value, which is mapped back through the formula: 3.5 /
            // 0.5 = 7. Text without "=" is a raw bit value, here in hex.
            Assert.Equal(7, level.StringToBitValue("= 3.5 V"));
            Assert.Equal(0x21, level.StringToBitValue(" 0x21"));
            Assert.Equal(new[] { 0, 1, 2 }, level.DescriptableBitValues().Take(3));

            var bits = m_Dev.Registers.SelectMany(_reg => _reg.Bits).ToArray();
            Assert.Equal(new[] { "INT" }, bits.ClearOnRead().Select(_bit => _bit.Name));
            Assert.Equal(new[] { "CLR" }, bits.ClearOnWrite().Select(_bit => _bit.Name));
            // AttrValue matches one item of the comma list "amp,analog" regardless of case.
            // AttrPattern matches the key regardless of case and tests the value against a regular
            // expression.
            Assert.Equal(new[] { "GAIN" }, bits.AttrValue("GROUP", "AMP").Select(_bit => _bit.Name));
            Assert.Equal(new[] { "MODE" }, bits.AttrPattern("group", "^dig").Select(_bit => _bit.Name));
        }

        [Fact]
        public void Job13_BitTuples()
        {
            reg("CTRL").IntValue = 0b1011; // MODE 5, EN 1
            // MSBFirst makes the first listed bit the highest part of the tuple's value.
            var tuple = new OrderedBitTuple("MODE_EN", null, OrderedBitTuple.Order.MSBFirst, bit("MODE"), bit("EN"));

            // MODE 5 shifted above EN's single bit, plus EN 1, gives 11.
            Assert.Equal((5 << 1) | 1, tuple.IntValue);
            // The value is split back into the fields: MODE 3 sits in bits 3:1 and EN 0 in bit 0.
            // GAIN stays 0, so the register reads 0b0110.
            tuple.IntValue = 0b0110; // MODE 3, EN 0
            Assert.Equal(0b0110, reg("CTRL").IntValue);
            Assert.Equal(4, tuple.BitLength);

            // With no mask bit, MaskBit and MaskBitName are null, yet MaskVal is still expected to
            // be 1.
            var irq = new InterruptBitTuple("IRQ", bit("INT"), null, bit("CLR"));
            Assert.Equal("INT", irq.IntBitName);
            Assert.Null(irq.MaskBit);
            Assert.Null(irq.MaskBitName);
            Assert.Equal("CLR", irq.ClrBitName);
            Assert.Equal(1, irq.MaskVal);
        }

        [Fact]
        public void Job14_UIDataTables()
        {
            // Bit and register names are resolved against m_Dev. The blank-keyed row adds a second
            // item under LEVEL.
            var data = new ExtUIData(table(
                "HEADER", "[TITLE=Demo,VERSION=2]",
                "LED", "CTRL.EN",
                "IRQ", "STATUS.INT | STATUS.CLR",
                "REGS", "CTRL:0x02",
                "LEVEL", "VALUE=[x*0.5,UNIT=V]",
                "", "DESC=[0=Off,1=On]",
                "ROW_#", "5"), m_Dev);

            var header = new ExtUIDataHeader(data["HEADER"]);
            // Header keys match regardless of case.
            Assert.Equal("Demo", header["title"]);
            Assert.Equal("2", header["VERSION"]);
            Assert.Equal(new[] { "EN" }, data["LED"].Children().ValueToBit().Select(_bit => _bit.Name));
            // Spaces around "|" are allowed between the bits of a group.
            Assert.Equal(new[] { "INT", "CLR" }, data["IRQ"][0][0].ValueToBitGroup().Select(_bit => _bit.Name));
            // A range can begin with a register name and end with an address: CTRL at 0 through
            // address 2 gives all three registers.
            Assert.Equal(new[] { "CTRL", "STATUS", "DATA" }, data["REGS"][0][0].ValueToRegisters().Select(_reg => _reg.Name));
            // "#" becomes the key's position among the keys: HEADER is 0, LED 1, IRQ 2, REGS 3,
            // LEVEL 4, so ROW_# becomes ROW_5.
            Assert.Equal(new[] { "5" }, data["ROW_5"].Select(_item => _item.Value));

            // One value descriptor is made for each item under the key, in row order.
            var vds = data["LEVEL"].CreateValueDescriptors();
            Assert.IsType<ValueDescriptor.FormulaType>(vds[0]);
            Assert.Equal("On", vds[1].BitValueToHumanValueString(1));

            var env = new EnvVarCollection("ENV", new[] { new KeyValuePair<string, object>("VDD", "3.3"), new KeyValuePair<string, object>("TWICE", "$vdd*2") });
            var expr = "$TWICE + $X";
            // TWICE is replaced by its value, and the $vdd inside that value is then resolved even
            // though the case differs. The unknown $X is left as it stands.
            InlineFunction.Substitute(ref expr, env);
            Assert.Equal("3.3*2 + $X", expr);
            Assert.Null(env["X"]);
        }

        #endregion



        #region Bit field rules

        /// <summary>
        /// GAIN is bits 7:4. For 0xE0 the field is 14, which as a signed 4-bit value is 14 - 16 =
        /// -2. For 0x8F the field is 8, which decodes to -8; the low nibble is ignored.
        /// </summary>
        [Theory]
        [InlineData(0xE0, -2, 14, "0xE")]
        [InlineData(0x70, 7, 7, "0x7")]
        [InlineData(0x8F, -8, 8, "0x8")]
        public void SignedFieldsDecodeTwosComplement(int registerValue, int decoded, int unsigned, string hex)
        {
            var gain = bit("GAIN");
            reg("CTRL").IntValue = registerValue;

            Assert.Equal(decoded, gain.DecodedIntValue());
            Assert.Equal(unsigned, gain.UnsignedIntValue());
            Assert.Equal(hex, gain.GetBitValueHexString());
            Assert.Equal((-8, 7), (gain.DecodedIntValueMin(), gain.DecodedIntValueMax()));
        }

        [Fact]
        public void WritingAFieldKeepsTheOtherBits()
        {
            reg("CTRL").IntValue = 0x0F;
            // -3 as four bits is 0xD. It replaces the high nibble, and the low 0xF is kept.
            bit("GAIN").IntValue = -3;
            Assert.Equal(0xDF, reg("CTRL").IntValue);
            // Each field is ORed in at its own position in the register: 0xD0 | 0x01. MODE's bits
            // are left out because MODE is not in the list.
            Assert.Equal(0xD1, new[] { bit("GAIN"), bit("EN") }.AggregateBitValue());
        }

        [Theory]
        [InlineData("x*0.5,MINCLAMP=1,MAXCLAMP=2", "VALUE", "1,2")]    // both clamps win
        [InlineData("x*x-4*x", "VALUE", "-4,21")]                       // not linear: every value scanned
        [InlineData("x*0.5,MINCLAMP=1", "VALUE", "1,3.5")]              // one clamp, the other from the range
        [InlineData("x*0.5,MAX=4", "VALUE", "0,2")]                     // MAX narrows the bit values
        [InlineData("0=Off,1=On", "DESC", null)]                        // a list has no limits without clamps
        public void HumanValueLimits(string value, string title, string limits)
        {
            // MODE has three bits, so bit values run from 0 to 7. For x*x-4*x the minimum is at
            // x=2 (4 - 8 = -4) and the maximum at x=7 (49 - 28 = 21). With MAX=4 the top is 4 *
            // 0.5 = 2.
            var mode = bit("MODE");
            mode.ValueDescriptors = new[] { ValueDescriptor.Create("V", value, title) };
            var found = mode.FindHumanValueLimits();
            Assert.Equal(limits, found == null ? null : string.Join(",", found.Select(_limit => _limit.ToString(CultureInfo.InvariantCulture))));
        }

        [Theory]
        [InlineData("x*0.5,UNIT=V", "VALUE", 6, "3 V", "= 3 V")]
        [InlineData("x*0.5,UNIT=V", "VALUE", 7, "3.5 V", "=99")]            // bounded to the field: nearest is 7
        [InlineData("0=Off,1=Slow,2=Fast", "DESC", 2, "Fast", "=fast")]
        [InlineData("0=1.8,1=2.5,2=3.3", "DESC", 1, "2.5", "= 2.45")]      // no text matches: nearest number
        public void HumanValuesBothWays(string value, string title, int bitValue, string human, string input)
        {
            var mode = bit("MODE");
            mode.ValueDescriptors = new[] { ValueDescriptor.Create("V", value, title) };

            Assert.Equal(human, mode.BitValueToHumanValueString(bitValue));
            // Human input matches list text regardless of case. Numbers are mapped to the nearest
            // bit value that the field can hold.
            Assert.Equal(bitValue, mode.StringToBitValue(input));
        }

        [Theory]
        [InlineData("= volts")]
        [InlineData("twelve")]
        public void StringToBitValueRejectsWhatDoesNotParse(string str)
        {
            var mode = bit("MODE");
            mode.ValueDescriptors = new[] { ValueDescriptor.Create("V", "x*0.5,UNIT=V", "VALUE") };
            Assert.Throws<FormatException>(() => mode.StringToBitValue(str));
        }

        #endregion



        #region Tuple rules

        [Fact]
        public void LSBFirstTupleTakesTheFirstBitAsLowest()
        {
            reg("CTRL").IntValue = 0b1011;
            // EN is listed first, so it is the lowest bit: EN 1 | (MODE 5 << 1) = 11.
            var tuple = new OrderedBitTuple("EN_MODE", null, OrderedBitTuple.Order.LSBFirst, bit("EN"), bit("MODE"));

            Assert.Equal(0b1011, tuple.IntValue);
            Assert.Equal(new[] { "EN", "MODE" }, tuple.Bits.Select(_bit => _bit.Name));
            // The new value splits into EN 0 and MODE 4, and 4 << 1 = 8.
            tuple.IntValue = 0b1000;
            Assert.Equal(0b1000, reg("CTRL").IntValue);

            // While no bit has a reset value, the tuple has none.
            Assert.Null(tuple.ResetValue);
            bit("EN").ResetValue = 1;
            bit("MODE").ResetValue = 2;
            // The reset values combine in the same order as the values: EN 1 | (MODE 2 << 1) = 5.
            Assert.Equal((2 << 1) | 1, tuple.ResetValue);
        }

        [Fact]
        public void TupleWithASignedBitDecodesSigned()
        {
            reg("CTRL").IntValue = 0xF1; // GAIN -1, EN 1
            // The raw value is (0xF << 1) | 1 = 31 in five bits. GAIN makes the tuple signed, and
            // a set top bit means 31 - 32 = -1.
            var tuple = new OrderedBitTuple("GAIN_EN", null, OrderedBitTuple.Order.MSBFirst, bit("GAIN"), bit("EN"));
            Assert.True(tuple.HasSignBit);
            Assert.Equal(-1, tuple.DecodedIntValue());
        }

        #endregion



        #region UI data rules

        [Fact]
        public void KeysNumberAndContinue()
        {
            // The blank-keyed row before any key is dropped. The whitespace key "  " continues
            // B_1. "#" takes the key's position among the keys: A is 0, B 1, C 2.
            var data = new UIData(table("", "0", "A", "1", "B_#", "2", "  ", "3", "C_#", "4"));

            Assert.Equal(new[] { "A", "B_1", "C_2" }, data.Keys);
            Assert.Equal(new[] { "2", "3" }, data["B_1"].Select(_item => _item.Value));
            // An unknown key gives an empty list and does not throw.
            Assert.Empty(data["NONE"]);
            // Key search uses a regular expression that ignores case.
            Assert.Equal(new[] { "B_1" }, data.SearchKeys("^b_"));
        }

        [Fact]
        public void MinusAndPlusRowsEditKeys()
        {
            var data = new UIData(table(
                "K", "P=[A=1,B=2]",
                "-K", "P=[B=9]",        // replaces B by name inside P
                "+K", "Q=3",            // "+" is only stripped: adds to K
                "+-K", "Q=4",           // "+-" still edits
                "L", "1",
                "-L", "",               // blank value empties L
                "-Z", "A=1"));          // unknown key: ignored

            // The "+-" row replaces the Q=3 added by the "+" row, leaving a single Q.
            Assert.Equal(new[] { "P=[A=1,B=9]", "Q=4" }, data["K"].Select(_item => _item.ToString()));
            Assert.True(data.ContainsKey("L"));
            Assert.Empty(data["L"]);
            Assert.False(data.ContainsKey("Z"));
        }

        [Fact]
        public void NestedValuesBuildChildren()
        {
            // The two blank-keyed rows add a second and a third item under K.
            var data = new UIData(table("K", "P=[A=1,B=[C=2,D=0x3]]", "", "2.5", "", "[6,7]"));
            var p = data["K"][0];

            Assert.Equal("P=[A=1,B=[C=2,D=0x3]]", p.ToString());
            // A nested item's Value is the text inside its brackets.
            Assert.Equal("C=2,D=0x3", p["B"].Value);
            // Child names match regardless of case, and "0x3" reads as hex 3.
            Assert.Equal(3, p["b"]["D"].Int32Value);
            Assert.Equal(2, p["B"].Int32ValueOrDefaultOfChild("C", -1));
            Assert.Equal(-1, p["B"].Int32ValueOrDefaultOfChild("X", -1));
            Assert.Equal("none", p.ValueOrDefaultOfChild("X", "none"));
            Assert.Equal(2.5, data["K"][1].DoubleValue);
            // 2.5 is not a whole number, so reading it as Int32 throws.
            Assert.Throws<InvalidOperationException>(() => data["K"][1].Int32Value);
            Assert.Equal(new[] { "6", "7" }, data["K"][2].Children.Select(_item => _item.Value));
        }

        [Fact]
        public void BitListsAndExpressions()
        {
            // Expressions given without a slave resolve through ProgramData.Current. It is swapped
            // for a fresh instance that holds only m_Dev, and restored in finally.
            var prev = ProgramData.Current;
            ProgramData.Current = new ProgramData();
            ProgramData.Current.Slaves.Add(m_Dev);
            try
            {
                var data = new ExtUIData(table("A", "CTRL.EN|CTRL.MODE", "B", "CTRL.NONE|CTRL.EN", "C", "CTRL.NONE", "D", "DEV.0x01:DATA", "E", "0x48.STATUS.INT"), null);

                Assert.Equal(2, data["A"][0][0].ValueToBitGroup().Length);
                // ValueToBit needs exactly one bit, so a two-bit group throws.
                Assert.Throws<InvalidOperationException>(() => data["A"][0][0].ValueToBit());
                // An unknown name inside a list throws. The same name standing alone gives an
                // empty group and a null register instead.
                Assert.Throws<FormatException>(() => data["B"][0][0].ValueToBitGroup());
                Assert.Empty(data["C"][0][0].ValueToBitGroup());
                Assert.Null(data["C"][0][0].ValueToRegister());
                // A slave prefix by name, then an address through a register name: 0x01 to DATA
                // gives STATUS and DATA.
                Assert.Equal(new[] { "STATUS", "DATA" }, data["D"][0][0].ValueToRegisters().Select(_reg => _reg.Name));
                // A slave can also be named by its I2C address.
                Assert.Same(bit("INT"), data["E"].Children().ValueToBit().Single());
                Assert.True(ProgramData.TryParseSlaveExpression("dev", out var slave) && slave == m_Dev);
                // A range whose end names a different slave is rejected.
                Assert.False(ProgramData.TryParseRegisterRangeExpression("CTRL:OTHER.DATA", out _, m_Dev));
            }
            finally
            {
                ProgramData.Current = prev;
            }
        }

        #endregion
    }
}
