namespace TelneVo.Extensions.RunScript2
{
	using System.Collections.Generic;
	using System.Drawing;
	using TelneVo.Library.GUI;

	/// <summary>
	/// Shows the stdout and stderr elements of a StdIOBuffer as they arrive, stderr in red.
	/// </summary>
	public class StdOutBox : ExtUserControlBase
	{
		private readonly System.Windows.Forms.RichTextBox m_TextBox = new System.Windows.Forms.RichTextBox();
		private StdIOBuffer m_Buffer;

		public StdOutBox()
		{
			this.m_TextBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_TextBox.ReadOnly = true;
			this.m_TextBox.BackColor = Color.White;
			this.m_TextBox.Font = new Font("Courier New", 9F);
			this.Controls.Add(this.m_TextBox);
		}

		public void SetBuffer(StdIOBuffer buffer)
		{
			this.m_Buffer = buffer;
			buffer.ElementAppended += this.append;
			// A clear may leave other elements (e.g. clearing In), so the box is drawn again.
			buffer.Cleared += this.buffer_Cleared;
			this.showBuffer();
		}

		protected override void Dispose(bool disposing)
		{
			// A closed editor tab no longer follows the shared buffer.
			if (disposing && this.m_Buffer != null)
			{
				this.m_Buffer.ElementAppended -= this.append;
				this.m_Buffer.Cleared -= this.buffer_Cleared;
			}
			base.Dispose(disposing);
		}

		private void buffer_Cleared(object sender, System.EventArgs e) => this.showBuffer();

		private void showBuffer()
		{
			this.m_TextBox.Clear();
			foreach (KeyValuePair<StdIOBufferType, string> i in this.m_Buffer.ElementsWithType(StdIOBufferType.OutAndErr))
				this.append(i.Key, i.Value);
		}

		private void append(StdIOBufferType type, string text)
		{
			if (type == StdIOBufferType.In)
				return;
			this.m_TextBox.SelectionStart = this.m_TextBox.TextLength;
			this.m_TextBox.SelectionLength = 0;
			this.m_TextBox.SelectionColor = type == StdIOBufferType.Err ? Color.Red : Color.Black;
			this.m_TextBox.AppendText(text);
			this.m_TextBox.ScrollToCaret();
		}
	}
}
