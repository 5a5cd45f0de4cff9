/*
 * Extension methods over the program's capability interfaces. They cover access-right and reset
 * filters over sequences, attribute lookups, and conversion between raw bit values and human
 * values through an optional ValueDescriptor. Most bit helpers read the current raw value from
 * IntValue and pass it to the IBitwiseOperable method of the same name. Human-value conversions
 * first check ValueDescriptionAvailable and return null when no descriptor applies.
 * FindHumanValueLimits combines clamps, the bit range and a linearity check to find display
 * limits, and GetMinHumanValue and GetMaxHumanValue read from it.
 */
using TelneVo.Library;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelneVo.Data
{
    public static class InterfaceExtension
    {
        #region IAccessRightCapable

        /// <summary>
        /// Read-only means readable but not writeable, and write-only the reverse. Clear-on-read
        /// also requires read-only, so a clearable object that is both readable and writeable is
        /// neither clear-on-read nor clear-on-write.
        /// </summary>
        public static bool ReadOnly(this IAccessRightCapable obj) => obj.Readable && !obj.Writeable;
        public static bool WriteOnly(this IAccessRightCapable obj) => !obj.Readable && obj.Writeable;
        public static bool ClearOnRead(this IAccessRightCapable obj) => obj.Clearable && obj.ReadOnly();
        public static bool ClearOnWrite(this IAccessRightCapable obj) => obj.Clearable && obj.WriteOnly();

        /// <summary>
        /// These filters are lazy Where queries, evaluated again each time the result is
        /// enumerated.
        /// </summary>
        public static IEnumerable<T> Readable<T>(this IEnumerable<T> objs) where T : IAccessRightCapable => objs.Where(_obj => _obj.Readable);
        public static IEnumerable<T> ReadBurstable<T>(this IEnumerable<T> objs) where T : IAccessRightCapable => objs.Where(_obj => _obj.ReadBurstable);
        public static IEnumerable<T> Writeable<T>(this IEnumerable<T> objs) where T : IAccessRightCapable => objs.Where(_obj => _obj.Writeable);
        public static IEnumerable<T> WriteBurstable<T>(this IEnumerable<T> objs) where T : IAccessRightCapable => objs.Where(_obj => _obj.WriteBurstable);
        public static IEnumerable<T> Clearable<T>(this IEnumerable<T> objs) where T : IAccessRightCapable => objs.Where(_obj => _obj.Clearable);
        public static IEnumerable<T> ReadOnly<T>(this IEnumerable<T> objs) where T : IAccessRightCapable => objs.Where(_obj => _obj.ReadOnly());
        public static IEnumerable<T> WriteOnly<T>(this IEnumerable<T> objs) where T : IAccessRightCapable => objs.Where(_obj => _obj.WriteOnly());
        public static IEnumerable<T> ClearOnRead<T>(this IEnumerable<T> objs) where T : IAccessRightCapable => objs.Where(_obj => _obj.ClearOnRead());
        public static IEnumerable<T> ClearOnWrite<T>(this IEnumerable<T> objs) where T : IAccessRightCapable => objs.Where(_obj => _obj.ClearOnWrite());

        #endregion



        #region IResetable

        public static IEnumerable<T> Resetable<T>(this IEnumerable<T> objs) where T : IResetable => objs.Where(_obj => _obj.Resetable);

        #endregion



        #region IAttributable

        /// <summary>
        /// Casts Attrs to RestrictedDictionaryType&lt;string, string&gt; to test for the key. An
        /// Attrs object of any other type makes enumeration throw InvalidCastException.
        /// </summary>
        public static IEnumerable<T> AttrDefined<T>(this IEnumerable<T> source, string attr) where T : IAttributable => source.Where(_e => ((RestrictedDictionaryType<string, string>)_e.Attrs).ContainsKey(attr));
        /// <summary>
        /// Both filters first require the attribute to exist. They then test its value for
        /// equality, or against a pattern, through the attribute container's own Contains and
        /// MatchValuePattern.
        /// </summary>
        public static IEnumerable<T> AttrValue<T>(this IEnumerable<T> source, string attr, string value) where T : IAttributable => source.AttrDefined(attr).Where(_e => _e.Attrs.Contains(attr, value));
        public static IEnumerable<T> AttrPattern<T>(this IEnumerable<T> source, string attr, string pattern) where T : IAttributable => source.AttrDefined(attr).Where(_e => _e.Attrs.MatchValuePattern(attr, pattern));

        #endregion



        #region IValueDescriptable

        /// <summary>
        /// A null source, a null descriptor, or a descriptor that reports itself unavailable all
        /// give false. The methods below rely on this check before touching the descriptor.
        /// </summary>
        public static bool ValueDescriptionAvailable(this IValueDescriptable source) => source != null && source.ValueDescriptor != null && source.ValueDescriptor.IsAvailable;
        public static bool ValueFormulaAvailable(this IValueDescriptable source) => source.ValueDescriptionAvailable() && source.ValueDescriptor is ValueDescriptor.FormulaType;
        public static bool ValueListAvailable(this IValueDescriptable source) => source.ValueDescriptionAvailable() && source.ValueDescriptor is ValueDescriptor.ListType;
        /// <summary>
        /// Unit and Linear exist only on formula descriptors, so both return null for list
        /// descriptors or when no description is available.
        /// </summary>
        public static string ValueFormulaUnit(this IValueDescriptable source) => source.ValueFormulaAvailable() ? (source.ValueDescriptor as ValueDescriptor.FormulaType).Unit : null;
        public static bool? ValueFormulaLinear(this IValueDescriptable source) => source.ValueFormulaAvailable() ? (source.ValueDescriptor as ValueDescriptor.FormulaType).Linear : null;
        /// <summary>
        /// Removes the unit text from str when the formula has a meaningful unit; otherwise str is
        /// unchanged. Example: with unit "V", "3.3V" becomes "3.3".
        /// </summary>
        public static string RemoveUnitString(this IValueDescriptable source, string str) { var unit = source.ValueFormulaUnit(); return unit.IsMeaningful() ? str.ReplaceWithEmpty(unit) : str; }

        /// <summary>
        /// With no descriptor the lower bound is 0. Otherwise the descriptor's MinValue is used,
        /// with limit as the SafeCast fallback, and then passed through LimitMin(limit).
        /// </summary>
        public static int MinBitValueDescriptable(this IValueDescriptable source, int limit) => source.ValueDescriptor == null ? 0 : source.ValueDescriptor.MinValue.SafeCast(limit).LimitMin(limit);
        public static int MinBitValueDescriptable(this IValueDescriptable source) => source.MinBitValueDescriptable(0);

        /// <summary>
        /// With no descriptor the upper bound is limit itself. Otherwise MaxValue falls back to
        /// limit and is passed through LimitMax(limit).
        /// </summary>
        public static int MaxBitValueDescriptable(this IValueDescriptable source, int limit) => source.ValueDescriptor == null ? limit : source.ValueDescriptor.MaxValue.SafeCast(limit).LimitMax(limit);

        public static double? BitValueToHumanValue(this IValueDescriptable source, int decodedBitValue) => !source.ValueDescriptionAvailable() ? null : source.ValueDescriptor.BitValueToHumanValue(decodedBitValue);
        /// <summary>
        /// Formula descriptors are called through their own overload, so the unit can be appended
        /// or left off. Other descriptor kinds format without that choice, and no description gives
        /// null.
        /// </summary>
        public static string BitValueToHumanValueString(this IValueDescriptable source, int decodedBitValue, bool appendUnitString = true) => !source.ValueDescriptionAvailable() ? null : !source.ValueFormulaAvailable() ? source.ValueDescriptor.BitValueToHumanValueString(decodedBitValue) : ((ValueDescriptor.FormulaType)source.ValueDescriptor).BitValueToHumanValueString(decodedBitValue, appendUnitString);
        public static IEnumerable<string> BitValuesToHumanValueStrings(this IValueDescriptable source, IEnumerable<int> decodedBitValues, bool appendUnitString = true) => decodedBitValues.Select(_decodedBitValue => source.BitValueToHumanValueString(_decodedBitValue, appendUnitString));

        #endregion



        #region IBitwiseOperable

        /// <summary>
        /// Each method reads the current raw value from IntValue and hands it to the interface
        /// method of the same name.
        /// </summary>
        public static int SignedIntValue<T>(this T bit) where T : IBitwiseOperable, IBufferrable => ((IBitwiseOperable)bit).SignedIntValue(bit.IntValue);
        public static int UnsignedIntValue<T>(this T bit) where T : IBitwiseOperable, IBufferrable => bit.UnsignedIntValue(bit.IntValue);
        public static int DecodedIntValue<T>(this T bit) where T : IBitwiseOperable, IBufferrable => bit.DecodedIntValue(bit.IntValue);

        /// <summary>
        /// ORs together each bit's value as returned by Shift; an empty sequence yields 0. Example:
        /// bits shifting to 0x01 and 0x04 give 0x05.
        /// </summary>
        public static int AggregateBitValue<T>(this IEnumerable<T> bits) where T : IBitwiseOperable, IBufferrable
        {
            var val = 0;

            foreach (var bit in bits)
                val |= bit.Shift(bit.IntValue);

            return val;
        }

        public static string GetBitValueString<T>(this T bit, string format) where T : IBitwiseOperable, IBufferrable => bit.GetBitValueString(bit.IntValue, format);

        public static string GetBitValueBinString<T>(this T bit) where T : IBitwiseOperable, IBufferrable => bit.GetBitValueBinString(bit.IntValue);

        public static string GetBitValueHexString<T>(this T bit) where T : IBitwiseOperable, IBufferrable => bit.GetBitValueHexString(bit.IntValue);

        /// <summary>
        /// Uses the bit mask as the limit, so a bit with no descriptor reports its full mask as the
        /// maximum.
        /// </summary>
        public static int MaxBitValueDescriptable<T>(this T bit) where T : IBitwiseOperable, IValueDescriptable => bit.MaxBitValueDescriptable(bit.BitMask());

        /// <summary>
        /// When no human value can be computed, SafeCast supplies double.MinValue here and
        /// double.MaxValue in the method below.
        /// </summary>
        public static double MinBitValueToHumanValue<T>(this T bit) where T : IBitwiseOperable, IValueDescriptable => bit.BitValueToHumanValue(bit.MinBitValueDescriptable()).SafeCast(double.MinValue);

        public static double MaxBitValueToHumanValue<T>(this T bit) where T : IBitwiseOperable, IValueDescriptable => bit.BitValueToHumanValue(bit.MaxBitValueDescriptable()).SafeCast(double.MaxValue);

        /// <summary>
        /// Inclusive range from the descriptable minimum to the descriptable maximum. Example: min
        /// 0 and max 3 give 0, 1, 2 and 3, which is max - min + 1 = 4 values.
        /// </summary>
        public static IEnumerable<int> DescriptableBitValues<T>(this T bit) where T : IBitwiseOperable, IValueDescriptable
        {
            var min = bit.MinBitValueDescriptable();
            var max = bit.MaxBitValueDescriptable();

            return Enumerable.Range(min, max - min + 1);
        }

        /// <summary>
        /// Returns null without a description. It also returns null without a formula, unless both
        /// clamps are set. Otherwise it returns one or two human values. The first entry comes from
        /// the minimum end and need not be the smaller number, which is why the callers below take
        /// Min() and Max().
        /// </summary>
        public static double[] FindHumanValueLimits<T>(this T bit) where T : IBitwiseOperable, IValueDescriptable
        {
            if (!bit.ValueDescriptionAvailable())
                return null;

            // When both clamps are set, they decide the limits directly without consulting the
            // formula.
            if (bit.ValueDescriptor.MinClamp != null && bit.ValueDescriptor.MaxClamp != null)
                return new double[] { (double)bit.ValueDescriptor.MinClamp, (double)bit.ValueDescriptor.MaxClamp };

            if (!bit.ValueFormulaAvailable())
                return null;

            var linear = false;

            var minBitValue = (int?)null;
            var minHumanValue = (double?)null;
            var maxBitValue = (int?)null;
            var maxHumanValue = (double?)null;

            // Only one clamp is used here: MinClamp wins, and MaxClamp is read only when MinClamp
            // is absent. The clamp is mapped back to a decoded bit value so the linearity check
            // has a bit position for it.
            if (bit.ValueDescriptor.MinClamp != null)
            {
                minHumanValue = (double)bit.ValueDescriptor.MinClamp;
                minBitValue = bit.DecodedIntValue(bit.HumanValueToBitValue(minHumanValue.Value).Value);
            }
            else if (bit.ValueDescriptor.MaxClamp != null)
            {
                maxHumanValue = (double)bit.ValueDescriptor.MaxClamp;
                maxBitValue = bit.DecodedIntValue(bit.HumanValueToBitValue(maxHumanValue.Value).Value);
            }
            
            // Any end not fixed by a clamp comes from the bit's decoded range. The maximum is
            // capped by the descriptable maximum.
            if (minBitValue == null)
            {
                minBitValue = bit.DecodedIntValueMin();
                minHumanValue = bit.BitValueToHumanValue(minBitValue.Value);
            }

            if (maxBitValue == null)
            {
                maxBitValue = Math.Min(bit.DecodedIntValueMax(), bit.MaxBitValueDescriptable());
                maxHumanValue = bit.BitValueToHumanValue(maxBitValue.Value);
            }

            // An explicit linear flag on the formula wins. Otherwise the minimum, the integer
            // midpoint and the maximum are tested for lying on one line; for example, bit values 0
            // and 255 give midpoint 127.
            if (bit.ValueFormulaLinear() != null)
            {
                linear = bit.ValueFormulaLinear().Value;

            }
            else if (minHumanValue != null && maxHumanValue != null)
            {
                var middleBitValue = (maxBitValue.Value + minBitValue.Value) / 2;
                var middleHumanValue = bit.BitValueToHumanValue(middleBitValue);

                if (middleHumanValue != null)
                    linear = Mathematics.Colinear(minBitValue.Value, minHumanValue.Value, middleBitValue, middleHumanValue.Value, maxBitValue.Value, maxHumanValue.Value);
            }

            // A non-linear formula may have its extremes inside the range, so every descriptable
            // value is decoded and converted. Null or NaN results are replaced by double.MaxValue
            // for the minimum and double.MinValue for the maximum, so they never win.
            if (!linear)
            {
                var humanValues = bit.DescriptableBitValues().Select(_bitValue => bit.DecodedIntValue(_bitValue)).Select(_decodedBitValue => bit.BitValueToHumanValue(_decodedBitValue)).ToArray();

                minHumanValue = humanValues.Min(_humanValue => _humanValue == null || double.IsNaN(_humanValue.Value) ? double.MaxValue : _humanValue.Value);
                maxHumanValue = humanValues.Max(_humanValue => _humanValue == null || double.IsNaN(_humanValue.Value) ? double.MinValue : _humanValue.Value);
            }

            // If one end is null or NaN, only the other end is returned, as a one-element array.
            if (minHumanValue == null || double.IsNaN(minHumanValue.Value))
                return new double[] { maxHumanValue.Value };
            if (maxHumanValue == null || double.IsNaN(maxHumanValue.Value))
                return new double[] { minHumanValue.Value };

            return new double[] { minHumanValue.Value, maxHumanValue.Value };
        }
        /// <summary>
        /// Null when no limits are found; otherwise the smallest and largest of the one or two
        /// limits.
        /// </summary>
        public static double? GetMinHumanValue<T>(this T bit) where T : IBitwiseOperable, IValueDescriptable => bit.FindHumanValueLimits().NullOrEmpty() ? null : (double?)bit.FindHumanValueLimits().Min();
        public static double? GetMaxHumanValue<T>(this T bit) where T : IBitwiseOperable, IValueDescriptable => bit.FindHumanValueLimits().NullOrEmpty() ? null : (double?)bit.FindHumanValueLimits().Max();

        /// <summary>
        /// The descriptor converts within the range 0 to the bit mask, and no description gives
        /// null.
        /// </summary>
        public static int? HumanValueToBitValue<T>(this T bit, double hVal) where T : IBitwiseOperable, IValueDescriptable => !bit.ValueDescriptionAvailable() ? null : bit.ValueDescriptor.HumanValueToBitValue(hVal, 0, bit.BitMask());
        public static int? HumanValueStringToBitValue<T>(this T bit, string hValStr) where T : IBitwiseOperable, IValueDescriptable => !bit.ValueDescriptionAvailable() ? null : bit.ValueDescriptor.HumanValueStringToBitValue(hValStr, 0, bit.BitMask());

        /// <summary>
        /// Shows the hex form of bitVal. When a description exists, it appends " = " and the human
        /// string of the decoded value, or "N/A" when that conversion gives null.
        /// </summary>
        public static string GetBitValueDisplayString<T>(this T source, int bitVal, bool appendUnitString = true) where T : IBitwiseOperable, IValueDescriptable => (source.BitLength > 1 ? source.GetBitValueHexString(bitVal) : source.GetBitValueHexString(bitVal)) + (!source.ValueDescriptionAvailable() ? string.Empty : " = " + (source.BitValueToHumanValueString(source.DecodedIntValue(bitVal), appendUnitString) ?? "N/A"));
        /// <summary>
        /// Shows only one form: hex when there is no description, otherwise the human string or
        /// "N/A".
        /// </summary>
        public static string GetBitValueDisplayStringWithoutStrValue<T>(this T source, int bitVal, bool appendUnitString = true) where T : IBitwiseOperable, IValueDescriptable => !source.ValueDescriptionAvailable() ? (source.BitLength > 1 ? source.GetBitValueHexString(bitVal) : source.GetBitValueHexString(bitVal)) : (source.BitValueToHumanValueString(source.DecodedIntValue(bitVal), appendUnitString) ?? "N/A");
        public static IEnumerable<string> GetBitValueDisplayStrings<T>(this T bit, IEnumerable<int> values, bool appendUnitString = true) where T : IBitwiseOperable, IValueDescriptable => values.Select(_value => bit.GetBitValueDisplayString(_value, appendUnitString));

        #endregion



        #region IBitwiseOperable + IValueDescriptable

        /// <summary>
        /// Leading whitespace is ignored. Text without a leading "=" is parsed as a signed raw
        /// integer, such as "12". Text like "= 3.3" is trimmed to "3.3" and converted through the
        /// descriptor. A failed human conversion sets bitVal to 0 and returns false.
        /// </summary>
        public static bool TryStringToBitValue<T>(this T bit, string str, out int bitVal) where T : IBitwiseOperable, IValueDescriptable
        {
            str = str.TrimStart();

            if (!str.StartsWith("="))
                return str.TryConvertSigned(out bitVal);
            else
            {
                var val = bit.HumanValueStringToBitValue(str.Substring(1).Trim());

                if (val == null)
                {
                    bitVal = 0;
                    return false;
                }
                else
                {
                    bitVal = val.Value;
                    return true;
                }
            }
        }

        /// <summary>
        /// Throwing form of TryStringToBitValue: any string it cannot convert raises
        /// FormatException.
        /// </summary>
        public static int StringToBitValue<T>(this T bit, string str) where T : IBitwiseOperable, IValueDescriptable
        {
            if (bit.TryStringToBitValue(str, out var bitVal))
                return bitVal;

            throw Exceptions.New<FormatException>();
        }

        #endregion



        #region IAllIf

        /// <summary>
        /// Both use the bit's own current value, decoded first, as the input to the human
        /// conversion.
        /// </summary>
        public static double? DecodedBitValueToHumanValue<T>(this T bit) where T : IBitwiseOperable, IValueDescriptable, IBufferrable => bit.BitValueToHumanValue(bit.DecodedIntValue());
        public static string DecodedBitValueToHumanValueString<T>(this T bit, bool appendUnitString = true) where T : IBitwiseOperable, IValueDescriptable, IBufferrable => bit.BitValueToHumanValueString(bit.DecodedIntValue(), appendUnitString);

        /// <summary>
        /// Passes the raw IntValue because the int overload decodes it itself. appendMeaningString
        /// decides whether the unit is appended.
        /// </summary>
        public static string GetBitValueDisplayString<T>(this T bit, bool appendMeaningString = true) where T : IBitwiseOperable, IValueDescriptable, IBufferrable => bit.GetBitValueDisplayString(bit.IntValue, appendMeaningString);

        #endregion

    }
}
