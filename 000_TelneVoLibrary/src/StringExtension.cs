using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace TelneVo.Library
{
    /// <summary>
    /// String helpers: meaning tests, number conversions, wrappers ("[" "]" array symbols and
    /// other start/end pairs) and splitting on commas that stand outside nesting.
    /// </summary>
    public static class StringExtension
    {
        [Flags]
        public enum NakedSplitOptions { None = 0, TrimEntries = 1, RemoveEmptyEntries = 2, Default = TrimEntries | RemoveEmptyEntries }

        public const string ArraySymbolBegin = "[";
        public const string ArraySymbolEnd = "]";

        #region Meaning and comparison

        /// <summary>
        /// Null, empty and white-space strings carry no meaning.
        /// </summary>
        public static bool IsMeaningful(this string str) => !string.IsNullOrWhiteSpace(str);
        public static bool IsNotMeaningful(this string str) => string.IsNullOrWhiteSpace(str);
        public static bool InsensitivelyEquals(this string str, string other) => string.Equals(str, other, StringComparison.OrdinalIgnoreCase);
        public static bool InsensitivelyPrefixed(this string str, string prefix) => str != null && str.StartsWith(prefix, StringComparison.OrdinalIgnoreCase);

        #endregion

        #region Conversions

        /// <summary>
        /// "0x" takes hexadecimal (up to 8 digits, so "0xFFFFFFFF" is -1), "0b" binary, anything
        /// else decimal. A leading '-' negates, surrounding white space is ignored.
        /// </summary>
        public static bool TryConvertSigned(this string str, out int value)
        {
            value = 0;
            if (str.IsNotMeaningful()) return false;
            var s = str.Trim();
            var negative = s.StartsWith("-") && (s.InsensitivelyPrefixed("-0x") || s.InsensitivelyPrefixed("-0b"));
            if (negative) s = s.Substring(1);
            bool ok;
            if (s.InsensitivelyPrefixed("0x"))
                ok = int.TryParse(s.Substring(2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value);
            else if (s.InsensitivelyPrefixed("0b"))
            {
                ok = s.Length > 2 && s.Length <= 34 && s.Skip(2).All(_c => _c == '0' || _c == '1');
                if (ok) value = (int)Convert.ToUInt32(s.Substring(2), 2);
            }
            else
                ok = int.TryParse(s, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out value);
            if (negative) value = -value;
            return ok;
        }

        public static int ConvertSigned(this string str) => str.TryConvertSigned(out int value) ? value : throw Exceptions.New<FormatException>("\"{0}\" is not an integer.", str);

        public static bool TryConvertDouble(this string str, out double value) => double.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out value);

        /// <summary>
        /// An integer in any ConvertSigned form is tried first, then a floating-point number.
        /// </summary>
        public static bool TryConvertSignedOrDouble(this string str, out double value)
        {
            if (str.TryConvertSigned(out int i)) { value = i; return true; }
            return str.TryConvertDouble(out value);
        }

        public static double ConvertSignedOrDouble(this string str) => str.TryConvertSignedOrDouble(out double value) ? value : throw Exceptions.New<FormatException>("\"{0}\" is not a number.", str);

        /// <summary>
        /// Turns the escapes \n \r \t \0 \\ \" \' into the characters they stand for; other
        /// backslashes stay.
        /// </summary>
        public static string VerbatimToRegular(this string str) => Regex.Replace(str, @"\\([nrt0\\""'])", _m => "\n\r\t\0\\\"'"["nrt0\\\"'".IndexOf(_m.Groups[1].Value[0])].ToString());

        public static byte[] CalcMD5Hash(this string str, Encoding encoding)
        {
            using (var md5 = MD5.Create())
                return md5.ComputeHash(encoding.GetBytes(str ?? string.Empty));
        }

        #endregion

        #region Start and end

        public static bool BetweenStartAndEnd(this string str, string start, string end) => str != null && str.Length >= start.Length + end.Length && str.StartsWith(start) && str.EndsWith(end);

        /// <summary>
        /// Removes one leading start and one trailing end, each only where present.
        /// </summary>
        public static string TrimStartAndEnd(this string str, string start, string end)
        {
            if (str.StartsWith(start)) str = str.Substring(start.Length);
            if (str.EndsWith(end)) str = str.Substring(0, str.Length - end.Length);
            return str;
        }

        public static string TrimDoubleQutoes(this string str) => str.BetweenStartAndEnd("\"", "\"") ? str.Substring(1, str.Length - 2) : str;

        public static bool BetweenArraySymbols(this string str) => str.BetweenStartAndEnd(ArraySymbolBegin, ArraySymbolEnd);

        /// <summary>
        /// Strips the outer "[" "]" of the trimmed string, but only when that "[" closes at the
        /// last character, so "[1],[2]" stays whole. Otherwise the string is returned unchanged.
        /// </summary>
        public static string TrimArraySymbols(this string str)
        {
            var s = str.Trim();
            if (!s.BetweenArraySymbols()) return str;
            var inner = s.Substring(1, s.Length - 2);
            nakedIndexesOf(inner, ',', out bool balanced);
            return balanced ? inner : str;
        }

        public static string EncloseWithArraySymbols(this string str) => ArraySymbolBegin + str + ArraySymbolEnd;

        #endregion

        #region Split, join and replace

        /// <summary>
        /// Indexes of ch that stand outside (), [], {} and double quotes. balanced tells whether
        /// every opener closes and no closer comes first.
        /// </summary>
        internal static List<int> nakedIndexesOf(string str, char ch, out bool balanced)
        {
            var indexes = new List<int>();
            var depth = 0;
            var quoted = false;
            balanced = true;
            for (int i = 0; i < str.Length; i++)
            {
                var c = str[i];
                if (c == '"') quoted = !quoted;
                else if (quoted) continue;
                else if ("([{".IndexOf(c) >= 0) depth++;
                else if (")]}".IndexOf(c) >= 0) { if (depth > 0) depth--; else balanced = false; }
                else if (c == ch && depth == 0) indexes.Add(i);
            }
            balanced &= depth == 0 && !quoted;
            return indexes;
        }

        /// <summary>
        /// Splits on the commas outside brackets, braces, parentheses and double quotes, e.g.
        /// "a,[b,c],f(d,e)" gives "a", "[b,c]", "f(d,e)". Null gives no entries.
        /// </summary>
        public static string[] NakedSplitByComma(this string str, NakedSplitOptions options = NakedSplitOptions.Default)
        {
            if (str == null) return new string[0];
            var parts = new List<string>();
            var start = 0;
            foreach (var i in nakedIndexesOf(str, ',', out _).Concat(new[] { str.Length }))
            {
                parts.Add(str.Substring(start, i - start));
                start = i + 1;
            }
            IEnumerable<string> result = parts;
            if (options.HasFlag(NakedSplitOptions.TrimEntries)) result = result.Select(_part => _part.Trim());
            if (options.HasFlag(NakedSplitOptions.RemoveEmptyEntries)) result = result.Where(_part => _part.Length > 0);
            return result.ToArray();
        }

        public static string[] EmptyRemovedSplit(this string str, params char[] separators) => str.Split(separators, StringSplitOptions.RemoveEmptyEntries);

        public static string JoinWithComma(this IEnumerable<string> strs) => string.Join(",", strs);

        public static Match RegexMatch(this string str, string pattern, bool ignoreCase = false) => Regex.Match(str, pattern, ignoreCase ? RegexOptions.IgnoreCase : RegexOptions.None);

        public static string RegexReplace(this string str, string pattern, string replacement, bool ignoreCase = false) => Regex.Replace(str, pattern, replacement, ignoreCase ? RegexOptions.IgnoreCase : RegexOptions.None);

        /// <summary>
        /// Each line break ("\r\n", "\n" or "\r") becomes the replacement, a space by default.
        /// </summary>
        public static string ReplaceNewLine(this string str, string replacement = " ") => Regex.Replace(str, "\r\n|\n|\r", replacement);

        public static string ReplaceWithEmpty(this string str, string oldValue) => str.Replace(oldValue, string.Empty);

        #endregion
    }
}
