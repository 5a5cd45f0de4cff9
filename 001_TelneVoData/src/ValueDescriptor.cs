using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using TelneVo.Library;

namespace TelneVo.Data
{
    /// <summary>
    /// Tells what a field's bit values mean. Written as comma-separated entries, with these
    /// options in any of them: MIN and MAX (the bit values described) and MINCLAMP and MAXCLAMP
    /// (the human value limits). A FormulaType ("VALUE" items) holds a formula of the decoded bit
    /// value x plus UNIT and LINEAR, e.g. "x*0.5+1,UNIT=V,MAX=200"; a ListType ("DESC" items)
    /// names bit values, e.g. "0=Off,1=Slow,2=Fast".
    /// </summary>
    public abstract class ValueDescriptor : INameable
    {
        public string Name { get; }
        public int? MinValue { get; }
        public int? MaxValue { get; }
        public double? MinClamp { get; }
        public double? MaxClamp { get; }

        public abstract bool IsAvailable { get; }

        protected NameableValue[] Entries { get; }

        protected ValueDescriptor(string name, string value)
        {
            Name = name;
            Entries = NameableValue.ParseCommaed(value).ToArray();
            MinValue = option("MIN").TryConvertSigned(out int min) ? min : (int?)null;
            MaxValue = option("MAX").TryConvertSigned(out int max) ? max : (int?)null;
            MinClamp = option("MINCLAMP").TryConvertSignedOrDouble(out double minClamp) ? minClamp : (double?)null;
            MaxClamp = option("MAXCLAMP").TryConvertSignedOrDouble(out double maxClamp) ? maxClamp : (double?)null;
        }

        protected string option(string name) => Entries.NamedSingle(name)?.Value;

        /// <summary>
        /// A "DESC..." item gives a ListType, any other a FormulaType; null when it describes nothing.
        /// </summary>
        public static ValueDescriptor Create(string name, string value, string title)
        {
            ValueDescriptor vd = title.InsensitivelyEquals("DESC") ? new ListType(name, value) : (ValueDescriptor)new FormulaType(name, value);
            return vd.IsAvailable ? vd : null;
        }

        public abstract double? BitValueToHumanValue(int bitValue);

        public virtual string BitValueToHumanValueString(int bitValue) => BitValueToHumanValue(bitValue)?.ToString("G10", CultureInfo.InvariantCulture);

        /// <summary>
        /// The bit value from min to max (narrowed by MIN and MAX) whose human value is nearest;
        /// the lowest one wins a tie. Null when none has a human value.
        /// </summary>
        public int? HumanValueToBitValue(double humanValue, int min, int max)
        {
            var found = BitValues(min.LimitMin(MinValue ?? min), max.LimitMax(MaxValue ?? max))
                .Select(_bitValue => new { Bit = _bitValue, Human = BitValueToHumanValue(_bitValue) })
                .Where(_pair => _pair.Human.HasValue && !double.IsNaN(_pair.Human.Value))
                .OrderBy(_pair => Math.Abs(_pair.Human.Value - humanValue)).ThenBy(_pair => _pair.Bit).FirstOrDefault();
            return found?.Bit;
        }

        public virtual int? HumanValueStringToBitValue(string str, int min, int max) => str.TryConvertSignedOrDouble(out double humanValue) ? HumanValueToBitValue(humanValue, min, max) : null;

        protected virtual IEnumerable<int> BitValues(int min, int max) => Enumerable.Range(min, Math.Max(0, max - min + 1));

        public class FormulaType : ValueDescriptor
        {
            private static readonly DataTable s_Calculator = new DataTable { Locale = CultureInfo.InvariantCulture };

            public string Formula { get; }
            public string Unit { get; }
            /// <summary>
            /// Null when LINEAR is not given.
            /// </summary>
            public bool? Linear { get; }

            public override bool IsAvailable => Formula.IsMeaningful();

            public FormulaType(string name, string value) : base(name, value)
            {
                Formula = Entries.FirstOrDefault(_entry => !_entry.HasName)?.Value;
                Unit = option("UNIT");
                Linear = option("LINEAR") == null ? (bool?)null : SyntaxTool.StringToBool(option("LINEAR"), false);
            }

            /// <summary>
            /// Evaluates the formula (DataTable.Compute syntax) with x set to the bit value; null
            /// when it cannot be evaluated.
            /// </summary>
            public override double? BitValueToHumanValue(int bitValue)
            {
                try
                {
                    var expr = Formula.RegexReplace(@"\bx\b", "(" + bitValue.ToString(CultureInfo.InvariantCulture) + ")", true);
                    lock (s_Calculator)
                        return Convert.ToDouble(s_Calculator.Compute(expr, null), CultureInfo.InvariantCulture);
                }
                catch (Exception)
                {
                    return null;
                }
            }

            /// <summary>
            /// E.g. "1.5 V" with the unit appended.
            /// </summary>
            public string BitValueToHumanValueString(int bitValue, bool appendUnitString)
            {
                var str = base.BitValueToHumanValueString(bitValue);
                return str != null && appendUnitString && Unit.IsMeaningful() ? str + " " + Unit : str;
            }

            /// <summary>
            /// The unit may follow the number.
            /// </summary>
            public override int? HumanValueStringToBitValue(string str, int min, int max) => base.HumanValueStringToBitValue(Unit.IsMeaningful() ? str.ReplaceWithEmpty(Unit) : str, min, max);
        }

        public class ListType : ValueDescriptor
        {
            /// <summary>
            /// Bit value to its text.
            /// </summary>
            public Dictionary<int, string> Items { get; } = new Dictionary<int, string>();

            public override bool IsAvailable => Items.Count > 0;

            public ListType(string name, string value) : base(name, value)
            {
                foreach (var entry in Entries)
                    if (entry.Name.TryConvertSigned(out int bitValue))
                        Items[bitValue] = entry.Value;
            }

            public override string BitValueToHumanValueString(int bitValue) => Items.TryGetValue(bitValue, out var text) ? text : null;

            /// <summary>
            /// A text that is a number is the human value.
            /// </summary>
            public override double? BitValueToHumanValue(int bitValue) => BitValueToHumanValueString(bitValue).TryConvertSignedOrDouble(out double value) ? value : (double?)null;

            /// <summary>
            /// The bit value whose text matches in any case, else the nearest number.
            /// </summary>
            public override int? HumanValueStringToBitValue(string str, int min, int max)
            {
                var bitValues = BitValues(min, max).Where(_bitValue => BitValueToHumanValueString(_bitValue).InsensitivelyEquals(str?.Trim()));
                return bitValues.Any() ? bitValues.First() : base.HumanValueStringToBitValue(str, min, max);
            }

            protected override IEnumerable<int> BitValues(int min, int max) => Items.Keys.Where(_bitValue => _bitValue >= min && _bitValue <= max).OrderBy(_bitValue => _bitValue);
        }
    }
}
