using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TelneVo.Library
{
    /// <summary>
    /// Number, byte, collection, StringBuilder and event helpers.
    /// </summary>
    public static class Extensions
    {
        #region Numbers

        public static int DivRoundUp(this int value, int divisor) => (value + divisor - 1) / divisor;
        public static bool IsMultipleOf(this int value, int divisor) => value % divisor == 0;
        /// <summary>
        /// Rounds up to the next multiple of alignment, e.g. 30 aligned to 4 gives 32.
        /// </summary>
        public static int AlignMaskable(this int value, int alignment) => value.DivRoundUp(alignment) * alignment;
        public static int LimitMin(this int value, int min) => Math.Max(value, min);
        public static int LimitMax(this int value, int max) => Math.Min(value, max);
        /// <summary>
        /// The value, or fallback when there is none.
        /// </summary>
        public static T SafeCast<T>(this T? value, T fallback) where T : struct => value ?? fallback;
        /// <summary>
        /// Replaces the bits under mask with those of bits, e.g. 0xF0 updated by mask 0x0F with 0x05 gives 0xF5.
        /// </summary>
        public static int UpdateBits(this int value, int mask, int bits) => (value & ~mask) | (bits & mask);

        public static bool Toggle(this bool value) => !value;

        #endregion

        #region Bytes

        public static byte GetMasked(this byte value, int bits) => (byte)(value & ((1 << bits) - 1));

        /// <summary>
        /// Cuts or zero-pads to count bytes at the high end: the tail for little endian, the head
        /// for big endian.
        /// </summary>
        public static IEnumerable<byte> Resize(this IEnumerable<byte> bytes, int count, bool isLittleEndian)
        {
            var arr = bytes.ToArray();
            var result = new byte[count];
            var n = Math.Min(count, arr.Length);
            if (isLittleEndian) Array.Copy(arr, 0, result, 0, n);
            else Array.Copy(arr, arr.Length - n, result, count - n, n);
            return result;
        }

        /// <summary>
        /// The fewest bytes (at least one) that hold the value, e.g. 0x1234 gives 34 12 little endian.
        /// </summary>
        public static byte[] ToShortestBytes(this int value, bool isLittleEndian)
        {
            var bytes = BitConverter.GetBytes((uint)value).Reverse().SkipWhile(_b => _b == 0).ToList();
            if (bytes.Count == 0) bytes.Add(0);
            if (isLittleEndian) bytes.Reverse();
            return bytes.ToArray();
        }

        #endregion

        #region Collections

        public static bool NullOrEmpty<T>(this IEnumerable<T> source) => source == null || !source.Any();
        public static bool NotEmpty<T>(this IEnumerable<T> source) => !source.NullOrEmpty();

        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
                action(item);
        }

        /// <summary>
        /// The index of the first item that matches, or -1.
        /// </summary>
        public static int IndexOf<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            var index = 0;
            foreach (var item in source)
            {
                if (predicate(item)) return index;
                index++;
            }
            return -1;
        }

        public static void EnqueueRange<T>(this Queue<T> queue, IEnumerable<T> items) => items.ForEach(queue.Enqueue);

        #endregion

        #region INameable, IHasChildren

        public static bool HasName(this INameable obj) => obj.Name.IsMeaningful();

        /// <summary>
        /// The single item whose name matches regardless of case, or default when there is none;
        /// throws when there are several.
        /// </summary>
        public static T NamedSingle<T>(this IEnumerable<T> items, string name) where T : INameable => items.SingleOrDefault(_item => _item.Name.InsensitivelyEquals(name));

        public static IEnumerable<T> NamedStartsWith<T>(this IEnumerable<T> items, string prefix) where T : INameable => items.Where(_item => _item.Name.InsensitivelyPrefixed(prefix));

        public static bool HasChildren(this IHasChildren obj) => obj.NumberOfChildren > 0;

        /// <summary>
        /// The children of every item, in item order.
        /// </summary>
        public static IEnumerable<T> Children<T>(this IEnumerable<T> items) where T : IHasChildren<T> => items.SelectMany(_item => _item.Children);

        #endregion

        #region StringBuilder, EventHandler

        public static StringBuilder AppendLineFormat(this StringBuilder sb, string format, params object[] args) => sb.AppendLine(MyString.Format(format, args));

        public static StringBuilder AppendLineRange(this StringBuilder sb, IEnumerable<string> lines)
        {
            lines.ForEach(_line => sb.AppendLine(_line));
            return sb;
        }

        /// <summary>
        /// Appends count line breaks, but only to a builder that already holds text.
        /// </summary>
        public static StringBuilder AppendLineIfNotEmpty(this StringBuilder sb, int count = 1)
        {
            for (int i = 0; sb.Length > 0 && i < count; i++)
                sb.AppendLine();
            return sb;
        }

        /// <summary>
        /// Raises the event with empty arguments; no subscriber is no error.
        /// </summary>
        public static void SafeInvoke(this EventHandler handler, object sender) => handler?.Invoke(sender, EventArgs.Empty);

        #endregion
    }
}
