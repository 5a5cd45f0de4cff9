/*
 * Implements the "_lsh" inline function, found by that name through InlineFunction.Find. It
 * translates only the first two arguments through the callback, parses them as signed integers and
 * returns the first shifted left by the second. Fewer than two arguments throws
 * ArgumentOutOfRangeException.
 */
using TelneVo.Library;
using System;
using System.Linq;

namespace TelneVo.Data
{
    public class InlineLsh : InlineFunction
    {
        private const string MyName = "_lsh";

        public static new InlineFunction Function
        {
            get
            {
                return InlineFunction.Find(MyName);
            }
        }

        public InlineLsh()
            : base(MyName)
        {

        }

        override protected Object Action(CustomArgCallback callback, Object cbdata, params Object[] args)
        {
            if (args.Length < 2)
            {
                throw Library.Exceptions.New<ArgumentOutOfRangeException>();
            }

            args = TranslateArgs(args.Take(2), callback, cbdata);

            int a = args[0].ToString().ConvertSigned();
            int n = args[1].ToString().ConvertSigned();

            // C# uses only the low five bits of an int shift count, so a count of 33 shifts by 1.
            return a << n;
        }
    }
}
