using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace TelneVo.Library.GUI
{
    /// <summary>
    /// Base of the TelneVo forms.
    /// </summary>
    public class TelneVoFormBase : Form
    {
    }

    /// <summary>
    /// Base of the TelneVo user controls.
    /// </summary>
    public class TelneVoUserControlBase : UserControl
    {
    }

    /// <summary>
    /// The TelneVo tool tip.
    /// </summary>
    public class SydaTra : ToolTip
    {
        public SydaTra(IContainer container) : base(container) { }
    }

    /// <summary>
    /// A page that navigation can select (see NavigationAfterSelectEventArgs).
    /// </summary>
    public interface IPage
    {
    }

    public static class GUIThreading
    {
        /// <summary>
        /// Raises the event with EventArgs.Empty. A handler that belongs to a control runs on that
        /// control's thread, so events raised from a worker thread reach the UI safely.
        /// </summary>
        public static void RaiseEvent(EventHandler handler, object sender)
        {
            if (handler == null) { return; }

            foreach (EventHandler eachHandler in handler.GetInvocationList())
            {
                if ((eachHandler.Target is Control control) && control.InvokeRequired) { control.Invoke(eachHandler, sender, EventArgs.Empty); }
                else { eachHandler(sender, EventArgs.Empty); }
            }
        }
    }

    public static class ControlExtension
    {
        /// <summary>
        /// Gives the focus to the nearest parent that can take it, so the control loses the focus
        /// and is validated.
        /// </summary>
        public static void MoveFocusToParent(this Control control)
        {
            for (var parent = control.Parent; parent != null; parent = parent.Parent)
            {
                if (parent.CanFocus && parent.Focus()) { return; }
            }
        }
    }
}
