/*
 * Groups IL opcodes into named arrays, namely calls, field loads, array element loads, argument
 * and local loads, arithmetic, casts, conversions and throws. Data-flow analysis code can then
 * test an instruction's category by membership in one array.
 */
using JetBrains.Metadata.IL;

namespace Mono.Debugging.Evaluation.NewGen.Compilation.DFA.Visitors
{
  public static class DFAInstructionsConstants
  {
    /// <summary>
    /// Newobj sits with the two call opcodes because it also invokes a method, the constructor.
    /// </summary>
    public static OpcodeValue[] MethodCallInstructions = new[]
    {
      OpcodeValue.Call,
      OpcodeValue.Callvirt,
      OpcodeValue.Newobj
    };

    /// <summary>
    /// Includes address loads as well as value loads, for instance and static fields alike.
    /// </summary>
    public static OpcodeValue[] MemberAccessInstructions = new[]
    {
      OpcodeValue.Ldfld,
      OpcodeValue.Ldflda,
      OpcodeValue.Ldsfld, // static field load
      OpcodeValue.Ldsflda // static field address
    };

    /// <summary>
    /// Element loads only; neither Ldelema nor any Stelem store appears in this list.
    /// </summary>
    public static OpcodeValue[] ArrayElementsAccessInstructions = new[]
    {
      OpcodeValue.LdelemAny,
      OpcodeValue.LdelemI,
      OpcodeValue.LdelemI1,
      OpcodeValue.LdelemI2,
      OpcodeValue.LdelemI4,
      OpcodeValue.LdelemI8,
      OpcodeValue.LdelemR4,
      OpcodeValue.LdelemR8,
      OpcodeValue.LdelemRef,
      OpcodeValue.LdelemU1,
      OpcodeValue.LdelemU2,
      OpcodeValue.LdelemU4,
    };

    /// <summary>
    /// Includes argument and local loads in value and address forms, in their general, short-index
    /// and fixed-index encodings.
    /// </summary>
    public static OpcodeValue[] PointLoadInstructions = new OpcodeValue[]
    {
      OpcodeValue.Ldarg,
      OpcodeValue.Ldarg_S, //index
      OpcodeValue.Ldarg_0, //no arguments
      OpcodeValue.Ldarg_1, //no arguments
      OpcodeValue.Ldarg_2, //no arguments
      OpcodeValue.Ldarg_3, //no arguments
      OpcodeValue.Ldarga,
      OpcodeValue.Ldarga_S, //index
      OpcodeValue.Ldloc,
      OpcodeValue.Ldloc_S, //local index
      OpcodeValue.Ldloc_0,
      OpcodeValue.Ldloc_1,
      OpcodeValue.Ldloc_2,
      OpcodeValue.Ldloc_3,
      OpcodeValue.Ldloca,
      OpcodeValue.Ldloca_S,
      OpcodeValue.Leave,
      OpcodeValue.Leave_S,
    };

    /// <summary>
    /// Includes the overflow-checked (Ovf) and unsigned (Un) variants, so Add, Add_Ovf and
    /// Add_Ovf_Un all match, along with bitwise operations and the unary Neg and Not.
    /// </summary>
    public static OpcodeValue[] ArithmeticalOperationsInstructions = new OpcodeValue[]
    {
      OpcodeValue.Add,
      OpcodeValue.Add_Ovf,
      OpcodeValue.Add_Ovf_Un,
      OpcodeValue.Sub,
      OpcodeValue.Sub_Ovf,
      OpcodeValue.Sub_Ovf_Un,
      OpcodeValue.Div,
      OpcodeValue.Div_Un,
      OpcodeValue.Mul,
      OpcodeValue.Mul_Ovf,
      OpcodeValue.Mul_Ovf_Un,
      OpcodeValue.Rem,
      OpcodeValue.Rem_Un,
      //Bit operations
      OpcodeValue.And,
      OpcodeValue.Or,
      OpcodeValue.Xor,
      OpcodeValue.Shl,
      OpcodeValue.Shr,
      OpcodeValue.Shr_Un,
      OpcodeValue.Neg,
      OpcodeValue.Not,
      OpcodeValue.Pop
    };

    /// <summary>
    /// Unbox_Any is listed, while plain Unbox, which yields an address, is not.
    /// </summary>
    public static OpcodeValue[] CastInstructions = new[]
    {
      OpcodeValue.Castclass,
      OpcodeValue.Isinst,
      OpcodeValue.Unbox_Any,
    };

    /// <summary>
    /// Covers integer conversions in plain, overflow-checked and unsigned-source forms, plus the
    /// floating conversions Conv_R_Un, Conv_R4 and Conv_R8.
    /// </summary>
    public static OpcodeValue[] ConvOperations = new[]
    {
      OpcodeValue.Conv_I,
      OpcodeValue.Conv_I1,
      OpcodeValue.Conv_I2,
      OpcodeValue.Conv_I4,
      OpcodeValue.Conv_I8,
      OpcodeValue.Conv_Ovf_I,
      OpcodeValue.Conv_Ovf_I1,
      OpcodeValue.Conv_Ovf_I1_Un,
      OpcodeValue.Conv_Ovf_I2,
      OpcodeValue.Conv_Ovf_I2_Un,
      OpcodeValue.Conv_Ovf_I4,
      OpcodeValue.Conv_Ovf_I4_Un,
      OpcodeValue.Conv_Ovf_I8,
      OpcodeValue.Conv_Ovf_I8_Un,
      OpcodeValue.Conv_Ovf_I_Un,
      OpcodeValue.Conv_Ovf_U,
      OpcodeValue.Conv_Ovf_U_Un,
      OpcodeValue.Conv_Ovf_U1,
      OpcodeValue.Conv_Ovf_U1_Un,
      OpcodeValue.Conv_Ovf_U2,
      OpcodeValue.Conv_Ovf_U2_Un,
      OpcodeValue.Conv_Ovf_U4,
      OpcodeValue.Conv_Ovf_U4_Un,
      OpcodeValue.Conv_Ovf_U8,
      OpcodeValue.Conv_Ovf_U8_Un,
      OpcodeValue.Conv_R_Un,
      OpcodeValue.Conv_R4,
      OpcodeValue.Conv_R8,
      OpcodeValue.Conv_U,
      OpcodeValue.Conv_U1,
      OpcodeValue.Conv_U2,
      OpcodeValue.Conv_U4,
      OpcodeValue.Conv_U8
    };

    /// <summary>
    /// Rethrow is grouped with Throw, so a membership test treats both alike.
    /// </summary>
    public static OpcodeValue[] ThrowInstructions = new[]
    {
      OpcodeValue.Throw,
      OpcodeValue.Rethrow
    };
  }
}
