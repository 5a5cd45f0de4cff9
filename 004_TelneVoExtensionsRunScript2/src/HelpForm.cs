/*
 * A fixed-size help window that shows ScriptEngine.Help as HTML in its embedded browser when it
 * loads and closes when OK is clicked.
 */
using System;
using System.Windows.Forms;
using TelneVo.Scripting;

namespace TelneVo.Extensions.RunScript2
{
    public partial class HelpForm : ExtFormBase
    {
        public HelpForm()
        {
            InitializeComponent();
        }

        #region Event handlers
        private void HelpForm_Load(object sender, EventArgs e)
        {
            m_WebBrowser.DocumentText = ScriptEngine.Help;
        }

        private void ButtonClose_Click(object sender, EventArgs e)
        {
            Close();
        }
        #endregion
    }
}
