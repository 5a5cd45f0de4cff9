namespace TelneVo.Extensions.RunScript2
{
	using System;
	using TelneVo.Library;
	using TelneVo.Library.GUI;

	/// <summary>
	/// The editor's Execute, Reset, Variables and Modules buttons, one event each.
	/// </summary>
	public class ExecutionBox : ExtUserControlBase
	{
		public event EventHandler ExecuteClick = null;
		public event EventHandler ResetClick = null;
		public event EventHandler VariablesClick = null;
		public event EventHandler ModulesClick = null;

		public ExecutionBox()
		{
			// Docked to the top in reverse, so Execute ends up first.
			this.addButton("Modules", (sender, e) => this.ModulesClick.SafeInvoke(this));
			this.addButton("Variables", (sender, e) => this.VariablesClick.SafeInvoke(this));
			this.addButton("Reset", (sender, e) => this.ResetClick.SafeInvoke(this));
			this.addButton("Execute", (sender, e) => this.ExecuteClick.SafeInvoke(this));
		}

		private void addButton(string text, EventHandler click)
		{
			LookAndFeel.TorlaDex button = new LookAndFeel.TorlaDex();
			button.Text = text;
			button.Dock = System.Windows.Forms.DockStyle.Top;
			button.Height = 30;
			button.Click += click;
			this.Controls.Add(button);
		}
	}
}
