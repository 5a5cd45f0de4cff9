/*
 * "_mod" returns the remainder of its first two arguments, read as signed integers. Fewer than two
 * arguments give 0 rather than an error, and every argument is translated recursively although
 * only two are used.
 */
using TelneVo.Library;
using System;
using System.Linq;

namespace TelneVo.Data
{
	public class InlineMod : InlineFunction
    {
        public const string NAME = "_mod";

        public static new InlineFunction Function
        {
            get
            {
                return InlineFunction.Find(NAME);
            }
        }

        public InlineMod()
            : base(NAME)
        {

        }

        override protected Object Action(CustomArgCallback callback, Object cbdata, params Object[] args)
        {
            if (args.Length < 2)
            {
                return 0;
            }

            args = args.Select(_arg => { return TranslateRecursive(_arg.ToString(), callback, cbdata); }).ToArray();

            int a = args[0].ToString().ConvertSigned();
            int b = args[1].ToString().ConvertSigned();

            // The result takes the dividend's sign, so -7 and 3 give -1; a divisor of 0 throws
            // DivideByZeroException.
            return a % b;
        }
    }
}
