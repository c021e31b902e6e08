/*
 * Enumerates a collection that lives in the debugged process by invoking its methods through the
 * debugger. The constructor resolves the object's implementation of IEnumerable.GetEnumerator and
 * calls it once. It then finds the enumerator's concrete MoveNext and the property implementing
 * Current. MoveNext and Current each run code in the debuggee. Current wraps each value in a
 * read-only reference named by position. Because the enumerator is created only once, calling
 * Enumerate again continues from the same enumerator instead of starting over.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Diagnostics;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.TypeSystem;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values;

namespace Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators;

/// <summary>
///   Allows to enumerate runtime enumerable in dotnet process using <code>GetEnumerator</code>, <code>MoveNext</code>, <code>Current</code>.
/// </summary>
public class EnumerableDecorator<TValue>
  where TValue : class
{
  private readonly IObjectValueRole<TValue> myEnumerable;
  private readonly IValueFetchOptions myOptions;

  private readonly ITypeUniverse myTypeUniverse;
  private readonly IValueRoleFactory<TValue> myRoleFactory;

  private readonly SimpleValueReference<TValue> myEnumerator;

  private readonly IMetadataMethodLite myNextMethod;

  private readonly IStackFrame myFrame;

  private readonly IPropertyValueReference<TValue> myCurrentProperty;

  public EnumerableDecorator(
    IObjectValueRole<TValue> enumerable,
    IValueFetchOptions options,
    ITypeUniverse typeUniverse,
    IValueRoleFactory<TValue> roleFactory)
  {
    myEnumerable = enumerable;
    myOptions = options;
    myTypeUniverse = typeUniverse;
    myRoleFactory = roleFactory;

    // This frame is used both for the type lookups below and as the originating frame of every
    // reference this class creates.
    myFrame = enumerable.ValueReference.OriginatingFrame;

    var iEnumerableType = myTypeUniverse.GetTypeByAssemblyQualifiedName(myFrame, "System.Collections.IEnumerable");
    var getEnumerator = iEnumerableType.NotNull("iEnumerableType != null").GetMethods().FirstOrDefault(method => method.Name == "GetEnumerator");
    if (getEnumerator == null)
    {
      throw new InvalidOperationException($"There is no GetEnumerator method in interface IEnumerable");
    }

    var enumerableType = enumerable.Type;
    // Maps the interface method to the concrete type's implementation, so explicitly implemented
    // GetEnumerator methods are found as well.
    var getEnumeratorFinal = enumerableType.FindImplementingInterfaceMethod(getEnumerator);

    // GetEnumerator is invoked right here. Constructing the decorator therefore already runs code
    // in the debuggee.
    myEnumerator = new SimpleValueReference<TValue>(
      enumerable.CallInstanceMethod(options, getEnumeratorFinal.NotNull("getEnumeratorFinal != null")),
      myFrame,
      roleFactory
    );

    var enumeratorInstance = myEnumerator.AsObject(options);
    var iEnumeratorType = myTypeUniverse.GetTypeByAssemblyQualifiedName(myFrame, "System.Collections.IEnumerator")
      .NotNull("iEnumeratorType != null");


    var moveNextReference = iEnumeratorType.GetMethods().FirstOrDefault(method => method.Name == "MoveNext");
    // "get_Current" is the compiled name of the Current property getter.
    var getCurrentReference = iEnumeratorType.GetMethods().FirstOrDefault(method => method.Name == "get_Current");


    var enumeratorType = enumeratorInstance.Type;
    var moveNext = enumeratorType.FindImplementingInterfaceMethod(moveNextReference);
    myNextMethod = moveNext.NotNull($"There is no method MoveNext in type {enumerableType}");
    // Current is matched by which interface getter its getter can implement, not by property name.
    // This also catches explicitly implemented Current properties.
    myCurrentProperty = enumeratorInstance
      .GetInstancePropertyReferences(prop => prop.Getter is { } && prop.Getter.CanBeNonAbstractImplementationOfInterfaceMethod(getCurrentReference, out var _), true)
      .FirstOrDefault()
      .NotNull($"There is no Current property in {enumeratorType}");
  }

  public IValueRole<TValue> SourceRole => myEnumerable;

  /// <summary>
  /// Each call runs MoveNext in the debuggee and advances the enumerator there. The index is
  /// incremented before the result is checked, so it also moves on a false result. Example: after
  /// three calls returning true, Current is named "[2]".
  /// </summary>
  public bool MoveNext()
  {
    var moveNextResult = myEnumerator.AsObject(myOptions).CallInstanceMethod(myOptions, myNextMethod);

    var primitive = new SimpleValueReference<TValue>(moveNextResult, myFrame, myRoleFactory).AsPrimitiveSafe(myOptions)
      .NotNull("MoveNext call returned non-bool value");

    myIndex++;

    var result = primitive.GetPrimitive();

    if (result is bool b)
    {
      return b;
    }

    throw new JetBrains.Diagnostics.Assertion.AssertionException($"MoveNext call returned non-bool value");
  }

  /// <summary>
  /// Starts at -1 so that the first MoveNext brings it to 0. Reading Current before any MoveNext
  /// yields the name "[-1]".
  /// </summary>
  private int myIndex = -1;

  /// <summary>
  /// Each access evaluates the Current property again in the debuggee. The value is paired with the
  /// index from the latest MoveNext.
  /// </summary>
  public IValueReference<TValue> Current
  {
    get
    {
      return new EnumerableElementReference(myCurrentProperty.Reset<TValue>().GetValue(myOptions), myIndex, myFrame, myEnumerable.ValueReference, myRoleFactory);
    }
  }

  /// <summary>
  /// Lazy: each step of the consumer triggers one MoveNext call and, while that returns true, one
  /// Current read.
  /// </summary>
  public IEnumerable<IValueReference<TValue>> Enumerate()
  {
    while (MoveNext()) yield return Current;
  }

  /// <summary>
  /// Holds a value that was already fetched, so GetValue returns it without evaluating anything
  /// again. Writes are rejected. It reports itself as an array element whose parent is the
  /// enumerable's reference.
  /// </summary>
  private class EnumerableElementReference : IValueReference<TValue>
  {
    private readonly TValue myValue;
    private readonly int myIndex;
    private readonly IValueReference<TValue> myEnumerableValueReference;
    private readonly IValueRoleFactory<TValue> myRoleFactory;

    public EnumerableElementReference(TValue value, int index, IStackFrame frame, IValueReference<TValue> enumerableValueReference, IValueRoleFactory<TValue> roleFactory)
    {
      myValue = value;
      myIndex = index;
      myEnumerableValueReference = enumerableValueReference;
      OriginatingFrame = frame;
      myRoleFactory = roleFactory;
    }

    /// <summary>
    /// Null because an element's declared type is not known from the enumerable here.
    /// </summary>
    public IMetadataTypeLite DeclaredType => null;

    public string DefaultName => $"[{myIndex}]";

    public IValueRole GetPrimaryRole(IValueFetchOptions options)
    {
      return myRoleFactory.GetPrimaryRole(this, options);
    }

    public TValue GetValue(IValueFetchOptions options)
    {
      return myValue;
    }

    public bool IsWriteable => false;

    public void SetValue(TValue value, IValueFetchOptions options)
    {
      throw ValueErrors.ReadOnlyReference("The value is read-only");
    }

    public ValueOriginKind OriginKind => ValueOriginKind.ArrayElement;

    public ValueFlags DefaultFlags => ValueFlags.None;
    public IStackFrame OriginatingFrame { get; }

    public IDebuggerHierarchyObject Parent => myEnumerableValueReference;
  }
}
