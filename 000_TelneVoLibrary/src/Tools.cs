using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace TelneVo.Library
{
    public static class MyString
    {
        /// <summary>
        /// Invariant-culture string.Format; without arguments the format comes back as is, so
        /// braces in plain text need no escaping.
        /// </summary>
        public static string Format(string format, params object[] args) => args.NullOrEmpty() ? format : string.Format(CultureInfo.InvariantCulture, format, args);
    }

    public static class Exceptions
    {
        /// <summary>
        /// A T with the formatted message, or T's default message when none is given.
        /// </summary>
        public static T New<T>(string format = null, params object[] args) where T : Exception => format == null ? Activator.CreateInstance<T>() : (T)Activator.CreateInstance(typeof(T), MyString.Format(format, args));

        /// <summary>
        /// For what is not done yet.
        /// </summary>
        public static Exception TBD => new NotImplementedException("TBD");

        /// <summary>
        /// For a path that must never run.
        /// </summary>
        public static Exception Unreachable => new InvalidOperationException("Unreachable code has been reached.");

        /// <summary>
        /// The device adapter is not connected.
        /// </summary>
        public static Exception CMODNotConnException => new System.IO.IOException("CMOD is not connected.");

        /// <summary>
        /// Exceptions caught one after another, kept in the order they came.
        /// </summary>
        public class FIFOedException : Exception
        {
            public Exception[] Exceptions { get; }

            public FIFOedException(IEnumerable<Exception> exceptions) : base("A sequence of exceptions has been caught.")
            {
                Exceptions = exceptions.ToArray();
            }
        }
    }

    public static class SyntaxTool
    {
        /// <summary>
        /// "name(arg, ...)": name is a word and the parenthesis after it closes at the end. The
        /// arguments split like NakedSplitByComma. Otherwise name is null and args empty.
        /// </summary>
        public static bool TryParseFunction(string expr, out string name, out object[] args)
        {
            var match = (expr ?? string.Empty).RegexMatch(@"^\s*(?<name>[A-Za-z_]\w*)\s*\((?<args>.*)\)\s*$");
            StringExtension.nakedIndexesOf(match.Groups["args"].Value, ',', out bool balanced);
            name = match.Success && balanced ? match.Groups["name"].Value : null;
            var argsText = match.Groups["args"].Value;
            args = name == null || argsText.IsNotMeaningful() ? new object[0] : argsText.NakedSplitByComma(StringExtension.NakedSplitOptions.TrimEntries);
            return name != null;
        }

        /// <summary>
        /// "name=value", split at the first '=' outside nesting and quotes; name must be a word.
        /// Otherwise name is null and value is the whole (trimmed) text.
        /// </summary>
        public static bool TryParseDefinition(string expr, out string name, out string value)
        {
            var i = StringExtension.nakedIndexesOf(expr, '=', out _).DefaultIfEmpty(-1).First();
            name = i > 0 ? expr.Substring(0, i).Trim() : null;
            if (name != null && !Regex.IsMatch(name, @"^\w+$")) name = null;
            value = name == null ? expr.Trim() : expr.Substring(i + 1).Trim();
            return name != null;
        }

        /// <summary>
        /// Replaces each word ("$name" or a run of letters, digits and '_') by what evaluate
        /// returns for it. Text in double quotes takes part only when evaluateQuoted is set.
        /// </summary>
        public static string EvaluatePurifiedWords(string expr, Func<string, string> evaluate, bool evaluateQuoted)
        {
            var words = new Regex(@"\$\w*|\w+");
            if (evaluateQuoted) return words.Replace(expr, _m => evaluate(_m.Value));
            return Regex.Replace(expr, "\"[^\"]*\"|[^\"]+", _m => _m.Value.StartsWith("\"") ? _m.Value : words.Replace(_m.Value, _w => evaluate(_w.Value)));
        }

        /// <summary>
        /// true/yes/on/y or a non-zero integer is true, false/no/off/n or zero is false (any case);
        /// anything else gives defaultValue.
        /// </summary>
        public static bool StringToBool(string str, bool defaultValue)
        {
            if (str.TryConvertSigned(out int i)) return i != 0;
            var s = (str ?? string.Empty).Trim().ToLowerInvariant();
            if (new[] { "true", "yes", "on", "y" }.Contains(s)) return true;
            if (new[] { "false", "no", "off", "n" }.Contains(s)) return false;
            return defaultValue;
        }
    }

    /// <summary>
    /// A value with an optional name, written "name=value" or just "value".
    /// </summary>
    public class NameableValue : INameable
    {
        public string Name { get; }
        public string Value { get; }
        public bool HasName => Name.IsMeaningful();

        public NameableValue(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public static NameableValue Parse(string expr)
        {
            SyntaxTool.TryParseDefinition(expr, out var name, out var value);
            return new NameableValue(name, value);
        }

        public static IEnumerable<NameableValue> Parse(IEnumerable<string> exprs) => exprs.Select(Parse);

        /// <summary>
        /// One value for each entry that NakedSplitByComma gives, e.g. "A=1,[2,3]" gives A=1 and
        /// the unnamed "[2,3]".
        /// </summary>
        public static IEnumerable<NameableValue> ParseCommaed(string expr) => Parse(expr.NakedSplitByComma());

        public override string ToString() => HasName ? Name + "=" + Value : Value;
    }

    public static class EnumTool
    {
        /// <summary>
        /// Case-insensitive name (or number) of a member of T; null or other text gives false.
        /// </summary>
        public static bool TryParse<T>(string str, out T value) where T : struct => Enum.TryParse(str, true, out value) && Enum.IsDefined(typeof(T), value);
    }

    public static class Mathematics
    {
        /// <summary>
        /// Whether the three points lie on one line, within a relative tolerance of 1e-9.
        /// </summary>
        public static bool Colinear(double x1, double y1, double x2, double y2, double x3, double y3)
        {
            var cross = (x2 - x1) * (y3 - y1) - (y2 - y1) * (x3 - x1);
            var scale = Math.Max(1.0, Math.Abs((x3 - x1) * (y3 - y1)) + Math.Abs((x2 - x1) * (y2 - y1)));
            return Math.Abs(cross) <= 1e-9 * scale;
        }
    }

    public static class FileTool
    {
        /// <summary>
        /// The folder the program started from.
        /// </summary>
        public static string GetStartUpDirectory() => AppDomain.CurrentDomain.BaseDirectory;
    }
}
