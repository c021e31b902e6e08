/*
 * Wraps a value that is already in hand as a read-only reference. GetValue returns the stored
 * value without fetching anything and ignores the options. SetValue always throws. The primary
 * role comes from the supplied factory. The originating frame serves as the hierarchy parent.
 */
using JetBrains.Annotations;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;

namespace Mono.Debugging.Backend.Values.ValueReferences
{
  public class SimpleValueReference<TValue> : IValueReference<TValue> where TValue : class
  {
    private readonly TValue myValue;
    private readonly IValueRoleFactory<TValue> myRoleFactory;

    /// <summary>
    /// Shorthand for values with no declared type: the name is empty, the origin is Other and no
    /// flags are set.
    /// </summary>
    public SimpleValueReference(TValue value,
                                IStackFrame frame,
                                IValueRoleFactory<TValue> roleFactory)
      : this(value, null, string.Empty, ValueOriginKind.Other, ValueFlags.None, frame, roleFactory)
    {
      myValue = value;
    }

    public SimpleValueReference(
      TValue value,
      [CanBeNull] MetadataLite.API.IMetadataTypeLite declaredType,
      string defaultName,
      ValueOriginKind originKind,
      ValueFlags defaultFlags,
      IStackFrame originatingFrame,
      IValueRoleFactory<TValue> roleFactory)
    {
      DeclaredType = declaredType;
      DefaultName = defaultName;
      myValue = value;
      myRoleFactory = roleFactory;
      OriginKind = originKind;
      DefaultFlags = defaultFlags;
      OriginatingFrame = originatingFrame;
    }

    public MetadataLite.API.IMetadataTypeLite DeclaredType { get; }
    public string DefaultName { get; }
    /// <summary>
    /// The value is fixed at construction, so there is no cache to reset and no refetch.
    /// </summary>
    public TValue GetValue(IValueFetchOptions options) => myValue;
    public bool IsWriteable => false;

    public void SetValue(TValue value, IValueFetchOptions options) =>
      throw ValueErrors.ReadOnlyReference("The value is read-only");

    public ValueOriginKind OriginKind { get; }
    public ValueFlags DefaultFlags { get; }
    public IStackFrame OriginatingFrame { get; }

    public IValueRole GetPrimaryRole(IValueFetchOptions options)
      => myRoleFactory.GetPrimaryRole(this, options);

    /// <summary>
    /// The parent is the frame rather than another value, so a path rendered for this reference is
    /// its DefaultName alone.
    /// </summary>
    public IDebuggerHierarchyObject Parent => OriginatingFrame;
  }
}
