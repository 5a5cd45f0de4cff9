/*
 * Shows a caller-supplied list of objects as a vertical stack of radio buttons, one per item, each
 * labelled with ToString and holding its item in Tag. Every change to the list rebuilds all
 * buttons in a one-column table whose last row is a filler. The selection is read and set by index
 * or by item through those buttons. While ItemUpdateTap is suspended, rebuilds and
 * SelectedItemChanged are held back, and resuming it triggers one rebuild.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using LookAndFeel;

namespace TelneVo.Library.GUI
{
    public class VRadioButtonBox : TelneVoUserControlBase
    {
        private IContainer components;
        private TableLayoutPanel m_TableLayoutPanelRoot;
        private SydaTra m_ToolTip;

        public event EventHandler SelectedItemChanged;

        /// <summary>
        /// Subtracts the trailing filler row that refreshRadioButtons always appends.
        /// </summary>
        private int NumOfRadioButtons => (m_TableLayoutPanelRoot.RowCount - 1).LimitMin(0);
        /// <summary>
        /// Casts the control in column 0 of each row except the last, so every row but the filler
        /// must hold an ADIRadioButton.
        /// </summary>
        private IEnumerable<ADIRadioButton> RadioButtons
        {
            get
            {
                for (int row = 0; row < m_TableLayoutPanelRoot.RowCount - 1; row++)
                {
                    yield return (ADIRadioButton)m_TableLayoutPanelRoot.GetControlFromPosition(0, row);
                }
                yield break;
            }
        }
        /// <summary>
        /// SingleOrDefault throws if two buttons are checked at once; the SelectedIndex setter
        /// unchecks all the others to avoid that.
        /// </summary>
        private ADIRadioButton CheckedRadioButton => RadioButtons.SingleOrDefault(_radioButton => _radioButton.Checked);

        [Browsable(false)]
        public Tap ItemUpdateTap => m_ItemUpdateTap;
        [Browsable(false)]
        public IEnumerable<object> Items => RadioButtons.Select(_radioButton => _radioButton.Tag);
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int SelectedIndex
        {
            get => RadioButtons.IndexOf(_radioButton => _radioButton.Checked);
            set
            {
                // Any index outside 0 to count-1 clears the selection: with three items, both -1
                // and 3 uncheck every button.
                if (value < 0 || value >= NumOfRadioButtons)
                {
                    RadioButtons.ForEach(_radioButton => _radioButton.Checked = false);
                }
                else
                {
                    // The other buttons are unchecked here too, since without AutoCheck the
                    // radio buttons leave the previous one checked.
                    RadioButtons.Where((_radioButton, _index) => _index != value).ForEach(_radioButton => _radioButton.Checked = false);
                    RadioButtons.ElementAt(value).Checked = true;
                }
            }
        }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object SelectedItem
        {
            get => CheckedRadioButton?.Tag;
            set
            {
                // Null clears the selection. Otherwise the button whose Tag equals value is
                // selected through SelectedIndex, which clears every button if the index found is
                // out of range.
                if (value == null)
                {
                    SelectedIndex = -1;
                }
                else
                {
                    SelectedIndex = RadioButtons.IndexOf(_radioButton => _radioButton.Tag.Equals(value));
                }
            }
        }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool AutoCheck
        {
            // Kept in m_AutoCheck, so the buttons built later take it too.
            get => m_AutoCheck;
            set { m_AutoCheck = value; RadioButtons.ForEach(_radioButton => _radioButton.AutoCheck = value); }
        }

        private bool m_AutoCheck = true;
        /// <summary>
        /// Buttons are recreated from this list on every rebuild, so the list, not the controls,
        /// holds the items.
        /// </summary>
        private List<object> m_Items = new List<object>();
        private Tap m_ItemUpdateTap = new Tap();

        public VRadioButtonBox()
        {
            InitializeComponent();

            // Rebuilds the table from the empty list, replacing the designer's rows and column
            // styles.
            Clear();

            m_ItemUpdateTap.Suspended += onItemUpdateSuspended;
            m_ItemUpdateTap.Resumed += onItemUpdateResumed;
        }

        public override Size GetPreferredSize(Size proposedSize)
        {
            return m_TableLayoutPanelRoot.GetPreferredSize(proposedSize);
        }
        /// <summary>
        /// Each call to Clear or AddItem rebuilds every button. Suspending ItemUpdateTap first lets
        /// many items be added with a single rebuild on resume.
        /// </summary>
        public void Clear()
        {
            m_Items.Clear();
            refreshRadioButtons();
        }
        public void AddItem(object item)
        {
            m_Items.Add(item);
            refreshRadioButtons();
        }

        /// <summary>
        /// New buttons start unchecked, so any previous selection is lost on every rebuild;
        /// AutoCheck is copied from m_AutoCheck.
        /// </summary>
        private void refreshRadioButtons()
        {
            if (m_ItemUpdateTap.IsSuspended) return;

            SuspendLayout();
            m_TableLayoutPanelRoot.SuspendLayout();

            m_TableLayoutPanelRoot.DeleteAllCells(true);
            m_TableLayoutPanelRoot.ColumnCount = 1;
            m_TableLayoutPanelRoot.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));

            foreach (object item in m_Items)
            {
                int r;
                ADIRadioButton radioButton = new ADIRadioButton();
                radioButton.Tag = item;
                radioButton.AutoCheck = AutoCheck;
                radioButton.Text = item.ToString();
                radioButton.Margin = Padding.Empty;
                radioButton.AutoSize = true;
                radioButton.Dock = DockStyle.Fill;
                radioButton.CheckedChanged += onRadioButtonCheckedChanged;

                // r takes RowCount before the increment, so each button lands in the row just
                // added and the items keep their list order.
                r = m_TableLayoutPanelRoot.RowCount++;

                m_TableLayoutPanelRoot.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                m_TableLayoutPanelRoot.Controls.Add(radioButton, 0, r);
            }

            // The final Percent row absorbs spare height, keeping the buttons packed at the top,
            // and it is the row that RadioButtons and NumOfRadioButtons leave out.
            m_TableLayoutPanelRoot.RowCount++;
            m_TableLayoutPanelRoot.RowStyles.Add(new RowStyle(SizeType.Percent, 100));

            m_TableLayoutPanelRoot.ResumeLayout(false);
            m_TableLayoutPanelRoot.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        private void onItemUpdateResumed(object sender, EventArgs e)
        {
            refreshRadioButtons();
        }
        private void onItemUpdateSuspended(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Raised for every button whose CheckedChanged fires, including the ones being unchecked,
        /// so one selection change can raise it more than once.
        /// </summary>
        private void onRadioButtonCheckedChanged(object sender, EventArgs e)
        {
            if (m_ItemUpdateTap.IsSuspended) return;
            SelectedItemChanged.SafeInvoke(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            m_TableLayoutPanelRoot = new TelneVo.Library.GUI.TableLayoutPanel(components);
            m_ToolTip = new TelneVo.Library.GUI.SydaTra(components);
            SuspendLayout();
            // 
            // m_TableLayoutPanelRoot
            // 
            m_TableLayoutPanelRoot.AutoSize = true;
            m_TableLayoutPanelRoot.BackColor = System.Drawing.Color.White;
            m_TableLayoutPanelRoot.ColumnCount = 1;
            m_TableLayoutPanelRoot.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            m_TableLayoutPanelRoot.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            m_TableLayoutPanelRoot.Dock = System.Windows.Forms.DockStyle.Fill;
            m_TableLayoutPanelRoot.Location = new System.Drawing.Point(0, 0);
            m_TableLayoutPanelRoot.Margin = new System.Windows.Forms.Padding(0);
            m_TableLayoutPanelRoot.Name = "m_TableLayoutPanelRoot";
            m_TableLayoutPanelRoot.RowCount = 1;
            m_TableLayoutPanelRoot.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            m_TableLayoutPanelRoot.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            m_TableLayoutPanelRoot.Size = new System.Drawing.Size(150, 150);
            m_TableLayoutPanelRoot.TabIndex = 0;
            // 
            // VRadioButtonBox
            // 
            Controls.Add(m_TableLayoutPanelRoot);
            Name = "VRadioButtonBox";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
