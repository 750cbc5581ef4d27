/*
 * Stand-in for Spring.NET (no package registry here serves it): the object lookup that cOne calls
 * on a context, by object name and by type.
 */
using System;

namespace Spring.Objects.Factory
{
    public interface IObjectFactory
    {
        object this[string name] { get; }

        /// <summary>Names of the objects that are instances of the type, in definition order.</summary>
        string[] GetObjectNamesForType(Type type);
    }
}
