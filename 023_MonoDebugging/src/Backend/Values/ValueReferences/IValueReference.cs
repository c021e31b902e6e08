using JetBrains.Annotations;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Backend.Values.ValueReferences {
  /// <summary>
  /// Provides a reference to the some value
  /// </summary>
  public interface IValueReference<TValue> : IValueReference {
    
    /// <summary>
    /// Evaluates value reference
    /// </summary>
    [NotNull]
    TValue GetValue(IValueFetchOptions options);
    
    /// <value>
    /// true if <see cref="IValueReference"/> allows to write new value
    /// </value>
    bool IsWriteable { get; }
    
    /// <summary>
    /// Write <paramref name="value"/> to this reference
    /// </summary>
    void SetValue(TValue value, IValueFetchOptions options);

    /// <summary>
    /// Tells where the referenced value came from.
    /// </summary>
    ValueOriginKind OriginKind { get; }

    /// <summary>
    /// Flags applied to the value by default.
    /// </summary>
    ValueFlags DefaultFlags { get; }

    /// <summary>
    /// Never null; every reference is tied to the stack frame it was taken from.
    /// </summary>
    [NotNull]
    IStackFrame OriginatingFrame { get; }
  }

  /// <summary>
  /// Untyped base shared by all value references, used where the value type is not known.
  /// </summary>
  public interface IValueReference : IDebuggerHierarchyObject {
    /// <summary>
    /// Type of the value. Like field or property type.
    /// </summary>
    [CanBeNull]
    IMetadataTypeLite DeclaredType { get; }

    /// <value>
    /// Default name that will be shown in call stack inspector etc.
    /// </value>
    [NotNull]
    string DefaultName { get; }
    
    /// <summary>
    /// Picks the main role used to view this value under the given fetch options.
    /// </summary>
    IValueRole GetPrimaryRole([NotNull] IValueFetchOptions options);
  }
}
