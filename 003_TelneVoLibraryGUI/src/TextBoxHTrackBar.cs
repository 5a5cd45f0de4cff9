/*
 * Combines a right-aligned text box and a unit label in a table layout, and keeps the text and an
 * integer Value in step through two swappable conversion callbacks. UpdateText renders Value into
 * the box, and UpdateValue parses the box back into Value. Both run inside a one-time flag from
 * m_EventSuspendResumeControl, and the event handlers check its IsSuspended state before raising
 * anything. Edits are committed on validation, which parses the box, re-renders it and raises
 * ValueChanged only if Value moved. Minimum, Maximum, Value and the tick and step properties throw
 * on this type, so a working instance relies on a subclass overriding them.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TelneVo.Library.GUI
{
    public class TextBoxHTrackBar : TelneVoUserControlBase
    {
        /// <summary>
        /// Flags combine: TwosComp | Negative is 3. Setting ConvTypes re-renders the text through
        /// UpdateText.
        /// </summary>
        [Flags]
        public enum ConvType : uint
        {
            NoConv = 0,
            TwosComp = 1 << 0,
            Negative = 1 << 1
        }

        public delegate string ValueToTextCallbackT(TextBoxHTrackBar caller, int value);
        public delegate int TextToValueCallbackT(TextBoxHTrackBar caller, string text);
        public enum TickStyle { Auto, Manual }

        public event EventHandler ValueChanged;
        public event EventHandler TextBoxValidated;
        public event EventHandler TextBoxEnter;
        public event EventHandler TextBoxLeave;

        /// <summary>
        /// UpdateText, UpdateValue and TextBox_Validating take a one-time flag from this guard.
        /// NotifyValueChanged and the Enter, Leave and Validated forwarders stay silent while
        /// IsSuspended is true.
        /// </summary>
        private Tap m_EventSuspendResumeControl = new Tap();
        /// <summary>
        /// When false, UpdateText and UpdateValue return at once, so Text and Value can be set
        /// independently.
        /// </summary>
        private Observable<bool> m_LinkTextValue = new Observable<bool>(true);
        private Observable<int> m_ConvBits = new Observable<int>(0);
        private Observable<ConvType> m_ConvTypes = new Observable<ConvType>(ConvType.NoConv);
        private Observable<TickStyle> m_HTrackBarTickStyle = new Observable<TickStyle>(TickStyle.Auto);

        /// <summary>
        /// The 140 matches the two fixed columns from InitializeComponent, 100 for the text box and
        /// 40 for the unit, so a 442-wide control leaves 302.
        /// </summary>
        protected Size HTrackBarClientSize => new Size(ClientSize.Width - 140, ClientSize.Height);

        [DefaultValue(true)]
        public bool LinkTextValue { get => m_LinkTextValue.Value; set => m_LinkTextValue.Value = value; }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ValueToTextCallbackT ValueToTextCallback
        {
            get => m_ValueToTextCallback;
            set { m_ValueToTextCallback = value; UpdateText(); }
        }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TextToValueCallbackT TextToValueCallback
        {
            get => m_TextToValueCallback;
            set { m_TextToValueCallback = value; UpdateValue(); }
        }
        public virtual bool ReadOnlyText { get => m_TextBox.ReadOnly; set => m_TextBox.ReadOnly = value; }
        /// <summary>
        /// Hiding paints the label text in the control's BackColor, so the column keeps its width;
        /// the getter compares those colours.
        /// </summary>
        [DefaultValue(false)]
        public bool IsUnitHidden { get => m_LabelUnit.ForeColor == this.BackColor; set => m_LabelUnit.ForeColor = value ? this.BackColor : this.ForeColor; }

        public override string Text { get => m_TextBox.Text; set => m_TextBox.Text = value; }
        /// <summary>
        /// The unit column widens at 8 pixels per character with a floor of 40: "mA" gives 40 and a
        /// six-character unit gives 48.
        /// </summary>
        public string Unit
        {
            get => m_LabelUnit.Text;
            set { m_LabelUnit.Text = value; m_TableLayoutPanel.ColumnStyles[1].Width = Math.Max(40, m_LabelUnit.Text.Length * 8); }
        }
        /// <summary>
        /// On this base type these throw; the empty catch blocks in UpdateText and UpdateValue
        /// absorb the throw from Value.
        /// </summary>
        public virtual int Minimum { get => throw Exceptions.Unreachable; set => throw Exceptions.Unreachable; }
        public virtual int Maximum { get => throw Exceptions.Unreachable; set => throw Exceptions.Unreachable; }
        public virtual int Value { get => throw Exceptions.Unreachable; set => throw Exceptions.Unreachable; }
        [DefaultValue(0)]
        public int ConvBits { get => (int)m_ConvBits; set => m_ConvBits.Value = value; }
        [DefaultValue(ConvType.NoConv)]
        public ConvType ConvTypes { get => (ConvType)m_ConvTypes; set => m_ConvTypes.Value = value; }
        [DefaultValue(TickStyle.Auto)]
        public TickStyle HTrackBarTickStyle
        {
            get => (TickStyle)m_HTrackBarTickStyle;
            set => m_HTrackBarTickStyle.Value = value;
        }
        public virtual int HTrackBarTickFreq { get => throw Exceptions.Unreachable; set => throw Exceptions.Unreachable; }
        public virtual int SmallChange { get => throw Exceptions.Unreachable; set => throw Exceptions.Unreachable; }
        public virtual int LargeChange { get => throw Exceptions.Unreachable; set => throw Exceptions.Unreachable; }

        private ValueToTextCallbackT m_ValueToTextCallback;
        private TextToValueCallbackT m_TextToValueCallback;
        private IContainer components;
        protected TextBox m_TextBox;
        protected Label m_LabelUnit;
        public TableLayoutPanel m_TableLayoutPanel;

        public TextBoxHTrackBar()
        {
            InitializeComponent();

            IsUnitHidden = false;
            // Set after InitializeComponent because these setters immediately call UpdateText and
            // UpdateValue, which use m_TextBox.
            ValueToTextCallback = ValueToTextCallbackDefault;
            TextToValueCallback = TextToValueCallbackDefault;

            m_ConvBits.ValueChanged += OnConvBitsValueChanged;
            m_ConvTypes.ValueChanged += OnConvTypesValueChanged;
            m_HTrackBarTickStyle.ValueChanged += OnHTrackBarTickStyleValueChanged;
        }

        /// <summary>
        /// Value is read inside the try even when overriding is given. Its throw on this base type,
        /// like any exception from the callback, is discarded, and Text stays unchanged.
        /// </summary>
        public void UpdateText(int? overriding = null)
        {
            if (!LinkTextValue) return;
            if (ValueToTextCallback == null) return;

            using (m_EventSuspendResumeControl.GetOneTimeFlag())
            {
                try
                {
                    Text = ValueToTextCallback(this, overriding.SafeCast(Value));
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// Uses overrding when it IsMeaningful and otherwise the box's own text, and does nothing
        /// if that is not meaningful either. A failing callback or Value setter leaves Value
        /// unchanged.
        /// </summary>
        public void UpdateValue(string overrding = null)
        {
            if (!LinkTextValue) return;
            if (TextToValueCallback == null) return;

            var text = overrding.IsMeaningful() ? overrding : this.Text;
            if (text.IsNotMeaningful()) return;

            using (m_EventSuspendResumeControl.GetOneTimeFlag())
            {
                try
                {
                    Value = TextToValueCallback(this, text);
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// Dropped while the guard is suspended, so writes made inside UpdateText or UpdateValue
        /// never raise ValueChanged by themselves.
        /// </summary>
        public void NotifyValueChanged()
        {
            if (m_EventSuspendResumeControl.IsSuspended) return;
            ValueChanged.SafeInvoke(this);
        }

        protected override void OnClientSizeChanged(EventArgs e)
        {
            base.OnClientSizeChanged(e);

            m_TableLayoutPanel.ClientSize = this.ClientSize;
            // Centres the text box vertically: a height of 30 and a preferred height of 20 give a
            // top margin of 5, and integer division truncates odd remainders.
            m_TextBox.Margin = new Padding(0, (ClientSize.Height - m_TextBox.PreferredHeight) / 2, 0, 0);
        }
        /// <summary>
        /// Re-renders the current Value so the text follows the new conversion settings.
        /// </summary>
        protected virtual void OnConvBitsValueChanged(object sender, EventArgs e)
        {
            UpdateText();
        }
        protected virtual void OnConvTypesValueChanged(object sender, EventArgs e)
        {
            UpdateText();
        }
        protected virtual void OnHTrackBarTickStyleValueChanged(object sender, EventArgs e)
        {
        }

        private string ValueToTextCallbackDefault(TextBoxHTrackBar caller, int value)
        {
            return value.ToString();
        }
        private int TextToValueCallbackDefault(TextBoxHTrackBar caller, string text)
        {
            int value;
            // Unparsable text returns the current Value, so a bad entry leaves Value as it was and
            // the following UpdateText restores the old text.
            return text.TryConvertSigned(out value) ? value : Value;
        }
        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // AcceptsReturn and AcceptsTab let the box receive these keys. They are swallowed, and
            // focus moves out so that leaving the box acts as the commit step.
            if (e.KeyCode != Keys.Return && e.KeyCode != Keys.Tab) return;

            e.Handled = true;
            e.SuppressKeyPress = true;
            this.MoveFocusToParent();
        }
        /// <summary>
        /// Parses, then renders: typing "007" over a Value of 7 sets Value to 7, rewrites the text
        /// as "7" and raises nothing.
        /// </summary>
        private void TextBox_Validating(object sender, CancelEventArgs e)
        {
            if (m_TextBox.ReadOnly) return;
            int lastValue = this.Value;

            using (m_EventSuspendResumeControl.GetOneTimeFlag())
            {
                UpdateValue();
                UpdateText();
            }

            // Called after the flag is released, because NotifyValueChanged returns early while
            // the guard is suspended.
            if (lastValue != this.Value) NotifyValueChanged();
        }
        private void TextBox_Validated(object sender, EventArgs e)
        {
            if (m_TextBox.ReadOnly) return;
            if (m_EventSuspendResumeControl.IsSuspended) return;
            TextBoxValidated.SafeInvoke(this);
        }
        private void TextBox_Leave(object sender, EventArgs e)
        {
            if (m_EventSuspendResumeControl.IsSuspended) return;
            TextBoxLeave.SafeInvoke(this);
        }
        private void TextBox_Enter(object sender, EventArgs e)
        {
            if (m_EventSuspendResumeControl.IsSuspended) return;
            TextBoxEnter.SafeInvoke(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// A single row with three columns: the text box at 100 pixels, the unit label at 40, and
        /// the remaining width as a percentage column.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            m_TextBox = new System.Windows.Forms.TextBox();
            m_LabelUnit = new System.Windows.Forms.Label();
            m_TableLayoutPanel = new TelneVo.Library.GUI.TableLayoutPanel(components);
            m_TableLayoutPanel.SuspendLayout();
            SuspendLayout();
            // 
            // m_TextBox
            // 
            m_TextBox.AcceptsReturn = true;
            m_TextBox.AcceptsTab = true;
            m_TextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            m_TextBox.Location = new System.Drawing.Point(0, 0);
            m_TextBox.Margin = new System.Windows.Forms.Padding(0);
            m_TextBox.Name = "m_TextBox";
            m_TextBox.Size = new System.Drawing.Size(100, 21);
            m_TextBox.TabIndex = 2;
            m_TextBox.Text = "0";
            m_TextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            m_TextBox.Enter += TextBox_Enter;
            m_TextBox.KeyDown += TextBox_KeyDown;
            m_TextBox.Leave += TextBox_Leave;
            m_TextBox.Validating += TextBox_Validating;
            m_TextBox.Validated += TextBox_Validated;
            // 
            // m_LabelUnit
            // 
            m_LabelUnit.AutoSize = true;
            m_LabelUnit.Dock = System.Windows.Forms.DockStyle.Fill;
            m_LabelUnit.Location = new System.Drawing.Point(100, 0);
            m_LabelUnit.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            m_LabelUnit.Name = "m_LabelUnit";
            m_LabelUnit.Size = new System.Drawing.Size(37, 20);
            m_LabelUnit.TabIndex = 0;
            m_LabelUnit.Text = "mA";
            m_LabelUnit.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // m_TableLayoutPanel
            // 
            m_TableLayoutPanel.AutoSize = true;
            m_TableLayoutPanel.BackColor = System.Drawing.Color.White;
            m_TableLayoutPanel.ColumnCount = 3;
            m_TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            m_TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            m_TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            m_TableLayoutPanel.Controls.Add(m_LabelUnit, 1, 0);
            m_TableLayoutPanel.Controls.Add(m_TextBox, 0, 0);
            m_TableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            m_TableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            m_TableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            m_TableLayoutPanel.Name = "m_TableLayoutPanel";
            m_TableLayoutPanel.RowCount = 1;
            m_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            m_TableLayoutPanel.Size = new System.Drawing.Size(442, 20);
            m_TableLayoutPanel.TabIndex = 1;
            // 
            // TextBoxHTrackBar
            // 
            Controls.Add(m_TableLayoutPanel);
            Name = "TextBoxHTrackBar";
            Size = new System.Drawing.Size(442, 20);
            m_TableLayoutPanel.ResumeLayout(false);
            m_TableLayoutPanel.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
