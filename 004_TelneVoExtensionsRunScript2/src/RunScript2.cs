/*
 * Runs scripts through one ScriptEngine from a row of code editor tabs plus a final console tab.
 * Engine output goes into one shared StdIOBuffer, which every editor's StdOutBox and the console
 * output are given. Editor tabs are built at runtime; tabList and scriptFileNameList keep one
 * entry per editor tab at that tab's index, and the console page stays last, so "SelectedIndex ==
 * TabCount - 1" means the console is showing. m_EditorTextBoxCode points at the text box of the
 * most recently selected editor tab, and open, save, execute and batch command display all act on
 * it. An MD5 hash of that text, taken on load, save or tab switch, lets Open warn before
 * discarding edits, and the console walks a cursor back and forth over earlier inputs.
 */
namespace TelneVo.Extensions.RunScript2
{
	using TelneVo.Library;
	using TelneVo.Library.GUI;
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;

	public partial class RunScript2 : ExtClient
	{
		public override string ID { get { return "RUNSCRIPT2"; } }
		public override string Version { get { return "2.0"; } }
		public override string ButtonName { get { return "Run Script"; } }

		// Script Engine
		private StdIOBuffer m_StdIOBuffer = new StdIOBuffer();
		/// <summary>
		/// One engine instance serves every editor tab and the console, so variables and imports
		/// set in one place are visible from all of them until the engine itself is reset.
		/// </summary>
		private TelneVo.Scripting.ScriptEngine m_ScriptEngine = new TelneVo.Scripting.ScriptEngine();
		/// <summary>
		/// Used both for file reading and writing and for every hash, so a hash taken after loading
		/// compares equal to one taken from unchanged text.
		/// </summary>
		private System.Text.Encoding m_DefaultEncoding = System.Text.Encoding.Default;
		/// <summary>
		/// Holds the editor pages in tab order; index i here is tab index i in m_TabControlRoot,
		/// which only holds because the console page is kept after all of them.
		/// </summary>
		private System.Collections.Generic.List<TabPage> tabList = new List<TabPage>();
		/// <summary>
		/// Path of the file behind each editor tab, parallel to tabList; a new tab starts with
		/// string.Empty and gets a path from Open or Save As.
		/// </summary>
		private System.Collections.Generic.List<string> scriptFileNameList = new List<string>();

		/// <summary>
		/// MD5 of the editor text as last loaded, saved or selected; null after a batch command is
		/// shown, which makes Open treat any meaningful text as unsaved.
		/// </summary>
		private byte[] m_UserScriptSourceHashCode;
		/// <summary>
		/// The user's text of each editor tab that shows a batch command.
		/// </summary>
		private Dictionary<ColoredTextBox, string> m_UserScriptCodeBackup = new Dictionary<ColoredTextBox, string>();

		/// <summary>
		/// History cursor for the console: 0 means the line being typed, n means the n-th stored
		/// input reached by stepping backward.
		/// </summary>
		private int m_ConsoleInputHistory;
		/// <summary>
		/// The half-typed console line saved when history browsing starts, restored when the cursor
		/// returns to 0.
		/// </summary>
		private string m_ConsoleInputCodeBackup;

		private const string ConsoleInputPrompt = ">>> ";

		/// <summary>
		/// The designer adds only the console page, so the first editor tab must be created here
		/// before the buffer is wired to the console output.
		/// </summary>
		public RunScript2()
		{
			this.InitializeComponent();
			this.CreateCodeEditorTab();
			this.m_ConsoleOutput.SetStdIOBuffer(this.m_StdIOBuffer);
		}

		public override void Initialize()
		{
			// Event wiring is done here rather than in the constructor; the handlers forward
			// engine output into the shared buffer.
			base.Initialize();

			// Init. script engine
			this.m_ScriptEngine.Debug = true;
			this.m_ScriptEngine.OutputStringWritten += new System.EventHandler<TelneVo.Scripting.ScriptEngine.OutputEventArgs<string>>(this.ScriptEngine_OutputStringWritten);
			this.m_ScriptEngine.OutputErrorStringWritten += new System.EventHandler<TelneVo.Scripting.ScriptEngine.OutputEventArgs<string>>(this.ScriptEngine_OutputErrorStringWritten);
		}

