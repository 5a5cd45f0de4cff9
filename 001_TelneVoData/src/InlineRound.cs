/*
 * "_round" translates its arguments recursively and reads the first as a signed integer or double.
 * It rounds that value, with midpoints going away from zero, to a whole number or to the number of
 * decimals given in the second argument. No arguments throws ArgumentOutOfRangeException.
 */
using TelneVo.Library;
using System;
using System.Linq;

namespace TelneVo.Data
{
	public class InlineRound : InlineFunction
	{
        public  const string NAME = "_round";

		public static new InlineFunction Function
        {
            get
            {
                return InlineFunction.Find(NAME);
            }
        }

		public InlineRound()
			: base(NAME)
		{

		}

		override protected Object Action(CustomArgCallback callback, Object cbdata, params Object[] args)
        {
			if (args.Length < 1)
			{
				throw Library.Exceptions.New<ArgumentOutOfRangeException>();
			}

			args = args.Select(_arg => { return TranslateRecursive(_arg.ToString(), callback, cbdata); }).ToArray();

			// With one argument a midpoint rounds away from zero as well, so 2.5 gives 3.
			if (args.Length < 2)
            {
				return Math.Round(args[0].ToString().ConvertSignedOrDouble(), MidpointRounding.AwayFromZero);
            }

			double dbl = args[0].ToString().ConvertSignedOrDouble();
			// int.Parse throws FormatException on a non-integer count. Example: 1.25 with 1 gives
			// 1.3, since 1.25 is exact in binary and sits on the midpoint.
			int decimals = int.Parse(args[1].ToString());

			return Math.Round(dbl, decimals, MidpointRounding.AwayFromZero);
		}
	}
}
