using JetBrains.Annotations;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.TypeSystem;

namespace Mono.Debugging.Win32.Snapshot
{
  /// <summary>
  /// A value of a recorded frame: it keeps the name, kind, flags and declared type the value was shown with, and reading
  /// it gives the error that it was not recorded. It cannot be written.
  /// </summary>
  public class UnreachableSnapshotValueReference : IValueReference<ICorValue>, INoRealValueReference
  {
    [NotNull] private readonly ITypeUniverse myTypeUniverse;

    public UnreachableSnapshotValueReference([NotNull] string name, [NotNull] IStackFrame frame, ValueOriginKind originKind,
      ValueFlags defaultFlags, [CanBeNull] IMetadataTypeLite declaredType, ulong appDomainId, [NotNull] ITypeUniverse typeUniverse)
    {
      DefaultName = name;
      OriginatingFrame = frame;
      OriginKind = originKind;
      DefaultFlags = defaultFlags;
      DeclaredType = declaredType;
      myTypeUniverse = typeUniverse;
    }

    public string DefaultName { get; }
    public IStackFrame OriginatingFrame { get; }
    public IDebuggerHierarchyObject Parent => OriginatingFrame;
    public ValueOriginKind OriginKind { get; }
    public ValueFlags DefaultFlags { get; }
    public IMetadataTypeLite DeclaredType { get; }
    public bool IsWriteable => false;

    public ICorValue GetValue(IValueFetchOptions options) =>
      throw ValueErrors.ValueError("The value was not recorded with the exception's frames");

    public void SetValue(ICorValue value, IValueFetchOptions options) => throw ValueErrors.ReadOnlyReference();

    public IValueRole GetPrimaryRole(IValueFetchOptions options) =>
      ((TypeUniverseBase<ICorValue>) myTypeUniverse).ValueServices.RoleFactory.GetPrimaryRole(this, options);
  }
}
