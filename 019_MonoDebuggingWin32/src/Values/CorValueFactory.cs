/*
 * Every method that builds a value first opens a new ICorDebugEval on the thread of the frame it
 * is given. Primitives and null references are then made with eval.CreateValue. Strings,
 * one-dimensional arrays and objects without a constructor run through Session.RuntimeInvoke, and
 * CorTypeOf first turns their metadata types into runtime types. Each result is wrapped by
 * SimpleCorValue.Create. The other kinds of value throw the NotSupportedException from
 * NeedsEvaluation.
 */
using Mono.Debugging.Win32.CallStacks;
using System.Runtime.InteropServices;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.UI.Interop;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Backend.Threads;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.JetMetadataLite;
using Mono.Debugging.MetadataLite.Services;
using Mono.Debugging.Win32.CorMethodCalls;
using Mono.Debugging.Win32.Frames;
using Mono.Debugging.Win32.Threads;

namespace Mono.Debugging.Win32.Values
{
  /// <summary>
  /// Makes values in the debuggee through an eval on the frame's thread: primitives and nulls are created by the API
  /// directly; a string, a one-dimensional array and an object without running its constructor are made by a function evaluation (the
  /// calls), with their types' runtime types in the frame's application domain; other values are not made.
  /// </summary>
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorValueFactory : IValueFactory<ICorValue>
  {
    /// <summary>
    /// Injected. CreateString, CreateSzArray, CreateObjectNoConstructor and CorTypeOf all use it,
    /// so it must be set before any of them runs.
    /// </summary>
    [Injected] public CorDebuggerSession Session { get; set; }

    public ICorValue CreatePrimitive(IStackFrame frame, IValueFetchOptions options, object value)
    {
      // A null value has no element type, and ElementTypeOf would throw on it, so it becomes an
      // untyped null reference.
      if (value == null) return CreateNullReference(frame, options);
      // Throws ArgumentException for anything that is not one of the listed primitives, such as a
      // string or a decimal.
      var elementType = ElementTypeOf(value);
      // Creates a default value of that element type; its bytes are overwritten below.
      CreateEval(frame).CreateValue(elementType, null, out var created).AssertSucceeded("eval.CreateValue");
      // Marshal.SizeOf gives 4 bytes for bool and 1 for char, so these two are converted to the
      // API's 1-byte boolean and 2-byte char layouts. For example, true becomes (byte)1 and 'A'
      // becomes (ushort)65. All other primitives pass through unchanged.
      var raw = value is bool b ? (byte) (b ? 1 : 0) : value is char c ? (ushort) c : value;
      // The buffer is sized to the marshalled size of the value, for example 8 bytes for a long or
      // a double and 4 for an int.
      var bytes = new byte[Marshal.SizeOf(raw)];
      // Pinned so that the address given to StructureToPtr and SetValue stays valid while both
      // calls run.
      var handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
      try
      {
        // false: the buffer is freshly allocated, so there is no old content to release.
        Marshal.StructureToPtr(raw, handle.AddrOfPinnedObject(), false);
        ((ICorDebugGenericValue) created).SetValue(handle.AddrOfPinnedObject()).AssertSucceeded("value.SetValue");
      }
      finally
      {
        // Frees the pin even when the SetValue assertion throws.
        handle.Free();
      }
      return SimpleCorValue.Create(created);
    }

    public ICorValue CreateNullReference(IStackFrame frame, IValueFetchOptions options)
    {
      // A class element type with no type argument yields a null object reference.
      CreateEval(frame).CreateValue(CorElementType.ELEMENT_TYPE_CLASS, null, out var created).AssertSucceeded("eval.CreateValue");
      return SimpleCorValue.Create(created);
    }

    /// <summary>
    /// The metadata type is ignored, so the null reference carries no type.
    /// </summary>
    public ICorValue CreateNullReference(IStackFrame frame, IValueFetchOptions options, IMetadataTypeLite type) => CreateNullReference(frame, options);

    /// <summary>
    /// The string object is allocated in the debuggee by running the call on the frame's thread,
    /// with a new eval.
    /// </summary>
    public ICorValue CreateString(IStackFrame frame, IValueFetchOptions options, string s) =>
      SimpleCorValue.Create(Session.RuntimeInvoke(frame, new CorNewStringCall(Session, s, frame.CallStack.Thread, options, CreateEval(frame)), options));

    public ICorValue CreateSzArray(IStackFrame frame, IValueFetchOptions options, IMetadataTypeLite elementType, int length)
    {
      // The element type is resolved in the frame's application domain. The array gets length
      // elements.
      var call = new CorNewParametrizedArrayCall(Session, CorTypeOf(frame, elementType), length, frame.CallStack.Thread, options, CreateEval(frame));
      return SimpleCorValue.Create(Session.RuntimeInvoke(frame, call, options));
    }

    public ICorValue CreateMdArray(IStackFrame frame, IValueFetchOptions options, IMetadataTypeLite elementType, int[] lengths, int[] lowerBounds) => throw NeedsEvaluation();

    /// <summary>
    /// The object is allocated by the runtime type itself, so none of its constructors runs.
    /// </summary>
    public ICorValue CreateObjectNoConstructor(IStackFrame frame, IValueFetchOptions options, IMetadataTypeLite type) =>
      SimpleCorValue.Create(CorTypeOf(frame, type).NewObjectNoConstructor((IStackFrame<ICorFrame>) frame, Session, options, CreateEval(frame)));

    /// <summary>The runtime type of a metadata type in the application domain of the frame's function.</summary>
    private ICorDebugType CorTypeOf(IStackFrame frame, IMetadataTypeLite type) =>
      CorMetadataUtil.ConstructCorType(((JetMetadataTypeLite) type).MetadataType, frame.GetCorAppDomain(), Session, null);

    /// <summary>
    /// Throws NotSupportedException.
    /// </summary>
    public ICorValue CreateObjectWithConstructorIfNeeded(IStackFrame stackFrame, IEvaluationOptions options, IMetadataTypeLite type, ICorValue[] args) => throw NeedsEvaluation();

    public ICorValue CreateByteArray(IStackFrame frame, IValueFetchOptions options, byte[] values) => throw NeedsEvaluation();

    public ICorValue CreateDecimal(IStackFrame frame, IValueFetchOptions options, decimal d) => throw NeedsEvaluation();

    /// <summary>The API's element type of a primitive; anything else is no primitive.</summary>
    internal static CorElementType ElementTypeOf(object value) => value switch
    {
      bool => CorElementType.ELEMENT_TYPE_BOOLEAN,
      char => CorElementType.ELEMENT_TYPE_CHAR,
      sbyte => CorElementType.ELEMENT_TYPE_I1,
      byte => CorElementType.ELEMENT_TYPE_U1,
      short => CorElementType.ELEMENT_TYPE_I2,
      ushort => CorElementType.ELEMENT_TYPE_U2,
      int => CorElementType.ELEMENT_TYPE_I4,
      uint => CorElementType.ELEMENT_TYPE_U4,
      long => CorElementType.ELEMENT_TYPE_I8,
      ulong => CorElementType.ELEMENT_TYPE_U8,
      float => CorElementType.ELEMENT_TYPE_R4,
      double => CorElementType.ELEMENT_TYPE_R8,
      IntPtr => CorElementType.ELEMENT_TYPE_I,
      UIntPtr => CorElementType.ELEMENT_TYPE_U,
      _ => throw new ArgumentException($"{value.GetType()} is not a primitive", nameof(value))
    };

    /// <summary>
    /// A new eval is made on each call, from the frame thread's ICorDebugThread. A failing HRESULT
    /// fails the assertion.
    /// </summary>
    private static ICorDebugEval CreateEval(IStackFrame frame)
    {
      ((IThread<ICorThread>) frame.CallStack.Thread).Thread.CorDebugThread.CreateEval(out var eval).AssertSucceeded("thread.CreateEval");
      return eval;
    }

    /// <summary>
    /// The one exception shared by every kind of value this engine does not build.
    /// </summary>
    private static NotSupportedException NeedsEvaluation() =>
      new NotSupportedException("This engine does not make this kind of value");
  }
}
