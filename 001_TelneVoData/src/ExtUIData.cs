/*
 * Turns the text values of ExtUIDataItem entries into bits and registers by parsing them as
 * expressions against the item's site default slave, and builds a header lookup from child items.
 * Items with children give an empty result or null, and so do single values that do not parse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelneVo.Library;
using static TelneVo.Data.ProgramData;

namespace TelneVo.Data
{
    public static class ExtUIDataExtension
    {
        public static Bit ValueToBit(this ExtUIDataItem item)
        {
            // An empty group gives null; a group with more than one bit makes SingleOrDefault
            // throw, so use ValueToBitGroup for "|" lists.
            return item.ValueToBitGroup().SingleOrDefault();
        }

        public static Bit[] ValueToBitGroup(this ExtUIDataItem item)
        {
            if (item == null || item.HasChildren()) return new Bit[0];

            if (!item.Value.Contains("|"))
            {
                return ProgramData.TryParseBitExpression(item.Value, out var bit, item.Site.DefaultSlave)
                       ? new Bit[] { bit } : new Bit[0];
            }

            // A "|"-separated list such as "A | B" yields one bit per trimmed part, parsed with
            // ParseBitExpression rather than the Try form.
            return item.Value.Split('|').Select(_expr => ProgramData.ParseBitExpression(_expr.Trim(), item.Site.DefaultSlave)).ToArray();
        }

        public static Register ValueToRegister(this ExtUIDataItem item)
        {
            if (item.HasChildren()) return null;

            return ProgramData.TryParseRegisterExpression(item.Value, out var reg, item.Site.DefaultSlave)
                    ? reg : null;
        }

        public static Register[] ValueToRegisters(this ExtUIDataItem item)
        {
            if (item == null || item.HasChildren()) return new Register[0];

            return ProgramData.TryParseRegisterRangeExpression(item.Value, out var regs, item.Site.DefaultSlave)
                    ? regs : new Register[0];
        }

        public static IEnumerable<Bit> ValueToBit(this IEnumerable<ExtUIDataItem> items)
        {
            // Lazily skips items whose value yields no bit.
            foreach (var it in items)
            {
                var bit = ValueToBit(it);
                if (bit != null) yield return bit;
            }
        }
    }

    public class ExtUIDataHeader : RestrictedStringIndexedDictionaryType<string>
    {
        public ExtUIDataHeader(IEnumerable<ExtUIDataItem> extUIDataItems)
        {
            // Maps each child item's Name to its Value; duplicate names make ToDictionary throw.
            _add(extUIDataItems.Children().ToDictionary(_item => _item.Name, _item => _item.Value));
        }
    }



}
