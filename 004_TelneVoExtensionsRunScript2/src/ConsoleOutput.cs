/*
 * Shows script output in a StdOutBox that fills the control, with a Clear button below it; the
 * button only raises ClearClick, so emptying the buffer is left to the handler.
 */
namespace TelneVo.Extensions.RunScript2
{
	using System;
	using TelneVo.Library;
	using TelneVo.Library.GUI;

	/// <summary>
	/// The console's output: a StdOutBox and a Clear button that raises ClearClick.
	/// </summary>
	public class ConsoleOutput : ExtUserControlBase
	{
		private readonly StdOutBox m_StdOutBox = new StdOutBox();

		public event EventHandler ClearClick = null;

		public ConsoleOutput()
		{
			LookAndFeel.TorlaDex buttonClear = new LookAndFeel.TorlaDex();
			buttonClear.Text = "Clear";
			buttonClear.Dock = System.Windows.Forms.DockStyle.Bottom;
			buttonClear.Click += (sender, e) => this.ClearClick.SafeInvoke(this);
			this.m_StdOutBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.Controls.Add(this.m_StdOutBox);
			// The button is added last, so WinForms docks it first: it takes the bottom strip and
			// the box fills what is left.
			this.Controls.Add(buttonClear);
		}

		public void SetStdIOBuffer(StdIOBuffer buffer)
		{
			this.m_StdOutBox.SetBuffer(buffer);
		}
	}
}
