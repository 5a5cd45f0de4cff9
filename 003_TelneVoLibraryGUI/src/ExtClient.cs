using System;
using System.ComponentModel;
using System.Drawing;

using TelneVo.Library;
using TelneVo.Library.GUI;

namespace TelneVo.Extensions
{
    /// <summary>
    /// Base of the user controls of an extension.
    /// </summary>
    public class ExtUserControlBase : TelneVoUserControlBase
    {
    }

    /// <summary>
    /// Base of the forms of an extension.
    /// </summary>
    public class ExtFormBase : TelneVoFormBase
    {
    }

    /// <summary>
    /// An extension that a host window loads: the host creates it, calls Initialize, docks it in a
    /// window titled WindowsTitle and sized to DesignedMinSize, and shows ServerStatusMessage
    /// whenever ServerStatusMessageChanged is raised.
    /// </summary>
    public abstract class ExtClient : ExtUserControlBase
    {
        private Tap m_ServerBusyTap = new Tap();

        public event EventHandler ServerStatusMessageChanged;

        public abstract string ID { get; }
        public abstract string Version { get; }
        /// <summary>
        /// The text of the host's button that opens this extension.
        /// </summary>
        public abstract string ButtonName { get; }
        public virtual string WindowsTitle => ButtonName;
        /// <summary>
        /// The smallest size the extension's layout was designed for.
        /// </summary>
        public Size DesignedMinSize { get; set; }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string ServerStatusMessage { get; private set; } = "";

        protected ExtClient()
        {
            // A wait cursor shows the busy state.
            m_ServerBusyTap.Suspended += (_sender, _e) => UseWaitCursor = true;
            m_ServerBusyTap.Resumed += (_sender, _e) => UseWaitCursor = false;
        }

        /// <summary>
        /// Called once by the host after creating the extension and before showing it.
        /// </summary>
        public virtual void Initialize() { }

        public void SetServerStatusMessage(string message)
        {
            ServerStatusMessage = message ?? "";
            ServerStatusMessageChanged.SafeInvoke(this);
        }
        public void ClearServerStatusMessage() => SetServerStatusMessage("");

        /// <summary>
        /// The extension is busy until the returned flag is disposed.
        /// </summary>
        public IDisposable GetServerBusyOneTimeFlag() => m_ServerBusyTap.GetOneTimeFlag();
    }
}