		/// <summary>
		/// Layout is suspended around the banner writes so the several buffer updates don't each
		/// trigger a relayout.
		/// </summary>
		protected override void OnLoad(System.EventArgs e)
		{
			this.SuspendLayout();

			base.OnLoad(e);

			// Init. file box
			this.handleFileBoxCurrentScriptChanged();

			// Show banner
			this.m_ScriptEngine.ShowBanner();
			// The separate calls go out as separate entries in the buffer, in this order, after
			// the engine's own banner.
			this.writeStdOut("\r\n");
			this.writeStdOut("The source code editor is powered by\r\n" + TelneVo.Resources.Properties.Resources.FASTCOLOREDTEXTBOX_COPYRIGHT + ".\r\n");
			this.writeStdOut("\r\nReady. Click Help button for more information on scripting.\r\n");
			this.writeStdOut("========================================\r\n\r\n");

			this.ResumeLayout(false);
			this.PerformLayout();
			
		}

		private void writeStdOut(string format, params object[] args)
		{
			// Each call hands the buffer a one-element array holding the formatted text; the same
			// pattern is used for Err and In.
			this.m_StdIOBuffer.Out = new string[] { MyString.Format(format, args) };
		}

		private void writeStdErr(string format, params object[] args)
		{
			this.m_StdIOBuffer.Err = new string[] { MyString.Format(format, args) };
		}

		/// <summary>
		/// Keeps the editor in step with the FileBox choice: a user script restores the text kept
		/// for this tab, a batch command stashes that text and shows the command instead.
		/// </summary>
		private void handleFileBoxCurrentScriptChanged()
		{
			// Handle different current script
			if (this.m_FileBox.IsUserScript)
			{
				// Skipped while the console is selected, because the last tab index has no entry
				// in scriptFileNameList.
				if(this.m_TabControlRoot.TabCount - 1 != m_TabControlRoot.SelectedIndex)
				{
					this.m_FileBox.SaveButtonEnabled = scriptFileNameList[m_TabControlRoot.SelectedIndex].IsMeaningful();
				}

				// Show text box
				if (m_UserScriptCodeBackup.TryGetValue(m_EditorTextBoxCode, out string userScriptCode))
				{
					// Example: a tab holding "a=1" switches to a batch command, storing "a=1";
					// switching back writes "a=1" into the box and drops the entry.
					m_EditorTextBoxCode.Text = userScriptCode;
					// Removed so that the next switch to a batch command stores the text current
					// at that time.
					m_UserScriptCodeBackup.Remove(m_EditorTextBoxCode);

					// If text box goes from batch command to user script, this is equivalent to loading a new script
					// Subsequently triggering SelectedIndexChanged event (which recalc. hash code) is equivalent to loading an user script
					m_UserScriptSourceHashCode = m_EditorTextBoxCode.Text.CalcMD5Hash(m_DefaultEncoding);
				}
			}
			else
			{
				// Can not save batch command to file
				this.m_FileBox.SaveButtonEnabled = false;

				// Show batch command
				// Only the user's text is kept, one per editor tab, so it comes back after any number
				// of batch commands when a user script is selected again in that tab.
				if (!m_UserScriptCodeBackup.ContainsKey(m_EditorTextBoxCode))
					m_UserScriptCodeBackup[m_EditorTextBoxCode] = m_EditorTextBoxCode.Text;
				// Only the first switch away from a user script stores text, so moving between two
				// batch commands never saves a batch command as the user's text.
				m_EditorTextBoxCode.Text = this.m_FileBox.SelectedBatchCmd;

				// If text box goes from user script to batch command, this is NOT valid as a loading of new script
				m_UserScriptSourceHashCode = null;
			}
		}

