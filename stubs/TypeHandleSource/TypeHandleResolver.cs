// Stand-in for the hidden type references of the original build. Their payload is not in this
// project: every token gives an empty handle, for which Type.GetTypeFromHandle returns null.
using System;

namespace TypeHandleSource
{
    internal static class TypeHandleResolver
    {
        internal static RuntimeTypeHandle e53w34m968awCm9P85taUZe(int token)
        {
            return default(RuntimeTypeHandle);
        }
    }
}
