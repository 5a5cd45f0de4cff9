using System;

namespace TelneVo.Data
{
    /// <summary>
    /// Usage: _devval(expr) gives the buffered value of the register or bit that expr names.
    /// </summary>
    public class InlineDevVal : InlineFunction
    {
        public const string NAME = "_devval";

        public static new InlineFunction Function
        {
            get
            {
                return InlineFunction.Find(NAME);
            }
        }

        public InlineDevVal()
            : base(NAME)
        {

        }

        override protected Object Action(CustomArgCallback callback, Object cbdata, params Object[] args)
        {
            // A slave has no value: it throws InvalidCastException.
            return ((IBufferrable)InlineDevObj.Function.Do(callback, cbdata, args)).IntValue;
        }
    }
}
