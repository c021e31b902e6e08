/*
 * Reads this through the argument reference base at a fixed slot. Only the declared type passed in
 * and a few fixed properties are added on top.
 */
using JetBrains.Annotations;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.Win32.Frames;

namespace Mono.Debugging.Win32.Values.ValueReferences
{
  /// <summary>An instance method's this: its frame's argument 0, of the method's declaring type.</summary>
  public class CorThisReference : CorArgumentReferenceBase
  {
    /// <summary>
    /// declaredType may be null; it is then reported as the declared type unchanged.
    /// </summary>
    public CorThisReference([NotNull] IStackFrame<ICorFrame> frame, [CanBeNull] IMetadataTypeLite declaredType,
      [NotNull] IValueRoleFactory<ICorValue> roleFactory) : base(frame, roleFactory)
    {
      DeclaredType = declaredType;
    }

    /// <summary>
    /// Slot 0 of an instance method's arguments holds this.
    /// </summary>
    protected override int ArgumentIndex => 0;
    public override string DefaultName => ValueReferenceNamingUtil.GetThisName();
    public override IMetadataTypeLite DeclaredType { get; }
    public override ValueOriginKind OriginKind => ValueOriginKind.This;
    /// <summary>
    /// No flags are set on this reference by default.
    /// </summary>
    public override ValueFlags DefaultFlags => ValueFlags.None;
  }
}
