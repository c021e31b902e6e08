/*
 * Builds debuggee values for the evaluator in the frame's domain. Primitives and nulls are wrapped
 * locally, and strings are made by the domain. Arrays come from calling
 * System.Array.CreateInstance on the frame's thread; for multi-dimensional arrays, the lengths and
 * lower bounds are first built as Int32 arrays in the same way. Decimals come from Decimal.Parse
 * on invariant text, with CultureInfo.InvariantCulture fetched by a getter call. Calls into
 * debuggee methods run on the frame's thread.
 */
using System.Globalization;
using System.Linq;
using Mono.Debugger.Soft;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.Services;
using Mono.Debugging.Soft.CallStacks;
using Mono.Debugging.Soft.MetadataLite.SoftMetadataLite;

namespace Mono.Debugging.Soft.Values
{
  /// <summary>
  /// Makes values in the debuggee for the frame's domain: primitives and nulls on this side, strings by the runtime, objects,
  /// arrays and decimals by calls on the frame's thread.
  /// </summary>
  [DebuggerSessionComponent(typeof(SoftDebuggerType))]
  public class SoftValueFactory : IValueFactory<Value>
  {
    public Value CreatePrimitive(IStackFrame frame, IValueFetchOptions options, object value) => new PrimitiveValue(frame.GetSoftFrame().VirtualMachine, value);

    public Value CreateString(IStackFrame frame, IValueFetchOptions options, string s) => frame.GetSoftAppDomain().CreateString(s);

    /// <summary>
    /// A single Int32 length selects the CreateInstance(Type, int) overload.
    /// </summary>
    public Value CreateSzArray(IStackFrame frame, IValueFetchOptions options, IMetadataTypeLite elementType, int length) =>
      CallArrayCreateInstance(frame, elementType, CreatePrimitive(frame, options, length));

    /// <summary>
    /// Lengths and lower bounds are passed as two debuggee Int32 arrays. For example, lengths {2,
    /// 3} with bounds {0, 1} make a 2-by-3 array indexed from [0, 1].
    /// </summary>
    public Value CreateMdArray(IStackFrame frame, IValueFetchOptions options, IMetadataTypeLite elementType, int[] lengths, int[] lowerBounds) =>
      CallArrayCreateInstance(frame, elementType, IntArray(frame, options, lengths), IntArray(frame, options, lowerBounds));

    /// <summary>
    /// A null reference is a primitive value holding null.
    /// </summary>
    public Value CreateNullReference(IStackFrame frame, IValueFetchOptions options) => CreatePrimitive(frame, options, null);

    public Value CreateNullReference(IStackFrame frame, IValueFetchOptions options, IMetadataTypeLite type) => CreatePrimitive(frame, options, null);

    /// <summary>
    /// Allocates without running any constructor, so the fields keep their default values.
    /// </summary>
    public Value CreateObjectNoConstructor(IStackFrame frame, IValueFetchOptions options, IMetadataTypeLite type) => Mirror(type).NewInstance();

    /// <summary>A value type without arguments is its default; otherwise the constructor taking as many arguments runs.</summary>
    public Value CreateObjectWithConstructorIfNeeded(IStackFrame stackFrame, IEvaluationOptions options, IMetadataTypeLite type, Value[] args)
    {
      var mirror = Mirror(type);
      // A struct built without arguments needs no constructor call, because its default instance
      // is already complete.
      if (args.Length == 0 && mirror.IsValueType) return mirror.NewInstance();
      // The constructor is chosen by argument count alone, so the first of several overloads with
      // that count wins. If none matches, First throws an InvalidOperationException.
      var constructor = mirror.GetMethods().First(method => method.Name == ".ctor" && !method.IsStatic && method.GetParameters().Length == args.Length);
      return mirror.NewInstance(stackFrame.GetSoftFrame().Thread, constructor, args);
    }

    public Value CreateByteArray(IStackFrame frame, IValueFetchOptions options, byte[] values)
    {
      // The elements are set in one SetValues call, starting at index 0, after the array is
      // created.
      var array = (ArrayMirror) CreateSzArray(frame, options, Corlib(frame, "System.Byte").ToLite(), values.Length);
      array.SetValues(0, values.Select(b => (Value) CreatePrimitive(frame, options, b)).ToArray());
      return array;
    }

    public Value CreateDecimal(IStackFrame frame, IValueFetchOptions options, decimal d)
    {
      var decimalType = Corlib(frame, "System.Decimal");
      // Picks Parse(string, IFormatProvider) by the type of its second parameter.
      var parse = decimalType.GetMethods().First(method => method.Name == "Parse" && method.GetParameters().Length == 2 &&
                                                           method.GetParameters()[1].ParameterType.FullName == "System.IFormatProvider");
      // The decimal travels as invariant text, so 1234.5m becomes "1234.5", and the debuggee
      // parses it with the invariant culture. This way neither side's culture changes the digits
      // or the separator.
      return decimalType.InvokeMethod(frame.GetSoftFrame().Thread, parse,
        new[] { CreateString(frame, options, d.ToString(CultureInfo.InvariantCulture)), CreateInvariantCulture(frame) });
    }

    private static TypeMirror Mirror(IMetadataTypeLite type) => ((SoftMetadataTypeLite) type).TypeMirror;

    private static TypeMirror Corlib(IStackFrame frame, string name) => frame.GetSoftAppDomain().Corlib.GetType(name);

    private Value CreateInvariantCulture(IStackFrame frame)
    {
      var cultureType = Corlib(frame, "System.Globalization.CultureInfo");
      // InvariantCulture is a static property, so its getter runs with no arguments.
      return cultureType.InvokeMethod(frame.GetSoftFrame().Thread, cultureType.GetProperty("InvariantCulture").GetGetMethod(), new Value[0]);
    }

    private Value IntArray(IStackFrame frame, IValueFetchOptions options, int[] values)
    {
      // Built like a one-dimensional Int32 array and filled in one call; it serves for both
      // lengths and lower bounds.
      var array = (ArrayMirror) CallArrayCreateInstance(frame, Corlib(frame, "System.Int32").ToLite(), CreatePrimitive(frame, options, values.Length));
      array.SetValues(0, values.Select(value => (Value) CreatePrimitive(frame, options, value)).ToArray());
      return array;
    }

    /// <summary>System.Array.CreateInstance(elementType, ...) run on the frame's thread.</summary>
    private static Value CallArrayCreateInstance(IStackFrame frame, IMetadataTypeLite elementType, params Value[] sizes)
    {
      var arrayType = Corlib(frame, "System.Array");
      // One size selects the Int32 overload, and more sizes select Int32[] parameters. For
      // example, two sizes pick CreateInstance(Type, int[], int[]).
      var create = arrayType.GetMethods().First(method => method.Name == "CreateInstance" && method.GetParameters().Length == sizes.Length + 1 &&
                                                          method.GetParameters().Skip(1).All(parameter => parameter.ParameterType.FullName == (sizes.Length == 1 ? "System.Int32" : "System.Int32[]")));
      // The element type goes first, as its System.Type object, followed by the sizes.
      return arrayType.InvokeMethod(frame.GetSoftFrame().Thread, create, new[] { (Value) Mirror(elementType).GetTypeObject() }.Concat(sizes).ToList());
    }
  }
}
