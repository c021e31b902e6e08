/*
 * Builds TValue values for a stack frame: primitives, strings, decimals, byte arrays, arrays of a
 * given element type, null references and objects made without running a constructor. Each method
 * takes the frame and fetch options, except the obsolete constructor-calling one, which takes
 * evaluation options.
 */
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.MetadataLite.Services
{
  public interface IValueFactory<TValue>
  {
    TValue CreatePrimitive(IStackFrame frame, IValueFetchOptions options, object value);
    TValue CreateString(IStackFrame frame, IValueFetchOptions options, string s);
    TValue CreateSzArray(IStackFrame frame, IValueFetchOptions options, IMetadataTypeLite elementType, int length);


    /// <summary>
    /// Unlike CreateSzArray, which takes a single length, this takes one length and one lower bound
    /// per dimension, for example lengths {2, 3} and lowerBounds {0, 0} for a two-dimensional
    /// array.
    /// </summary>
    TValue CreateMdArray(IStackFrame frame, IValueFetchOptions options, IMetadataTypeLite elementType, int[] lengths, int[] lowerBounds);

    TValue CreateNullReference(IStackFrame frame, IValueFetchOptions options);

    /// <summary>
    /// This overload also names the type that the null reference carries.
    /// </summary>
    TValue CreateNullReference(IStackFrame frame, IValueFetchOptions options, IMetadataTypeLite type);

    TValue CreateObjectNoConstructor(IStackFrame frame, IValueFetchOptions options, IMetadataTypeLite type);

    [System.Obsolete("Deprecated API. Used only from the old evaluator and can be removed once we refactored the it")]
    TValue CreateObjectWithConstructorIfNeeded(IStackFrame stackFrame, IEvaluationOptions options, IMetadataTypeLite type, TValue[] args);

    TValue CreateByteArray(IStackFrame frame, IValueFetchOptions options, byte[] values);

    TValue CreateDecimal(IStackFrame frame, IValueFetchOptions options, decimal d);
  }
}
