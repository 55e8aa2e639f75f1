/*
 * Marker attribute with no members, usable once per class or struct, not inherited.
 */
using System;

namespace ClassAttributes
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = false, Inherited = false)]
    internal sealed class SingleInstanceAttribute : Attribute
    {
    }
}
