/*
 * Receives the interpreter's events: method entry and exit, hooked and runtime calls, each
 * executed instruction with its stack, and thrown and handled exceptions. Every method here is an
 * empty virtual, so the base class ignores all events and a subclass overrides only those it
 * follows.
 */
using System;
using JetBrains.Metadata.IL;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackFrames;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValueOrigins;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.Interfaces;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterDiagnostic
{
  /// <summary>
  /// The interpreter's events, ignored; execution prediction overrides them to follow the run.
  /// </summary>
  public class NullInterpreterDiagnostics
  {
    public virtual void EnterMethod(IMetadataMethod method, IMetadataType type, IILInterpreterStackFrame frame) { }
    /// <summary>
    /// The flag tells whether the method is left through a thrown exception instead of a normal
    /// return.
    /// </summary>
    public virtual void LeaveMethod(IInterpreterStackValue result, bool isLeavingWithThrownException) { }
    public virtual void HookedMethodExecuted(IMetadataMethod method, IMetadataType type, IInterpreterStackValue result) { }
    public virtual void LogInstruction(int position, Instruction instruction, IInterpreterStackValue[] stackValueOrigins, IMetadataMethod method, int sp) { }
    public virtual void LogRuntimeCall(IMetadataMethod method, IMetadataType type) { }
    public virtual void LogStackState(IInterpreterStackValueOrigin[] values) { }
    public virtual void LogRestOfInstructionsOnException(Exception exception, Instruction currentInstruction) { }
    public virtual void ExceptionThrown(ThrownExceptionStackValue thrownExceptionStackValue, IMetadataMethod frameMetadataMethod) { }
    /// <summary>
    /// The instructions before and after the jump into the handler are both passed, so both ends of
    /// the transfer are known.
    /// </summary>
    public virtual void StartExceptionHandler(ThrownExceptionStackValue thrownExceptionStackValue, IMethodBodyExceptionHandler handler,
      Instruction instructionBeforeJump, Instruction instructionAfterJump, IMetadataMethod method) { }
    public virtual void StartExceptionFilterHandler(ThrownExceptionStackValue thrownExceptionStackValue, IMethodBodyExceptionHandler handler,
      Instruction instructionBeforeJump, Instruction instructionAfterJump, IMetadataMethod method) { }
  }
}
