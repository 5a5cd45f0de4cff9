namespace TelneVo.Scripting
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using IronPython.Hosting;
	using Microsoft.Scripting.Hosting;

	/// <summary>
	/// Python 3 (IronPython) engine with one scope that keeps its variables between runs. The
	/// script's stdout and stderr are raised as OutputStringWritten and OutputErrorStringWritten
	/// as soon as they are written.
	/// </summary>
	public class ScriptEngine
	{
		#region Models

		/// <summary>
		/// How source text is parsed; the values are those of Microsoft.Scripting.SourceCodeKind.
		/// </summary>
		public enum SourceCodeKind
		{
			Expression = Microsoft.Scripting.SourceCodeKind.Expression,
			Statements = Microsoft.Scripting.SourceCodeKind.Statements,
			File = Microsoft.Scripting.SourceCodeKind.File,
		}

		public class OutputEventArgs<T> : EventArgs
		{
			public T Value { get; }

			public OutputEventArgs(T value)
			{
				this.Value = value;
			}
		}

		/// <summary>
		/// A script's error: Name is the Python exception name (e.g. ZeroDivisionError), Message its
		/// message and StackFrames the script frames, innermost first.
		/// </summary>
		public class RuntimeException : Exception
		{
			public class StackFrame
			{
				public string MethodName { get; }
				public string FileName { get; }
				public int FileLineNumber { get; }
				public string Description => string.Format("File \"{0}\", line {1}, in {2}", this.FileName, this.FileLineNumber, this.MethodName);

				internal StackFrame(Microsoft.Scripting.Runtime.DynamicStackFrame frame)
				{
					this.MethodName = frame.GetMethodName();
					this.FileName = frame.GetFileName();
					this.FileLineNumber = frame.GetFileLineNumber();
				}
			}

			public string Name { get; }
			public IList<StackFrame> StackFrames { get; }

			internal RuntimeException(ExceptionOperations ops, Exception inner, string name, string message)
				: base(message, inner)
			{
				this.Name = name;
				this.StackFrames = ops.GetStackFrames(inner).Select(i => new StackFrame(i)).ToList();
			}
		}

		/// <summary>
		/// Hands each write of the engine's stdout or stderr on as text, as it is written.
		/// </summary>
		private class EventStream : System.IO.Stream
		{
			private readonly System.Text.Decoder m_Decoder = System.Text.Encoding.UTF8.GetDecoder();
			private readonly Action<string> m_Write;

			public EventStream(Action<string> write)
			{
				this.m_Write = write;
			}

			public override void Write(byte[] buffer, int offset, int count)
			{
				char[] chars = new char[this.m_Decoder.GetCharCount(buffer, offset, count)];
				this.m_Decoder.GetChars(buffer, offset, count, chars, 0);
				if (chars.Length > 0)
					this.m_Write(new string(chars));
			}

			public override bool CanRead => false;
			public override bool CanSeek => false;
			public override bool CanWrite => true;
			public override long Length => throw new NotSupportedException();
			public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
			public override void Flush() { }
			public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();
			public override long Seek(long offset, System.IO.SeekOrigin origin) => throw new NotSupportedException();
			public override void SetLength(long value) => throw new NotSupportedException();
		}

		#endregion



		#region Data Members

		private Microsoft.Scripting.Hosting.ScriptEngine m_Engine;
		private ScriptScope m_Scope;
		private bool m_Debug;

		#endregion



		#region Events

		public event EventHandler<OutputEventArgs<string>> OutputStringWritten;
		public event EventHandler<OutputEventArgs<string>> OutputErrorStringWritten;

		#endregion



		#region Properties

		/// <summary>
		/// Debug is an engine option: changing it drops the engine (and its variables), and the next
		/// use creates one with the new setting.
		/// </summary>
		public bool Debug
		{
			get => this.m_Debug;
			set
			{
				if (value != this.m_Debug)
					this.m_Engine = null;
				this.m_Debug = value;
			}
		}

		/// <summary>
		/// The variables of the engine's scope, sys among them.
		/// </summary>
		public IEnumerable<KeyValuePair<string, object>> Variables => this.Scope.GetItems();

		private ScriptScope Scope
		{
			get
			{
				if (this.m_Engine == null)
				{
					this.m_Engine = Python.CreateEngine(new Dictionary<string, object> { { "Debug", this.m_Debug } });
					this.m_Engine.Runtime.IO.SetOutput(new EventStream(s => this.OutputStringWritten?.Invoke(this, new OutputEventArgs<string>(s))), System.Text.Encoding.UTF8);
					this.m_Engine.Runtime.IO.SetErrorOutput(new EventStream(s => this.OutputErrorStringWritten?.Invoke(this, new OutputEventArgs<string>(s))), System.Text.Encoding.UTF8);
					this.m_Scope = this.m_Engine.CreateScope();
					this.m_Engine.Execute("import sys", this.m_Scope);
				}
				return this.m_Scope;
			}
		}

		/// <summary>
		/// Help on the editor and the console, as an HTML page.
		/// </summary>
		public static string Help => @"<html><body style=""font-family:Arial;font-size:10pt"">
<h3>Run Script</h3>
<p>Scripts are Python 3 (IronPython 3.4). Variables stay between runs until the program restarts;
<code>sys</code> is imported.</p>
<h4>Code Editor</h4>
<ul>
<li><b>Execute</b> runs the editor's script. <code>print()</code> goes to the output box; an error goes
to stderr with its name, message and stack frames, and opens an error dialog.</li>
<li><b>Reset</b> clears the editor and the output. <b>Variables</b> and <b>Modules</b> list the
engine's variables and its imported and built-in modules.</li>
<li><b>New Tab</b> / <b>Close Tab</b> add and remove editor tabs; <b>Open</b>, <b>Save</b> and
<b>Save As</b> read and write <code>.py</code> files. In engineering mode the drop-down lists the
batch commands of the board data.</li>
</ul>
<h4>Console</h4>
<ul>
<li>Type a line and press Enter. <b>Expression</b> prints its value (<code>1 + 2</code>);
<b>Statements</b> runs it (<code>x = 3</code>). <b>Echo</b> repeats the line in the output.</li>
<li>Up and Down walk through the lines entered; <b>Clear</b> clears the output.</li>
</ul>
</body></html>";

		#endregion



		#region Methods

		/// <summary>
		/// Writes the engine's name and version to stdout.
		/// </summary>
		public void ShowBanner()
		{
			this.Execute("print('IronPython ' + sys.version + ' on ' + sys.platform)", SourceCodeKind.Statements);
		}

		/// <summary>
		/// Runs code in the engine's scope and returns its result (an Expression's value). A script
		/// error is thrown as RuntimeException.
		/// </summary>
		public dynamic Execute(string code, SourceCodeKind kind)
		{
			ScriptScope scope = this.Scope;
			try
			{
				return this.m_Engine.CreateScriptSourceFromString(code, (Microsoft.Scripting.SourceCodeKind)kind).Execute(scope);
			}
			catch (Exception ex)
			{
				ExceptionOperations ops = this.m_Engine.GetService<ExceptionOperations>();
				ops.GetExceptionMessage(ex, out string message, out string name);
				// The message comes as "Name: message"; syntax errors add their line to it.
				string prefix = name + ": ";
				throw new RuntimeException(ops, ex, name, message.StartsWith(prefix) ? message.Substring(prefix.Length) : message);
			}
		}

		#endregion
	}
}
