/*
 * Abstract base for a read-only reference to one element of a fixed-size array, named by its
 * index. Subclasses produce the value in GetValue, with ValueFactory available for building it.
 * Name, type, frame, parent and flags are fixed at construction, and the role factory makes the
 * primary role for this reference.
 */
using System;
using JetBrains.Annotations;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.Services;
using Mono.Debugging.TypeSystem;

namespace Mono.Debugging.Backend.Values.ValueReferences
{
  public abstract class FixedArrayValueReference<TValue> : IValueReference<TValue> where TValue : class
  {
    [NotNull] private readonly IValueRoleFactory<TValue> myFactory;
    [NotNull] protected readonly IValueFactory<TValue> ValueFactory;

    public abstract TValue GetValue(IValueFetchOptions options);

    protected FixedArrayValueReference([NotNull] IValueRoleFactory<TValue> factory, IValueReference parent,
      [NotNull] IValueFactory<TValue> valueFactory, [NotNull] IStackFrame stackFrame, int index, [NotNull] IMetadataTypeLite type)
    {
      OriginatingFrame = stackFrame;
      myFactory = factory;
      ValueFactory = valueFactory;
      // For index 3 the name is "[3]"; a negative index is formatted as given, for example "[-1]".
      DefaultName = String.Format("[{0}]", index);
      DeclaredType = type;
      OriginKind = ValueOriginKind.ArrayElement;
      DefaultFlags = ValueFlags.None;
      Parent = parent;
    }

    public IDebuggerHierarchyObject Parent { get; }

    public IMetadataTypeLite DeclaredType { get; }

    [NotNull] public string DefaultName { get; }

    public IValueRole GetPrimaryRole(IValueFetchOptions options)
    {
      return myFactory.GetPrimaryRole(this, options);
    }

    /// <summary>
    /// A subclass that can write must override both IsWriteable and SetValue, since the base
    /// SetValue always throws.
    /// </summary>
    public virtual bool IsWriteable => false;

    public virtual void SetValue(TValue value, IValueFetchOptions options)
    {
      throw new NotSupportedException();
    }

    public ValueOriginKind OriginKind { get; }

    public ValueFlags DefaultFlags { get; }

    public IStackFrame OriginatingFrame { get; }
  }
}
