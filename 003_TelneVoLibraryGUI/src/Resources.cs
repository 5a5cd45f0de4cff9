namespace TelneVo.Resources
{
    /// <summary>
    /// The fonts a dialog's description can be shown in (see MsgBox).
    /// </summary>
    public enum TelneVoFontType
    {
        /// <summary>The system's message box font.</summary>
        MessageBoxDesc,
        /// <summary>SimSun, whose Latin letters are all one width, so columns line up.</summary>
        SIMSUN
    }
}

namespace TelneVo.Resources.Properties
{
    public static class Resources
    {
        /// <summary>
        /// The copyright line of the source code editor component.
        /// </summary>
        public const string FASTCOLOREDTEXTBOX_COPYRIGHT = "FastColoredTextBox, Copyright (C) Pavel Torgashov, licensed under the LGPLv3";
    }
}
