/*
 * Builds named tables of tree-shaped items from a two-column DataTable, and adds helpers for
 * reading them. Each row's first column is a key and its second column a definition. The
 * definition is parsed into a UIDataItem whose value text, given as a comma list, splits into
 * child items. UIData keeps a list of items for each key. Extra rows can add items, clear a key,
 * or overwrite values already stored. The extension methods read child values, convert names to
 * descriptors, and clone items into another UIData.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TelneVo.Library;

namespace TelneVo.Data
{
    public static class UIDataExtension
    {
        #region for UIDataItem

        public static IEnumerable<TItem> ChildrenOrEmpty<TSite, TItem>(this UIDataItem<TSite, TItem> item)
            where TSite : UIData<TSite, TItem>
            where TItem : UIDataItem<TSite, TItem>
        {
            // Lets callers walk the children of an item that may be null without checking for null
            // first.
            return item == null ? Enumerable.Empty<TItem>() : item.Children;
        }


        public static string ValueOrDefaultOfChild<TSite, TItem>(this UIDataItem<TSite, TItem> item, string key, string defVal = null)
            where TSite : UIData<TSite, TItem>
            where TItem : UIDataItem<TSite, TItem>
        {
            // Looks up the child by name through the item indexer, and returns defVal when no such
            // child is found.
            return item[key] == null ? defVal : item[key].Value;
        }

        public static int Int32ValueOrDefaultOfChild<TSite, TItem>(this UIDataItem<TSite, TItem> item, string key, int defVal)
            where TSite : UIData<TSite, TItem>
            where TItem : UIDataItem<TSite, TItem>
        {
            return item[key] == null ? defVal : item[key].Int32Value;
        }

        public static double DoubleValueOrDefaultChild<TSite, TItem>(this UIDataItem<TSite, TItem> item, string key, double defVal)
            where TSite : UIData<TSite, TItem>
            where TItem : UIDataItem<TSite, TItem>
        {
            return item[key] == null ? defVal : item[key].DoubleValue;
        }

        public static string ValueOrDefaultOfNamedSingle<TSite, TItem>(this IEnumerable<UIDataItem<TSite, TItem>> items, string name, string defVal = null)
            where TSite : UIData<TSite, TItem>
            where TItem : UIDataItem<TSite, TItem>
        {
            UIDataItem<TSite, TItem> item = items.NamedSingle(name);
            return item == null ? defVal : item.Value;
        }

        public static string ValueOrDefaultOfElementAt<TSite, TItem>(this IEnumerable<UIDataItem<TSite, TItem>> items, int index, string defVal = null)
            where TSite : UIData<TSite, TItem>
            where TItem : UIDataItem<TSite, TItem>
        {
            // An index outside the sequence returns defVal instead of throwing.
            UIDataItem<TSite, TItem> item = items.ElementAtOrDefault(index);
            return item == null ? defVal : item.Value;
        }

        public static Dictionary<string, string> NameValueDictionary<TSite, TItem>(this IEnumerable<UIDataItem<TSite, TItem>> items)
            where TSite : UIData<TSite, TItem>
            where TItem : UIDataItem<TSite, TItem>
        {
            // Uses ToDictionary, so two items with the same name throw ArgumentException and a
            // null name throws ArgumentNullException.
            return items.ToDictionary(_item => _item.Name, _item => _item.Value);
        }

        public static IEnumerable<string> Values<TSite, TItem>(this IEnumerable<TItem> items)
            where TSite : UIData<TSite, TItem>
            where TItem : UIDataItem<TSite, TItem>
        {
            return items.Select(_item => _item.Value);
        }

        public static TItem[] Clone<TSite, TItem>(this IEnumerable<UIDataItem<TSite, TItem>> items, TSite site)
            where TSite : UIData<TSite, TItem>
            where TItem : UIDataItem<TSite, TItem>
        {
            return items.Select(_item => _item.Clone(site)).ToArray();
        }

        /// <summary>
        /// Items are scanned again for each title, so an item whose name starts with two titles
        /// produces two descriptors. Descriptors that ValueDescriptor.Create returns as null are
        /// skipped.
        /// </summary>
        private static IEnumerable<ValueDescriptor> createValueDescriptors<TSite, TItem>(IEnumerable<UIDataItem<TSite, TItem>> items, IEnumerable<string> titles)
            where TSite : UIData<TSite, TItem>
            where TItem : UIDataItem<TSite, TItem>
        {
            foreach (string title in titles)
            {
                foreach (UIDataItem<TSite, TItem> item in items.NamedStartsWith(title))
                {
                    ValueDescriptor vd = ValueDescriptor.Create(item.Name, item.Value, title);
                    if (vd != null)
                    {
                        yield return vd;
                    }
                }
            }
        }

        public static ValueDescriptor[] CreateValueDescriptors<TSite, TItem>(this IEnumerable<UIDataItem<TSite, TItem>> items, params string[] titles)
            where TSite : UIData<TSite, TItem>
            where TItem : UIDataItem<TSite, TItem>
        {
            // Repeated titles are removed first so that the same matches are not emitted twice.
            return createValueDescriptors(items, titles.Distinct()).ToArray();
        }

        public static ValueDescriptor[] CreateValueDescriptors<TSite, TItem>(this IEnumerable<UIDataItem<TSite, TItem>> items)
            where TSite : UIData<TSite, TItem>
            where TItem : UIDataItem<TSite, TItem>
        {
            // Uses the default titles VALUE and DESC.
            return items.CreateValueDescriptors("VALUE", "DESC");
        }
        #endregion
    }

    /// <summary>
    /// The concrete table type, whose items are UIDataItem.
    /// </summary>
    public class UIData : UIData<UIData, UIDataItem>
    {
        public UIData(string name)
            : base(name)
        {
        }

        public UIData(DataTable dataTable)
            : base(dataTable)
        {
        }
    }

    public class UIDataItem : UIDataItem<UIData, UIDataItem>
    {
        public UIDataItem(UIData site, UIDataItem parent, string name, string value)
            : base(site, parent, name, value)
        {
        }
    }

    /// <summary>
    /// A dictionary from key to a list of items. The TSelf and TItem parameters let the items and
    /// their table refer to each other's concrete types.
    /// </summary>
    public abstract class UIData<TSelf, TItem> : RestrictedStringIndexedDictionaryType<List<TItem>>, INameable
        where TSelf : UIData<TSelf, TItem>
        where TItem : UIDataItem<TSelf, TItem>
    {
        public virtual string Name { get; private set; }

        /// <summary>
        /// Passes true and an empty list to the base dictionary; every public construction path
        /// goes through here.
        /// </summary>
        private UIData()
            : base(true, Enumerable.Empty<TItem>().ToList())
        {
        }

        protected UIData(string name)
            : this()
        {
            Name = name;
        }

        /// <summary>
        /// The table takes its Name from the DataTable name.
        /// </summary>
        protected UIData(DataTable dataTable)
            : this(dataTable.TableName)
        {
            string lastKey = string.Empty;
            foreach (DataRow tr in dataTable.Rows)
            {
                string key = tr[0] == null ? null : tr[0].ToString().Trim();
                // A blank key continues the previous row's key, so several rows can add items to
                // one list.
                if (key.IsNotMeaningful())
                {
                    key = lastKey;
                }
                else
                {
                    // A key ending in "_#" gets the current Count as its suffix; with three keys
                    // stored, "PIN_#" becomes "PIN_3". lastKey keeps the replaced form so that
                    // continuation rows land on the same key.
                    lastKey = key = key.RegexReplace("_#$", "_" + Count.ToString()); //Magic #
                }
                if (!key.IsNotMeaningful())
                {
                    string val = tr[1].ToString().ReplaceNewLine().Trim();
                    // A leading "+" is removed and the row is treated as a plain add.
                    if (key.StartsWith("+"))
                    {
                        key = key.Substring(1).TrimStart();
                    }
                    // A leading "-" changes existing items: it does nothing if the key is missing,
                    // clears the list if the value is blank, and otherwise overwrites the values
                    // of items whose names match.
                    if (key.StartsWith("-"))
                    {
                        key = key.Substring(1).TrimStart();
                        if (ContainsKey(key))
                        {
                            if (val.IsNotMeaningful())
                            {
                                this[key].Clear();
                            }
                            else
                            {
                                // The definition becomes a temporary item, and every stored item
                                // with the same name copies its value, or for a nested item its
                                // matching children's values.
                                SyntaxTool.TryParseDefinition(val, out string n, out string v);
                                TItem itemT = UIDataItem<TSelf, TItem>.Create((TSelf)this, null, n, v);
                                this[key].ForEach(_item => _item.Replace(itemT));
                            }
                        }
                    }
                    else if (!val.IsNotMeaningful())
                    {
                        // For an add, a blank value adds nothing, and the list for a key is
                        // created on its first item.
                        if (!ContainsKey(key))
                        {
                            _add(key, new List<TItem>());
                        }
                        SyntaxTool.TryParseDefinition(val, out string n, out string v);
                        TItem itemT = UIDataItem<TSelf, TItem>.Create((TSelf)this, null, n, v);
                        this[key].Add(itemT);
                    }
                }
            }
        }

        /// <summary>
        /// Items are cloned into this table rather than shared, so each added copy has no parent
        /// and points to this table as its Site.
        /// </summary>
        public void AddRange(string key, IEnumerable<TItem> items)
        {
            if (!ContainsKey(key))
            {
                _add(key, new List<TItem>());
            }
            this[key].AddRange(items.Clone((TSelf)this));
        }

        public void Remove(TItem item)
        {
            // Removes the item from every key's list, dropping at most one occurrence from each
            // list.
            foreach (List<TItem> li in Values)
            {
                li.Remove(item);
            }
        }

        public void RemoveKey(string key)
        {
            _remove(key);
        }

        public IEnumerable<string> SearchKeys(string keyPattern)
        {
            return _searchkeys(keyPattern);
        }

        public IEnumerable<IEnumerable<TItem>> Filter(string keyPattern)
        {
            return _filter(keyPattern);
        }
    }

    /// <summary>
    /// One named node of a tree of values. Its value text, as a comma list, splits into child nodes
    /// that have the same site.
    /// </summary>
    public abstract class UIDataItem<TSite, TSelf> : IHasParent<TSelf>, IHasChildren<TSelf>, IHasChildren, INameable
        where TSite : UIData<TSite, TSelf>
        where TSelf : UIDataItem<TSite, TSelf>
    {
        private List<TSelf> m_Children = new List<TSelf>();

        /// <summary>
        /// Activator.CreateInstance with an argument array only finds public constructors, so each
        /// concrete item type must declare a public constructor taking site, parent, name and
        /// value.
        /// </summary>
        internal static TSelf Create(TSite site, TSelf parent, string name, string value)
        {
            return (TSelf)Activator.CreateInstance(typeof(TSelf), new object[] { site, parent, name, value });
        }

        public TSelf Parent { get; private set; }

        public int NumberOfChildren => m_Children.Count;

        public IEnumerable<TSelf> Children => m_Children;

        public string Name { get; private set; }

        private string m_StringValue;
        private int? m_Int32Value;
        private double? m_DoubleValue;

        /// <summary>
        /// When the item has children, the value is rebuilt from their ToString output joined with
        /// commas, and the stored string is not used.
        /// </summary>
        public string Value
        {
            get
            {
                return this.HasChildren() ?
                    Children.Select(_child => _child.ToString()).JoinWithComma() :
                    m_StringValue;
            }
            // Clears the cached numeric conversions so that they are worked out again from the new
            // text.
            private set
            {
                m_StringValue = value;
                m_Int32Value = null;
                m_DoubleValue = null;
            }
        }

        /// <summary>
        /// Tries the integer conversion once and caches the result, filling the double cache with
        /// the same value; text that does not convert returns null each time.
        /// </summary>
        public int? NullableInt32Value
        {
            get
            {
                if (m_Int32Value == null)
                {
                    if (!Value.TryConvertSigned(out int x))
                    {
                        return null;
                    }
                    m_Int32Value = x;
                    m_DoubleValue = x;
                }
                return m_Int32Value.Value;
            }
        }

        public int Int32Value
        {
            get
            {
                if (NullableInt32Value == null)
                {
                    throw Exceptions.New<InvalidOperationException>("Value is not convertable to Int32.");
                }
                return NullableInt32Value.Value;
            }
        }

        /// <summary>
        /// Integer text is tried first so that both caches are filled; otherwise the double
        /// conversion is tried, and the integer cache is cleared.
        /// </summary>
        public double? NullableDoubleValue
        {
            get
            {
                if (m_DoubleValue == null)
                {
                    if (Value.TryConvertSigned(out int x))
                    {
                        m_Int32Value = x;
                        m_DoubleValue = x;
                    }
                    else if (Value.TryConvertDouble(out double f))
                    {
                        m_Int32Value = null;
                        m_DoubleValue = f;
                    }
                    else
                    {
                        return null;
                    }
                }
                return m_DoubleValue.Value;
            }
        }

        public double DoubleValue
        {
            get
            {
                if (NullableDoubleValue == null)
                {
                    throw Exceptions.New<InvalidOperationException>("Value is not convertable to Double.");
                }
                // The call to NullableDoubleValue just above fills m_DoubleValue, so the cached
                // value can be read directly.
                return m_DoubleValue.Value;
            }
        }

        public TSite Site { get; private set; }

        public TSelf this[int index]
        {
            get
            {
                return m_Children[index];
            }
        }

        /// <summary>
        /// Finds a child by name; this is the lookup used by the ValueOrDefault extension helpers.
        /// </summary>
        public TSelf this[string name]
        {
            get
            {
                return m_Children.NamedSingle(name);
            }
        }

        /// <summary>
        /// The value and its children are parsed once here. Later changes to Value do not rebuild
        /// m_Children.
        /// </summary>
        protected UIDataItem(TSite site, TSelf parent, string name, string value)
        {
            Site = site;
            Parent = parent;
            Name = name == null ? null : name.Trim();
            // Array symbols around the value are removed, so an enclosed list and a bare comma
            // list parse the same way.
            Value = value == null ? null : value.TrimArraySymbols().Trim();
            NameableValue[] nvs = NameableValue.ParseCommaed(Value).ToArray();
            if (nvs.Length == 0)
            {
                return;
            }
            // A nested item whose value is one entry without a name stays a leaf. A top-level item
            // in the same case still gets one unnamed child.
            if (parent != null && nvs.Length == 1 && !nvs[0].HasName)
            {
                return; // Single anonymous object
            }
            // Each comma entry becomes a child whose parent is this item, and the child splits its
            // own value the same way.
            foreach (NameableValue nv in nvs)
            {
                TSelf item = Create(Site, (TSelf)this, nv.Name, nv.Value);
                m_Children.Add(item);
            }
        }

        /// <summary>
        /// Writes "name=" when the item has a name. A leaf, or an item with one unnamed child, is
        /// written as its plain value, so parsing the text again gives the same shape.
        /// </summary>
        public override string ToString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            if (this.HasName())
            {
                _ = sb.Append(Name + "=");
            }
            if (!this.HasChildren())
            {
                _ = sb.Append(Value);
            }
            else if (NumberOfChildren == 1 && !(this[0]).HasName())
            {
                _ = sb.Append(Value);
            }
            else
            {
                // Several children, or named ones, are wrapped in array symbols so that the nested
                // list stays one entry in its parent's comma list.
                _ = sb.Append(Value.EncloseWithArraySymbols());
            }
            return sb.ToString();
        }

        /// <summary>
        /// MemberwiseClone is shallow: the clone shares its children list with the original, and
        /// those children keep their old parent and site.
        /// </summary>
        public TSelf Clone(TSite site)
        {
            TSelf item = (TSelf)MemberwiseClone();
            item.Parent = null;
            item.Site = site;
            return item;
        }

        /// <summary>
        /// Names are compared without regard to case, and an item with a different name is left as
        /// it is.
        /// </summary>
        internal void Replace(TSelf replacement)
        {
            if (!Name.InsensitivelyEquals(replacement.Name))
            {
                return;
            }
            // A nested replacement is passed to each of this item's children, so only children
            // whose names match take the new values.
            if (replacement.HasChildren())
            {
                foreach (TSelf me in Children)
                {
                    replacement.Children.ForEach(me.Replace);
                }
                return;
            }
            // Setting Value also clears the cached numbers.
            Value = replacement.Value;
        }
    }
}
