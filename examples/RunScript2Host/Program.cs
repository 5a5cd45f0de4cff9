/*
 * Fills the shared ProgramData with one ADC slave and two batch commands, sets engineering mode
 * from the command line, then hosts a RunScript2 control in a window with a status strip. The
 * batch scripts reach this data through ProgramData.Current, so it is all set up before the window
 * runs.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using TelneVo.Data;
using TelneVo.Extensions.RunScript2;
using TelneVo.User;
using static TelneVo.Data.ProgramData;

namespace RunScript2Host
{
    /// <summary>
    /// The host's part for the Run Script extension: the board data (a small demo board and two
    /// batch commands), engineering mode from "--eng", and a window that holds the extension and
    /// shows its status messages.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Each batch command starts with this: it loads the TelneVo.Data assembly through clr so
        /// the script lines that follow can import and use ProgramData.
        /// </summary>
        private const string ScriptHeader = "import clr\nclr.AddReference('TelneVo.Data')\nfrom TelneVo.Data import ProgramData\n";

        [STAThread]
        private static void Main(string[] args)
        {
            // Only the exact argument "--eng" turns it on, and it is set before the extension is
            // created.
            UserConfigs.ExecParams.EngMode = args.Contains("--eng");

            // The demo board: an ADC on I2C with two registers.
            var adc = new Slave("ADC", BusType.I2C, 0x48);
            ProgramData.Current.Slaves.Add(adc);
            var ctrl = new Register(adc, "CTRL", 0x00, null);
            ctrl.Bits.Add(new Bit(ctrl, "GAIN", 4, 4));
            ctrl.Bits.Add(new Bit(ctrl, "MODE", 0, 2));
            var data = new Register(adc, "DATA", 0x01, null);
            data.Bits.Add(new Bit(data, "CODE", 0, 8));
            // Added in this order, so Registers[0] in the second batch command is CTRL.
            adc.Registers.AddRange(new[] { ctrl, data });
            ProgramData.BatchCmds.Add(new BatchCmd("List board", ScriptHeader +
                "for slave in ProgramData.Current.Slaves:\n" +
                "    print(slave.Name, slave.Bus, hex(slave.Address))\n" +
                "    for reg in slave.Registers:\n" +
                "        print('  %s @0x%02X: %s' % (reg.Name, reg.Address, ', '.join(b.Name + b.BitName for b in reg.Bits)))\n"));
            ProgramData.BatchCmds.Add(new BatchCmd("Write and read CTRL", ScriptHeader +
                "ctrl = ProgramData.Current.Slaves[0].Registers[0]\n" +
                "ctrl.IntValue = 0x5A\n" +
                "ProgramData.WriteRegisters([ctrl])\n" +
                "ctrl.IntValue = 0\n" +
                "ProgramData.ReadRegisters([ctrl])\n" +
                "print('%s read back 0x%02X' % (ctrl.FullID, ctrl.IntValue))\n"));

            Application.EnableVisualStyles();
            var ext = new RunScript2();
            ext.Initialize();
            ext.Dock = DockStyle.Fill;
            var status = new ToolStripStatusLabel();
            // Each status change copies ServerStatusMessage into the strip's label.
            ext.ServerStatusMessageChanged += (sender, e) => status.Text = ext.ServerStatusMessage;
            var statusStrip = new StatusStrip { AutoSize = false };
            statusStrip.Items.Add(status);
            // The strip's height is added to the designed minimum so the strip does not cover the
            // extension.
            var form = new Form { Text = ext.WindowsTitle, ClientSize = ext.DesignedMinSize + new System.Drawing.Size(0, statusStrip.Height) };
            form.Controls.Add(ext);
            // Added after ext, so the strip docks to the bottom first and ext fills the rest.
            form.Controls.Add(statusStrip);
            Application.Run(form);
        }
    }
}
