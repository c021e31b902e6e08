/*
 * Declares three internal sealed attributes marked Embedded. Two carry nullability flags, and one
 * carries a ref-safety rules version number.
 */
using Microsoft.CodeAnalysis;

namespace System.Runtime.CompilerServices
{
  [AttributeUsage(AttributeTargets.Class | AttributeTargets.GenericParameter | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.ReturnValue | AttributeTargets.Field | AttributeTargets.Event, AllowMultiple = false, Inherited = false)]
  [Embedded]
  internal sealed class NullableAttribute : Attribute
  {
    /// <summary>
    /// Holds one flag for the whole target, or several flags when built from an array.
    /// </summary>
    public readonly byte[] NullableFlags;

    /// <summary>
    /// A single flag is wrapped in a one-element array, so readers always get an array.
    /// </summary>
    public NullableAttribute(byte flag)
    {
      NullableFlags = new byte[1] { flag };
    }

    /// <summary>
    /// The array is stored as given, so later changes to the caller's array show through this
    /// field.
    /// </summary>
    public NullableAttribute(byte[] flags)
    {
      NullableFlags = flags;
    }
  }
}
namespace System.Runtime.CompilerServices
{
  [AttributeUsage(AttributeTargets.Delegate | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = false, Inherited = false)]
  [Embedded]
  internal sealed class NullableContextAttribute : Attribute
  {
    /// <summary>
    /// One default flag for the annotated type, method or delegate.
    /// </summary>
    public readonly byte Flag;

    public NullableContextAttribute(byte flag)
    {
      Flag = flag;
    }
  }
}
namespace System.Runtime.CompilerServices
{
  [AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
  [Embedded]
  internal sealed class RefSafetyRulesAttribute : Attribute
  {
    /// <summary>
    /// Stored exactly as passed, with no range check.
    /// </summary>
    public readonly int Version;

    public RefSafetyRulesAttribute(int version)
    {
      Version = version;
    }
  }
}
