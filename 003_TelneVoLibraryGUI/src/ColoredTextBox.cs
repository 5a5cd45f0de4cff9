using System.Drawing;
using System.ComponentModel;

namespace TelneVo.Library.GUI
{
    /// <summary>
    /// Represents a colored TextBox.
    /// </summary>
    [ToolboxBitmap(typeof(System.Windows.Forms.TextBox))]
    public partial class ColoredTextBox : System.Windows.Forms.UserControl
    {
        #region(text related)

        /// <summary>
        /// Gets or sets a value indicating whether the control should automatically word-wrap the display of multi-line text.
        /// </summary>
        public bool WordWrap { get { return m_FastColoredTextBox.WordWrap; } set { m_FastColoredTextBox.WordWrap = value; } }
        /// <summary>
        /// Gets or sets brush for draw text area background.
        /// </summary>
        public Brush BackBrush { get { return m_FastColoredTextBox.BackBrush; } set { m_FastColoredTextBox.BackBrush = value; } }
        /// <summary>
        /// Color of disabled text area.
        /// </summary>
        public Color DisabledColor { get { return m_FastColoredTextBox.DisabledColor; } set { m_FastColoredTextBox.DisabledColor = value; } }
        /// <summary>
        /// Colot of selected area.
        /// </summary>
        public Color SelectionColor { get { return m_FastColoredTextBox.SelectionColor; } set { m_FastColoredTextBox.SelectionColor = value; } }

        /// <summary>
        /// Gets or sets the current text in the editor.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public override string Text { get { return m_FastColoredTextBox.Text; } set { m_FastColoredTextBox.Text = value; } }
        #endregion

        /// <summary>
        /// Initializes a new instance of the ColoredTextBox class.
        /// </summary>
        public ColoredTextBox() { InitializeComponent(); Text = null; }

        /// <summary>
        /// Clears the contents of the control.
        /// </summary>
        public void Clear() { m_FastColoredTextBox.Clear(); }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">True if managed resources should be disposed; otherwise, False.</param>
        protected override void Dispose(bool disposing)
        {
            // The wrapped editor is a child control, so base.Dispose releases it together with
            // this control.
            if (disposing && (components != null)) { components.Dispose(); } base.Dispose(disposing);
        }
    }
}
