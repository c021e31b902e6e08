using System.Collections.Generic;
using JetBrains.Metadata.IL;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackFrames;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterDiagnostic;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.Interfaces;

namespace Mono.Debugging.Backend.DFA
{
  /// <summary>
  /// What execution prediction keeps of an interpreted run: the methods being run, innermost on top, and the
  /// path of instructions run in the analysed method itself (the outermost frame).
  /// </summary>
  public class DFAResultsInterpreterDiagnostics : NullInterpreterDiagnostics
  {
    private readonly List<Instruction> myFirstLevelExecutedInstructions = new();

    public DFAResultsInterpreterDiagnostics(bool needToStoreInstructions) => NeedToStoreInstructions = needToStoreInstructions;

    /// <summary>True when each run instruction is also handed to the execution tracker.</summary>
    public bool NeedToStoreInstructions { get; }

    public Stack<IMetadataMethod> CallStack { get; } = new();

    public IReadOnlyList<Instruction> FirstLevelExecutedInstructions => myFirstLevelExecutedInstructions;

    public override void EnterMethod(IMetadataMethod method, IMetadataType type, IILInterpreterStackFrame frame) => CallStack.Push(method);

    public override void LeaveMethod(IInterpreterStackValue result, bool isLeavingWithThrownException)
    {
      if (CallStack.Count > 0)
        CallStack.Pop();
    }

    public override void LogInstruction(int position, Instruction instruction, IInterpreterStackValue[] stackValueOrigins, IMetadataMethod method, int sp)
    {
      if (CallStack.Count == 1)
        myFirstLevelExecutedInstructions.Add(instruction);
    }
  }
}
