using System;

namespace TelneVo.Library
{
    /// <summary>
    /// A tap that is suspended while any one-time flag taken from it is held. Suspended is raised
    /// when the first flag is taken and Resumed when the last one is disposed, so nested flags
    /// suspend and resume once.
    /// </summary>
    public class Tap
    {
        private int m_SuspendCount;

        public event EventHandler Suspended;
        public event EventHandler Resumed;

        public bool IsSuspended => m_SuspendCount > 0;

        /// <summary>
        /// Suspends the tap until the returned flag is disposed. Disposing the flag a second time
        /// does nothing.
        /// </summary>
        public IDisposable GetOneTimeFlag()
        {
            if (m_SuspendCount++ == 0) { Suspended.SafeInvoke(this); }

            return new OneTimeFlag(this);
        }

        private void resume()
        {
            if (--m_SuspendCount == 0) { Resumed.SafeInvoke(this); }
        }

        private class OneTimeFlag : IDisposable
        {
            private Tap m_Tap;

            public OneTimeFlag(Tap tap) { m_Tap = tap; }

            public void Dispose()
            {
                m_Tap?.resume();
                m_Tap = null;
            }
        }
    }
}
