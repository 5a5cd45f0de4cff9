using System.Collections.Generic;
using System.Linq;
using TelneVo.Library;

namespace TelneVo.Data
{
    /// <summary>
    /// Named attributes (name to text, names in any case); a missing name reads as null.
    /// </summary>
    public class AttrCollection : RestrictedStringIndexedDictionaryType<string>, INameable
    {
        public string Name { get; }

        public AttrCollection(string name, IEnumerable<KeyValuePair<string, string>> attrs = null)
        {
            Name = name;
            if (attrs != null) _add(attrs);
        }

        /// <summary>
        /// A copy of attrs under a new name.
        /// </summary>
        public AttrCollection(string name, AttrCollection attrs) : this(name, (IEnumerable<KeyValuePair<string, string>>)attrs)
        {
        }

        /// <summary>
        /// Whether the attribute lists value among its comma-separated values, in any case.
        /// </summary>
        public bool Contains(string attr, string value) => this[attr].NakedSplitByComma().Any(_value => _value.InsensitivelyEquals(value));

        /// <summary>
        /// Whether the regular expression pattern finds a match in the attribute's value.
        /// </summary>
        public bool MatchValuePattern(string attr, string pattern) => ContainsKey(attr) && this[attr].RegexMatch(pattern, true).Success;
    }

    /// <summary>
    /// Named string-keyed values (keys in any case); a missing key reads as the default value.
    /// </summary>
    public class StringKeyValuePairCollection<T> : Dictionary<string, T>, INameable
    {
        public string Name { get; }
        public T DefaultValue { get; }

        public StringKeyValuePairCollection(string name, T defaultValue, IEnumerable<KeyValuePair<string, T>> initials = null)
            : base(System.StringComparer.OrdinalIgnoreCase)
        {
            Name = name;
            DefaultValue = defaultValue;
            initials?.ForEach(_pair => Add(_pair.Key, _pair.Value));
        }

        public new T this[string key]
        {
            get => TryGetValue(key, out var value) ? value : DefaultValue;
            set => base[key] = value;
        }
    }
}
