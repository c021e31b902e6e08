/*
 * Wraps another value reference and forwards each member to it unchanged. Every member is virtual,
 * so a subclass can replace a chosen part, such as the name or the write path, while the rest
 * still comes from the origin reference.
 */
using JetBrains.Annotations;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Backend.Values.ValueReferences
{
  public class BoundValueReference<TValue> : IValueReference<TValue> where TValue : class
  {
    /// <summary>
    /// The wrapped reference. Reads, writes, roles and metadata all resolve against it unless a
    /// subclass overrides the member.
    /// </summary>
    [NotNull] private readonly IValueReference<TValue> myOriginValue;

    public BoundValueReference([NotNull] IValueReference<TValue> originValue)
    {
      myOriginValue = originValue;
    }

    public virtual IDebuggerHierarchyObject Parent => myOriginValue.Parent;

    public virtual IMetadataTypeLite DeclaredType => myOriginValue.DeclaredType;

    public virtual string DefaultName => myOriginValue.DefaultName;

    public virtual IValueRole GetPrimaryRole(IValueFetchOptions options)
    {
      return myOriginValue.GetPrimaryRole(options);
    }

    public virtual TValue GetValue(IValueFetchOptions options)
    {
      return myOriginValue.GetValue(options);
    }

    public virtual bool IsWriteable => myOriginValue.IsWriteable;

    public virtual void SetValue(TValue value, IValueFetchOptions options)
    {
      myOriginValue.SetValue(value, options);
    }

    public virtual ValueOriginKind OriginKind => myOriginValue.OriginKind;

    public virtual ValueFlags DefaultFlags => myOriginValue.DefaultFlags;

    public virtual IStackFrame OriginatingFrame => myOriginValue.OriginatingFrame;
  }
}
