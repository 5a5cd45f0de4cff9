/*
 * "_rsh" translates only its first two arguments, parses them as signed integers and returns the
 * first shifted right by the second. Fewer than two arguments throws ArgumentOutOfRangeException,
 * and any extra arguments are ignored.
 */
using TelneVo.Library;
using System;
using System.Linq;

namespace TelneVo.Data
{
    public class InlineRsh : InlineFunction
    {
        private const string MyName = "_rsh";

        public static new InlineFunction Function
        {
            get
            {
                return InlineFunction.Find(MyName);
            }
        }

        public InlineRsh()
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

            // An int right shift keeps the sign, so -8 and 1 give -4; the count uses only its low
            // five bits.
            return a >> n;
        }
    }
}
