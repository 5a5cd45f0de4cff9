using TelneVo.Library;
using System;

namespace TelneVo.Data
{
    /// <summary>
    /// Usage: _devobj(expr) gives the register, bit or slave that expr names.
    /// </summary>
    public class InlineDevObj : InlineFunction
    {
        public const string NAME = "_devobj";

        public static new InlineFunction Function
        {
            get
            {
                return InlineFunction.Find(NAME);
            }
        }

        public InlineDevObj()
            : base(NAME)
        {

        }

        override protected Object Action(CustomArgCallback callback, Object cbdata, params Object[] args)
        {
            if (args.Length < 1)
            {
                throw Library.Exceptions.New<ArgumentOutOfRangeException>();
            }

            string expr = TranslateRecursive(args[0].ToString(), callback, cbdata).ToString();

            // Tried in the order of the message parser: register, then bit, then slave.
            if (ProgramData.TryParseRegisterExpression(expr, out var reg, null)) return reg;
            if (ProgramData.TryParseBitExpression(expr, out var bit, null)) return bit;
            if (ProgramData.TryParseSlaveExpression(expr, out var slv)) return slv;

            throw Library.Exceptions.New<ArgumentException>("\"{0}\" names no register, bit or slave.", expr);
        }
    }
}
