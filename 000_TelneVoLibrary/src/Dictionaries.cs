using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace TelneVo.Library
{
    /// <summary>
    /// A dictionary that anyone may read but only derived classes may change. A missing key reads
    /// as DefaultValue.
    /// </summary>
    public class RestrictedDictionaryType<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
    {
        private readonly Dictionary<TKey, TValue> m_Items;

        protected TValue DefaultValue { get; }

        public RestrictedDictionaryType(IEqualityComparer<TKey> comparer = null, TValue defaultValue = default)
        {
            m_Items = new Dictionary<TKey, TValue>(comparer ?? EqualityComparer<TKey>.Default);
            DefaultValue = defaultValue;
        }

        public int Count => m_Items.Count;
        public IEnumerable<TKey> Keys => m_Items.Keys;
        public IEnumerable<TValue> Values => m_Items.Values;
        public TValue this[TKey key] => m_Items.TryGetValue(key, out var value) ? value : DefaultValue;
        public bool ContainsKey(TKey key) => m_Items.ContainsKey(key);
        public bool TryGetValue(TKey key, out TValue value) => m_Items.TryGetValue(key, out value);

        /// <summary>
        /// Throws on a key that is already there.
        /// </summary>
        protected void _add(TKey key, TValue value) => m_Items.Add(key, value);
        protected void _add(IEnumerable<KeyValuePair<TKey, TValue>> items) => items.ForEach(_item => _add(_item.Key, _item.Value));
        protected void _set(TKey key, TValue value) => m_Items[key] = value;
        protected bool _remove(TKey key) => m_Items.Remove(key);

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() => m_Items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// String keys, compared regardless of case when ignoreCase is set; keys can be searched by
    /// regular expression.
    /// </summary>
    public class RestrictedStringIndexedDictionaryType<T> : RestrictedDictionaryType<string, T>
    {
        private readonly bool m_IgnoreCase;

        public RestrictedStringIndexedDictionaryType(bool ignoreCase = true, T defaultValue = default)
            : base(ignoreCase ? System.StringComparer.OrdinalIgnoreCase : System.StringComparer.Ordinal, defaultValue)
        {
            m_IgnoreCase = ignoreCase;
        }

        /// <summary>
        /// The keys in which the regular expression keyPattern finds a match.
        /// </summary>
        protected IEnumerable<string> _searchkeys(string keyPattern) => Keys.Where(_key => _key.RegexMatch(keyPattern, m_IgnoreCase).Success).ToArray();
        protected IEnumerable<T> _filter(string keyPattern) => _searchkeys(keyPattern).Select(_key => this[_key]).ToArray();
    }

    public class PublicStringIndexedDictionaryType<T> : RestrictedStringIndexedDictionaryType<T>
    {
        public PublicStringIndexedDictionaryType(bool ignoreCase = true, T defaultValue = default) : base(ignoreCase, defaultValue)
        {
        }

        /// <summary>
        /// Sets the value of an existing key; a missing key is added only when addIfMissing is set.
        /// </summary>
        public void SetValue(string key, T value, bool addIfMissing)
        {
            if (ContainsKey(key) || addIfMissing) _set(key, value);
        }
    }
}
