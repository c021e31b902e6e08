/*
 * Gives the debugger one debuggee type's static members and its type object. The Get... methods
 * build references over the type's metadata, and the ...Values forms turn each reference into a
 * value through the value services. Static field reads try an optional hook first and then use the
 * engine's own read. Property access and method calls all go through CallStaticMethod, which hands
 * the type, the method and its generic arguments to the invocator with no instance. Subclasses
 * supply the base type, the field read and the field write.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.JetMetadataLite;
using Mono.Debugging.MetadataLite.Services;

namespace Mono.Debugging.TypeSystem
{
  /// <summary>
  /// A debuggee type as one engine sees it: its static fields and properties, its type object and its
  /// static methods. The engine reads and writes static fields; properties and methods go through the
  /// invocator.
  /// </summary>
  public abstract class ReifiedTypeBase<TValue> : IReifiedType<TValue> where TValue : class
  {
    /// <summary>
    /// Runs static property accessors and static method calls in the debuggee.
    /// </summary>
    private readonly IMetadataLiteInvocator<TValue> myInvocator;
    /// <summary>
    /// Gets the debuggee's System.Type object for the metadata type.
    /// </summary>
    private readonly IDebuggingHelper<TValue> myDebuggingHelper;

    protected ReifiedTypeBase(IMetadataTypeLite metadataType, ITypeUniverse typeUniverse, IValueServicesFacade<TValue> valueServices,
      IMetadataLiteInvocator<TValue> invocator, IDebuggingHelper<TValue> debuggingHelper)
    {
      MetadataType = metadataType;
      TypeUniverse = typeUniverse;
      ValueServices = valueServices;
      myInvocator = invocator;
      myDebuggingHelper = debuggingHelper;
    }

    public IMetadataTypeLite MetadataType { get; }

    protected ITypeUniverse TypeUniverse { get; }

    protected IValueServicesFacade<TValue> ValueServices { get; }

    public abstract IReifiedType Base { get; }

    /// <summary>Types are listed under no object of their own.</summary>
    public IDebuggerHierarchyObject Parent => null;

    /// <summary>
    /// A true return from the hook wins, even with a null result. Only a false return falls through
    /// to DoReadStaticField.
    /// </summary>
    public TValue ReadStaticField(IMetadataFieldLite field, IStackFrame frame, IValueFetchOptions options) =>
      TryReadStaticCtorNoInvokes(field, frame, options, out var result) ? result : DoReadStaticField(field, frame, options);

    /// <summary>An engine that can run the type's static constructor itself reads the field here; none by default.</summary>
    protected virtual bool TryReadStaticCtorNoInvokes(IMetadataFieldLite field, IStackFrame frame, IValueFetchOptions options, out TValue result)
    {
      result = null;
      return false;
    }

    protected abstract TValue DoReadStaticField(IMetadataFieldLite field, IStackFrame frame, IValueFetchOptions options);

    protected internal abstract void WriteStaticField(IMetadataFieldLite field, TValue newValue, IStackFrame originatingFrame, IValueFetchOptions options);

    /// <summary>
    /// The getter is called with no arguments. A property without a getter fails with a value error
    /// before any call is made.
    /// </summary>
    public TValue ReadStaticProperty(IMetadataPropertyLite property, IStackFrame frame, IValueFetchOptions options) =>
      CallStaticMethod(frame, options, property.Getter ?? throw ValueErrors.ValueError($"Property {property.Name} has no getter"), Array.Empty<TValue>());

    /// <summary>
    /// A missing setter throws a read-only reference error rather than a general value error. The
    /// new value is passed as the only argument.
    /// </summary>
    public void WriteStaticProperty(IMetadataPropertyLite property, TValue value, IStackFrame frame, IValueFetchOptions options) =>
      CallStaticMethod(frame, options, property.Setter ?? throw ValueErrors.ReadOnlyReference($"Property {property.Name} has no setter"), new[] { value });

    /// <summary>
    /// Null goes where an instance would, so the call is static. A non-generic method, whose
    /// GenericArguments is null, gets an empty list.
    /// </summary>
    public TValue CallStaticMethod(IStackFrame frame, IValueFetchOptions options, IMetadataMethodLite method, TValue[] arguments) =>
      myInvocator.CallMethod(frame, options, MetadataType, method, method.GenericArguments ?? Array.Empty<IMetadataTypeLite>(), null, arguments);

    /// <summary>The debuggee's System.Type object of this type.</summary>
    public TValue GetTypeObjectValue(IStackFrame frame, IValueFetchOptions options) =>
      myDebuggingHelper.GetTypeObject(frame, ((JetMetadataTypeLite)MetadataType).MetadataType);

    /// <summary>
    /// This only builds a reference. The conversion to a value happens later, as
    /// GetTypeObjectValue(frame) below does.
    /// </summary>
    public IValueReference GetTypeObject(IStackFrame frame) =>
      new TypeObjectValueReference<TValue>(frame, this, TypeUniverse, ValueServices.RoleFactory);

    /// <summary>
    /// The query is lazy: the filter runs and references are built only as the result is
    /// enumerated, and again on each enumeration.
    /// </summary>
    public IEnumerable<IValueReference> GetStaticFields(IStackFrame frame, Func<IMetadataFieldLite, bool> filter) =>
      MetadataType.GetFields().Where(field => field.IsStatic && filter(field))
        .Select(field => new StaticFieldValueReference<TValue>(frame, this, field, ValueServices.RoleFactory));

    /// <summary>
    /// A property counts as static by its getter. A property with only a setter, or with an
    /// instance getter, is never listed.
    /// </summary>
    public IEnumerable<IValueReference> GetStaticProperties(IStackFrame frame, Func<IMetadataPropertyLite, bool> filter) =>
      MetadataType.GetProperties().Where(property => property.Getter is { IsStatic: true } && filter(property))
        .Select(property => new StaticPropertyValueReference<TValue>(frame, this, property, ValueServices.RoleFactory));

    public IValue GetTypeObjectValue(IStackFrame frame) => ((IValueReference<TValue>)GetTypeObject(frame)).ToValue(ValueServices);

    /// <summary>
    /// Each reference is converted only when the sequence is enumerated, one at a time.
    /// </summary>
    public IEnumerable<IValue> GetStaticFieldValues(IStackFrame frame, Func<IMetadataFieldLite, bool> filter) =>
      GetStaticFields(frame, filter).Select(reference => (IValue)((IValueReference<TValue>)reference).ToValue(ValueServices));

    public IEnumerable<IValue> GetStaticPropertyValues(IStackFrame frame, Func<IMetadataPropertyLite, bool> filter) =>
      GetStaticProperties(frame, filter).Select(reference => (IValue)((IValueReference<TValue>)reference).ToValue(ValueServices));

    /// <summary>
    /// Prints like the metadata type, so logs and messages name the debuggee type.
    /// </summary>
    public override string ToString() => MetadataType.ToString();
  }
}
