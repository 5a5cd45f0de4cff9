using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace TelneVo.Library.GUI
{
    partial class CheckedComboBoxDropDown
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        #region(designer related part)
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) { components.Dispose(); }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.m_Panel = new Panel();
            this.m_TableLayoutPanel = new TableLayoutPanel();

            this.m_Panel.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_Panel
            // 
            this.m_Panel.AutoScroll = true;
            this.m_Panel.AutoSize = true;
            this.m_Panel.Controls.Add(this.m_TableLayoutPanel);
            this.m_Panel.Dock = DockStyle.Fill;
            this.m_Panel.Location = new Point(0, 0);
            this.m_Panel.Margin = new Padding(0);
            this.m_Panel.Name = "m_Panel";
            this.m_Panel.Padding = new Padding(4, 3, 4, 3);
            this.m_Panel.Size = new Size(284, 262);
            this.m_Panel.TabIndex = 0;
            // 
            // m_TableLayoutPanel
            // 
            this.m_TableLayoutPanel.AutoSize = true;
            this.m_TableLayoutPanel.ColumnCount = 1;
            this.m_TableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.m_TableLayoutPanel.Dock = DockStyle.Top;
            this.m_TableLayoutPanel.Location = new Point(4, 3);
            this.m_TableLayoutPanel.Margin = new Padding(0);
            this.m_TableLayoutPanel.Name = "m_TableLayoutPanel";
            this.m_TableLayoutPanel.RowCount = 1;
            this.m_TableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.m_TableLayoutPanel.Size = new Size(276, 0);
            this.m_TableLayoutPanel.TabIndex = 0;
            // 
            // CheckedComboBoxDropDown
            // 
            this.ClientSize = new Size(284, 262);
            this.Controls.Add(this.m_Panel);
            this.Name = "CheckedComboBoxDropDown";
            this.m_Panel.ResumeLayout(false);
            this.m_Panel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private Panel m_Panel;
        private TableLayoutPanel m_TableLayoutPanel;
        #endregion
    }
}
