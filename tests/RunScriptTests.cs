/*
 * Drives the RunScript2 extension inside a real, shown WinForms form, reaching its private fields
 * and the console's key handler through reflection, and also tests the script engine, StdIOBuffer
 * and HelpForm directly. A UI test calls start, acts through click and key, and then reads the
 * text the StdIOBuffer has gathered for each stream. Application.DoEvents after each action lets
 * queued messages and handlers run before the asserts. Dispose closes the form after each test,
 * and the collection attribute keeps these tests from running in parallel with others in the
 * WinForms collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TelneVo.Data;
using TelneVo.Extensions.RunScript2;
using TelneVo.Scripting;
using TelneVo.User;
using Xunit;

namespace TelneVo.Tests
{
    /// <summary>
    /// Jobs 1-8 of Run Script: RunScript2 in a shown form, driven through its own controls and
    /// handlers (private ones by reflection). Of the paths that open a modal dialog, only Save As is driven.
    /// </summary>
    [Collection("WinForms")]
    public class RunScriptTests : IDisposable
    {
        /// <summary>
        /// Only non-public instance fields and methods are found; if a field is renamed, GetField
        /// returns null and member fails with a NullReferenceException.
        /// </summary>
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
        private Form m_Form;
        private RunScript2 m_Ext;

        /// <summary>
        /// The form is sized to the extension's DesignedMinSize, and Show plus DoEvents run its
        /// load handlers, which Job1 expects to print the banner.
        /// </summary>
        private void start()
        {
            m_Ext = new RunScript2();
            m_Ext.Initialize();
            m_Ext.Dock = DockStyle.Fill;
            m_Form = new Form { ClientSize = m_Ext.DesignedMinSize };
            m_Form.Controls.Add(m_Ext);
            m_Form.Show();
            Application.DoEvents();
        }

        public void Dispose()
        {
            // m_Form is null in tests that never call start, such as the engine, buffer and help
            // tests.
            m_Form?.Dispose();
        }

        /// <summary>
        /// The owner may be a child control such as the file box or the console, not only the
        /// extension.
        /// </summary>
        private T member<T>(object owner, string name) => (T)owner.GetType().GetField(name, Private).GetValue(owner);
        private T member<T>(string name) => member<T>(m_Ext, name);
        private StdIOBuffer buffer => member<StdIOBuffer>("m_StdIOBuffer");
        private Library.GUI.ColoredTextBox editor => member<Library.GUI.ColoredTextBox>("m_EditorTextBoxCode");
        private ConsoleInput console => member<ConsoleInput>("m_ConsoleInput");
        private Control fileBox => member<Control>("m_FileBox");
        private bool saveEnabled => member<Button>(fileBox, "m_ButtonSave").Enabled;
        private TabControl tabs => member<TabControl>("m_TabControlRoot");
        /// <summary>
        /// Joins every entry of one stream in order, so asserts see a single string.
        /// </summary>
        private string text(StdIOBufferType type) => string.Concat(buffer.ElementsWithType(type).Select(i => i.Value));

        /// <summary>
        /// Flattens the control tree depth-first, each parent before its children, so buttons
        /// inside nested panels and dialogs are found.
        /// </summary>
        private static IEnumerable<Control> all(Control c) => c.Controls.Cast<Control>().SelectMany(i => new[] { i }.Concat(all(i)));

        /// <summary>Clicks the visible button with that text, as the user would.</summary>
        private void click(string text, Control root = null)
        {
            // First throws if no visible button has that text, which fails the test at the click
            // itself.
            all(root ?? m_Ext).OfType<Button>().First(i => i.Text == text && i.Visible).PerformClick();
            Application.DoEvents();
        }

        /// <summary>Types a console line and presses the key on the console's input box.</summary>
        private void key(Keys key, string code = null)
        {
            // With no code given, the box keeps its current text, for example a line recalled from
            // history.
            if (code != null)
                console.Code = code;
            // The handler is called with a null sender, as only the key arguments are passed.
            typeof(ConsoleInput).GetMethod("TextBox_KeyDown", Private).Invoke(console, new object[] { null, new KeyEventArgs(key) });
        }

        [Fact]
        public void Job1_OpensWithEditorAndConsoleTabsAndBanner()
        {
            start();
            Assert.Equal(new[] { "Code Editor", "Console" }, tabs.TabPages.Cast<System.Windows.Forms.TabPage>().Select(i => i.Text));
            string output = text(StdIOBufferType.Out);
            Assert.StartsWith("IronPython 3.4", output);
            Assert.Contains("The source code editor is powered by", output);
            Assert.Contains("Ready.", output);
        }

        [Fact]
        public void Job2_ExecutePrintsToStdOutAndKeepsVariables()
        {
            start();
            // Lines use "\n"; print joins its arguments with a space, so the output ends with "x
            // is 42\n" and nothing is written to Err.
            editor.Text = "x = 6 * 7\nprint('x is', x)";
            click("Execute");
            Assert.EndsWith("x is 42\n", text(StdIOBufferType.Out));
            Assert.Equal("", text(StdIOBufferType.Err));
        }

        [Fact]
        public void Job2_ScriptErrorCarriesNameMessageAndFramesInnermostFirst()
        {
            // The engine is used without any form here.
            var engine = new ScriptEngine();
            var err = new List<string>();
            engine.OutputErrorStringWritten += (s, e) => err.Add(e.Value);
            var ex = Assert.Throws<ScriptEngine.RuntimeException>(() => engine.Execute("def f(a):\n    return a / 0\n\nf(1)\n", ScriptEngine.SourceCodeKind.File));
            Assert.Equal("ZeroDivisionError", ex.Name);
            Assert.Equal(new[] { "f:2", "<module>:4" }, ex.StackFrames.Select(i => i.MethodName + ":" + i.FileLineNumber));
            Assert.Contains("line 2, in f", ex.StackFrames[0].Description);
            // Python 2 print is a syntax error in IronPython 3; the message keeps the line.
            ex = Assert.Throws<ScriptEngine.RuntimeException>(() => engine.Execute("print 'a'", ScriptEngine.SourceCodeKind.File));
            Assert.Equal("SyntaxError", ex.Name);
            Assert.Equal("invalid syntax (line 1)", ex.Message);
            // sys is used without an import, and its stderr text reaches OutputErrorStringWritten.
            engine.Execute("sys.stderr.write('oops\\n')", ScriptEngine.SourceCodeKind.Statements);
            Assert.Equal("oops\n", string.Concat(err));
        }

        [Fact]
        public void Job3_VariablesAndModulesListTheEngine()
        {
            start();
            editor.Text = "answer = 42";
            click("Execute");
            click("Variables");
            click("Modules");
            string output = text(StdIOBufferType.Out);
            // The listing lines end in "\r\n", unlike print's "\n"; the regex expects sys among
            // the imported modules and clr among the built-in ones.
            Assert.Contains("Variables:\r\n", output);
            Assert.Contains("answer=42\r\n", output);
            Assert.Matches(@"Imported Modules:\r\n.*\bsys\b.*\nBuilt-in Modules:\r\n.*\bclr\b", output);
        }

        [Fact]
        public void Job4_ResetClearsEditorAndAllBuffers()
        {
            start();
            editor.Text = "print(1)";
            click("Execute");
            // A console line also puts an entry into the In stream, which Reset must clear as
            // well.
            key(Keys.Enter, "2");
            click("Reset");
            Assert.Equal("", editor.Text);
            Assert.Equal(0, buffer.CountElements(StdIOBufferType.All));
        }

        [Fact]
        public void Job5_ConsoleRunsLinesEchoesAndWalksHistory()
        {
            start();
            // Switches to the Console tab before typing, as a user would.
            tabs.SelectedIndex = 1;
            key(Keys.Enter, "6 * 7");
            Assert.Equal("", console.Code);
            // Enter empties the box and echoes the line after ">>> ", then the result, each ending
            // in Environment.NewLine.
            Assert.EndsWith(">>> 6 * 7" + Environment.NewLine + "42" + Environment.NewLine, text(StdIOBufferType.Out));
            // In statement mode the assignment prints nothing, so Err holds only the NameError
            // line, shown as RuntimeException.
            member<RadioButton>(console, "m_RadioButtonStatements").Checked = true;
            key(Keys.Enter, "y = 5");
            key(Keys.Enter, "undefined_name");
            Assert.Equal("RuntimeException: name 'undefined_name' is not defined\r\n", text(StdIOBufferType.Err));

            // History: Up walks back and stops at the oldest line, Down comes back to the edit.
            console.Code = "edit";
            var seen = new List<string>();
            // Trace: three lines were entered; Up goes newest to oldest and a fourth Up stays at
            // "6 * 7"; Down walks back, and after the newest line it returns the kept "edit" text
            // and stays there.
            foreach (Keys k in new[] { Keys.Up, Keys.Up, Keys.Up, Keys.Up, Keys.Down, Keys.Down, Keys.Down, Keys.Down })
            {
                key(k);
                seen.Add(console.Code);
            }
            Assert.Equal(new[] { "undefined_name", "y = 5", "6 * 7", "6 * 7", "y = 5", "undefined_name", "edit", "edit" }, seen);

            // After Enter on a recalled line, Up starts again from the newest line.
            key(Keys.Up);
            key(Keys.Up);
            // Two Ups recall "y = 5" and Enter runs it again as a new newest entry, so two Ups now
            // reach "undefined_name".
            key(Keys.Enter);
            key(Keys.Up);
            key(Keys.Up);
            Assert.Equal("undefined_name", console.Code);

            click("Clear");
            // Clear empties Out and Err but keeps the four input lines: 6 * 7, y = 5,
            // undefined_name and y = 5.
            Assert.Equal(0, buffer.CountElements(StdIOBufferType.OutAndErr));
            Assert.Equal(4, buffer.CountElements(StdIOBufferType.In));
        }

        [Fact]
        public void StdIOBuffer_KeepsOrderPerTypeAndClearsOnlyTheGivenTypes()
        {
            var b = new StdIOBuffer();
            var shown = new List<string>();
            // The event reports entries in the order they are set, across all streams.
            b.ElementAppended += (t, s) => shown.Add(t + ":" + s);
            b.In = new[] { "a", "b" };
            b.Out = new[] { "o" };
            b.Err = new[] { "e" };
            b.In = new[] { "c" };
            Assert.Equal(new[] { "In:a", "In:b", "Out:o", "Err:e", "In:c" }, shown);
            // true counts from the newest entry: in In that is "c", against "a" from the oldest;
            // the combined Out and Err stream's newest entry is "e".
            Assert.Equal("c", b.ElementAt(StdIOBufferType.In, 0, true));
            Assert.Equal("a", b.ElementAt(StdIOBufferType.In, 0, false));
            Assert.Equal("e", b.ElementAt(StdIOBufferType.OutAndErr, 0, true));
            Assert.Equal(5, b.CountElements(StdIOBufferType.All));
            b.Clear(StdIOBufferType.OutAndErr);
            // Clearing Out and Err leaves the three In entries.
            Assert.Equal(3, b.CountElements(StdIOBufferType.All));
            b.Clear(StdIOBufferType.All);
            Assert.Equal(0, b.CountElements(StdIOBufferType.All));
        }

        [Fact]
        public void Job6_NewAndCloseTabKeepTabsAndListsParallel()
        {
            start();
            var tabList = member<List<Library.GUI.TabPage>>("tabList");
            var names = member<List<string>>("scriptFileNameList");
            // Each New Tab is inserted before Console and selected, so after two of them Console
            // sits at index 3.
            click("New Tab");
            editor.Text = "second";
            // Giving the tab a file name is what later enables Save for it.
            names[1] = "second.py";
            click("New Tab");
            Assert.Equal(2, tabs.SelectedIndex);
            Assert.Equal(4, tabs.TabCount);
            Assert.Equal("Console", tabs.TabPages[3].Text);
            editor.Text = "third";
            tabs.SelectedIndex = 0;
            // Closing tab 0 removes its entries from both lists, which must stay in step with the
            // remaining pages.
            click("Close Tab");
            Assert.Equal(new[] { 2, 2 }, new[] { tabList.Count, names.Count });
            Assert.Equal(tabList, tabs.TabPages.Cast<Library.GUI.TabPage>().Take(2));
            // The editor and Save belong to the tab now shown.
            Assert.Equal(("second", true), (editor.Text, saveEnabled));
            tabs.SelectedIndex = 1;
            Assert.Equal(("third", false), (editor.Text, saveEnabled));
            click("Close Tab");
            Assert.Equal("second", editor.Text);
            click("Close Tab");
            // Closing the only editor tab still leaves two tabs, one for the editor and one for
            // Console.
            Assert.Equal(2, tabs.TabCount);
        }

        [Fact]
        public void Job6_SaveWritesTheTabsFileOnlyAfterAPathIsSet()
        {
            start();
            // Save stays disabled until the tab has a path.
            Assert.False(saveEnabled);
            // A GUID name keeps the temp file from clashing with other files.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".py");
            editor.Text = "print('saved as')";
            // Save As: the file dialog gets the path typed in and its Save button clicked.
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (_s, _e) =>
                {
                    var dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(i => i != m_Form && i.Visible);
                    if (dialog == null) return;
                    timer.Stop();
                    all(dialog).OfType<ComboBox>().First(i => i.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                    click("Save", dialog);
                };
                timer.Start();
                click("Save As");
            }
            Assert.Equal("print('saved as')", File.ReadAllText(path));
            // Once a path is set, Save is enabled and writes to the same file.
            Assert.True(saveEnabled);
            editor.Text = "print('saved')";
            click("Save");
            Assert.Equal("print('saved')", File.ReadAllText(path));
            File.Delete(path);
        }

        [Fact]
        public void Job7_BatchCommandShowsItsTextAndUserScriptComesBack()
        {
            // FileBox lists ProgramData.BatchCmds when it loads.
            ProgramData.BatchCmds.Clear();
            ProgramData.BatchCmds.Add(new BatchCmd("List", "print('batch')"));
            ProgramData.BatchCmds.Add(new BatchCmd("Other", "print('other')"));
            UserConfigs.ExecParams.EngMode = true;
            try
            {
                start();
                var combo = member<ComboBox>(fileBox, "m_ComboBoxBatchCmds");
                Assert.True(combo.Visible);
                editor.Text = "user text";
                // Index 0 is the user script, and 1 and 2 are the batch commands in the order
                // added; a batch command shows its text and disables Save.
                combo.SelectedIndex = 1;
                Assert.Equal("print('batch')", editor.Text);
                Assert.False(saveEnabled);
                // Moving between batch commands and then back to 0 restores the text the user last
                // wrote.
                combo.SelectedIndex = 2;
                combo.SelectedIndex = 0;
                Assert.Equal("user text", editor.Text);
                // An empty user script comes back empty.
                editor.Text = "";
                combo.SelectedIndex = 1;
                combo.SelectedIndex = 0;
                Assert.Equal("", editor.Text);
                // Each editor tab keeps its own user text.
                editor.Text = "first tab";
                combo.SelectedIndex = 1;
                click("New Tab");
                editor.Text = "second tab";
                combo.SelectedIndex = 0;
                Assert.Equal("second tab", editor.Text);
                tabs.SelectedIndex = 0;
                combo.SelectedIndex = 1;
                combo.SelectedIndex = 0;
                Assert.Equal("first tab", editor.Text);
            }
            finally
            {
                ProgramData.BatchCmds.Clear();
                UserConfigs.ExecParams.EngMode = false;
            }
        }

        [Fact]
        public void Job8_HelpFormLoadsTheEngineHelp()
        {
            // Mono's WebBrowser keeps no DocumentText, so the test checks the page the form loads.
            using (var frm = new HelpForm())
            {
                frm.Show();
                Application.DoEvents();
                Assert.True(frm.Visible);
            }
            // (?s) lets . span line breaks, and the pattern also checks the order in which the
            // help sections appear.
            Assert.Matches("(?s)^<html>.*Execute.*Variables.*Modules.*Console.*Up and Down.*</html>$", ScriptEngine.Help);
        }
    }
}
