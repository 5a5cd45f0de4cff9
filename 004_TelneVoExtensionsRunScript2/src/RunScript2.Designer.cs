namespace TelneVo.Extensions.RunScript2
{
	using TelneVo.Library.GUI;

	partial class RunScript2
	{
		private System.ComponentModel.IContainer components;
		private TableLayoutPanel m_EditorTableLayoutPanelRoot;
		private TableLayoutPanel m_EditorTableLayoutPanelRight;
		private System.Windows.Forms.ToolTip m_ToolTip;
		private TableLayoutPanel m_EditorTableLayoutPanelLeft;
		private ColoredTextBox m_EditorTextBoxCode;
		private TabControl m_TabControlRoot;
		private TelneVo.Library.GUI.TabPage m_TabPageCodeEditor;
		private TelneVo.Library.GUI.TabPage m_TabPageConsole;
		private StdOutBox m_EditorStdOutBox;
		private ExecutionBox m_EditorExecutionBox;
		private TableLayoutPanel m_TableLayoutPanelRoot;
		private TableLayoutPanel m_TableLayoutPanelTop;
		private LookAndFeel.RALDARENButton m_ButtonHelp;
		private FileBox m_FileBox;
		private TableLayoutPanel m_ConsoleTableLayoutPanelRoot;
		private ConsoleOutput m_ConsoleOutput;
		private ConsoleInput m_ConsoleInput;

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
			this.components = new global::System.ComponentModel.Container();
			this.m_ToolTip = new global::System.Windows.Forms.ToolTip(this.components);
			this.m_TabControlRoot = new global::TelneVo.Library.GUI.TabControl();
			this.m_TabPageConsole = new global::TelneVo.Library.GUI.TabPage();
			this.m_ConsoleTableLayoutPanelRoot = new global::TelneVo.Library.GUI.TableLayoutPanel(this.components);
			this.m_ConsoleInput = new global::TelneVo.Extensions.RunScript2.ConsoleInput();
			this.m_ConsoleOutput = new global::TelneVo.Extensions.RunScript2.ConsoleOutput();
			this.m_TableLayoutPanelRoot = new global::TelneVo.Library.GUI.TableLayoutPanel(this.components);
			this.m_TableLayoutPanelTop = new global::TelneVo.Library.GUI.TableLayoutPanel(this.components);
			this.m_ButtonHelp = new global::LookAndFeel.RALDARENButton();
			this.m_FileBox = new global::TelneVo.Extensions.RunScript2.FileBox();
			this.m_TabControlRoot.SuspendLayout();
			this.m_TabPageConsole.SuspendLayout();
			this.m_ConsoleTableLayoutPanelRoot.SuspendLayout();
			this.m_TableLayoutPanelRoot.SuspendLayout();
			this.m_TableLayoutPanelTop.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_TabControlRoot
			// 
			this.m_TabControlRoot.Controls.Add(this.m_TabPageConsole);
			this.m_TabControlRoot.Dock = global::System.Windows.Forms.DockStyle.Fill;
			this.m_TabControlRoot.Font = new global::System.Drawing.Font("Arial", 9F);
			this.m_TabControlRoot.Location = new global::System.Drawing.Point(0, 32);
			this.m_TabControlRoot.Margin = new global::System.Windows.Forms.Padding(0);
			this.m_TabControlRoot.Name = "m_TabControlRoot";
			this.m_TabControlRoot.SelectedIndex = 0;
			this.m_TabControlRoot.Size = new global::System.Drawing.Size(800, 448);
			this.m_TabControlRoot.TabIndex = 1;
			this.m_TabControlRoot.Selected += new global::System.Windows.Forms.TabControlEventHandler(this.TabControlRoot_Selected);
			// 
			// m_TabPageConsole
			// 
			this.m_TabPageConsole.Controls.Add(this.m_ConsoleTableLayoutPanelRoot);
			this.m_TabPageConsole.Location = new global::System.Drawing.Point(4, 26);
			this.m_TabPageConsole.Name = "m_TabPageConsole";
			this.m_TabPageConsole.Padding = new global::System.Windows.Forms.Padding(3);
			this.m_TabPageConsole.Size = new global::System.Drawing.Size(792, 418);
			this.m_TabPageConsole.TabIndex = 1;
			this.m_TabPageConsole.Text = "Console";
			this.m_TabPageConsole.UseVisualStyleBackColor = true;
			this.m_TabPageConsole.Selected += new global::System.EventHandler(this.TabPageConsole_Selected);
			// 
			// m_ConsoleTableLayoutPanelRoot
			// 
			this.m_ConsoleTableLayoutPanelRoot.AutoSize = true;
			this.m_ConsoleTableLayoutPanelRoot.BackColor = global::System.Drawing.Color.White;
			this.m_ConsoleTableLayoutPanelRoot.ColumnCount = 1;
			this.m_ConsoleTableLayoutPanelRoot.ColumnStyles.Add(new global::System.Windows.Forms.ColumnStyle(global::System.Windows.Forms.SizeType.Percent, 100F));
			this.m_ConsoleTableLayoutPanelRoot.Controls.Add(this.m_ConsoleInput, 0, 0);
			this.m_ConsoleTableLayoutPanelRoot.Controls.Add(this.m_ConsoleOutput, 0, 1);
			this.m_ConsoleTableLayoutPanelRoot.Dock = global::System.Windows.Forms.DockStyle.Fill;
			this.m_ConsoleTableLayoutPanelRoot.Location = new global::System.Drawing.Point(3, 3);
			this.m_ConsoleTableLayoutPanelRoot.Name = "m_ConsoleTableLayoutPanelRoot";
			this.m_ConsoleTableLayoutPanelRoot.RowCount = 2;
			this.m_ConsoleTableLayoutPanelRoot.RowStyles.Add(new global::System.Windows.Forms.RowStyle(global::System.Windows.Forms.SizeType.Percent, 20F));
			this.m_ConsoleTableLayoutPanelRoot.RowStyles.Add(new global::System.Windows.Forms.RowStyle(global::System.Windows.Forms.SizeType.Percent, 80F));
			this.m_ConsoleTableLayoutPanelRoot.RowStyles.Add(new global::System.Windows.Forms.RowStyle(global::System.Windows.Forms.SizeType.Absolute, 20F));
			this.m_ConsoleTableLayoutPanelRoot.Size = new global::System.Drawing.Size(786, 412);
			this.m_ConsoleTableLayoutPanelRoot.TabIndex = 0;
			// 
			// m_ConsoleInput
			// 
			this.m_ConsoleInput.AutoSize = true;
			this.m_ConsoleInput.Code = "";
			this.m_ConsoleInput.Dock = global::System.Windows.Forms.DockStyle.Fill;
			this.m_ConsoleInput.Location = new global::System.Drawing.Point(0, 0);
			this.m_ConsoleInput.Margin = new global::System.Windows.Forms.Padding(0);
			this.m_ConsoleInput.Name = "m_ConsoleInput";
			this.m_ConsoleInput.Size = new global::System.Drawing.Size(786, 82);
			this.m_ConsoleInput.TabIndex = 3;
			this.m_ConsoleInput.InputEngaged += new global::System.EventHandler(this.ConsoleInput_InputEngaged);
			this.m_ConsoleInput.InputSearchBackward += new global::System.EventHandler(this.ConsoleInput_InputSearchBackward);
			this.m_ConsoleInput.InputSearchForward += new global::System.EventHandler(this.ConsoleInput_InputSearchForward);
			// 
			// m_ConsoleOutput
			// 
			this.m_ConsoleOutput.AutoSize = true;
			this.m_ConsoleOutput.Dock = global::System.Windows.Forms.DockStyle.Fill;
			this.m_ConsoleOutput.Location = new global::System.Drawing.Point(0, 82);
			this.m_ConsoleOutput.Margin = new global::System.Windows.Forms.Padding(0);
			this.m_ConsoleOutput.Name = "m_ConsoleOutput";
			this.m_ConsoleOutput.Size = new global::System.Drawing.Size(786, 330);
			this.m_ConsoleOutput.TabIndex = 5;
			this.m_ConsoleOutput.ClearClick += new global::System.EventHandler(this.ConsoleOutput_ClearClick);
			// 
			// m_TableLayoutPanelRoot
			// 
			this.m_TableLayoutPanelRoot.AutoSize = true;
			this.m_TableLayoutPanelRoot.BackColor = global::System.Drawing.Color.White;
			this.m_TableLayoutPanelRoot.ColumnCount = 1;
			this.m_TableLayoutPanelRoot.ColumnStyles.Add(new global::System.Windows.Forms.ColumnStyle(global::System.Windows.Forms.SizeType.Percent, 100F));
			this.m_TableLayoutPanelRoot.Controls.Add(this.m_TableLayoutPanelTop, 0, 0);
			this.m_TableLayoutPanelRoot.Controls.Add(this.m_TabControlRoot, 0, 1);
			this.m_TableLayoutPanelRoot.Dock = global::System.Windows.Forms.DockStyle.Fill;
			this.m_TableLayoutPanelRoot.Location = new global::System.Drawing.Point(0, 0);
			this.m_TableLayoutPanelRoot.Margin = new global::System.Windows.Forms.Padding(0);
			this.m_TableLayoutPanelRoot.Name = "m_TableLayoutPanelRoot";
			this.m_TableLayoutPanelRoot.RowCount = 2;
			this.m_TableLayoutPanelRoot.RowStyles.Add(new global::System.Windows.Forms.RowStyle());
			this.m_TableLayoutPanelRoot.RowStyles.Add(new global::System.Windows.Forms.RowStyle(global::System.Windows.Forms.SizeType.Percent, 100F));
			this.m_TableLayoutPanelRoot.Size = new global::System.Drawing.Size(800, 480);
			this.m_TableLayoutPanelRoot.TabIndex = 2;
			// 
			// m_TableLayoutPanelTop
			// 
			this.m_TableLayoutPanelTop.AutoSize = true;
			this.m_TableLayoutPanelTop.BackColor = global::System.Drawing.Color.White;
			this.m_TableLayoutPanelTop.ColumnCount = 2;
			this.m_TableLayoutPanelTop.ColumnStyles.Add(new global::System.Windows.Forms.ColumnStyle(global::System.Windows.Forms.SizeType.Absolute, 81F));
			this.m_TableLayoutPanelTop.ColumnStyles.Add(new global::System.Windows.Forms.ColumnStyle(global::System.Windows.Forms.SizeType.Percent, 100F));
			this.m_TableLayoutPanelTop.Controls.Add(this.m_ButtonHelp, 0, 0);
			this.m_TableLayoutPanelTop.Controls.Add(this.m_FileBox, 1, 0);
			this.m_TableLayoutPanelTop.Dock = global::System.Windows.Forms.DockStyle.Fill;
			this.m_TableLayoutPanelTop.Location = new global::System.Drawing.Point(0, 0);
			this.m_TableLayoutPanelTop.Margin = new global::System.Windows.Forms.Padding(0);
			this.m_TableLayoutPanelTop.Name = "m_TableLayoutPanelTop";
			this.m_TableLayoutPanelTop.RowCount = 1;
			this.m_TableLayoutPanelTop.RowStyles.Add(new global::System.Windows.Forms.RowStyle(global::System.Windows.Forms.SizeType.Percent, 100F));
			this.m_TableLayoutPanelTop.Size = new global::System.Drawing.Size(800, 32);
			this.m_TableLayoutPanelTop.TabIndex = 2;
			// 
			// m_ButtonHelp
			// 
			this.m_ButtonHelp.AutoSize = true;
			this.m_ButtonHelp.AutoSizeMode = global::System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.m_ButtonHelp.Dock = global::System.Windows.Forms.DockStyle.Fill;
			this.m_ButtonHelp.Location = new global::System.Drawing.Point(3, 3);
			this.m_ButtonHelp.Name = "m_ButtonHelp";
			this.m_ButtonHelp.Size = new global::System.Drawing.Size(75, 26);
			this.m_ButtonHelp.TabIndex = 0;
			this.m_ButtonHelp.TabStop = false;
			this.m_ButtonHelp.Text = "Help";
			this.m_ButtonHelp.UseVisualStyleBackColor = true;
			this.m_ButtonHelp.Click += new global::System.EventHandler(this.ButtonHelp_Click);
			// 
			// m_FileBox
			// 
			this.m_FileBox.AutoSize = true;
			this.m_FileBox.Dock = global::System.Windows.Forms.DockStyle.Fill;
			this.m_FileBox.Location = new global::System.Drawing.Point(81, 0);
			this.m_FileBox.Margin = new global::System.Windows.Forms.Padding(0);
			this.m_FileBox.Name = "m_FileBox";
			this.m_FileBox.Size = new global::System.Drawing.Size(719, 32);
			this.m_FileBox.TabIndex = 0;
			this.m_FileBox.TabStop = false;
			this.m_FileBox.CurrentScriptChanged += new global::System.EventHandler(this.FileBox_CurrentScriptChanged);
			this.m_FileBox.NewTabClick += new global::System.EventHandler(this.FileBox_NewTabClick);
			this.m_FileBox.CloseTabClick += new global::System.EventHandler(this.FileBox_CloseTabClick);
			this.m_FileBox.OpenClick += new global::System.EventHandler(this.FileBox_OpenClick);
			this.m_FileBox.SaveClick += new global::System.EventHandler(this.FileBox_SaveClick);
			this.m_FileBox.SaveAsClick += new global::System.EventHandler(this.FileBox_SaveAsClick);
			// 
			// RunScript2
			// 
			this.Controls.Add(this.m_TableLayoutPanelRoot);
			this.DesignedMinSize = new global::System.Drawing.Size(800, 480);
			this.Name = "RunScript2";
			this.Size = new global::System.Drawing.Size(800, 480);
			this.m_TabControlRoot.ResumeLayout(false);
			this.m_TabPageConsole.ResumeLayout(false);
			this.m_TabPageConsole.PerformLayout();
			this.m_ConsoleTableLayoutPanelRoot.ResumeLayout(false);
			this.m_ConsoleTableLayoutPanelRoot.PerformLayout();
			this.m_TableLayoutPanelRoot.ResumeLayout(false);
			this.m_TableLayoutPanelRoot.PerformLayout();
			this.m_TableLayoutPanelTop.ResumeLayout(false);
			this.m_TableLayoutPanelTop.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
