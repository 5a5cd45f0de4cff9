/*
 * "_printf" returns an empty string when given no arguments. Otherwise it translates all of them
 * and turns the first from verbatim form into a regular string. When more arguments follow, it
 * formats them into that string with MyString.Format.
 */
using TelneVo.Library;
using System;
using System.Linq;

namespace TelneVo.Data
{
    public class InlinePrintf : InlineFunction
    {
		private const string NAME = "_printf";

		public static new InlineFunction Function
		{
			get
			{
				return InlineFunction.Find(NAME);
			}
		}

		public InlinePrintf() : base("_printf")
		{
		}

		override protected Object Action(CustomArgCallback callback, Object cbdata, params Object[] args)
		{
			if (args.Length < 1)
			{
				return "";
			}

			args = TranslateArgs(args, callback, cbdata);

			string s = args[0].ToString();
			s = s.VerbatimToRegular();
			return (args.Length < 2 ? s : MyString.Format(s, args.Skip(1).ToArray()));
		}
	}
}
