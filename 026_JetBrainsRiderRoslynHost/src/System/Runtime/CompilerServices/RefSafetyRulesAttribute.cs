/*
 * Declares an internal Embedded attribute, allowed once per module, that stores one integer in
 * Version.
 */
namespace System.Runtime.CompilerServices
{
    [global::Microsoft.CodeAnalysis.Embedded]
    [global::System.AttributeUsage(global::System.AttributeTargets.Module, AllowMultiple=false, Inherited=false)]
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal sealed class RefSafetyRulesAttribute : global::System.Attribute
    {
        public readonly int Version;
        public RefSafetyRulesAttribute(int d) { this.Version = d; }
    }
}
