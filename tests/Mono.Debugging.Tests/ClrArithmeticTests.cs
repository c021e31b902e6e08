/*
 * Runs the shared ClrArithmetic instance over IL opcodes for binary and unary evaluation, branch
 * and compare decisions, and conversions. The second test sets the flag of EvaluateBinary to false
 * and gets unsigned division.
 */
using System;
using JetBrains.Metadata.IL;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.Arithmeticals;

namespace Mono.Debugging.Tests
{
  public class ClrArithmeticTests
  {
    private static readonly ClrArithmetic Arithmetic = ClrArithmetic.Instance;

    [Fact]
    public void ArithmeticAndBranchesFollowStackRules()
    {
      // (byte) 200 + (short) 100 computes on int32; 7 / 2 truncates; an unsigned compare sees -1 as the largest value.
      Assert.Equal(300, Arithmetic.EvaluateBinary(Opcodes.Add, (byte) 200, (short) 100, true));
      // Mixing int64 with int32 keeps the long, and integer division truncates, so 7L / 2 gives
      // 3L.
      Assert.Equal(3L, Arithmetic.EvaluateBinary(Opcodes.Div, 7L, 2, true));
      Assert.Equal(2.5, Arithmetic.EvaluateBinary(Opcodes.Div, 5.0, 2, true));
      Assert.True(Arithmetic.ShouldBranch(Opcodes.Blt, 1, 2));
      Assert.False(Arithmetic.ShouldBranch(Opcodes.Bgt, -1, 2));
      // Compare gives 1 for a true comparison, so 3 > 2 gives 1. The opcode can also come from an
      // Instruction's Code.
      Assert.Equal(1, Arithmetic.Compare(new Instruction(0, Opcodes.Cgt).Code, 3, 2));
      Assert.Equal(1, Arithmetic.Compare(Opcodes.Ceq, 'a', 97));
      Assert.Equal(-2, Arithmetic.EvaluateUnary(Opcodes.Neg, 2, true));
    }

    [Fact]
    public void UnsignedAndOverflowFormsDifferFromPlainOnes()
    {
      // Plain Add wraps without an exception: int.MaxValue + 1 gives int.MinValue.
      Assert.Equal(int.MinValue, Arithmetic.EvaluateBinary(Opcodes.Add, int.MaxValue, 1, true));
      Assert.Throws<OverflowException>(() => Arithmetic.Conv(Opcodes.Conv_ovf_i1, 200));
      // With the flag false, -2 is read as 4294967294, and halving it gives 2147483647, which is
      // int.MaxValue.
      Assert.Equal(int.MaxValue, Arithmetic.EvaluateBinary(Opcodes.Div, -2, 2, false));
      // 1 << 31 is int.MinValue; read unsigned it is 2147483648, and halving it gives 1 << 30.
      Assert.Equal(1 << 30, Arithmetic.EvaluateBinary(Opcodes.Div, 1 << 31, 2, false));
      Assert.Throws<DivideByZeroException>(() => Arithmetic.EvaluateBinary(Opcodes.Rem, 1, 0, true));
      // Without the overflow check, 200 keeps its low byte: 200 - 256 = -56. Conv_ovf_i1 above
      // throws instead, since 200 is past sbyte's 127.
      Assert.Equal((sbyte) -56, Arithmetic.Conv(Opcodes.Conv_i1, 200));
      // -1 is taken as 32 bits unsigned before widening, so the result is 4294967295 and not the
      // 64-bit maximum.
      Assert.Equal(4294967295UL, Arithmetic.Conv(Opcodes.Conv_u8, -1));
      Assert.Equal(2, Arithmetic.Conv(2.9, ElementType.I4));
      Assert.Throws<OverflowException>(() => Arithmetic.Conv(Opcodes.Conv_ovf_u4, -1));
    }
  }
}
