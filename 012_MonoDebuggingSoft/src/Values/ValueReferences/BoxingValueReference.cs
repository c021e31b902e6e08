/*
 * Presents another value reference's value as a boxed runtime object. Name, declared type, role,
 * writability, flags, frame and parent all come from the wrapped reference. The value read through
 * it is boxed in the value's application domain and cached until a write or an explicit reset.
 */
using Mono.Debugger.Soft;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.Utils;

namespace Mono.Debugging.Soft.Values.ValueReferences
{
  public class BoxingValueReference : ICachedValueReference<Value>
  {
    private readonly IValueReference<Value> myOriginReference;
    private readonly FetchedCachedValue<Value> myCachedValue;

    public BoxingValueReference(IValueReference<Value> originReference)
    {
      myOriginReference = originReference;
      myCachedValue = ValueReferenceEx.CreateCachedValue<Value>(this);
    }

    public IMetadataTypeLite DeclaredType => myOriginReference.DeclaredType;

    public string DefaultName => myOriginReference.DefaultName;

    /// <summary>
    /// The role is the wrapped reference's, not one chosen from the boxed value.
    /// </summary>
    public IValueRole GetPrimaryRole(IValueFetchOptions options) => myOriginReference.GetPrimaryRole(options);

    public Value GetValue(IValueFetchOptions options) => myCachedValue.Get(options);

    public bool IsWriteable => myOriginReference.IsWriteable;

    public void SetValue(Value value, IValueFetchOptions options)
    {
      // Writes go to the wrapped reference, then the cache is dropped so the next read boxes the
      // new value.
      myOriginReference.SetValue(value, options);
      myCachedValue.Reset();
    }

    public ValueOriginKind OriginKind => myOriginReference.OriginKind;

    public ValueFlags DefaultFlags => myOriginReference.DefaultFlags;

    public Client.CallStacks.IStackFrame OriginatingFrame => myOriginReference.OriginatingFrame;

    public Value GetValueNoCache(IValueFetchOptions options)
    {
      var originValue = myOriginReference.GetValue(options);
      // Every uncached read makes the runtime create a new boxed object in the domain of the
      // origin value's type's assembly.
      return originValue.Type.Assembly.Domain.CreateBoxedValue(originValue);
    }

    public void ResetCache() => myCachedValue.Reset();

    public IDebuggerHierarchyObject Parent => myOriginReference.Parent;
  }
}
