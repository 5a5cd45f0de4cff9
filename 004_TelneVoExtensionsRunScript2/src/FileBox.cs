/*
 * A toolbar control that passes its tab and file button clicks to the owner as events and keeps a
 * drop-down whose item 0 stands for the user's own script, followed by batch commands. The
 * constructor seeds that blank item 0, and OnLoad appends ProgramData.BatchCmds after it, so every
 * index from 1 up is a batch command. Selecting a batch command turns off Open and Save and raises
 * CurrentScriptChanged. Two layout handlers recompute the drop-down's top margin so it stays
 * vertically centered in the row.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using TelneVo.Data;
using TelneVo.Library;
using TelneVo.Library.GUI;
using TelneVo.User;

namespace TelneVo.Extensions.RunScript2
{
    internal partial class FileBox : ExtUserControlBase
    {
        public event EventHandler CurrentScriptChanged = null;
        public event EventHandler NewTabClick = null;
        public event EventHandler CloseTabClick = null;
        public event EventHandler OpenClick = null;
        public event EventHandler SaveClick = null;
        public event EventHandler SaveAsClick = null;

        #region Properties
        [Browsable(false)]
        public string SelectedBatchCmd
        {
            get
            {
                // A value is returned only when the selection is a BatchCmd at index 1 or above.
                // The user-script entry and any non-BatchCmd item both give null.
                if (!IsUserScript)
                    if (m_ComboBoxBatchCmds.SelectedItem is BatchCmd selected_BatchCmd)
                        return selected_BatchCmd.Text;
                return null;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsUserScript
        {
            // An index of -1, meaning nothing is selected, also counts as the user script.
            get => m_ComboBoxBatchCmds.SelectedIndex <= 0;
            // Assigning false does nothing. Only true changes the selection, moving it back to
            // item 0.
            set { if (value) m_ComboBoxBatchCmds.SelectedIndex = 0; }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string UserScriptItemText
        {
            // This relies on item 0 existing, which the constructor guarantees.
            get => m_ComboBoxBatchCmds.Items[0].ToString();
            set
            {
                using (m_ComboBoxBatchCmds.UpdatingFlag())
                    m_ComboBoxBatchCmds.Items[0] = value;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool SaveButtonEnabled
        {
            get => m_ButtonSave.Enabled;
            set => m_ButtonSave.Enabled = value;
        }
        #endregion

        #region Constructors
        public FileBox()
        {
            InitializeComponent();

            // Every index check in this class depends on this blank entry staying at index 0.
            using (m_ComboBoxBatchCmds.UpdatingFlag())
            {
                m_ComboBoxBatchCmds.Items.Clear();
                m_ComboBoxBatchCmds.Items.Add(""); // user script
                m_ComboBoxBatchCmds.SelectedIndex = 0;
            }
        }
        #endregion

        #region Event handlers
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            m_ComboBoxBatchCmds.BeginUpdate();

            if (DesignMode)
            {
                m_ComboBoxBatchCmds.Visible = true;
            }
            else
            {
                // With no batch commands the drop-down is hidden and only the user-script item
                // remains. Otherwise, its visibility follows UserConfigs.ExecParams.EngMode.
                if (ProgramData.BatchCmds.NullOrEmpty())
                {
                    m_ComboBoxBatchCmds.Visible = false;
                }
                else
                {
                    m_ComboBoxBatchCmds.Visible = UserConfigs.ExecParams.EngMode;
                    m_ComboBoxBatchCmds.Items.AddRange(ProgramData.BatchCmds.ToArray());
                }
            }
           
            m_ComboBoxBatchCmds.EndUpdate();
        }

        // Keep `m_ComboBoxBatchCmds` vertically centerized.
        private void verticallyCenterizeComboBoxBatchCmds()
        {
            int x = m_ComboBoxBatchCmds.Margin.Left;
            // For example, a 32 px panel and a 23 px combo box give 9, and DivRoundUp(2) makes a
            // top margin of 5. The bottom margin is zeroed, so only the top margin sets the
            // position.
            int y = (m_TableLayoutPanelRoot.ClientSize.Height - m_ComboBoxBatchCmds.Height).DivRoundUp(2);
            int w = m_ComboBoxBatchCmds.Margin.Right;
            int h = 0;
            m_ComboBoxBatchCmds.Margin = new Padding(x, y, w, h);
        }

        private void TableLayoutPanelRoot_ClientSizeChanged(object sender, EventArgs e)
        {
            verticallyCenterizeComboBoxBatchCmds();
        }

        private void ComboBoxBatchCmds_SizeChanged(object sender, EventArgs e)
        {
            verticallyCenterizeComboBoxBatchCmds();
        }

        private void ComboBoxBatchCmds_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Open and Save are enabled only for the user script, while Save As is left unchanged.
            m_ButtonOpen.Enabled = IsUserScript;
            m_ButtonSave.Enabled = IsUserScript;
            // Owners are notified only after the button states match the new selection.
            CurrentScriptChanged.SafeInvoke(this);
        }

        private void ButtonNewTab_Click(object sender, EventArgs e)
        {
            NewTabClick.SafeInvoke(this);
        }

        private void ButtonCloseTab_Click(object sender, EventArgs e)
        {
            CloseTabClick.SafeInvoke(this);
        }

        private void ButtonOpen_Click(object sender, EventArgs e)
        {
            OpenClick.SafeInvoke(this);
        }

        private void ButtonSave_Click(object sender, EventArgs e)
        {
            SaveClick.SafeInvoke(this);
        }

        private void ButtonSaveAs_Click(object sender, EventArgs e)
        {
            SaveAsClick.SafeInvoke(this);
        }
        #endregion
    }
}