		/// <summary>
		/// Writes to the path recorded for the selected tab, then rehashes so a following Open sees
		/// the text as saved.
		/// </summary>
		private void saveToFile()
		{
			try
			{
				// Callers reach this only after a path exists for the tab: Save is enabled only
				// when the stored name passes IsMeaningful, and Save As stores a path first.
				System.IO.File.WriteAllText(scriptFileNameList[m_TabControlRoot.SelectedIndex], m_EditorTextBoxCode.Text, m_DefaultEncoding);

				// Because we saved, we should re-calc. hash code
				m_UserScriptSourceHashCode = m_EditorTextBoxCode.Text.CalcMD5Hash(m_DefaultEncoding);

				base.SetServerStatusMessage("Script file saved");
			}
			catch (System.Exception ex)
			{
				// Any I/O failure is shown to the user and the hash is left as it was, so the text
				// still counts as unsaved.
				ErrMsgBox.Show(this.FindForm(), ex, "Save Script File", TelneVo.Resources.TelneVoFontType.SIMSUN);
			}
		}

		#region Script Std. I/O Event

		/// <summary>
		/// Runs for each string the engine writes to stdout, including print output from both
		/// editor runs and console input.
		/// </summary>
		void ScriptEngine_OutputStringWritten(object sender, TelneVo.Scripting.ScriptEngine.OutputEventArgs<string> e)
		{
			this.writeStdOut(e.Value);
		}

		void ScriptEngine_OutputErrorStringWritten(object sender, TelneVo.Scripting.ScriptEngine.OutputEventArgs<string> e)
		{
			this.writeStdErr(e.Value);
		}

		#endregion

		#region User Event

		/// <summary>
		/// Fires whenever the visible tab changes, including when tabs are added or closed in code.
		/// </summary>
		private void TabControlRoot_Selected(object sender, System.Windows.Forms.TabControlEventArgs e)
		{
			this.ClearServerStatusMessage();

			// Show FileBox
			this.m_FileBox.Visible = this.m_TabControlRoot.SelectedIndex != this.m_TabControlRoot.TabCount - 1;
			// The FileBox is hidden on the console tab, and only editor tabs refresh the current
			// text box, save state and hash.
			if (this.m_FileBox.Visible)
			{
				TabPage tp = tabList[this.m_TabControlRoot.SelectedIndex];
				// Relies on the nesting built in CreateCodeEditorTab: page holds tlRoot first,
				// tlRoot holds tlLeft first, tlLeft holds the text box; changing that add order
				// breaks this lookup.
				this.m_EditorTextBoxCode = tp.Controls[0].Controls[0].Controls.OfType<ColoredTextBox>().FirstOrDefault();
				this.m_FileBox.SaveButtonEnabled = scriptFileNameList[m_TabControlRoot.SelectedIndex].IsMeaningful();
				// Switching tabs resets the baseline, so edits made earlier in this tab no longer
				// count as unsaved for Open.
				this.m_UserScriptSourceHashCode = this.m_EditorTextBoxCode.Text.CalcMD5Hash(m_DefaultEncoding);
			}
		}

		private void TabPageConsole_Selected(object sender, System.EventArgs e)
		{
			// Puts the caret straight into the input line when the console page is shown.
			this.m_ConsoleInput.Focus();
		}

		private void ButtonHelp_Click(object sender, System.EventArgs e)
		{
			this.ClearServerStatusMessage();

			// The help form is modal and disposed when closed.
			using (var frm = new HelpForm())
			{
				frm.Text = this.WindowsTitle + " Help";
				frm.ShowDialog(this.ParentForm);
			}
		}

		private void FileBox_NewTabClick(object sender, EventArgs e)
		{
			// The new page is inserted just before the console, so after the call its index is
			// tabList.Count - 1.
			this.CreateCodeEditorTab();
			
			//Switch to added Tab Page
			this.m_TabControlRoot.SelectedIndex = tabList.Count - 1;
		}

