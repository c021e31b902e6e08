/*
 * Module-level attribute holding one integer version, allowed at most once per module and not
 * inherited.
 */
using System;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
    internal sealed class RefSafetyRulesAttribute : Attribute
    {
        public int Version { get; }

        public RefSafetyRulesAttribute(int version)
        {
            this.Version = version;
        }
    }
}
