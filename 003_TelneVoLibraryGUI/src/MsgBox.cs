/*
 * Builds a modal dialog entirely in code: a two-column table holds the icon beside the bold
 * message and description, a hidden details box in the stretching row, and a right-to-left button
 * strip. The constructor lays out the controls, the caller then sets the text properties, and
 * OnLoad sizes the box to that text, so texts must be set before Show. The Details button toggles
 * the details box and grows or shrinks the form by a fixed height. YesNoMsgBox wraps the Question
 * format for a plain yes or no answer.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using LookAndFeel;
using TelneVo.Resources;

namespace TelneVo.Library.GUI
{
    /// <summary>
    /// A modal dialog: an icon for its format, a short Message in bold, a Description below it,
    /// and a Details button that shows ErrorDetails. A Question box has Yes and No, the others OK.
    /// </summary>
    public class MsgBox : TelneVoFormBase
    {
        /// <summary>
        /// The format chooses both the icon and the button set.
        /// </summary>
        public enum FormFormat { Information, Question, Warning, Error }
        /// <summary>
        /// The width the box opens with: Normal 400 and Large 600 pixels.
        /// </summary>
        public enum FormWidthType { Normal = 400, Large = 600 }

        /// <summary>
        /// Hides the Details button of every box.
        /// </summary>
        public static bool HideDetailsButton { get; set; }

        /// <summary>
        /// Pixels added to the form's height when the details open, and taken off when they close.
        /// </summary>
        private const int DetailsHeight = 200;
        private TableLayoutPanel m_TableLayoutPanel = new TableLayoutPanel();
        private Label m_LabelMessage = new Label();
        private Label m_LabelDescription = new Label();
        private TextBox m_TextBoxDetails = new TextBox();
        private FlowLayoutPanel m_PanelButtons = new FlowLayoutPanel();
        private TorlaDex m_ButtonDetails = new TorlaDex();

        /// <summary>
        /// True keeps the width of WidthType; false widens the box to its longest line, up to the
        /// screen's width.
        /// </summary>
        public bool FixedWidth { get; set; } = true;
        public FormWidthType WidthType { get; set; } = FormWidthType.Normal;
        public bool Sizable { get => FormBorderStyle == FormBorderStyle.Sizable; set => FormBorderStyle = value ? FormBorderStyle.Sizable : FormBorderStyle.FixedDialog; }
        public string Caption { get => Text; set => Text = value; }
        public string Message { get => m_LabelMessage.Text; set => m_LabelMessage.Text = value; }
        public string Description { get => m_LabelDescription.Text; set => m_LabelDescription.Text = value; }
        public string ErrorDetails { get => m_TextBoxDetails.Text; set => m_TextBoxDetails.Text = value; }

        /// <summary>
        /// For SIMSUN the description uses SimSun 9 pt if that family is installed, else a generic
        /// monospace 9 pt; any other font type gives the system message box font.
        /// </summary>
        public MsgBox(FormFormat format, TelneVoFontType descriptionFontType)
        {
            Sizable = false;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            BackColor = Color.White;

            // Error, Question and Warning have their own icons; Information, and any other value,
            // shows the information icon.
            var icon = format == FormFormat.Error ? SystemIcons.Error : format == FormFormat.Question ? SystemIcons.Question : format == FormFormat.Warning ? SystemIcons.Warning : SystemIcons.Information;
            var pictureBox = new PictureBox { Image = icon.ToBitmap(), Size = new Size(32, 32), Margin = new Padding(12) };
            // E.g. a form font of 8 pt gives a 10 pt bold message.
            m_LabelMessage.Font = new Font(Font.FontFamily, Font.Size * 1.25F, FontStyle.Bold);
            m_LabelDescription.Font = descriptionFontType == TelneVoFontType.SIMSUN
                ? (FontFamily.Families.Any(_family => _family.Name == "SimSun") ? new Font("SimSun", 9F) : new Font(FontFamily.GenericMonospace, 9F))
                : SystemFonts.MessageBoxFont;
            foreach (var label in new[] { m_LabelMessage, m_LabelDescription }) { label.AutoSize = true; label.Margin = new Padding(0, 12, 12, 0); }
            m_TextBoxDetails.Multiline = m_TextBoxDetails.ReadOnly = true;
            m_TextBoxDetails.ScrollBars = ScrollBars.Both;
            m_TextBoxDetails.WordWrap = false;
            m_TextBoxDetails.Font = new Font(FontFamily.GenericMonospace, 9F);
            m_TextBoxDetails.Dock = DockStyle.Fill;
            m_TextBoxDetails.Visible = false;

            // Right to left puts the first added button at the right edge, so Yes sits right of No
            // and Details, added last, is leftmost.
            m_PanelButtons.FlowDirection = FlowDirection.RightToLeft;
            m_PanelButtons.AutoSize = true;
            m_PanelButtons.Dock = DockStyle.Fill;
            m_PanelButtons.BackColor = SystemColors.Control;
            m_PanelButtons.Padding = new Padding(6);
            // In a Question box Enter answers Yes and Escape answers No; otherwise both keys close
            // with OK.
            if (format == FormFormat.Question) { AcceptButton = addButton("Yes", DialogResult.Yes); CancelButton = addButton("No", DialogResult.No); }
            else { AcceptButton = CancelButton = addButton("OK", DialogResult.OK); }
            m_ButtonDetails.Text = "Details";
            m_ButtonDetails.Click += (_sender, _e) => showDetails(!m_TextBoxDetails.Visible);
            m_PanelButtons.Controls.Add(m_ButtonDetails);

            m_TableLayoutPanel.Dock = DockStyle.Fill;
            m_TableLayoutPanel.ColumnCount = 2;
            m_TableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            m_TableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            // Rows are message, description, details (the only percent row, so it takes any extra
            // height) and buttons.
            m_TableLayoutPanel.RowCount = 4;
            m_TableLayoutPanel.RowStyles.Add(new RowStyle());
            m_TableLayoutPanel.RowStyles.Add(new RowStyle());
            m_TableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            m_TableLayoutPanel.RowStyles.Add(new RowStyle());
            m_TableLayoutPanel.Controls.Add(pictureBox, 0, 0);
            // The icon spans the message and description rows.
            m_TableLayoutPanel.SetRowSpan(pictureBox, 2);
            m_TableLayoutPanel.Controls.Add(m_LabelMessage, 1, 0);
            m_TableLayoutPanel.Controls.Add(m_LabelDescription, 1, 1);
            m_TableLayoutPanel.Controls.Add(m_TextBoxDetails, 0, 2);
            m_TableLayoutPanel.SetColumnSpan(m_TextBoxDetails, 2);
            m_TableLayoutPanel.Controls.Add(m_PanelButtons, 0, 3);
            m_TableLayoutPanel.SetColumnSpan(m_PanelButtons, 2);
            Controls.Add(m_TableLayoutPanel);
        }

        /// <summary>
        /// Shows the box modally and returns the button that closed it.
        /// </summary>
        public new DialogResult Show(IWin32Window owner) => ShowDialog(owner);

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Decided at load, so ErrorDetails set after the box opens never shows the button.
            m_ButtonDetails.Visible = ErrorDetails.IsMeaningful() && !HideDetailsButton;
            // Sized to the text: the labels wrap at the width, the details row starts at 0 high.
            int width = (int)WidthType;
            if (!FixedWidth)
            {
                var textWidth = new[] { m_LabelMessage, m_LabelDescription }.Max(_label => TextRenderer.MeasureText(_label.Text ?? "", _label.Font).Width);
                // E.g. Normal width with a 500-pixel line: max(400, 580) is 580, then capped at
                // nine tenths of the screen's working width.
                width = Math.Min(Math.Max(width, textWidth + 80), Screen.FromControl(this).WorkingArea.Width * 9 / 10);
            }
            // Width less 70 leaves room for the icon column and margins; a height of 0 sets no
            // height limit, so the labels wrap and grow downward.
            foreach (var label in new[] { m_LabelMessage, m_LabelDescription }) { label.MaximumSize = new Size(width - 70, 0); }
            ClientSize = new Size(width, m_TableLayoutPanel.GetPreferredSize(new Size(width, 0)).Height);
            // The user cannot shrink the box below the size it opened with.
            MinimumSize = Size;
        }

        private TorlaDex addButton(string text, DialogResult result)
        {
            var button = new TorlaDex { Text = text, DialogResult = result };
            m_PanelButtons.Controls.Add(button);
            return button;
        }
        private void showDetails(bool show)
        {
            m_TextBoxDetails.Visible = show;
            // The minimum is cleared first so closing the details can reduce the height, then set
            // again to the new size.
            MinimumSize = Size.Empty;
            Height += show ? DetailsHeight : -DetailsHeight;
            MinimumSize = Size;
        }
    }

    public static class YesNoMsgBox
    {
        /// <summary>
        /// Asks a question with Yes and No; true when the user answers Yes.
        /// </summary>
        public static bool Show(Form form, string message, string caption, string description)
        {
            // The using block disposes the dialog once the modal loop returns.
            using (var msgBox = new MsgBox(MsgBox.FormFormat.Question, TelneVoFontType.MessageBoxDesc) { Caption = caption, Message = message, Description = description })
            {
                return msgBox.Show(form) == DialogResult.Yes;
            }
        }
    }
}
