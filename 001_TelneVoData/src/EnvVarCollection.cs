/*
 * Named collection of string-keyed environment values of any type, optionally seeded from initial
 * pairs.
 */
using System.Collections.Generic;

namespace TelneVo.Data
{
    public class EnvVarCollection : StringKeyValuePairCollection<object>
    {
        public EnvVarCollection(string name, IEnumerable<KeyValuePair<string, object>> initials = null) : base(name, null, initials)
        {
        }
    }
}
