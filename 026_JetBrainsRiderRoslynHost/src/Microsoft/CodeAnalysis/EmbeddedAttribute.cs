/*
 * Declares an internal attribute that marks the compiler-support attribute classes declared
 * alongside it.
 */
namespace Microsoft.CodeAnalysis
{
    /// <summary>
    /// The target list leaves out Parameter, ReturnValue and GenericParameter, so the attribute
    /// cannot be placed on those.
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.AttributeUsage(global::System.AttributeTargets.Module | global::System.AttributeTargets.Assembly | global::System.AttributeTargets.Class |
                                   global::System.AttributeTargets.Struct | global::System.AttributeTargets.Enum | global::System.AttributeTargets.Constructor |
                                   global::System.AttributeTargets.Method | global::System.AttributeTargets.Property | global::System.AttributeTargets.Field |
                                   global::System.AttributeTargets.Event | global::System.AttributeTargets.Interface | global::System.AttributeTargets.Delegate)]
    internal sealed class EmbeddedAttribute : global::System.Attribute { }
}
