using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace TelneVo.Library.GUI
{
    /// <summary>
    /// A combo box whose list is a drop-down of check boxes. The text field shows the checked
    /// items, separated by ValueSeparator; Escape in the drop-down restores the check states it
    /// opened with, and Enter or a click elsewhere keeps them.
    /// </summary>
    public class CheckedComboBox : ComboBox
    {
        private CheckedComboBoxDropDown m_DropDown;

        public string ValueSeparator { get; set; } = ", ";
        public bool CheckOnClick { get => m_DropDown.CheckOnClick; set => m_DropDown.CheckOnClick = value; }
        public IEnumerable<object> CheckedItems => m_DropDown.CheckedItems;
        /// <summary>
        /// Whether the check states differ from those the drop-down last opened with.
        /// </summary>
        public bool ValueChanged => m_DropDown.ValueChanged;

        public CheckedComboBox()
        {
            // Enter and Escape reach the drop-down's OnKeyDown while one of its check boxes has
            // the focus.
            m_DropDown = new CheckedComboBoxDropDown(this) { KeyPreview = true, CheckOnClick = true };
            ReadOnlyTextField = true;
        }

        public void AddItem(object item, CheckState initialState = CheckState.Unchecked)
        {
            m_DropDown.AddItem(item, initialState);
            updateText();
        }
        public CheckState GetItemCheckState(int index) => m_DropDown.GetItemCheckState(index);
        public void SetItemCheckState(int index, CheckState state)
        {
            m_DropDown.SetItemCheckState(index, state);
            updateText();
        }

        /// <summary>
        /// Opens the check box drop-down below the text field, as wide as the box.
        /// </summary>
        public void ShowDropDown()
        {
            if (m_DropDown.Visible) { return; }

            // One check box row each, up to MaxDropDownItems, and the panel's padding.
            var rows = Math.Max(1, Math.Min(m_DropDown.Items.Count(), MaxDropDownItems));
            var clientSize = new Size(Width, rows * (m_DropDown.Font.Height + 5) + 6);
            m_DropDown.Location = PointToScreen(new Point(0, Height));
            m_DropDown.Show(FindForm());
            m_DropDown.ClientSize = clientSize;
            // Mono draws a tool window's caption inside the size it computed: grow by what is missing.
            m_DropDown.Height += clientSize.Height - m_DropDown.ClientSize.Height;
            m_DropDown.Activate();
        }

        /// <summary>
        /// Called by the drop-down once it has closed: the text shows the check states and
        /// DropDownClosed is raised.
        /// </summary>
        internal void HandleDropDownClosed(CheckedComboBoxEventArgs e)
        {
            updateText();
            base.OnDropDownClosed(e);
        }

        protected override void OnDropDown(EventArgs e)
        {
            base.OnDropDown(e);
            // The box's own (empty) list closes again and the check boxes open in its place.
            BeginInvoke((Action)(() => { DroppedDown = false; ShowDropDown(); }));
        }
        /// <summary>
        /// Only the check box drop-down raises DropDownClosed, through HandleDropDownClosed.
        /// </summary>
        protected override void OnDropDownClosed(EventArgs e) { }
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Down) { ShowDropDown(); e.Handled = true; }
            base.OnKeyDown(e);
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing) { m_DropDown.Dispose(); }
            base.Dispose(disposing);
        }

        private void updateText() => Text = string.Join(ValueSeparator, CheckedItems);
    }

    public class CheckedComboBoxEventArgs : EventArgs
    {
        /// <summary>
        /// The event that closed the drop-down, or null.
        /// </summary>
        public EventArgs OriginalEventArgs { get; }
        /// <summary>
        /// True keeps the check states made in the drop-down, false restores those it opened with.
        /// </summary>
        public bool AssignValues { get; }

        public CheckedComboBoxEventArgs(EventArgs e, bool assignValues)
        {
            OriginalEventArgs = e;
            AssignValues = assignValues;
        }
    }
}