		/// <summary>
		/// Closes the selected editor tab, keeping at least one editor tab.
		/// </summary>
		private void FileBox_CloseTabClick(object sender, EventArgs e)
		{
			//Disable deleting when only one CodeEditorTab exits
			if(tabList.Count ==1)
			{
				return;
			}

			//Remove tab from UI and data structure
			int removeIndex = this.m_TabControlRoot.SelectedIndex;
			// The page object is captured before the selection moves, because the index refers to
			// a different page once a neighbour is selected.
			TabPage removePage = this.m_TabControlRoot.TabPages[removeIndex];
			// Runs while m_EditorTextBoxCode still points at the closing tab's box, so its stored
			// user text goes with it.
			m_UserScriptCodeBackup.Remove(m_EditorTextBoxCode);

			//Switch to Tab with lowest index
			if(removeIndex == 0)
			{
				//Switch to next Tab
				this.m_TabControlRoot.SelectedIndex = removeIndex + 1;
			}
			else
			{
				//Switch to previous Tab
				this.m_TabControlRoot.SelectedIndex = removeIndex - 1;
			}

			// The lists are trimmed and the page removed only after a neighbour is selected. When
			// the first tab closes, the former second tab slides into index 0 and matches tabList[0].
			tabList.RemoveAt(removeIndex);
			// Example with editors A, B, C and console: closing B (index 1) selects A, then
			// removes index 1 from both lists, leaving A, C, console.
			scriptFileNameList.RemoveAt(removeIndex);
			this.m_TabControlRoot.TabPages.Remove(removePage);
			// The page is detached first and then disposed, which also disposes the editor
			// controls it contains.
			removePage.Dispose();
			this.m_TabControlRoot.Refresh();
		}

