/*
 * Builds a two-slave board in ProgramData.Current, then prints what the library returns for inline
 * expressions, bus configuration, register I/O, bit values and a UI page table, in that order. The
 * registers and bits made at the top are shared by every section, so the bit section shows the
 * CTRL value that the I/O section read back.
 */
using System;
using System.Data;
using System.Linq;
using TelneVo.Library;
using TelneVo.Cmod;
using TelneVo.Data;
using static TelneVo.Data.ProgramData;

namespace DataExample
{
    /// <summary>
    /// The one short example of TelneVo.Data: builds a small board in code and runs each job of the
    /// library on it, printing a few lines for each.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            // The board: an ADC on I2C and a DAC on SPI.
            var board = ProgramData.Current;
            var adc = new Slave("ADC", BusType.I2C, 0x48);
            var dac = new Slave("DAC", BusType.SPI, 0x01);
            board.Slaves.AddRange(new[] { adc, dac });
            var ctrl = addRegister(adc, "CTRL", 0x00);
            var gain = addBit(ctrl, "GAIN", 4, 4);
            var mode = addBit(ctrl, "MODE", 0, 2);
            var offset = addBit(addRegister(adc, "OFFSET", 0x01), "OFS", 0, 8);
            offset.HasSignBit = true;
            gain.ValueDescriptors = new[] { ValueDescriptor.Create("VALUE", "x*0.5+1,UNIT=V", "VALUE") };
            mode.ValueDescriptors = new[] { ValueDescriptor.Create("DESC", "0=Off,1=Slow,2=Fast,3=Max", "DESC") };
            // The lambda's index is both the name suffix and the address, giving CODE0 to CODE3 at
            // 0 to 3.
            var dacRegs = Enumerable.Range(0, 4).Select(_i => addRegister(dac, "CODE" + _i, _i)).ToArray();
            // HI comes from CODE0 and LO from CODE1, so setting CODE.IntValue later reaches those
            // two registers.
            var code = new OrderedBitTuple("CODE", null, OrderedBitTuple.Order.MSBFirst, addBit(dacRegs[0], "HI", 0, 4), addBit(dacRegs[1], "LO", 0, 8));
            // This is the variable that the first expression reads as $VREF.
            board.Header.EnvVars.Add("VREF", "2500");

            Console.WriteLine("== Inline expressions");
            foreach (var expr in new[] { "({_let({0}*2+1,$VREF)})", "({_printf(\"gain {0}\",_if(_mod(7,2),high,low))})", "({_lsh(3,4)})", "({_mod(-7,3)})", "({_nope(1)})" })
            {
                // SubstituteGEnvs rewrites its argument by ref, so it gets a copy and expr keeps
                // the text as written for printing.
                var e = expr;
                InlineFunction.SubstituteGEnvs(ref e);
                Console.WriteLine("{0} -> {1}", expr, InlineFunction.Translate(e));
            }

            Console.WriteLine("== Bus configuration");
            var i2c = BusConfig.Create(BusType.I2C, "SPEED=400KHz");
            i2c.Config(CmodComm.Current);
            // The cast only holds if Create returns an SPIConfig for BusType.SPI, which CPOL, CPHA
            // and CSActiveHigh below need.
            var spi = (SPIConfig)BusConfig.Create(BusType.SPI, "SPEED=2MHz,CPOL=1,CPHA=0,CSACTIVEHIGH=Y");
            Console.WriteLine("I2C {0} (CMOD I2CSpeed 0x{1:X2}); SPI {2} CPOL={3} CPHA={4} CS high={5}", i2c.Speed, CmodComm.Current.I2CSpeed, spi.Speed, spi.CPOL, spi.CPHA, spi.CSActiveHigh);

            Console.WriteLine("== Register I/O through the CMOD stand-in");
            ctrl.IntValue = 0x5A;
            ProgramData.WriteRegisters(new[] { ctrl });
            ctrl.IntValue = 0x03;
            ProgramData.WriteRegisters(new[] { ctrl }, new[] { 0x0F });
            // Zeroed before the read, so the printed value comes from ReadRegisters and not from
            // the last write.
            ctrl.IntValue = 0;
            ProgramData.ReadRegisters(new[] { ctrl });
            Console.WriteLine("CTRL: wrote 0x5A, then 0x03 under mask 0x0F, read back 0x{0:X2}", ctrl.IntValue);
            code.IntValue = 0xABC;
            ProgramData.WriteRegisters(dacRegs, null, _progress => { Console.Write("{0}% ", _progress); return true; });
            // Zeroing all four makes the burst read the only source of the bytes printed and of
            // CODE.
            Array.ForEach(dacRegs, _register => _register.IntValue = 0);
            ProgramData.ReadRegisters(dacRegs);
            Console.WriteLine("\nDAC burst read back: {0}, CODE = 0x{1:X}", string.Join(" ", dacRegs.Select(_register => _register.IntValue.ToString("X2"))), code.IntValue);

            Console.WriteLine("== Bit values");
            offset.IntValue = 0xFE;
            Console.WriteLine("GAIN {0}; MODE {1}; OFS {2} = {3} signed", gain.GetBitValueDisplayString(), mode.GetBitValueDisplayString(), offset.GetBitValueBinString(), offset.SignedIntValue());
            // The descriptor maps bit value x to x*0.5+1 volts, so 4.5 V is x = 7.
            Console.WriteLine("GAIN human range {0} to {1}; \"= 4.5\" is bit value {2}", gain.GetMinHumanValue(), gain.GetMaxHumanValue(), gain.StringToBitValue("= 4.5"));

            Console.WriteLine("== UI data table");
            var table = new DataTable("PAGE");
            table.Columns.Add("KEY");
            table.Columns.Add("VALUE");
            table.Rows.Add("TITLE", "Gain page");
            table.Rows.Add("BITS", "ADC.CTRL.GAIN");
            table.Rows.Add("", "ADC.CTRL.MODE");
            table.Rows.Add("ROW_#", "LIMIT=[MIN=0,MAX=15]");
            table.Rows.Add("-TITLE", "");
            var ui = new ExtUIData(table, adc);
            foreach (var key in ui.Keys)
                Console.WriteLine("{0}: {1}", key, string.Join("; ", ui[key]));
            Console.WriteLine("BITS name {0}", string.Join(", ", ui["BITS"].Children().ValueToBit().Select(_bit => _bit.Register.Name + "." + _bit.Name)));
        }

        /// <summary>
        /// Each helper creates the object with its parent and adds it to the parent's list in one
        /// call; returning it lets Main nest the calls, as for OFFSET.
        /// </summary>
        private static Register addRegister(Slave slave, string name, int address)
        {
            var register = new Register(slave, name, address, null);
            slave.Registers.Add(register);
            return register;
        }

        private static Bit addBit(Register register, string name, int shift, int length)
        {
            var bit = new Bit(register, name, shift, length);
            register.Bits.Add(bit);
            return bit;
        }
    }
}
