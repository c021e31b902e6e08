/*
 * Defines a module-level attribute that stores one integer in Version and may appear at most once
 * per module.
 */
namespace System.Runtime.CompilerServices
{
    [AttributeUsage(
        AttributeTargets.Module,
        AllowMultiple = false,
        Inherited = false)]

    [Microsoft.CodeAnalysis.Embedded]
    internal sealed class RefSafetyRulesAttribute : Attribute
    {
        public RefSafetyRulesAttribute(int d)
        {
            this.Version = d;
        }

        public int Version;
    }
}
