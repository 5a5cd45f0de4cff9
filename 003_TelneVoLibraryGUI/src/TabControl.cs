using System;
using System.Windows.Forms;

namespace TelneVo.Library.GUI
{
    /// <summary>
    /// A tab control whose TabPage pages raise Selected when it selects them.
    /// </summary>
    public class TabControl : System.Windows.Forms.TabControl
    {
        protected override void OnSelected(TabControlEventArgs e)
        {
            base.OnSelected(e);
            (e.TabPage as TabPage)?.RaiseSelected();
        }
    }

    public class TabPage : System.Windows.Forms.TabPage
    {
        /// <summary>
        /// Raised when the TabControl holding this page selects it.
        /// </summary>
        public event EventHandler Selected;

        internal void RaiseSelected() => Selected.SafeInvoke(this);
    }
}
