/*
 * Shows the library's WinForms controls in a real form and checks their behaviour. xUnit makes a
 * new instance for each test, so every test gets a fresh shown form, and Dispose removes it. The
 * collection attribute runs these tests one at a time with others in the same collection. add puts
 * a control on the form and pumps messages. call invokes protected event handlers by reflection to
 * stand in for input. capture runs code that opens a modal MsgBox, closes the box from a timer,
 * and returns it so its text can be read. thrown returns an exception that has really been thrown.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TelneVo.Library;
using TelneVo.Library.GUI;
using Xunit;

namespace TelneVo.Tests
{
    /// <summary>
    /// Job 15: the TelneVo.Library.GUI controls in a shown form. Xvfb runs no window manager, so
    /// the test activates the check box drop-down and presses its keys itself (by reflection).
    /// </summary>
    [Collection("WinForms")]
    public class GuiTests : IDisposable
    {
        private readonly Form m_Form = new Form();

        public GuiTests() { m_Form.Show(); }
        public void Dispose() { m_Form.Dispose(); }

        /// <summary>
        /// DoEvents handles the messages that adding the control queues before the test touches the
        /// control.
        /// </summary>
        private T add<T>(T control) where T : Control
        {
            m_Form.Controls.Add(control);
            Application.DoEvents();
            return control;
        }
        /// <summary>
        /// The method is looked up by the exact type of e, so a KeyEventArgs finds
        /// OnKeyDown(KeyEventArgs). The lookup also finds non-public instance methods.
        /// </summary>
        private static void call(object target, string method, EventArgs e) =>
            target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { e.GetType() }, null).Invoke(target, new object[] { e });

        /// <summary>
        /// Runs show, which opens a modal MsgBox, and closes that box from a timer; returns it.
        /// </summary>
        private static MsgBox capture(Action show)
        {
            // show blocks while the box runs its own modal message loop. That loop still delivers
            // this WinForms timer's ticks, so a tick finds the box and closes it, which lets show
            // return. If no MsgBox ever opens, the result is null.
            MsgBox seen = null;
            using (var timer = new Timer { Interval = 20 })
            {
                timer.Tick += (_s, _e) =>
                {
                    seen = Application.OpenForms.OfType<MsgBox>().FirstOrDefault();
                    if (seen != null) { timer.Stop(); seen.Close(); }
                };
                timer.Start();
                show();
            }
            return seen;
        }
        private static Exception thrown(Func<Exception> create)
        {
            // Throwing fills in the stack trace, which the error details are expected to list.
            try { throw create(); }
            catch (Exception ex) { return ex; }
        }

        #region ErrMsgBox
        /// <summary>
        /// Exceptions found in the table get its title, and an exception that is not there is
        /// titled by its type name. Activator gives each one its default message.
        /// </summary>
        [Theory]
        [InlineData(typeof(FormatException), "Data Format Invalid")]
        [InlineData(typeof(FileNotFoundException), "I/O Error")]
        [InlineData(typeof(ArgumentNullException), "Argument Invalid")]
        [InlineData(typeof(ArgumentOutOfRangeException), "Argument Out Of Range")]
        [InlineData(typeof(InvalidOperationException), "InvalidOperationException")]
        public void ErrMsgBoxTitlesAnExceptionByTheTableOrItsTypeName(Type type, string title)
        {
            var ex = thrown(() => (Exception)Activator.CreateInstance(type));
            var box = capture(() => ErrMsgBox.Show(m_Form, ex, "Caption"));

            Assert.Equal(title, box.Message);
            Assert.Equal("Caption", box.Caption);
            // The description is the exception's message followed by a hint to see the details.
            Assert.StartsWith(ex.Message, box.Description);
            Assert.EndsWith("For more information, see details.", box.Description);
            Assert.Contains(type.FullName, box.ErrorDetails);
            Assert.Contains("Stack Trace", box.ErrorDetails);
        }

        [Fact]
        public void ErrMsgBoxListsAnInnerExceptionInTheDetails()
        {
            // The inner message contains braces, which must come through unchanged.
            var ex = thrown(() => new ArgumentException("outer text", new FormatException("inner {text}")));
            var box = capture(() => ErrMsgBox.Show(m_Form, ex, "Caption"));

            Assert.Equal("Argument Invalid", box.Message);
            Assert.StartsWith("outer text", box.Description);
            // The checks look only at the text after the INNER EXCEPTION marker, so the inner
            // exception's own section is what is tested.
            var inner = box.ErrorDetails.Substring(box.ErrorDetails.IndexOf("INNER EXCEPTION"));
            Assert.Contains("inner {text}", inner);
            Assert.Contains("System.FormatException", inner);
        }

        [Fact]
        public void ErrMsgBoxGivesEachLoaderExceptionItsSection()
        {
            // This exception is built but not thrown. Each loader exception should get its own
            // numbered section, in order.
            var ex = new ReflectionTypeLoadException(new Type[] { null, null },
                new Exception[] { new FileNotFoundException("no file A", "A.dll"), new TypeLoadException("no type B") }, "types not loaded");
            var box = capture(() => ErrMsgBox.Show(m_Form, ex, "Load"));

            Assert.Equal("Module Class Not Loaded", box.Message);
            Assert.StartsWith(ex.Message, box.Description);
            var details = box.ErrorDetails;
            // Each marker must come before its own message, and section 0 must come before section
            // 1.
            Assert.True(details.IndexOf("LOAD EXCEPTION [0]") < details.IndexOf("no file A"));
            Assert.True(details.IndexOf("no file A") < details.IndexOf("LOAD EXCEPTION [1]"));
            Assert.True(details.IndexOf("LOAD EXCEPTION [1]") < details.IndexOf("no type B"));
        }

        [Fact]
        public void ErrMsgBoxGivesEachFIFOedExceptionItsSection()
        {
            // Each wrapped exception gets a numbered EXCEPTION section, in the order given.
            var ex = new Exceptions.FIFOedException(new Exception[] { new IOException("first"), new FormatException("second") });
            var box = capture(() => ErrMsgBox.Show(m_Form, ex, "Batch"));

            Assert.Equal("Undefined Multiple Errors", box.Message);
            Assert.StartsWith("A sequence of exceptions has been caught.", box.Description);
            Assert.True(box.ErrorDetails.IndexOf("EXCEPTION [0]") < box.ErrorDetails.IndexOf("first"));
            Assert.True(box.ErrorDetails.IndexOf("EXCEPTION [1]") < box.ErrorDetails.IndexOf("second"));
        }

        [Fact]
        public void ErrMsgBoxReportsALostCmodConnection()
        {
            // Only the owner and caption are passed. The title and description come from the
            // library's CMODNotConnException.
            var box = capture(() => ErrMsgBox.NotConnException.Show(m_Form, "Read"));

            Assert.Equal(ErrMsgBox.ExceptionTitles.Title(Exceptions.CMODNotConnException), box.Message);
            Assert.StartsWith(Exceptions.CMODNotConnException.Message, box.Description);
        }

        [Fact]
        public void ErrMsgBoxDescriptionReplacesTheMessageAndTheHintNeedsDetails()
        {
            var ex = thrown(() => new FormatException("hidden text"));
            var box = capture(() => ErrMsgBox.Show(m_Form, ex, "Caption", "my words"));
            Assert.Equal("Data Format Invalid", box.Message);
            // Line breaks are normalized so the check holds whatever Environment.NewLine is.
            Assert.Equal("my words\r\n\r\nFor more information, see details.", box.Description.Replace(Environment.NewLine, "\r\n"));
            Assert.DoesNotContain("hidden text", box.Description + box.ErrorDetails);

            // No details, or a hidden Details button: no hint.
            Assert.Equal("desc", capture(() => ErrMsgBox.Show(m_Form, "msg", "Caption", "desc", null)).Description);
            // HideDetailsButton is static, so it is reset in finally to keep later tests
            // unaffected.
            MsgBox.HideDetailsButton = true;
            try { Assert.Equal("desc", capture(() => ErrMsgBox.Show(m_Form, "msg", "Caption", "desc", "details")).Description); }
            finally { MsgBox.HideDetailsButton = false; }
        }
        #endregion

        [Fact]
        public void CheckedComboBoxDropDownEscapeRestoresAndEnterKeepsTheCheckStates()
        {
            var box = add(new CheckedComboBox());
            foreach (var item in new[] { "A", "B", "C" }) { box.AddItem(item, item == "B" ? CheckState.Checked : CheckState.Unchecked); }
            int closed = 0;
            box.DropDownClosed += (_s, _e) => closed++;
            // The box's text lists the checked items.
            Assert.Equal("B", box.Text);

            // The drop-down is the one visible form owned by m_Form; Single fails if there is more
            // than one.
            Form open()
            {
                box.ShowDropDown();
                var dropDown = Application.OpenForms.Cast<Form>().Single(_form => _form.Owner == m_Form && _form.Visible);
                call(dropDown, "OnActivated", EventArgs.Empty);
                return dropDown;
            }

            var first = open();
            box.SetItemCheckState(0, CheckState.Checked);
            box.SetItemCheckState(1, CheckState.Unchecked);
            // Changes made while the list is open set ValueChanged.
            Assert.True(box.ValueChanged);
            call(first, "OnKeyDown", new KeyEventArgs(Keys.Escape));
            Assert.False(first.Visible);
            // Escape puts back the states from when the list opened, so B alone is checked again.
            Assert.Equal(new[] { CheckState.Unchecked, CheckState.Checked, CheckState.Unchecked }, Enumerable.Range(0, 3).Select(box.GetItemCheckState).ToArray());
            Assert.Equal("B", box.Text);
            Assert.Equal(1, closed);

            var second = open();
            // Opening the list again clears ValueChanged.
            Assert.False(box.ValueChanged);
            box.SetItemCheckState(2, CheckState.Checked);
            call(second, "OnKeyDown", new KeyEventArgs(Keys.Return));
            Assert.False(second.Visible);
            // Return keeps the changes. Checked items are listed in item order, and the text joins
            // them with ", ".
            Assert.Equal(new object[] { "B", "C" }, box.CheckedItems);
            Assert.Equal("B, C", box.Text);
            Assert.Equal(2, closed);
        }

        [Fact]
        public void VRadioButtonBoxSelectsByIndexAndByEqualItem()
        {
            var box = add(new VRadioButtonBox());
            foreach (var item in new[] { "32 kHz", "100 kHz", "400 kHz" }) { box.AddItem(item); }
            int changed = 0;
            box.SelectedItemChanged += (_s, _e) => changed++;

            box.SelectedIndex = 0;
            box.SelectedIndex = 2;
            Assert.Equal("400 kHz", box.SelectedItem);
            // Selecting index 0 and then index 2 is expected to raise the event three times.
            Assert.Equal(3, changed);
            // A different string object with equal text selects the item, so the box matches items
            // by equality, not by reference.
            box.SelectedItem = new string("100 kHz".ToCharArray());
            Assert.Equal(1, box.SelectedIndex);
            box.SelectedIndex = -1;
            Assert.Null(box.SelectedItem);
            Assert.Equal(-1, box.SelectedIndex);
        }

        [Fact]
        public void VRadioButtonBoxRebuildsOnceWhenItsTapResumes()
        {
            var box = add(new VRadioButtonBox());
            // Set on the empty box, it holds for the buttons built later.
            box.AutoCheck = false;
            box.AddItem("old");
            box.SelectedIndex = 0;
            int changed = 0;
            box.SelectedItemChanged += (_s, _e) => changed++;

            // While the one-time flag is held, clearing and adding items do not rebuild the
            // buttons. Disposing the flag rebuilds them once from the new items.
            using (box.ItemUpdateTap.GetOneTimeFlag())
            {
                box.Clear();
                box.AddItem("x");
                box.AddItem("y");
                // The buttons are not rebuilt yet, and their changes are muted.
                Assert.Equal(new object[] { "old" }, box.Items);
                box.SelectedIndex = -1;
                Assert.Equal(0, changed);
            }

            // After the rebuild the box holds the new items, and nothing is selected.
            Assert.Equal(new object[] { "x", "y" }, box.Items);
            Assert.Equal(-1, box.SelectedIndex);
            // The radio buttons are the children of the box's first child control.
            Assert.All(box.Controls[0].Controls.Cast<RadioButton>(), _button => Assert.False(_button.AutoCheck));
            // Without AutoCheck the box itself unchecks the button selected before.
            box.SelectedIndex = 0;
            box.SelectedIndex = 1;
            Assert.Equal("y", box.SelectedItem);
        }

        /// <summary>
        /// Value is kept in a plain field and calls UpdateText on every set, so the bar's text
        /// follows Value.
        /// </summary>
        private class ValueBar : TextBoxHTrackBar
        {
            private int m_Value;
            public override int Value { get => m_Value; set { m_Value = value; UpdateText(); } }
        }

        [Fact]
        public void TextBoxHTrackBarTextFollowsValueAndUnitSizesItsColumn()
        {
            var bar = add(new ValueBar());
            int changed = 0;
            bar.ValueChanged += (_s, _e) => changed++;
            bar.ValueToTextCallback = (_caller, _value) => "0x" + _value.ToString("X2");

            // The callback formats 26 as "0x1A".
            bar.Value = 26;
            Assert.Equal("0x1A", bar.Text);
            // Typed text is parsed, then rewritten in the callback's format.
            bar.Text = "0b101";
            // Validation parses the typed binary text into 5 and raises ValueChanged once. Setting
            // Value then rewrites the text through the callback.
            bar.ValidateChildren();
            Assert.Equal(5, bar.Value);
            Assert.Equal("0x05", bar.Text);
            Assert.Equal(1, changed);
            // Text that does not parse reverts, and raises nothing.
            bar.Text = "zz";
            bar.ValidateChildren();
            Assert.Equal("0x05", bar.Text);
            Assert.Equal(1, changed);
            // Unlinked, the text stays.
            bar.LinkTextValue = false;
            bar.Value = 7;
            Assert.Equal("0x05", bar.Text);

            // The unit's text sets the width of the second column: "mA" gives 40 and "kOhm/s"
            // gives 48.
            bar.Unit = "mA";
            Assert.Equal(40, bar.m_TableLayoutPanel.ColumnStyles[1].Width);
            bar.Unit = "kOhm/s";
            Assert.Equal(48, bar.m_TableLayoutPanel.ColumnStyles[1].Width);
        }

        [Fact]
        public void TabPageRaisesSelectedWhenItsTabControlSelectsIt()
        {
            var pages = new[] { new TelneVo.Library.GUI.TabPage(), new TelneVo.Library.GUI.TabPage() };
            var tabs = new TelneVo.Library.GUI.TabControl();
            // The pages are added in reverse order, then put back in order by assigning each
            // index.
            tabs.TabPages.AddRange(new[] { pages[1], pages[0] });
            add(tabs);
            // Swapped in place, as RunScript2 moves its first editor tab before the console tab.
            tabs.TabPages[0] = pages[0];
            tabs.TabPages[1] = pages[1];
            Assert.Equal(pages, tabs.TabPages.Cast<System.Windows.Forms.TabPage>());
            int first = 0, second = 0;
            pages[0].Selected += (_s, _e) => first++;
            pages[1].Selected += (_s, _e) => second++;

            // Selecting a tab raises Selected on that page only.
            tabs.SelectedIndex = 1;
            Assert.Equal((0, 1), (first, second));
            tabs.SelectedIndex = 0;
            Assert.Equal((1, 1), (first, second));
        }

        [Fact]
        public void ComboBoxUpdatingFlagMutesSelectedIndexChanged()
        {
            var box = add(new TelneVo.Library.GUI.ComboBox());
            box.Items.AddRange(new object[] { "user", "batch" });
            int changed = 0;
            box.SelectedIndexChanged += (_s, _e) => changed++;

            // The flag is taken twice at once. The index set inside raises nothing, and after both
            // are disposed a change raises the event again.
            using (box.UpdatingFlag())
            using (box.UpdatingFlag())
            {
                box.SelectedIndex = 1;
            }
            Assert.Equal(0, changed);
            box.SelectedIndex = 0;
            Assert.Equal(1, changed);
        }
    }
}
