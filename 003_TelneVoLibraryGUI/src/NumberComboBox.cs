/*
 * Base combo box for number entry that declares a change event raised through GUIThreading, plus
 * error and normal back colors, an input-history switch and a validity flag that subclasses set;
 * this class only stores those settings.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TelneVo.Library;
using TelneVo.Library.GUI;

namespace TelneVo.Library.GUI
{
    public abstract class NumberComboBox : ComboBox
    {
        #region Events

        public event EventHandler SelectedNumberChanged;
        
        #endregion


        #region Propteries

        public virtual string DisplayFormat { get; set; }

        private Color m_ErrorBackColor = Color.Pink;
        [DefaultValue(typeof(Color), "Pink")]
        public Color ErrorBackColor
        {
            get { return m_ErrorBackColor; }
            set { m_ErrorBackColor = value; }
        }

        /// <summary>
        /// Only subclasses can set this, and it is hidden from the designer's property grid.
        /// </summary>
        [Browsable(false)]
        public Color NoErrorBackColor { get; protected set; }

        private bool m_IsInputHistoryEnabled = true;
        [DefaultValue(true)]
        public bool IsInputHistoryEnabled
        {
            get { return m_IsInputHistoryEnabled; }
            set { m_IsInputHistoryEnabled = value; }
        }

        [Browsable(false)]
        public virtual bool IsValidNumber { get; protected set; } 
        #endregion


        #region Methods

        /// <summary>
        /// Forwards only the sender to GUIThreading.RaiseEvent; the e argument is not passed on.
        /// </summary>
        protected void RaiseSelectedNumberChangedEvent(object sender, EventArgs e)
        {
            GUIThreading.RaiseEvent(SelectedNumberChanged, sender);
        }

        #endregion
    }
}
