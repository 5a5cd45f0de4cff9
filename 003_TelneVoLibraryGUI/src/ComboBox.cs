using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace TelneVo.Library.GUI
{
    public class ComboBox : System.Windows.Forms.ComboBox
    {
        private Tap m_UpdatingTap = new Tap();
        private HorizontalAlignment m_TextAlign = HorizontalAlignment.Left;
        private HorizontalAlignment m_TextAlignDropDownList = HorizontalAlignment.Left;

        /// <summary>
        /// When set, typing does not change the text field; items are still picked from the list.
        /// </summary>
        [DefaultValue(false)]
        public bool ReadOnlyTextField { get; set; }
        /// <summary>
        /// TextAlign aligns the item texts of an editable box, TextAlignDropDownList those of a
        /// DropDownList box. Any alignment other than Left draws the items here (owner draw).
        /// </summary>
        [DefaultValue(HorizontalAlignment.Left)]
        public HorizontalAlignment TextAlign { get => m_TextAlign; set { m_TextAlign = value; updateDrawMode(); } }
        [DefaultValue(HorizontalAlignment.Left)]
        public HorizontalAlignment TextAlignDropDownList { get => m_TextAlignDropDownList; set { m_TextAlignDropDownList = value; updateDrawMode(); } }

        /// <summary>
        /// SelectedIndexChanged is not raised while the returned flag is held, so code can change
        /// the items and the selection without the handlers running.
        /// </summary>
        public IDisposable UpdatingFlag() => m_UpdatingTap.GetOneTimeFlag();

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            if (m_UpdatingTap.IsSuspended) { return; }
            base.OnSelectedIndexChanged(e);
        }
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            if (ReadOnlyTextField) { e.Handled = true; }
            base.OnKeyPress(e);
        }
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            base.OnDrawItem(e);
            if (e.Index < 0) { return; }

            var align = DropDownStyle == ComboBoxStyle.DropDownList ? TextAlignDropDownList : TextAlign;
            var flags = TextFormatFlags.VerticalCenter | (align == HorizontalAlignment.Center ? TextFormatFlags.HorizontalCenter : align == HorizontalAlignment.Right ? TextFormatFlags.Right : TextFormatFlags.Left);
            e.DrawBackground();
            TextRenderer.DrawText(e.Graphics, GetItemText(Items[e.Index]), e.Font, e.Bounds, e.ForeColor, flags);
            e.DrawFocusRectangle();
        }

        private void updateDrawMode()
        {
            DrawMode = (TextAlign == HorizontalAlignment.Left && TextAlignDropDownList == HorizontalAlignment.Left) ? DrawMode.Normal : DrawMode.OwnerDrawFixed;
        }
    }
}
