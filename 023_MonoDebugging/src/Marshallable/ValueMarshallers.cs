/*
 * Builds debuggee values and method calls that are only produced later, when Marshal runs with a
 * stack frame and fetch options. MarshallableValue hands its stored source value to a lambda that
 * calls the IValueFactory. ReadyValue returns a value already in hand. The callables marshal their
 * arguments first, then invoke a static method through the reified type or an instance method
 * through an object role. Nothing reaches the debuggee before Marshal or Call is invoked.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.Services;
using Mono.Debugging.TypeSystem;

namespace Mono.Debugging.Marshallable
{
  public static class ValueMarshallers
  {
    /// <summary>
    /// Lifts an existing value as is, possibly null; its Marshal ignores the frame and options.
    /// </summary>
    [Pure]
    public static IMarshallableValue<TValue> Value<TValue>(TValue value)
    {
      return new ReadyValue<TValue>(value);
    }

    /// <summary>
    /// The array is held by reference and becomes a debuggee byte array only when Marshal runs, so
    /// changes made to it before then are picked up.
    /// </summary>
    [Pure]
    public static IMarshallableValue<TValue> ByteArray<TValue>([NotNull] this IValueFactory<TValue> factory, byte[] array)
    {
      return new MarshallableValue<TValue, byte[]>(factory, array, (f, frame, options, sourceValue) => f.CreateByteArray(frame, options, sourceValue));
    }

    [Pure]
    public static IMarshallableValue<TValue> String<TValue>([NotNull] this IValueFactory<TValue> factory, string str)
    {
      return new MarshallableValue<TValue, string>(factory, str, (f, frame, options, sourceValue) => f.CreateString(frame, options, sourceValue));
    }

    /// <summary>
    /// Int and Long create a debuggee primitive from the number at marshal time.
    /// </summary>
    [Pure]
    public static IMarshallableValue<TValue> Int<TValue>([NotNull] this IValueFactory<TValue> factory, int i)
    {
      return new MarshallableValue<TValue, int>(factory, i, (f, frame, options, sourceValue) => f.CreatePrimitive(frame, options, i));
    }

    [Pure]
    public static IMarshallableValue<TValue> Long<TValue>([NotNull] this IValueFactory<TValue> factory, long l)
    {
      return new MarshallableValue<TValue, long>(factory, l, (f, frame, options, sourceValue) => f.CreatePrimitive(frame, options, l));
    }

    /// <summary>
    /// The elements are already debuggee values; marshalling builds one array of elementType from
    /// them with the help of roleFactory.
    /// </summary>
    [Pure]
    public static IMarshallableValue<TValue> ValueArray<TValue>([NotNull] this IValueFactory<TValue> factory, [NotNull] IValueRoleFactory<TValue> roleFactory, [NotNull] IMetadataTypeLite elementType, [NotNull] params TValue[] values)
      where TValue : class
    {
      return new MarshallableValue<TValue, TValue[]>(factory, values, (f, frame, options, sourceValue) => f.CreateArray(frame, options, roleFactory, elementType, sourceValue));
    }

    /// <summary>
    /// The lambda ignores the factory and source parameters; at marshal time the captured type
    /// supplies its own type object value for the given frame.
    /// </summary>
    [Pure]
    public static IMarshallableValue<TValue> TypeObjectValue<TValue>([NotNull] this IValueFactory<TValue> factory, [NotNull] IReifiedType<TValue> type)
    {
      return new MarshallableValue<TValue, IReifiedType<TValue>>(factory, type, (f, frame, options, sourceValue) => type.GetTypeObjectValue(frame, options));
    }

    /// <summary>
    /// Each deferred argument is marshalled only when the call runs.
    /// </summary>
    [Pure]
    public static ICallable<TValue> ToCallable<TValue>(this IMetadataMethodLite methodLite, IReifiedType<TValue> reifiedType, params IMarshallableValue<TValue>[] args)
    {
      return new StaticMethodCallable<TValue>(reifiedType, methodLite, args);
    }

    /// <summary>
    /// The plain values are wrapped as ready values by the callable's constructor.
    /// </summary>
    [Pure]
    public static ICallable<TValue> ToCallable<TValue>(this IMetadataMethodLite methodLite, IReifiedType<TValue> reifiedType, params TValue[] args)
    {
      return new StaticMethodCallable<TValue>(reifiedType, methodLite, args);
    }

    [Pure]
    public static ICallable<TValue> ToInstanceCallable<TValue>(this IMetadataMethodLite methodLite, [NotNull] IObjectValueRole<TValue> thisValue, [NotNull] params IMarshallableValue<TValue>[] args)
      where TValue : class
    {
      return new InstanceMethodCallable<TValue>(methodLite, thisValue, args);
    }

    /// <summary>
    /// Marshal passes factory, frame, options and the source to the provider, so the conversion
    /// repeats on every Marshal call.
    /// </summary>
    private class MarshallableValue<TValue, TSourceValue> : IMarshallableValue<TValue>
    {
      private readonly IValueFactory<TValue> myFactory;
      private readonly TSourceValue mySourceValue;
      private readonly Func<IValueFactory<TValue>, IStackFrame, IValueFetchOptions, TSourceValue, TValue> myValueProvider;

      internal MarshallableValue([NotNull] IValueFactory<TValue> factory, TSourceValue sourceValue, Func<IValueFactory<TValue>, IStackFrame, IValueFetchOptions, TSourceValue, TValue> valueProvider)
      {
        myValueProvider = valueProvider;
        myFactory = factory;
        mySourceValue = sourceValue;
      }

      public TValue Marshal(IStackFrame frame, IValueFetchOptions options) => myValueProvider(myFactory, frame, options, mySourceValue);
    }

    private class ReadyValue<TValue> : IMarshallableValue<TValue>
    {
      private readonly TValue myValue;

      public ReadyValue([CanBeNull] TValue value)
      {
        myValue = value;
      }

      public TValue Marshal(IStackFrame frame, IValueFetchOptions options)
      {
        return myValue;
      }
    }

    /// <summary>
    /// Marshal simply runs Call, so a callable can be an argument of another callable and then
    /// executes while the outer call marshals its arguments.
    /// </summary>
    private abstract class MethodCallable<TValue> : ICallable<TValue>
    {
      [NotNull] protected readonly IMetadataMethodLite Method;
      [NotNull] protected readonly IMarshallableValue<TValue>[] Arguments;
      [CanBeNull] protected IMetadataTypeLite[] GenericArguments;

      protected MethodCallable([NotNull] IMetadataMethodLite method, params IMarshallableValue<TValue>[] arguments)
      {
        Method = method;
        Arguments = arguments;
      }

      public abstract TValue Call(IStackFrame frame, IValueFetchOptions options);

      public TValue Marshal(IStackFrame frame, IValueFetchOptions options)
      {
        return Call(frame, options);
      }

      /// <summary>
      /// Stores the type arguments on this same instance and returns it, so a later call replaces
      /// earlier ones and every following Call substitutes them through MakeGenericMethod.
      /// </summary>
      public ICallable<TValue> MakeGeneric(params IMetadataTypeLite[] genericArguments)
      {
        GenericArguments = genericArguments;
        return this;
      }
    }

    private class InstanceMethodCallable<TValue> : MethodCallable<TValue>
      where TValue : class
    {
      [NotNull] private readonly IObjectValueRole<TValue> myThisRole;

      public InstanceMethodCallable([NotNull] IMetadataMethodLite method, IObjectValueRole<TValue> thisRole, params IMarshallableValue<TValue>[] arguments)
        : base(method, arguments)
      {
        myThisRole = thisRole;
      }

      public override TValue Call(IStackFrame frame, IValueFetchOptions options)
      {
        var method = Method;
        if (GenericArguments != null)
          method = method.MakeGenericMethod(GenericArguments);

        // Arguments are marshalled in order before the invocation, so nested callables and factory
        // conversions run first.
        var argValues = Arguments.Select(arg => arg.Marshal(frame, options)).ToArray();
        return myThisRole.CallInstanceMethod(options, method, argValues);
      }
    }

    private class StaticMethodCallable<TValue> : MethodCallable<TValue>
    {
      [NotNull] private readonly IReifiedType<TValue> myReifiedType;

      /// <summary>
      /// Each plain value is wrapped by Value, giving arguments whose Marshal returns them
      /// unchanged.
      /// </summary>
      public StaticMethodCallable(IReifiedType<TValue> reifiedType, [NotNull] IMetadataMethodLite method, params TValue[] arguments)
        : base(method, arguments.Select(Value).ToArray())
      {
        myReifiedType = reifiedType;
      }

      public StaticMethodCallable(IReifiedType<TValue> reifiedType, [NotNull] IMetadataMethodLite method, params IMarshallableValue<TValue>[] arguments)
        : base(method, arguments)
      {
        myReifiedType = reifiedType;
      }

      public override TValue Call(IStackFrame frame, IValueFetchOptions options)
      {
        var method = Method;
        if (GenericArguments != null)
          method = method.MakeGenericMethod(GenericArguments);

        var argValues = Arguments.Select(arg => arg.Marshal(frame, options)).ToArray();
        return myReifiedType.CallStaticMethod(frame, options, method, argValues);
      }
    }
  }
}
