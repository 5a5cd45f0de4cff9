using System.ComponentModel;
using System.Windows.Forms;

namespace TelneVo.Library.GUI
{
    public class TableLayoutPanel : System.Windows.Forms.TableLayoutPanel
    {
        public TableLayoutPanel() { }
        public TableLayoutPanel(IContainer container) { container.Add(this); }

        /// <summary>
        /// Removes every control, row and column, leaving an empty 0 by 0 table. The removed
        /// controls are disposed when disposeControls is true.
        /// </summary>
        public void DeleteAllCells(bool disposeControls)
        {
            var controls = new Control[Controls.Count];
            Controls.CopyTo(controls, 0);
            Controls.Clear();
            if (disposeControls) { foreach (var control in controls) { control.Dispose(); } }

            RowStyles.Clear();
            ColumnStyles.Clear();
            RowCount = 0;
            ColumnCount = 0;
        }
    }
}
