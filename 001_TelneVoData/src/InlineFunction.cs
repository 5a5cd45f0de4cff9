/*
 * Evaluates small inline expressions such as ({name(args)}) and separately rewrites $name words
 * from a dictionary. Translate checks for the "({" and "})" wrapper and hands the text to
 * TranslateRecursive. TranslateRecursive uses tryParse to split the text into a function name and
 * arguments, then runs the matching function from a fixed static registry. Functions such as
 * InlineLet and InlinePow translate their own arguments back through TranslateRecursive, so nested
 * calls resolve depth first. Text that names no registered function goes to an optional callback
 * when wrapped in braces, and is otherwise returned as plain text. Failures become "(error: ...)"
 * text, and the first message is kept in one static field shared by all calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

using TelneVo.Library;

namespace TelneVo.Data
{
    /// <summary>
    /// Subclasses are single instances held in SupprotedFunctions. Each supplies its name through
    /// the constructor and its behaviour through Action. Two instances compare equal when the hash
    /// codes of their names match.
    /// </summary>
    public abstract class InlineFunction
    {
        #region Models

        /// <summary>
        /// Invoked for a plain argument wrapped in single braces that names no registered function.
        /// It receives that text and the opaque data passed along with it, and its return value
        /// becomes the argument's result.
        /// </summary>
        public delegate object CustomArgCallback(string arg, object cbdata);

        #endregion



        #region Annotations

        #region Constants

        private const string SubstitutionWordBegin = "$";

        #endregion



        #region Data Members

        private string s_Name = null;

        #endregion

        #endregion




        #region Abstractions + Overrides

        /// <summary>
        /// Receives the raw, untranslated argument objects, so an implementation must pass them
        /// through TranslateArgs or TranslateRecursive itself for nested calls to be evaluated.
        /// Exceptions thrown here propagate to the caller.
        /// </summary>
        protected abstract object Action(CustomArgCallback customArgCallback, object customArgCallbackData, params object[] args);

        #endregion



        #region Properties

        private string Name
        {
            get => this.s_Name;
            set => this.s_Name = value;
        }

        #endregion



        #region Constructors

        protected InlineFunction(string name) => this.Name = name;

        #endregion



        #region Object Overrides

        public override int GetHashCode() => this.Name.GetHashCode();
        public override bool Equals(object obj) => obj is InlineFunction ? this.GetHashCode() == (obj as InlineFunction).GetHashCode() : false;

        #endregion




        /// <summary>
        /// Clears the shared error message, then runs Action. An exception is caught, stored as the
        /// message, and returned as "(error: message)" text instead of being thrown.
        /// </summary>
        public object Do(CustomArgCallback customArgCallback, object customArgCallbackData, params object[] args)
        {
            InterpretErrMsg = null;

            try
            {
                return this.Action(customArgCallback, customArgCallbackData, args);
            }
            catch (Exception e)
            {
                InterpretErrMsg = e.Message;
                return MyString.Format("(error: {0})", InterpretErrMsg);
            }
        }

        private static string s_InterpretErrMsg = null;
        /// <summary>
        /// Memorize first error since last reset.
        /// </summary>
        private static string InterpretErrMsg
        {
            get => s_InterpretErrMsg;
            set
            {
                // Setting null or a non-meaningful value clears the message. A meaningful value is
                // stored only while nothing is stored yet, so later errors never overwrite the
                // first one.
                if (value.IsNotMeaningful())
                    s_InterpretErrMsg = null;
                else if (s_InterpretErrMsg.IsNotMeaningful())
                    s_InterpretErrMsg = value;
            }
        }

        #region Statics

        /// <summary>
        /// An int result is returned unchanged. Anything else is converted through its text, giving
        /// null when that text is not a signed integer; for example, the string "42" gives 42.
        /// </summary>
        public static int? ConvertResultToInt32(object result)
        {
            if (result is int)
                return (int)result;

            return result.ToString().TryConvertSigned(out int val) ? (int?)val : null;
        }
        /// <summary>
        /// int, decimal and double are converted directly. Other values, such as a boxed long, are
        /// parsed from their ToString text and yield null if that fails.
        /// </summary>
        public static double? ConvertResultToDouble(object result)
        {
            if (result is int)
                return Convert.ToDouble((int)result);
            if (result is decimal)
                return Convert.ToDouble((decimal)result);
            if (result is double)
                return (double)result;

            return result.ToString().TryConvertSignedOrDouble(out double val) ? (double?)val : null;
        }

        /// <summary>
        /// Registry searched by Find. Names must be unique without regard to case, because Find
        /// uses SingleOrDefault, which throws when two entries match.
        /// </summary>
        private static readonly InlineFunction[] SupprotedFunctions = new InlineFunction[]
        {
            new InlineLet(),
            new InlinePrintf(),
            new InlineValue(),
            new InlineIf(),
            new InlineLsh(),
            new InlineRsh(),
            new InlineMod(),
            new InlinePow(),
            new InlineRound(),
            new InlineGPIO(),
            new InlineDevObj(),
            new InlineDevVal(),
        };

        /// <summary>
        /// Leaves expr untouched when there are no substitutions or it contains no "$". Otherwise
        /// each word that begins with "$" and whose remainder is a key is replaced by that key's
        /// value.
        /// </summary>
        public static void Substitute(ref string expr, IDictionary<string, object> substitutions)
        {
            if (substitutions.NullOrEmpty())
                return;
            if (!expr.Contains(SubstitutionWordBegin))
                return;

            substituteRecursive(ref expr, substitutions);
        }
        public static void SubstituteGEnvs(ref string expr) => InlineFunction.Substitute(ref expr, ProgramData.Current.Header.EnvVars);

        public static object Translate(string expr, bool checkInlineExpr = true, CustomArgCallback customArgCallback = null, object customArgCallbackData = null)
        {
            // The shared message is cleared first, so it reflects only this translation.
            InterpretErrMsg = null;

            // With checkInlineExpr false, bare text is evaluated too; if it names no function it
            // comes back trimmed and unquoted.
            if (checkInlineExpr && !expr.BetweenStartAndEnd("({", "})"))
                return expr;

            try
            {
                return InlineFunction.TranslateRecursive(expr, customArgCallback, customArgCallbackData);
            }
            catch (Exception e)
            {
                InterpretErrMsg = e.Message;
                return MyString.Format("(error: {0})", InterpretErrMsg);
            }
        }

        /// <summary>
        /// Strips the outer braces and splits on ':', dropping empty pieces. The first piece is the
        /// name, and any remaining pieces are parsed into attributes. Example: "{dev:x:y}" gives
        /// the name "dev" and attributes parsed from "x" and "y".
        /// </summary>
        public static void ParseCustomArg(string expr, out string name, out NameableValue[] attrs)
        {
            var strs = expr.TrimStartAndEnd("{", "}").Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);

            name = strs[0];
            attrs = strs.Length > 1 ? NameableValue.Parse(strs.Skip(1)).ToArray() : new NameableValue[0];
        }

        /// <summary>
        /// Flattens nested calls breadth first using a queue. A string naming a registered function
        /// is replaced by its arguments, a string naming none is yielded after tryParse trims and
        /// unquotes it, and non-string items are yielded as they are.
        /// </summary>
        public static IEnumerable<object> CollectArgs(string expr)
        {
            var m_Args = new Queue<object>(new string[] { expr });

            while (m_Args.Count > 0)
            {
                var arg = m_Args.Dequeue();

                if (arg is string)
                {
                    string str = arg.ToString();

                    // When tryParse fails, meaning an unknown name inside a "({" "})" wrapper, the
                    // item is dropped and nothing is yielded for it.
                    if (InlineFunction.tryParse(ref str, out InlineFunction function, out object[] args))
                    {
                        if (function == null)
                            yield return str;
                        else
                            m_Args.EnqueueRange(args);
                    }
                }
                else
                    yield return arg;
            }
        }

        /// <summary>
        /// Find supported function by name.
        /// </summary>
        /// <param name="name">Find object</param>
        /// <returns>If found, it will return object; otherwise, it will return null.</returns>
        protected static InlineFunction Find(string name) => name.IsNotMeaningful() ? null : SupprotedFunctions.SingleOrDefault(_function => _function.Name.InsensitivelyEquals(name));

        /// <summary>
        /// Resolves one level of an expression. An unknown name inside the wrapper throws
        /// NotSupportedException. A known function runs its Action directly, so its exceptions
        /// reach Translate or Do. A braced argument goes to the callback when one is given. Any
        /// other text is returned trimmed and unquoted.
        /// </summary>
        protected static object TranslateRecursive(string expr, CustomArgCallback customArgCallback, object customArgCallbackData)
        {
            if (!tryParse(ref expr, out var function, out object[] args))
                throw Exceptions.New<NotSupportedException>(expr);

            if (function != null)
                return function.Action(customArgCallback, customArgCallbackData, args);
            if (customArgCallback != null && expr.BetweenStartAndEnd("{", "}"))
                return customArgCallback(expr, customArgCallbackData);

            return expr;
        }

        /// <summary>
        /// Translates each argument from its ToString text and keeps the original order. Results
        /// may be non-string objects, such as numbers from DataTable.Compute.
        /// </summary>
        protected static object[] TranslateArgs(IEnumerable<object> args, CustomArgCallback callback, object cbdata) => args.Select(_arg => InlineFunction.TranslateRecursive(_arg.ToString(), callback, cbdata)).ToArray();

        /// <summary>
        /// Returns false only for a wrapped expression whose name is not registered. Plain text
        /// without a known name succeeds with function and args both null, so callers treat it as a
        /// literal. expr is rewritten in place: the wrapper is removed, and for literals the
        /// surrounding double quotes are trimmed.
        /// </summary>
        private static bool tryParse(ref string expr, out InlineFunction function, out object[] args)
        {
            var isInline = expr.BetweenStartAndEnd("({", "})");

            if (isInline)
                expr = expr.TrimStartAndEnd("({", "})").Trim();

            SyntaxTool.TryParseFunction(expr, out var name, out args);
            function = InlineFunction.Find(name);

            if (function == null)
            {
                expr = expr.TrimDoubleQutoes().Trim();
                args = null;

                return !isInline;
            }

            return true;
        }

        /// <summary>
        /// Word splitting is delegated to SyntaxTool.EvaluatePurifiedWords, which passes each word
        /// through evaluatePurifiedWord.
        /// </summary>
        private static void substituteRecursive(ref string expr, IDictionary<string, object> substitutions) => expr = SyntaxTool.EvaluatePurifiedWords(expr, _word => evaluatePurifiedWord(_word, substitutions), true);
        private static string evaluatePurifiedWord(string word, IDictionary<string, object> substitutions)
        {
            if (!word.StartsWith(SubstitutionWordBegin))
                return word;

            // Example: "$gain" looks up "gain". A word that is only "$", or that names an absent
            // key, is kept verbatim.
            var name = word.Substring(SubstitutionWordBegin.Length);

            if (name.IsNotMeaningful() || !substitutions.ContainsKey(name))
                return word;

            var value = substitutions[name];

            // String values are substituted again before insertion, so a value can itself
            // reference other $ names. Other values are inserted through ToString.
            if (value is string sVal)
            {
                if (sVal.Contains(SubstitutionWordBegin))
                    substituteRecursive(ref sVal, substitutions); // 一般我们会用 if ... else ... 这种内联函数，如果 else 不是函数，而是同样的 expr，会造成无限循环，所以仅递进处理 substitutions 值上有的 expr

                return sVal;
            }
            else
                return value.ToString();
        }

        #endregion
    }




    /// <summary>
    /// Usage: _let({sum:{dif:{a-b}}},{Argv[1]:{dif}},{Argv[2]:{sum}})
    /// </summary>
    public class InlineLet : InlineFunction
    {
        #region Annotations

        private const string NAME = "_let";

        #endregion

        /// <summary>
        /// Returns the registered instance rather than a new one.
        /// </summary>
        public static InlineFunction Function => Find(NAME);

        public InlineLet() : base(NAME) { }

        protected override object Action(CustomArgCallback callback, object cbdata, params object[] args)
        {
            if (args.Length < 1)
                throw Exceptions.New<ArgumentOutOfRangeException>();

            // Every argument, including the formatter, is translated first, so nested inline calls
            // inside them are already evaluated.
            args = InlineFunction.TranslateArgs(args, callback, cbdata);

            var formatter = args[0].ToString();
            // With one argument the translated text is evaluated as it is. Otherwise the remaining
            // arguments fill the formatter's placeholders first.
            var retStr = args.Length < 2 ? formatter : MyString.Format(formatter, args.Skip(1).ToArray());
            // DataTable.Compute evaluates the string as a data-column expression under the
            // invariant culture, so '.' is the decimal point whatever the system settings; for
            // example, "2*(3+1)" yields 8. Malformed text throws, and Translate or Do turns that
            // into an error string.
            using (var dt = new DataTable { Locale = CultureInfo.InvariantCulture })
                return dt.Compute(retStr, null);
        }
    }

    /// <summary>
    /// Usage: _pow(a,b) = a^b (floating)
    /// </summary>
    public class InlinePow : InlineFunction
    {
        #region Annotations

        public const string NAME = "_pow";

        #endregion



        public static InlineFunction Function => Find(NAME);

        public InlinePow() : base(NAME) { }

        protected override object Action(CustomArgCallback callback, object cbdata, params object[] input)
        {
            // With fewer than two arguments the result is 0.0 rather than an exception.
            const double invalidNum = default(double);

            if (input.Length < 2)
                return invalidNum;

            // Every argument is translated, but only the first two are used. Example: _pow(2,10)
            // converts "2" and "10" and returns 1024.0.
            var args = input.Select(_arg => InlineFunction.TranslateRecursive(_arg.ToString(), callback, cbdata)).ToArray();
            var v0 = args[0].ToString().ConvertSignedOrDouble();
            var v1 = args[1].ToString().ConvertSignedOrDouble();

            return Math.Pow(v0, v1);
        }
    }
}
