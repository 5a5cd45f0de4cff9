/*
 * Carries the page and sub-page key of a navigation selection to event handlers; the constructor
 * sets both, and they are read-only outside the class.
 */
using System;

namespace TelneVo.Library.GUI
{
    public class NavigationAfterSelectEventArgs : EventArgs
    {
        public IPage SelectedPage { get; private set; }

        public string SelectedSubPageKey { get; private set; }

        public NavigationAfterSelectEventArgs(IPage page, string subPageKey)
        {
            SelectedPage = page;
            SelectedSubPageKey = subPageKey;
        }
    }
}