		/// <summary>
		/// Builds one editor page: tlRoot splits a stretching left column (text box over a
		/// StdOutBox, 67% to 33%) from a fixed 112-pixel right column holding the ExecutionBox
		/// below a 15-pixel top row.
		/// </summary>
		private void CreateCodeEditorTab()
		{
			//--------------------
			//Create components
			//--------------------
			//ColoredTextBox
			ColoredTextBox newColoredTextBox = new ColoredTextBox();
			newColoredTextBox.AutoScroll = true;
			newColoredTextBox.AutoScrollMinSize = new System.Drawing.Size(0, 13);
			newColoredTextBox.BackBrush = null;
			newColoredTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			newColoredTextBox.Cursor = System.Windows.Forms.Cursors.IBeam;
			newColoredTextBox.DisabledColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(180)))), ((int)(((byte)(180)))), ((int)(((byte)(180)))));
			newColoredTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
			newColoredTextBox.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			newColoredTextBox.Location = new System.Drawing.Point(0, 0);
			newColoredTextBox.Margin = new System.Windows.Forms.Padding(0);
			newColoredTextBox.SelectionColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(255)))));
			newColoredTextBox.Size = new System.Drawing.Size(674, 276);
			newColoredTextBox.TabStop = false;
			newColoredTextBox.WordWrap = true;

			//StdOutBox
			StdOutBox newBuffer = new StdOutBox();
			newBuffer.AutoSize = true;
			newBuffer.Dock = System.Windows.Forms.DockStyle.Fill;
			newBuffer.Location = new System.Drawing.Point(0, 276);
			newBuffer.Margin = new System.Windows.Forms.Padding(0);
			newBuffer.Size = new System.Drawing.Size(674, 136);
			// Every editor's StdOutBox is given the same buffer, so output from any run appears in
			// all of them and in the console.
			newBuffer.SetBuffer(this.m_StdIOBuffer);

			//ExecutionBox
			ExecutionBox newExecutionBox = new ExecutionBox();
			newExecutionBox.Location = new System.Drawing.Point(0, 15);
			newExecutionBox.Margin = new System.Windows.Forms.Padding(0);
			newExecutionBox.Size = new System.Drawing.Size(112, 386);
			// All tabs share these handlers; they act on m_EditorTextBoxCode, not on the box
			// inside the tab whose button was pressed.
			newExecutionBox.ExecuteClick += new System.EventHandler(this.EditorExecutionBox_ExecuteClick);
			newExecutionBox.ResetClick += new System.EventHandler(this.EditorExecutionBox_ResetClick);
			newExecutionBox.VariablesClick += new System.EventHandler(this.EditorExecutionBox_VariablesClick);
			newExecutionBox.ModulesClick += new System.EventHandler(this.EditorExecutionBox_ModulesClick);

			//TableLayoutPanel (Left)
			TableLayoutPanel tlLeft = new TableLayoutPanel();
			tlLeft.BackColor = System.Drawing.Color.White;
			tlLeft.ColumnCount = 1;
			tlLeft.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			tlLeft.Controls.Add(newColoredTextBox, 0, 0);
			tlLeft.Controls.Add(newBuffer, 0, 1);
			tlLeft.Dock = System.Windows.Forms.DockStyle.Fill;
			tlLeft.Location = new System.Drawing.Point(0, 0);
			tlLeft.Margin = new System.Windows.Forms.Padding(0);
			tlLeft.RowCount = 2;
			tlLeft.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 67F));
			tlLeft.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33F));
			tlLeft.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			tlLeft.Size = new System.Drawing.Size(674, 412);

			//TableLayoutPanel (Right)
			TableLayoutPanel tlRight = new TableLayoutPanel();
			tlRight.AutoSize = true;
			tlRight.BackColor = System.Drawing.Color.White;
			tlRight.ColumnCount = 1;
			tlRight.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			tlRight.Controls.Add(newExecutionBox, 0, 1);
			tlRight.Dock = System.Windows.Forms.DockStyle.Fill;
			tlRight.Location = new System.Drawing.Point(674, 0);
			tlRight.Margin = new System.Windows.Forms.Padding(0);
			tlRight.RowCount = 2;
			tlRight.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 15F));
			tlRight.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			tlRight.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			tlRight.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			tlRight.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			tlRight.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			tlRight.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			tlRight.Size = new System.Drawing.Size(112, 412);
			tlRight.TabIndex = 1;

			//TableLayoutPanel (Root)
			TableLayoutPanel tlRoot = new TableLayoutPanel();
			tlRoot.ColumnCount = 2;
			tlRoot.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			tlRoot.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 112F));
			tlRoot.Controls.Add(tlLeft, 0, 0);
			tlRoot.Controls.Add(tlRight, 1, 0);
			tlRoot.Dock = System.Windows.Forms.DockStyle.Fill;
			tlRoot.Location = new System.Drawing.Point(3, 3);
			tlRoot.RowCount = 1;
			tlRoot.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			tlRoot.Size = new System.Drawing.Size(786, 412);
			
			//TabPage
			TelneVo.Library.GUI.TabPage newCodeEditorTab = new TelneVo.Library.GUI.TabPage();
			newCodeEditorTab.Controls.Add(tlRoot);
			newCodeEditorTab.Location = new System.Drawing.Point(4, 26);
			newCodeEditorTab.Padding = new System.Windows.Forms.Padding(3);
			newCodeEditorTab.Size = new System.Drawing.Size(792, 418);
			newCodeEditorTab.Text = "Code Editor";
			newCodeEditorTab.UseVisualStyleBackColor = true;

			//Insert Tab, Show and Init. values
			if (tabList.Count == 0)
			{
				// The first call runs from the constructor when only the console page exists, so
				// Add leaves the order as console, editor.
				this.m_TabControlRoot.TabPages.Add(newCodeEditorTab);
				// Swaps the two pages: move is the console, slot 0 becomes the editor and slot 1
				// the console, restoring the console-last rule.
				TabPage move = this.m_TabControlRoot.TabPages[0];
				this.m_TabControlRoot.TabPages[0] = newCodeEditorTab;
				this.m_TabControlRoot.TabPages[1] = move;

				// Set directly here because the code relies on no Selected event having pointed
				// m_EditorTextBoxCode at a box yet.
				this.m_EditorTextBoxCode = newColoredTextBox;
			}
			else
			{
				// Inserting at the current editor count puts the page right before the console,
				// which sits at that index.
				this.m_TabControlRoot.TabPages.Insert(tabList.Count, newCodeEditorTab);
			}
			this.m_TabControlRoot.Refresh();

			//Add tab to data structure
			tabList.Add(newCodeEditorTab);
			// Added after the page so the lists stay parallel with tab indices once the Selected
			// handler reads them.
			scriptFileNameList.Add(string.Empty);
		}

		private void FileBox_CurrentScriptChanged(object sender, System.EventArgs e)
		{
			this.handleFileBoxCurrentScriptChanged();
		}

		/// <summary>
		/// Loads a .py file into the selected editor tab, asking first when the current text
		/// appears unsaved.
		/// </summary>
		private void FileBox_OpenClick(object sender, System.EventArgs e)
		{
			string title = "Load Script File";

			// Check if not saved but have meaningful content
			if (m_EditorTextBoxCode.Text.IsMeaningful())
			{
				// Different hash code means source code differs, not saved
				byte[] newHashCode = m_EditorTextBoxCode.Text.CalcMD5Hash(m_DefaultEncoding);
				// A null or empty baseline, as after a batch command, or a differing hash counts
				// as unsaved; text that is not meaningful skips the check.
				if (this.m_UserScriptSourceHashCode.NullOrEmpty() || !this.m_UserScriptSourceHashCode.SequenceEqual(newHashCode))
				{
					string message = "Current source code will be lost.";
					message += "\r\n\r\nAre you sure you want to continue?";

					// Answering No leaves the editor untouched and no dialog is opened.
					if (!YesNoMsgBox.Show(this.FindForm(), message, title, null))
						return;
				}
			}

			// Load file
			using (System.Windows.Forms.OpenFileDialog f = new System.Windows.Forms.OpenFileDialog())
			{
				f.Title = "Open Script File";
				f.Filter = "Script File|*.py";
				f.RestoreDirectory = true;
				f.Multiselect = false;
				if (f.ShowDialog(this.FindForm()) != System.Windows.Forms.DialogResult.OK)
					return;

				try
				{
					// The hash is taken from the loaded string itself, which becomes the new
					// baseline for this tab.
					string s = System.IO.File.ReadAllText(f.FileName, m_DefaultEncoding);
					byte[] newHashCode = s.CalcMD5Hash(m_DefaultEncoding);

					m_EditorTextBoxCode.Clear();
					m_EditorTextBoxCode.Text = s;
					m_UserScriptSourceHashCode = newHashCode;
					// From here Save writes back to the loaded file, and the tab caption shows its
					// file name without the folder.
					scriptFileNameList[m_TabControlRoot.SelectedIndex] = f.FileName;

					this.m_FileBox.SaveButtonEnabled = true;

					//Set Tab Name
					tabList[m_TabControlRoot.SelectedIndex].Text = f.SafeFileName;
					this.m_TabControlRoot.Refresh();

					base.SetServerStatusMessage("Script file loaded");
				}
				catch (System.Exception ex)
				{
					// A read failure leaves the text, path and hash unchanged.
					ErrMsgBox.Show(this.FindForm(), ex, title, TelneVo.Resources.TelneVoFontType.SIMSUN);
				}
			}
		}

		private void FileBox_SaveClick(object sender, System.EventArgs e)
		{
			this.saveToFile();
		}

		private void FileBox_SaveAsClick(object sender, System.EventArgs e)
		{
			using (System.Windows.Forms.SaveFileDialog f = new System.Windows.Forms.SaveFileDialog())
			{
				f.Title = "Save Script File";
				f.Filter = "Script File|*.py";
				// The dialog opens in the startup directory, unlike Open, which keeps no starting
				// folder.
				f.InitialDirectory = TelneVo.Library.FileTool.GetStartUpDirectory();
				f.RestoreDirectory = true;
				f.OverwritePrompt = true;
				if (f.ShowDialog(this.FindForm()) != System.Windows.Forms.DialogResult.OK)
					return;

				// The path and caption are recorded before writing, so they stay set even if
				// saveToFile then fails.
				scriptFileNameList[m_TabControlRoot.SelectedIndex] = f.FileName;
				this.m_FileBox.SaveButtonEnabled = true;
				tabList[m_TabControlRoot.SelectedIndex].Text = System.IO.Path.GetFileName(f.FileName);
			}

			// Reached only when the dialog returned OK; a cancel leaves the tab's path and file as
			// they were.
			saveToFile();
		}

		#endregion

		#region Editor Event

		private void EditorExecutionBox_VariablesClick(object sender, System.EventArgs e)
		{
			this.ClearServerStatusMessage();

			this.writeStdOut("Variables:\r\n");
			// Each entry prints on its own line as name=value, for example x=5.
			foreach (System.Collections.Generic.KeyValuePair<string, object> i in this.m_ScriptEngine.Variables)
			{
				this.writeStdOut("{0}={1}\r\n", i.Key, i.Value);
			}
		}

		private void EditorExecutionBox_ModulesClick(object sender, System.EventArgs e)
		{
			this.ClearServerStatusMessage();

			try
			{
				this.writeStdOut("Imported Modules:\r\n");
				// Both queries are Python one-liners run through the same engine; they rely on the
				// name sys being reachable in its scope.
				string listModules = "print(', '.join(sys.modules.keys()))";
				// Any exception from either call is caught below and ends the listing without a
				// message.
				this.m_ScriptEngine.Execute(listModules, TelneVo.Scripting.ScriptEngine.SourceCodeKind.File);

				this.writeStdOut("Built-in Modules:\r\n");
				string listBuiltinModule = "print(', '.join(sys.builtin_module_names))";
				this.m_ScriptEngine.Execute(listBuiltinModule, TelneVo.Scripting.ScriptEngine.SourceCodeKind.File);
			}
			catch
			{
			}
		}

		private void EditorExecutionBox_ResetClick(object sender, System.EventArgs e)
		{
			// Empties only the current editor's text and every buffer channel; the engine's
			// variables are not touched here.
			this.m_EditorTextBoxCode.Clear();
			this.m_StdIOBuffer.Clear(StdIOBufferType.All);

			this.SetServerStatusMessage("Execution status reset");
		}

		private void EditorExecutionBox_ExecuteClick(object sender, System.EventArgs e)
		{
			this.SetServerStatusMessage("Executing...");

			try
			{
				// The busy flag is held for the run and released when the using block ends,
				// including when Execute throws.
				using (this.GetServerBusyOneTimeFlag())
				{
					this.m_ScriptEngine.Execute(this.m_EditorTextBoxCode.Text, TelneVo.Scripting.ScriptEngine.SourceCodeKind.File);
					this.SetServerStatusMessage("Execution done");
				}
			}
			catch (System.Exception ex)
			{
				this.SetServerStatusMessage("Execution aborted");

				string title = "Execute Script";
				const string msg = "Script Execution Error";

				// Engine runtime errors get a two-part report: the first line and location, then
				// the numbered stack frames.
				if (ex is TelneVo.Scripting.ScriptEngine.RuntimeException)
				{
					TelneVo.Scripting.ScriptEngine.RuntimeException rtEx = (TelneVo.Scripting.ScriptEngine.RuntimeException)ex;

					// First (Exception base class)
					System.Text.StringBuilder msg1 = new System.Text.StringBuilder();
					// Example: a runtime error named NameError with message "x not defined"
					// produces "NameError: x not defined".
					msg1.AppendLineFormat("{0}: {1}", rtEx.Name, ex.Message);

					// First (StackFrame base class)
					if (rtEx.StackFrames.NotEmpty())
					{
						TelneVo.Scripting.ScriptEngine.RuntimeException.StackFrame stackFrame_first = rtEx.StackFrames[0];
						// Only the first frame is shown as the location line.
						msg1.AppendLineFormat("(At {0} in {1}, Line {2})", stackFrame_first.MethodName, stackFrame_first.FileName, stackFrame_first.FileLineNumber);
					}

					// Second(StackFrame base class)
					System.Text.StringBuilder msg2 = new System.Text.StringBuilder();
					msg2.AppendLine("Stack Frame");
					msg2.AppendLine("-----------");

					int count = 0;
					// The query is deferred, so count++ runs as AppendLineRange enumerates it,
					// numbering frames from [0]; {1,10} right-aligns each description in 10
					// characters.
					IEnumerable<string> stackFrameResult = from stackFrame in rtEx.StackFrames select MyString.Format("[{0}] {1,10}", count++, stackFrame.Description);

					msg2.AppendLineRange(stackFrameResult);

					// The same text goes to stderr and to the dialog, with a blank line after each
					// part in the buffer.
					this.writeStdErr(msg1.ToString());
					this.writeStdErr("\r\n");
					this.writeStdErr(msg2.ToString());
					this.writeStdErr("\r\n");

					ErrMsgBox.Show(this.FindForm(), msg, title, msg1.ToString(), msg2.ToString(), TelneVo.Resources.TelneVoFontType.SIMSUN);
				}
				else
				{
					// Other exceptions show only their type name and message, with no stack
					// section, and are not written to stderr.
					ErrMsgBox.Show(this.FindForm(), msg, title, ex.GetType().Name + ": " + ex.Message, null, TelneVo.Resources.TelneVoFontType.SIMSUN);
				}
			}
		}

		#endregion

		#region Console Event

		/// <summary>
		/// Runs one console line; the input is stored in the In channel before execution so it can
		/// be recalled even if it fails.
		/// </summary>
		private void ConsoleInput_InputEngaged(object sender, System.EventArgs e)
		{
			this.ClearServerStatusMessage();

			using (this.GetServerBusyOneTimeFlag())
			{
				string inputCode = this.m_ConsoleInput.Code;
				// A new line is being edited, so history starts again from the newest line.
				this.m_ConsoleInputHistory = 0;

				// Echo stdin
				this.m_StdIOBuffer.In = new string[] { inputCode };
				// The echo uses the ">>> " prompt, for example ">>> 1+2", and appears ahead of any
				// output the code produces.
				if (this.m_ConsoleInput.EchoStdIn)
				{
					this.m_StdIOBuffer.Out = new string[] { ConsoleInputPrompt + inputCode + System.Environment.NewLine };
				}

				try
				{

					// Only Expression kind prints its value, and only when it is not null;
					// statement kinds show just what the code itself writes.
					dynamic result = this.m_ScriptEngine.Execute(inputCode, this.m_ConsoleInput.CodeKind);
					if (this.m_ConsoleInput.CodeKind == TelneVo.Scripting.ScriptEngine.SourceCodeKind.Expression && result != null)
					{
						this.writeStdOut(System.Convert.ToString(result) + System.Environment.NewLine);
					}
				}
				catch (System.Exception ex)
				{
					// stdout and stderr are different sequences!
					this.writeStdErr("{0}: {1}\r\n", ex.GetType().Name, ex.Message);
				}
			}
		}

		/// <summary>
		/// Steps the cursor one older; with 3 stored inputs, a fourth press keeps it at 3 and
		/// leaves the line as is.
		/// </summary>
		private void ConsoleInput_InputSearchBackward(object sender, System.EventArgs e)
		{
			this.m_ConsoleInputHistory++;
			int cntIn = this.m_StdIOBuffer.CountElements(StdIOBufferType.In);
			if (this.m_ConsoleInputHistory > cntIn)
			{
				// No more earlier history
				this.m_ConsoleInputHistory = cntIn;
				return;
			}

			// When we first browse history, we must store current edit
			if (this.m_ConsoleInputHistory == 1)
			{
				// Only the step from 0 to 1 saves the typed line, so deeper steps don't overwrite
				// it with a recalled entry.
				this.m_ConsoleInputCodeBackup = this.m_ConsoleInput.Code;
			}

			// Cursor n reads element n - 1, so the first backward step loads element 0.
			this.m_ConsoleInput.Code = this.m_StdIOBuffer.ElementAt(StdIOBufferType.In, this.m_ConsoleInputHistory - 1, true);
		}

		private void ConsoleInput_InputSearchForward(object sender, System.EventArgs e)
		{
			// Steps one newer; from 1 it reaches 0 and restores the saved typed line.
			this.m_ConsoleInputHistory--;
			if (this.m_ConsoleInputHistory < 0)
			{
				// Invalid history state
				this.m_ConsoleInputHistory = 0;
				return;
			}

			// We are back to current editing state, so restore since we did modification
			if (this.m_ConsoleInputHistory == 0)
			{
				// Returning to 0 without any earlier backward step restores whatever the backup
				// last held, which is null before the first browse.
				this.m_ConsoleInput.Code = this.m_ConsoleInputCodeBackup;
				return;
			}

			this.m_ConsoleInput.Code = this.m_StdIOBuffer.ElementAt(StdIOBufferType.In, this.m_ConsoleInputHistory - 1, true);
		}

		private void ConsoleOutput_ClearClick(object sender, System.EventArgs e)
		{
			// Clears stdout and stderr only; the In channel keeps the console history usable.
			this.m_StdIOBuffer.Clear(StdIOBufferType.OutAndErr);

			this.SetServerStatusMessage("stdout and stderr cleared");
		}

		#endregion
	}
}
