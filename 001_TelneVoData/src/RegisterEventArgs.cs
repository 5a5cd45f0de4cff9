/*
 * Event data carrying the register an event refers to, set once at construction.
 */
using static TelneVo.Data.ProgramData;

using System;


namespace TelneVo.Data
{
    public class RegisterEventArgs : EventArgs
    {
        public Register Register { get; private set; }

        public RegisterEventArgs(Register register)
        {
            Register = register;
        }
    }
}
