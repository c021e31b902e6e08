/*
 * Builds the slots an interpreted method call reads and writes. Each local and each argument is
 * wrapped once, at construction, in its own VariableStackValueOrigin. GetLocal and GetArgument
 * then return that same object every time, so a write through it (a store, or a pointer taken to
 * the slot) is seen by later reads. Locals start from DefaultValue; arguments keep the values
 * passed in.
 */
using System.Linq;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValueOrigins;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.Interfaces;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackFrames
{
  /// <summary>
  /// A frame whose locals start at their type's default (zero or null) and whose arguments are the
  /// values the call passed, this first for an instance method.
  /// </summary>
  public class ILInterpreterStackFrame : IILInterpreterStackFrame
  {
    private readonly IInterpreterStackValueOrigin[] myLocals;
    private readonly IInterpreterStackValueOrigin[] myArguments;

    public ILInterpreterStackFrame(IMethodBody methodBody, IInterpreterStackValue[] arguments)
    {
      MethodBody = methodBody;
      // Slot i matches local variable i of the body: an int32 local starts as PrimitiveStackValue
      // 0, and a class-typed one starts as a NullStackValue of that type.
      myLocals = methodBody.LocalVariables.Select(type => (IInterpreterStackValueOrigin) new VariableStackValueOrigin(DefaultValue(type))).ToArray();
      myArguments = arguments.Select(value => (IInterpreterStackValueOrigin) new VariableStackValueOrigin(value)).ToArray();
    }

    public IMethodBody MethodBody { get; }

    public IInterpreterStackValueOrigin GetLocal(int index) => myLocals[index];

    public IInterpreterStackValueOrigin GetArgument(int index) => myArguments[index];

    internal static IInterpreterStackValue DefaultValue(IMetadataType type)
    {
      // All integer types up to 32 bits start as an int32 0, and 64-bit ones as a long 0L. Every
      // element type not listed, such as a string or a class, maps to null and so becomes a
      // NullStackValue.
      object zero = type.ToElementType() switch
      {
        ElementType.Boolean => false,
        ElementType.Char => '\0',
        ElementType.I1 or ElementType.U1 or ElementType.I2 or ElementType.U2 or ElementType.I4 or ElementType.U4 => 0,
        ElementType.I8 or ElementType.U8 => 0L,
        ElementType.R4 => 0f,
        ElementType.R8 => 0d,
        _ => null
      };
      return zero == null ? new NullStackValue(type) : new PrimitiveStackValue(zero, type);
    }
  }
}
