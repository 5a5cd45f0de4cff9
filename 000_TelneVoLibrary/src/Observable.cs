using System;
using System.Collections.Generic;

namespace TelneVo.Library
{
    /// <summary>
    /// A value that raises ValueChanged when it is set to a different value. It converts to its
    /// value, so (T)observable reads it.
    /// </summary>
    public class Observable<T>
    {
        private T m_Value;

        public event EventHandler ValueChanged;

        public Observable(T value) { m_Value = value; }

        public T Value
        {
            get => m_Value;
            set
            {
                // Setting the same value again raises nothing.
                if (EqualityComparer<T>.Default.Equals(m_Value, value)) { return; }

                m_Value = value;
                ValueChanged.SafeInvoke(this);
            }
        }

        public static implicit operator T(Observable<T> observable) => observable.Value;
    }
}
