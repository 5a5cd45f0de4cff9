/*
 * Lets an inline expression reach the GPIO of CmodComm.Current: the arguments are translated
 * first, then the pin may be set, and its level is always read back.
 */
using TelneVo.Cmod;
using TelneVo.Library;
using System;
using System.Linq;

namespace TelneVo.Data
{
    /// <summary>
    /// Usage: _gpio(pin) reads a CMOD GPIO pin; _gpio(pin, level) sets it. Both give the pin's level
    /// (0 or 1).
    /// </summary>
    public class InlineGPIO : InlineFunction
    {
        public const string NAME = "_gpio";

        public static new InlineFunction Function
        {
            get
            {
                return InlineFunction.Find(NAME);
            }
        }

        public InlineGPIO()
            : base(NAME)
        {

        }

        override protected Object Action(CustomArgCallback callback, Object cbdata, params Object[] args)
        {
            if (args.Length < 1)
            {
                throw Library.Exceptions.New<ArgumentOutOfRangeException>();
            }

            // Only the first two arguments are translated; any further ones are dropped.
            args = TranslateArgs(args.Take(2), callback, cbdata);

            int pin = args[0].ToString().ConvertSigned();

            if (args.Length > 1)
            {
                // Any level other than zero sets the pin high.
                CmodComm.Current.GPIO[pin] = args[1].ToString().ConvertSigned() != 0;
            }

            // After a set, the pin is read again rather than echoing the argument.
            return CmodComm.Current.GPIO[pin] ? 1 : 0;
        }
    }
}
