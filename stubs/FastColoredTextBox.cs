// Stand-in for FastColoredTextBox (FCTB), the code editor control by Pavel Torgashov (LGPLv3),
// which no package source serves here. A multiline TextBox with the FCTB members that
// ColoredTextBox sets; there is no syntax colouring.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FastColoredTextBoxNS
{
    public class FastColoredTextBox : TextBox
    {
        private Brush m_BackBrush;
        private Color m_BackColor;

        /// <summary>
        /// A SolidBrush paints the text area in its colour; null leaves BackColor.
        /// </summary>
        public Brush BackBrush
        {
            get => m_BackBrush;
            set { m_BackBrush = value; if (value is SolidBrush solidBrush) { BackColor = solidBrush.Color; } }
        }
        /// <summary>
        /// Laid over the text area while the control is disabled.
        /// </summary>
        public Color DisabledColor { get; set; }
        /// <summary>
        /// FCTB draws the selection in this colour; a TextBox draws it in the system's colour.
        /// </summary>
        public Color SelectionColor { get; set; }
        /// <summary>
        /// FCTB's space around the text; a TextBox keeps its own.
        /// </summary>
        public Padding Paddings { get; set; }
        /// <summary>
        /// FCTB scrolls its text area to this size; a TextBox scrolls to its text.
        /// </summary>
        public Size AutoScrollMinSize { get; set; }

        public FastColoredTextBox()
        {
            Multiline = true;
            AcceptsReturn = true;
            AcceptsTab = true;
            ScrollBars = ScrollBars.Both;
            Font = new Font(FontFamily.GenericMonospace, 9.75F);
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            // The alpha colour is blended over the enabled back colour, since a TextBox takes no
            // transparent colour.
            if (Enabled) { if (!m_BackColor.IsEmpty) { BackColor = m_BackColor; } }
            else
            {
                m_BackColor = BackColor;
                int blend(int over, int under) => (over * DisabledColor.A + under * (255 - DisabledColor.A)) / 255;
                BackColor = Color.FromArgb(blend(DisabledColor.R, m_BackColor.R), blend(DisabledColor.G, m_BackColor.G), blend(DisabledColor.B, m_BackColor.B));
            }
            base.OnEnabledChanged(e);
        }
    }
}
