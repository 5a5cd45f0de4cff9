using System.Windows.Forms;

namespace LookAndFeel
{
    /// <summary>
    /// The tool button of an extension's top bar (Run Script's Help).
    /// </summary>
    public class RALDARENButton : Button
    {
    }

    /// <summary>
    /// The command button of boxes and dialogs (New Tab, Open, Save, OK, ...).
    /// </summary>
    public class TorlaDex : Button
    {
    }

    /// <summary>
    /// The check box of the TelneVo controls (one per item in a CheckedComboBox drop-down).
    /// </summary>
    public class ADICheckBox : CheckBox
    {
    }

    /// <summary>
    /// The radio button of the TelneVo controls (one per item in a VRadioButtonBox).
    /// </summary>
    public class ADIRadioButton : RadioButton
    {
    }
}
