/*
 * Performs CLR arithmetic for the interpreter: conversions by opcode or by element type, unary and
 * binary operations with a signedness flag, comparisons and branch tests. All operands and results
 * are object, so values travel boxed.
 */
using JetBrains.Metadata.IL;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.Arithmeticals;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution
{
  public interface IClrArithmetic
  {
    object Conv(Opcode conv, object value);
    
    object Conv(object value, ElementType toType);
    
    object EvaluateUnary(Opcode unaryOperation, object value, bool signed);

    object EvaluateBinary(Opcode binaryOperation, object value1, object value2, bool signed);

    int Compare(Opcode opcode, object primitive1, object primitive2);

    bool ShouldBranch(Opcode branchInstruction, object value1, object value2);
  }
}
