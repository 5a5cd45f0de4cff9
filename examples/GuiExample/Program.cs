/*
 * Builds one window with a labelled row per library control, each change event writing to a status
 * label in the last row. The constructor calls addRow once per control, growing a two-column
 * table; newButton wraps actions that throw so their exceptions go to ErrMsgBox. AddressComboBox
 * and HTrackBar subclass NumberComboBox and TextBoxHTrackBar to add a number check and a value
 * held in a track bar.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using TelneVo.Library;
using TelneVo.Library.GUI;

namespace GuiExample
{
    /// <summary>
    /// One window with each control of TelneVo.Library.GUI; what the controls report goes to the
    /// status line at the bottom.
    /// </summary>
    internal class ExampleForm : Form
    {
        private Label m_Status = new Label { AutoSize = true, Dock = DockStyle.Fill };
        /// <summary>
        /// Two columns, title and control; RowCount starts at 0 and addRow adds one per row.
        /// </summary>
        private System.Windows.Forms.TableLayoutPanel m_Root = new System.Windows.Forms.TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, Padding = new Padding(8) };

        public ExampleForm()
        {
            Text = "TelneVo.Library.GUI example";
            ClientSize = new System.Drawing.Size(640, 520);

            var editor = new ColoredTextBox { Dock = DockStyle.Fill, WordWrap = true, Height = 110 };
            editor.Text = "# ColoredTextBox\r\nfor i in range(3):\r\n    print('register', i)\r\n";
            addRow("ColoredTextBox", editor);

            var buses = new CheckedComboBox { Width = 300 };
            // I2C and SPI start checked, DWI and SWIRE unchecked.
            foreach (var bus in new[] { "I2C", "SPI", "DWI", "SWIRE" }) { buses.AddItem(bus, bus == "I2C" || bus == "SPI" ? CheckState.Checked : CheckState.Unchecked); }
            // The status changes only when the drop-down closes, not on each check.
            buses.DropDownClosed += (_s, _e) => show("Checked buses: " + string.Join(" ", buses.CheckedItems));
            addRow("CheckedComboBox", buses);

            var speeds = new VRadioButtonBox { Width = 300, Height = 70 };
            // Rebuilt once, when the flag is disposed.
            using (speeds.ItemUpdateTap.GetOneTimeFlag()) { foreach (var speed in new[] { "32 kHz", "100 kHz", "400 kHz" }) { speeds.AddItem(speed); } }
            // Set before the handler is attached below, so the starting choice "100 kHz" is not
            // reported.
            speeds.SelectedIndex = 1;
            speeds.SelectedItemChanged += (_s, _e) => show("Speed: " + speeds.SelectedItem);
            addRow("VRadioButtonBox", speeds);

            var current = new HTrackBar { Width = 440, Height = 30, Maximum = 100, Unit = "mA" };
            // Maximum is set first in the initializer; the default track bar maximum of 10 would
            // make 42 out of range.
            current.Value = 42;
            current.ValueChanged += (_s, _e) => show("Current: " + current.Text + " " + current.Unit);
            addRow("TextBoxHTrackBar", current);

            var address = new AddressComboBox { Width = 140 };
            // "72" is decimal for 0x48; AddressComboBox reads all three forms through
            // TryConvertSigned.
            address.Items.AddRange(new object[] { "0x20", "0x48", "72" });
            // This runs OnTextChanged before any handler is hooked, so the status stays empty.
            address.Text = "0x48";
            address.SelectedNumberChanged += (_s, _e) => show("Address: " + address.Text);
            addRow("NumberComboBox", address);

            var buttons = new FlowLayoutPanel { AutoSize = true, Dock = DockStyle.Fill };
            buttons.Controls.Add(newButton("Exception with inner", () => throw new ArgumentException("Register address 0x1FF is out of the slave's map.", new FormatException("'0x1FF' does not fit in 8 bits."))));
            // Two null types with two loader exceptions give ErrMsgBox one exception that carries
            // several causes.
            buttons.Controls.Add(newButton("ReflectionTypeLoadException", () => throw new ReflectionTypeLoadException(new Type[] { null, null },
                new Exception[] { new FileNotFoundException("Could not load file or assembly 'BoardPlugin'.", "BoardPlugin.dll"), new TypeLoadException("Could not load type 'BoardPlugin.Slave'.") })));
            addRow("ErrMsgBox", buttons);
            // The untitled last row holds the status label every handler writes to.
            addRow("", m_Status);

            Controls.Add(m_Root);
        }

        private void addRow(string title, Control control)
        {
            m_Root.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            // The row index is RowCount before the increment on the next line, so the title and
            // the control share a row.
            m_Root.Controls.Add(new Label { Text = title, AutoSize = true, Margin = new Padding(3, 8, 12, 3) }, 0, m_Root.RowCount);
            m_Root.Controls.Add(control, 1, m_Root.RowCount++);
        }
        private Button newButton(string text, Action thrower)
        {
            var button = new Button { Text = text, AutoSize = true };
            // The exception is caught inside the handler and shown with the button's text, so none
            // leaves the Click event.
            button.Click += (_s, _e) => { try { thrower(); } catch (Exception ex) { ErrMsgBox.Show(this, ex, text); } };
            return button;
        }
        private void show(string status) => m_Status.Text = status;

        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new ExampleForm());
        }
    }

    /// <summary>
    /// The smallest NumberComboBox a caller writes: it checks the text as a number ("0x", "0b" or
    /// decimal), colours the box when it is not one and reports each new valid number.
    /// </summary>
    internal class AddressComboBox : NumberComboBox
    {
        /// <summary>
        /// Taking the start colour means valid text puts back the original background.
        /// </summary>
        public AddressComboBox() { NoErrorBackColor = BackColor; }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            // Each text change is checked again; invalid text only changes the colour and raises
            // nothing.
            IsValidNumber = Text.TryConvertSigned(out _);
            BackColor = IsValidNumber ? NoErrorBackColor : ErrorBackColor;
            if (IsValidNumber) { RaiseSelectedNumberChangedEvent(this, e); }
        }
    }

    /// <summary>
    /// A TextBoxHTrackBar holds no value by itself: this one keeps it in a track bar in the third
    /// column, and the text box and the bar follow each other.
    /// </summary>
    internal class HTrackBar : TextBoxHTrackBar
    {
        /// <summary>
        /// Minimum, Maximum and Value live in this bar; the overrides below forward to it.
        /// </summary>
        private TrackBar m_TrackBar = new TrackBar { Dock = DockStyle.Fill, AutoSize = false, TickStyle = System.Windows.Forms.TickStyle.None };

        public HTrackBar()
        {
            // Column 2 of the base class's table, beside the text box.
            m_TableLayoutPanel.Controls.Add(m_TrackBar, 2, 0);
            // The text is updated before ValueChanged is raised, so handlers reading Text see the
            // new value.
            m_TrackBar.ValueChanged += (_s, _e) => { UpdateText(); NotifyValueChanged(); };
        }

        public override int Minimum { get => m_TrackBar.Minimum; set => m_TrackBar.Minimum = value; }
        public override int Maximum { get => m_TrackBar.Maximum; set => m_TrackBar.Maximum = value; }
        /// <summary>
        /// Because these forward to TrackBar, a Value outside Minimum to Maximum throws as
        /// TrackBar's own setter does.
        /// </summary>
        public override int Value { get => m_TrackBar.Value; set => m_TrackBar.Value = value; }
    }
}
