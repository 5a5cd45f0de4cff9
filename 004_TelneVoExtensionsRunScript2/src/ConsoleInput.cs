namespace TelneVo.Extensions.RunScript2
{
	using System;
	using System.Windows.Forms;
	using TelneVo.Library;
	using TelneVo.Library.GUI;
	using TelneVo.Scripting;

	/// <summary>
	/// The console's input line. Enter raises InputEngaged and then empties the line; Up and Down
	/// raise InputSearchBackward and InputSearchForward. The user picks whether the line is an
	/// Expression or Statements and whether it is echoed.
	/// </summary>
	public class ConsoleInput : ExtUserControlBase
	{
		private readonly System.Windows.Forms.TextBox m_TextBox = new System.Windows.Forms.TextBox();
		private readonly RadioButton m_RadioButtonExpression = new LookAndFeel.ADIRadioButton { Text = "Expression", Checked = true, AutoSize = true };
		private readonly RadioButton m_RadioButtonStatements = new LookAndFeel.ADIRadioButton { Text = "Statements", AutoSize = true };
		private readonly CheckBox m_CheckBoxEcho = new LookAndFeel.ADICheckBox { Text = "Echo", Checked = true, AutoSize = true };

		public event EventHandler InputEngaged = null;
		public event EventHandler InputSearchBackward = null;
		public event EventHandler InputSearchForward = null;

		public string Code
		{
			get => this.m_TextBox.Text;
			set
			{
				this.m_TextBox.Text = value;
				this.m_TextBox.SelectionStart = this.m_TextBox.TextLength;
			}
		}

		public bool EchoStdIn => this.m_CheckBoxEcho.Checked;

		public ScriptEngine.SourceCodeKind CodeKind => this.m_RadioButtonExpression.Checked ? ScriptEngine.SourceCodeKind.Expression : ScriptEngine.SourceCodeKind.Statements;

		public ConsoleInput()
		{
			this.m_TextBox.Dock = DockStyle.Top;
			this.m_TextBox.Font = new System.Drawing.Font("Courier New", 10F);
			this.m_TextBox.KeyDown += this.TextBox_KeyDown;
			FlowLayoutPanel options = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
			options.Controls.AddRange(new Control[] { this.m_RadioButtonExpression, this.m_RadioButtonStatements, this.m_CheckBoxEcho });
			this.Controls.Add(options);
			this.Controls.Add(this.m_TextBox);
		}

		/// <summary>
		/// The input line takes the focus whenever the console shows. (Under Mono a TabPage is not
		/// yet visible when its Selected event asks for the focus.)
		/// </summary>
		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			if (this.Visible)
				this.m_TextBox.Focus();
		}

		private void TextBox_KeyDown(object sender, KeyEventArgs e)
		{
			EventHandler handler = e.KeyCode == Keys.Enter ? this.InputEngaged : e.KeyCode == Keys.Up ? this.InputSearchBackward : e.KeyCode == Keys.Down ? this.InputSearchForward : null;
			if (handler == null)
				return;
			e.SuppressKeyPress = true;
			handler.SafeInvoke(this);
			if (e.KeyCode == Keys.Enter)
				this.Code = string.Empty;
		}
	}
}
