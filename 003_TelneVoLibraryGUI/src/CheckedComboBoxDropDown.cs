/*
 * Shows a borderless tool-window drop-down with one check box per item, keeping each item paired
 * with its check box in m_Tuples. Items are added first. OnLoad then lays the boxes out as rows of
 * a single-column table, and OnActivated records a snapshot of their check states. Closing through
 * Deactivate, Return or Escape either keeps the new states or restores that snapshot. It then
 * returns focus to the parent combo box and calls its HandleDropDownClosed. Clicks and state
 * changes on the boxes are forwarded through ItemClick and ItemCheckStateChanged, passing the
 * matching item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

using LookAndFeel;

namespace TelneVo.Library.GUI
{
    internal partial class CheckedComboBoxDropDown : TelneVoFormBase
    {
        private CheckedComboBox m_ParentCheckedComboBox;
        /// <summary>
        /// Snapshot of the check states taken in OnActivated; ValueChanged compares against it and
        /// CloseDropdown(false) restores from it.
        /// </summary>
        private CheckState[] m_CheckedStates;

        public event EventHandler ItemClick;
        public event EventHandler ItemCheckStateChanged;

        public bool CheckOnClick { get; set; }

        public IEnumerable<object> Items => m_Tuples.Select(_tuple => _tuple.Item1);
        public IEnumerable<object> CheckedItems => m_Tuples.Where(_tuple => _tuple.Item2.Checked).Select(_tuple => _tuple.Item1);
        /// <summary>
        /// IndexOf finds each checked tuple's position by scanning the list, so the result follows
        /// the order in which items were added.
        /// </summary>
        public IEnumerable<int> CheckedIndices => m_Tuples.Where(_tuple => _tuple.Item2.Checked).Select(_tuple => m_Tuples.IndexOf(_tuple));
        /// <summary>
        /// False when no snapshot exists yet or the item count has changed since it was taken. For
        /// example, snapshot [Unchecked, Checked] against current [Checked, Checked] gives true.
        /// </summary>
        public bool ValueChanged
        {
            get
            {
                if (m_CheckedStates.NullOrEmpty()) { return false; }
                if (m_CheckedStates.Length != m_Tuples.Count) { return false; }
                return !m_CheckedStates.SequenceEqual(m_Tuples.Select(_tuple => _tuple.Item2.CheckState));
            }
        }

        #region(requierd Form stuff)
        /// <summary>
        /// These Form properties are hidden from the designer and get private setters, so only the
        /// constructor below fixes the window style.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public new bool ControlBox { get { return base.ControlBox; } private set { base.ControlBox = value; } }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public new bool MinimizeBox { get { return base.MinimizeBox; } private set { base.MinimizeBox = value; } }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public new bool ShowInTaskbar { get { return base.ShowInTaskbar; } private set { base.ShowInTaskbar = value; } }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public new FormBorderStyle FormBorderStyle { get { return base.FormBorderStyle; } private set { base.FormBorderStyle = value; } }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public new FormStartPosition StartPosition { get { return base.StartPosition; } private set { base.StartPosition = value; } }
        #endregion

        #region(private part)
        private List<Tuple<object, ADICheckBox>> m_Tuples = new List<Tuple<object, ADICheckBox>>();
        /// <summary>
        /// Starts true so a CloseDropdown call before the first activation does nothing;
        /// OnActivated clears it.
        /// </summary>
        private bool m_DropDownClosed = true;

        private CheckedComboBoxDropDown() : base()
        {
            InitializeComponent();

            #region(requierd Form stuff)
            ControlBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.Manual;
            #endregion
        }

        public CheckedComboBoxDropDown(CheckedComboBox parent) : this()
        {
            m_ParentCheckedComboBox = parent;
        }

        public void ClearAllItems()
        {
            // The check boxes are disposed before the list is cleared, so removed items leave no
            // live controls behind.
            m_Tuples.ForEach(_tuple => _tuple.Item2.Dispose());
            m_Tuples.Clear();
        }

        public void AddItem(object item, CheckState initialState = CheckState.Unchecked)
        {
            ADICheckBox tmpCheckBox = new ADICheckBox();
            tmpCheckBox.Tag = item;
            tmpCheckBox.Text = item.ToString();
            tmpCheckBox.CheckState = initialState;
            // With AutoCheck off, a click does not change the box by itself; CheckBox_Click
            // changes it only when CheckOnClick is set.
            tmpCheckBox.AutoCheck = false;
            tmpCheckBox.Margin = Padding.Empty;
            // Tab order is one-based by position of addition: the first item gets 1, the second 2.
            tmpCheckBox.TabIndex = m_Tuples.Count + 1;
            tmpCheckBox.TabStop = true;
            tmpCheckBox.Click += CheckBox_Click;
            tmpCheckBox.CheckStateChanged += CheckBox_CheckStateChanged;

            m_Tuples.Add(new Tuple<object, ADICheckBox>(item, tmpCheckBox));
        }
        public void AddItems(IEnumerable<object> items)
        {
            foreach (var item in items) { AddItem(item, CheckState.Unchecked); }
        }

        /// <summary>
        /// Items are looked up by reference. An item not in the list yields index -1, which the
        /// index overload rejects with ArgumentOutOfRangeException.
        /// </summary>
        public CheckState GetItemCheckState(object item) => GetItemCheckState(TupleIndexOfItem(item));
        public void SetItemCheckState(object item, CheckState state) => SetItemCheckState(TupleIndexOfItem(item), state);
        public CheckState GetItemCheckState(int index)
        {
            if ((index < 0) || (index >= m_Tuples.Count)) { throw Exceptions.New<ArgumentOutOfRangeException>(); }

            return m_Tuples[index].Item2.CheckState;
        }
        public void SetItemCheckState(int index, CheckState state)
        {
            if ((index < 0) || (index >= m_Tuples.Count)) { throw Exceptions.New<ArgumentOutOfRangeException>(); }

            m_Tuples[index].Item2.CheckState = state;
        }

        public void CloseDropdown(bool enactChanges)
        {
            if (m_DropDownClosed) { return; }

            // The snapshot is restored only if it exists and still matches the item count;
            // otherwise the current states stay even when enactChanges is false.
            if (!enactChanges && m_CheckedStates.NotEmpty() && (m_CheckedStates.Length == m_Tuples.Count))
            { for (int i = 0; i < m_Tuples.Count; ++i) { m_Tuples[i].Item2.CheckState = m_CheckedStates[i]; } }

            m_DropDownClosed = true;
            m_ParentCheckedComboBox.Focus();
            Hide();

            m_ParentCheckedComboBox.HandleDropDownClosed(new CheckedComboBoxEventArgs(null, false));
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            
            // With no items, the designer's empty table is left as it is.
            if (m_Tuples.Count <= 0) { return; }

            this.SuspendLayout();
            m_TableLayoutPanel.SuspendLayout();

            // Rows are rebuilt from scratch so the table holds exactly one row per tuple, in list
            // order.
            m_TableLayoutPanel.Controls.Clear();
            m_TableLayoutPanel.RowCount = 0;
            m_TableLayoutPanel.RowStyles.Clear();

            foreach (var tuple in m_Tuples)
            {
                tuple.Item2.AutoSize = true;
                tuple.Item2.Dock = DockStyle.Fill;

                m_TableLayoutPanel.RowStyles.Add(new RowStyle());
                // The postfix increment places the box in the current row count and then grows it.
                // The third box goes to row 2 and leaves RowCount at 3.
                m_TableLayoutPanel.Controls.Add(tuple.Item2, 0, m_TableLayoutPanel.RowCount++);
            }

            m_TableLayoutPanel.ResumeLayout(false);
            m_TableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            m_DropDownClosed = false;

            // Taken on each activation, so Escape reverts only the changes made since the
            // drop-down was last activated.
            m_CheckedStates = m_Tuples.Select(_tuple => _tuple.Item2.CheckState).ToArray();

            Focus();
        }

        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);
            // Passing CheckedComboBoxEventArgs through the EventArgs parameter lets a caller
            // choose via AssignValues whether to keep changes; plain deactivation always keeps
            // them.
            if ((object)e is CheckedComboBoxEventArgs) { CloseDropdown(((CheckedComboBoxEventArgs)(object)e).AssignValues); }
            else { CloseDropdown(true); }
        }
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Return keeps the changes and Escape reverts them; both are handled before the base
            // handler runs.
            if (e.KeyCode == Keys.Return) { CloseDropdown(true); e.Handled = true; }
            else if (e.KeyCode == Keys.Escape) { CloseDropdown(false); e.Handled = true; }

            base.OnKeyDown(e);
        }

        private int TupleIndexOfItem(object item)
        {
            for (int i = 0; i < m_Tuples.Count; ++i) { if (m_Tuples[i].Item1 == item) { return i; } }

            return -1;
        }
        private int TupleIndexOfCheckBox(ADICheckBox checkBox)
        {
            for (int i = 0; i < m_Tuples.Count; ++i) { if (m_Tuples[i].Item2 == checkBox) { return i; } }

            return -1;
        }

        private void CheckBox_Click(object sender, EventArgs e)
        {
            var checkBox = (ADICheckBox)sender;
            var index = TupleIndexOfCheckBox(checkBox);
            // Senders not found in m_Tuples are ignored, so no event is raised for them.
            if (index < 0) { return; }

            // Because AutoCheck is off, this is the only place a click alters the box; a resulting
            // change also raises ItemCheckStateChanged through the handler below.
            if (CheckOnClick) { checkBox.Checked = checkBox.Checked.Toggle(); }
            GUIThreading.RaiseEvent(ItemClick, m_Tuples[index].Item1);
        }
        private void CheckBox_CheckStateChanged(object sender, EventArgs e)
        {
            var checkBox = (ADICheckBox)sender;
            var index = TupleIndexOfCheckBox(checkBox);
            if (index < 0) { return; }

            GUIThreading.RaiseEvent(ItemCheckStateChanged, m_Tuples[index].Item1);
        }
        #endregion
    }
}
