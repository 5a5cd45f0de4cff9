using System.ComponentModel;

namespace TelneVo.Library.GUI
{
    partial class ColoredTextBox
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        #region(designer related part)

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_FastColoredTextBox = new FastColoredTextBox();
            this.SuspendLayout();
            // 
            // m_FastColoredTextBox
            // 
            this.m_FastColoredTextBox.AutoScrollMinSize = new System.Drawing.Size(158, 15);
            this.m_FastColoredTextBox.AutoSize = true;
            this.m_FastColoredTextBox.BackBrush = null;
            this.m_FastColoredTextBox.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.m_FastColoredTextBox.DisabledColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(180)))), ((int)(((byte)(180)))), ((int)(((byte)(180)))));
            this.m_FastColoredTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_FastColoredTextBox.Location = new System.Drawing.Point(0, 0);
            this.m_FastColoredTextBox.Margin = new System.Windows.Forms.Padding(0);
            this.m_FastColoredTextBox.Name = "m_FastColoredTextBox";
            this.m_FastColoredTextBox.Paddings = new System.Windows.Forms.Padding(0);
            this.m_FastColoredTextBox.SelectionColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(255)))));
            this.m_FastColoredTextBox.Size = new System.Drawing.Size(150, 150);
            this.m_FastColoredTextBox.TabIndex = 0;
            // 
            // ColoredTextBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_FastColoredTextBox);
            this.Name = "ColoredTextBox";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private FastColoredTextBox m_FastColoredTextBox;
        #endregion
    }
}
