/*
 * Checks the inline-function translator and the bus-configuration parser against a one-register
 * board that the constructor builds again before every test. Because the constructor replaces the
 * shared ProgramData.Current, register lookups and environment variables always start from the
 * same state. The collection attribute keeps these tests from running in parallel with others that
 * use that global. Translate takes "({...})" expressions, and its result is compared as
 * invariant-culture text; BusConfig.Create parses comma-separated KEY=VALUE text into a typed
 * config whose Config call sets the adapter speed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TelneVo.Cmod;
using TelneVo.Data;
using TelneVo.Library;
using Xunit;
using static TelneVo.Data.ProgramData;

namespace TelneVo.Tests
{
    /// <summary>
    /// Jobs 9 (inline functions) and 10 (bus configurations), then the rules they rest on.
    /// </summary>
    [Collection("ProgramData.Current")]
    public class InlineBusConfigTests
    {
        // Board IB (I2C 0x30): R1@5 = 0x2C with B[3:2] = 3.
        public InlineBusConfigTests()
        {
            // A fresh ProgramData drops slaves and EnvVars left by earlier tests, such as the VDD
            // variable set in the Substitute test.
            ProgramData.Current = new ProgramData();
            var slave = new Slave("IB", BusType.I2C, 0x30);
            // Worked: 0x2C is 0b101100, so bits 3:2 hold 0b11 = 3, which is what _devval(IB.R1.B)
            // must give; _lsh(0x2C,4) is 44*16 = 704; address 5 makes IB.0x05 resolve to IB.R1.
            var reg = new Register(slave, "R1", 5, null) { IntValue = 0x2C };
            reg.Bits.Add(new Bit(reg, "B", 2, 2));
            slave.Registers.Add(reg);
            ProgramData.Current.Slaves.Add(slave);
        }

        #region Job 9: inline functions

        /// <summary>
        /// Worked: _lsh(1,3) = 8 and _rsh(32,2) = 8 fill {0} and {1}, giving 64; _mod(17,5) = 2;
        /// _round(2.5) is expected to give 3, so halves round up rather than to even; _mod(4,2) = 0
        /// makes _if pick its third argument.
        /// </summary>
        [Theory]
        [InlineData("({_let({0}*{1},_lsh(1,3),_rsh(32,2))})", "64")]
        [InlineData("({_printf(\"x={0}\",_mod(17,5))})", "x=2")]
        [InlineData("({_round(_pow(2,0.5),3)})", "1.414")]
        [InlineData("({_round(_pow(2,0.5))})", "1")]
        [InlineData("({_round(2.5)})", "3")]
        [InlineData("({_value(half,_lsh(0x3C,8))})", "1")]
        // The unpicked branch is never translated, so its unknown function does no harm.
        [InlineData("({_if(_let(2>1),_pow(2,10),({_nope(1)}))})", "1024")]
        [InlineData("({_if(_mod(4,2),({_nope(1)}),7)})", "7")]
        // The pin set by the first _gpio is read back by the second.
        [InlineData("({_let({0}+{1},_gpio(5,_if(1,1,0)),_gpio(5))})", "2")]
        [InlineData("({_lsh(_devval(IB.R1),4)})", "704")]
        [InlineData("({_devval(IB.R1.B)})", "3")]
        [InlineData("({_devobj(IB.0x05)})", "IB.R1")]
        public void Job9_TranslateNestedCalls(string expr, string expected)
        {
            // Invariant culture keeps "1.414" independent of the machine's decimal separator.
            Assert.Equal(expected, Convert.ToString(InlineFunction.Translate(expr), CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// A failure does not throw; the result text starts with "(error: ". The cases are an
        /// unknown function, an _if whose false branch is chosen and fails, _devval on a slave name
        /// alone, and an unknown object name.
        /// </summary>
        [Theory]
        [InlineData("({_nope(1)})")]
        [InlineData("({_if(0,1,({_nope(1)}))})")]
        [InlineData("({_devval(IB)})")]
        [InlineData("({_devobj(NOWHERE)})")]
        public void Translate_Error_GivesErrorText(string expr)
        {
            Assert.StartsWith("(error: ", InlineFunction.Translate(expr).ToString());
        }

        [Fact]
        public void Translate_LeavesPlainTextAndUsesCustomArgCallback()
        {
            // Text without the "({ })" wrapper comes back unchanged.
            Assert.Equal("_lsh(1,2)", InlineFunction.Translate("_lsh(1,2)"));
            // Worked: {gain:x=3:y} parses to the name "gain", attribute x with value 3, and a bare
            // attribute whose Value is "y"; "!" arrives as _data, so the result is "gain:x=3:y!".
            InlineFunction.CustomArgCallback callback = (_arg, _data) =>
            {
                InlineFunction.ParseCustomArg(_arg, out var name, out var attrs);
                return $"{name}:{attrs[0].Name}={attrs[0].Value}:{attrs[1].Value}{_data}";
            };
            Assert.Equal("<gain:x=3:y!>", InlineFunction.Translate("({_printf(\"<{0}>\",{gain:x=3:y})})", true, callback, "!"));
        }

        [Fact]
        public void Substitute_ReplacesNamesAlsoInsideValues()
        {
            var expr = "$A*$B+$C";
            // $A expands to ($B+1), and the $B inside that value is replaced too, giving (3+1)*3;
            // $C has no entry and stays as it is.
            InlineFunction.Substitute(ref expr, new Dictionary<string, object> { ["A"] = "($B+1)", ["B"] = 3 });
            Assert.Equal("(3+1)*3+$C", expr);

            // SubstituteGEnvs takes its values from Header.EnvVars, so $VDD becomes 1.5 and 1.5*2
            // gives 3.0.
            ProgramData.Current.Header.EnvVars["VDD"] = "1.5";
            expr = "({_let($VDD*2)})";
            InlineFunction.SubstituteGEnvs(ref expr);
            Assert.Equal(3.0, InlineFunction.ConvertResultToDouble(InlineFunction.Translate(expr)));
        }

        [Fact]
        public void CollectArgs_YieldsTheLeafArguments()
        {
            // The expected order puts each call's plain arguments before those of its nested
            // calls: "a" first, then 7 from _mod, then 2 and 1 from _pow.
            Assert.Equal(new object[] { "a", "7", "2", "1" }, InlineFunction.CollectArgs("({_lsh(_mod(7,_pow(2,1)),a)})"));
        }

        [Fact]
        public void ConvertResults()
        {
            Assert.Equal(16, InlineFunction.ConvertResultToInt32("0x10"));
            // Text that cannot be parsed gives null rather than an exception, and the same holds
            // for doubles below.
            Assert.Null(InlineFunction.ConvertResultToInt32("x"));
            Assert.Equal(2.5, InlineFunction.ConvertResultToDouble(2.5m));
            Assert.Equal(7.0, InlineFunction.ConvertResultToDouble(7));
            Assert.Null(InlineFunction.ConvertResultToDouble("abc"));
        }

        #endregion

        #region Job 10: bus configurations

        /// <summary>
        /// Cases: the key is case-insensitive; 400 kHz and 100 kHz map to the names FAST and
        /// STANDARD, while other rates keep a unit form, so "0.1MHz" is shown as "100KHz".
        /// </summary>
        [Theory]
        [InlineData(BusType.I2C, "SPEED=FAST", 400000.0, "FAST")]
        [InlineData(BusType.I2C, "speed=100KHz", 100000.0, "STANDARD")]
        [InlineData(BusType.I2C, "SPEED=32KHz", 32000.0, "32KHz")]
        [InlineData(BusType.SPI, "CPOL=1,SPEED=0.1MHz", 100000.0, "100KHz")]
        [InlineData(BusType.DWI, "SPEED=8MHz", 8000000.0, "8MHz")]
        public void Job10_CreateWithSpeed(BusType bus, string expr, double hz, string speed)
        {
            var config = BusConfig.Create(bus, expr);
            Assert.Equal(bus, config.Type);
            Assert.Equal(hz, config.SpeedHz);
            Assert.Equal(speed, config.Speed);
        }

        [Fact]
        public void Job10_ConfigSetsI2CSpeed()
        {
            var cmod = new CmodComm();
            BusConfig.Create(BusType.I2C, "SPEED=FAST").Config(cmod);
            // Config writes the adapter's encoded byte for the parsed rate into I2CSpeed.
            Assert.Equal(CmodComm.SpeedConfigByte(400000u), cmod.I2CSpeed);
            // An unset speed leaves the adapter's speed as it is.
            BusConfig.Create(BusType.I2C, "X=1").Config(cmod);
            Assert.Equal(CmodComm.SpeedConfigByte(400000u), cmod.I2CSpeed);
        }

        [Fact]
        public void SPIKeys()
        {
            var spi = (SPIConfig)BusConfig.Create(BusType.SPI, "CPOL=1,CPHA=0,CSACTIVEHIGH=yes,CSSHAPE=word,CSPIN=CS2");
            Assert.Equal<(int?, int?, bool?, SPICSShape?, SPICSPinID?)>((1, 0, true, SPICSShape.Word, SPICSPinID.CS2), (spi.CPOL, spi.CPHA, spi.CSActiveHigh, spi.CSShape, spi.CSPinID));
            // DWI is created as an SPIConfig too. Values that cannot be parsed become null, except
            // CSACTIVEHIGH, where "maybe" gives false.
            var dwi = (SPIConfig)BusConfig.Create(BusType.DWI, "CPOL=x,CSACTIVEHIGH=maybe,CSSHAPE=round");
            Assert.Equal<(int?, int?, bool?, SPICSShape?, SPICSPinID?, double?)>((null, null, false, null, null, null), (dwi.CPOL, dwi.CPHA, dwi.CSActiveHigh, dwi.CSShape, dwi.CSPinID, dwi.SpeedHz));
        }

        [Theory]
        [InlineData(BusType.I2C, "SPEED=1MHz", typeof(ArgumentOutOfRangeException))]
        [InlineData(BusType.SPI, "SPEED=3MHz", typeof(ArgumentOutOfRangeException))]
        [InlineData(BusType.DWI, "SPEED=400Hz", typeof(ArgumentException))]
        public void Create_RejectsRate(BusType bus, string expr, Type exception)
        {
            // Assert.Throws with a Type needs an exact match, so the DWI case must throw
            // ArgumentException itself, not its subclass ArgumentOutOfRangeException.
            Assert.Throws(exception, () => BusConfig.Create(bus, expr));
        }

        #endregion
    }
}
