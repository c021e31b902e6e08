/*
 * Wraps a value reference under a new name and extra flags, while still reading, writing and
 * resolving roles through the origin reference. Type, frame, parent and write access also come
 * from the origin.
 */
using JetBrains.Annotations;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Backend.Values.ValueReferences
{
  public class CapturedValueReferenceDecorator<TValue> : IValueReference<TValue>
  {
    /// <summary>
    /// When null, OriginKind falls back to the origin reference's kind.
    /// </summary>
    [CanBeNull] private readonly ValueOriginKind? myKind;

    public CapturedValueReferenceDecorator([NotNull] IValueReference<TValue> originValueReference,
      [NotNull] string name, [CanBeNull] ValueOriginKind? kind,
      ValueFlags flags = ValueFlags.PinnableToTop | ValueFlags.CapturedValue)
    {
      OriginReference = originValueReference;
      DefaultName = name;
      myKind = kind;
      // The given flags are ORed with the origin's own flags, so none is lost. With the default
      // PinnableToTop | CapturedValue over an origin carrying DataBreakpointValue, all three are
      // set.
      DefaultFlags = flags | originValueReference.DefaultFlags;
    }

    [NotNull] public IValueReference<TValue> OriginReference { get; }

    public IMetadataTypeLite DeclaredType => OriginReference.DeclaredType;

    [NotNull] public string DefaultName { get; }

    public TValue GetValue(IValueFetchOptions options) => OriginReference.GetValue(options);

    public ValueOriginKind OriginKind => myKind ?? OriginReference.OriginKind;

    public ValueFlags DefaultFlags { get; }

    public IStackFrame OriginatingFrame => OriginReference.OriginatingFrame;

    public IValueRole GetPrimaryRole(IValueFetchOptions options) => OriginReference.GetPrimaryRole(options);

    public bool IsWriteable => OriginReference.IsWriteable;

    public void SetValue(TValue value, IValueFetchOptions options) => OriginReference.SetValue(value, options);

    public IDebuggerHierarchyObject Parent => OriginReference.Parent;
  }
}
