/*
 * Small contracts for named items and parent/child trees; the Extensions helpers search them by
 * name and flatten them by children.
 */
using System.Collections.Generic;

namespace TelneVo.Library
{
    public interface INameable
    {
        /// <summary>
        /// NamedSingle and NamedStartsWith compare this ignoring case, and HasName treats null or
        /// white space as no name.
        /// </summary>
        string Name { get; }
    }

    public interface IHasParent<T>
    {
        T Parent { get; }
    }

    public interface IHasChildren
    {
        /// <summary>
        /// HasChildren is true only when this is above zero.
        /// </summary>
        int NumberOfChildren { get; }
    }

    public interface IHasChildren<T>
    {
        IEnumerable<T> Children { get; }
    }
}
