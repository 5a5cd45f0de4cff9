using System;
using System.Windows.Forms;

namespace TelneVo.Library.GUI
{
    /// <summary>
    /// A tab control whose TabPage pages raise Selected when it selects them.
    /// </summary>
    public class TabControl : System.Windows.Forms.TabControl
    {
        private TabPageCollection m_TabPages;

        public new TabPageCollection TabPages => m_TabPages ?? (m_TabPages = new TabPageCollection(this));

        protected override void OnSelected(TabControlEventArgs e)
        {
            base.OnSelected(e);
            (e.TabPage as TabPage)?.RaiseSelected();
        }

        /// <summary>
        /// The pages as TabPage, the pages of this library.
        /// </summary>
        public new class TabPageCollection : System.Windows.Forms.TabControl.TabPageCollection
        {
            private TabControl m_Owner;

            public TabPageCollection(TabControl owner) : base(owner) { m_Owner = owner; }

            /// <summary>
            /// Setting a page that this control holds moves it to index (Mono's own setter throws
            /// for such a page).
            /// </summary>
            public new TabPage this[int index]
            {
                get => (TabPage)base[index];
                set
                {
                    if (Contains(value)) { m_Owner.Controls.SetChildIndex(value, index); }
                    else { base[index] = value; }
                }
            }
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
