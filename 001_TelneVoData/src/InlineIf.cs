using TelneVo.Library;
using System;

namespace TelneVo.Data
{
    /// <summary>
    /// Usage: _if(cond, then, else)
    /// </summary>
    public class InlineIf : InlineFunction
    {
        public const string NAME = "_if";

        public static new InlineFunction Function
        {
            get
            {
                return InlineFunction.Find(NAME);
            }
        }

        public InlineIf()
            : base(NAME)
        {

        }

        override protected Object Action(CustomArgCallback callback, Object cbdata, params Object[] args)
        {
            if (args.Length < 3)
            {
                throw Library.Exceptions.New<ArgumentOutOfRangeException>();
            }

            // A number is true when not zero; other text goes through StringToBool ("True" from
            // _let's comparisons).
            var cond = TranslateRecursive(args[0].ToString(), callback, cbdata);
            var isTrue = ConvertResultToDouble(cond) is double dbl ? dbl != 0.0 : SyntaxTool.StringToBool(cond.ToString(), false);

            // Only the branch picked is translated, so the other may recurse without end (see
            // evaluatePurifiedWord).
            return TranslateRecursive(args[isTrue ? 1 : 2].ToString(), callback, cbdata);
        }
    }
}
