// Stand-in for the host metadata reader's opcode table: the shared Opcode instances the code names.
namespace JetBrains.Metadata.IL
{
  /// <summary>
  /// Holds one shared Opcode per named code and hands out instances by code through Get, so the
  /// same code always yields the same instance. Get builds its table on first use from the Opcode
  /// fields of this class, then adds an instance for any other code the first time it is asked,
  /// under a lock on that table.
  /// </summary>
  public static class Opcodes
  {
    public static readonly Opcode Box = new Opcode(OpcodeValue.Box);
    public static readonly Opcode Conv_i = new Opcode(OpcodeValue.Conv_I);
    public static readonly Opcode Conv_i1 = new Opcode(OpcodeValue.Conv_I1);
    public static readonly Opcode Conv_i2 = new Opcode(OpcodeValue.Conv_I2);
    public static readonly Opcode Conv_i4 = new Opcode(OpcodeValue.Conv_I4);
    public static readonly Opcode Conv_i8 = new Opcode(OpcodeValue.Conv_I8);
    public static readonly Opcode Conv_ovf_i = new Opcode(OpcodeValue.Conv_Ovf_I);
    public static readonly Opcode Conv_ovf_i1 = new Opcode(OpcodeValue.Conv_Ovf_I1);
    public static readonly Opcode Conv_ovf_i1_un = new Opcode(OpcodeValue.Conv_Ovf_I1_Un);
    public static readonly Opcode Conv_ovf_i2 = new Opcode(OpcodeValue.Conv_Ovf_I2);
    public static readonly Opcode Conv_ovf_i2_un = new Opcode(OpcodeValue.Conv_Ovf_I2_Un);
    public static readonly Opcode Conv_ovf_i4 = new Opcode(OpcodeValue.Conv_Ovf_I4);
    public static readonly Opcode Conv_ovf_i4_un = new Opcode(OpcodeValue.Conv_Ovf_I4_Un);
    public static readonly Opcode Conv_ovf_i8 = new Opcode(OpcodeValue.Conv_Ovf_I8);
    public static readonly Opcode Conv_ovf_i8_un = new Opcode(OpcodeValue.Conv_Ovf_I8_Un);
    public static readonly Opcode Conv_ovf_i_un = new Opcode(OpcodeValue.Conv_Ovf_I_Un);
    public static readonly Opcode Conv_ovf_u = new Opcode(OpcodeValue.Conv_Ovf_U);
    public static readonly Opcode Conv_ovf_u1 = new Opcode(OpcodeValue.Conv_Ovf_U1);
    public static readonly Opcode Conv_ovf_u1_un = new Opcode(OpcodeValue.Conv_Ovf_U1_Un);
    public static readonly Opcode Conv_ovf_u2 = new Opcode(OpcodeValue.Conv_Ovf_U2);
    public static readonly Opcode Conv_ovf_u2_un = new Opcode(OpcodeValue.Conv_Ovf_U2_Un);
    public static readonly Opcode Conv_ovf_u4 = new Opcode(OpcodeValue.Conv_Ovf_U4);
    public static readonly Opcode Conv_ovf_u4_un = new Opcode(OpcodeValue.Conv_Ovf_U4_Un);
    public static readonly Opcode Conv_ovf_u8 = new Opcode(OpcodeValue.Conv_Ovf_U8);
    public static readonly Opcode Conv_ovf_u8_un = new Opcode(OpcodeValue.Conv_Ovf_U8_Un);
    public static readonly Opcode Conv_ovf_u_un = new Opcode(OpcodeValue.Conv_Ovf_U_Un);
    public static readonly Opcode Conv_r4 = new Opcode(OpcodeValue.Conv_R4);
    public static readonly Opcode Conv_r8 = new Opcode(OpcodeValue.Conv_R8);
    public static readonly Opcode Conv_r_un = new Opcode(OpcodeValue.Conv_R_Un);
    public static readonly Opcode Conv_u = new Opcode(OpcodeValue.Conv_U);
    public static readonly Opcode Conv_u1 = new Opcode(OpcodeValue.Conv_U1);
    public static readonly Opcode Conv_u2 = new Opcode(OpcodeValue.Conv_U2);
    public static readonly Opcode Conv_u4 = new Opcode(OpcodeValue.Conv_U4);
    public static readonly Opcode Conv_u8 = new Opcode(OpcodeValue.Conv_U8);
    public static readonly Opcode Ldarg = new Opcode(OpcodeValue.Ldarg);
    public static readonly Opcode Ldarg_0 = new Opcode(OpcodeValue.Ldarg_0);
    public static readonly Opcode Ldarg_1 = new Opcode(OpcodeValue.Ldarg_1);
    public static readonly Opcode Ldarg_2 = new Opcode(OpcodeValue.Ldarg_2);
    public static readonly Opcode Ldarg_3 = new Opcode(OpcodeValue.Ldarg_3);
    public static readonly Opcode Ldarg_s = new Opcode(OpcodeValue.Ldarg_S);
    public static readonly Opcode Ldarga = new Opcode(OpcodeValue.Ldarga);
    public static readonly Opcode Ldarga_s = new Opcode(OpcodeValue.Ldarga_S);
    public static readonly Opcode Ldc_i4 = new Opcode(OpcodeValue.Ldc_I4);
    public static readonly Opcode Ldc_i4_0 = new Opcode(OpcodeValue.Ldc_I4_0);
    public static readonly Opcode Ldc_i4_1 = new Opcode(OpcodeValue.Ldc_I4_1);
    public static readonly Opcode Ldc_i4_2 = new Opcode(OpcodeValue.Ldc_I4_2);
    public static readonly Opcode Ldc_i4_3 = new Opcode(OpcodeValue.Ldc_I4_3);
    public static readonly Opcode Ldc_i4_4 = new Opcode(OpcodeValue.Ldc_I4_4);
    public static readonly Opcode Ldc_i4_5 = new Opcode(OpcodeValue.Ldc_I4_5);
    public static readonly Opcode Ldc_i4_6 = new Opcode(OpcodeValue.Ldc_I4_6);
    public static readonly Opcode Ldc_i4_7 = new Opcode(OpcodeValue.Ldc_I4_7);
    public static readonly Opcode Ldc_i4_8 = new Opcode(OpcodeValue.Ldc_I4_8);
    public static readonly Opcode Ldc_i4_m1 = new Opcode(OpcodeValue.Ldc_I4_M1);
    public static readonly Opcode Ldc_i4_s = new Opcode(OpcodeValue.Ldc_I4_S);
    public static readonly Opcode Ldc_r4 = new Opcode(OpcodeValue.Ldc_R4);
    public static readonly Opcode Ldc_r8 = new Opcode(OpcodeValue.Ldc_R8);
    public static readonly Opcode Ldloc_0 = new Opcode(OpcodeValue.Ldloc_0);
    public static readonly Opcode Ldloc_1 = new Opcode(OpcodeValue.Ldloc_1);
    public static readonly Opcode Ldloc_2 = new Opcode(OpcodeValue.Ldloc_2);
    public static readonly Opcode Ldloc_3 = new Opcode(OpcodeValue.Ldloc_3);
    public static readonly Opcode Ldloc_s = new Opcode(OpcodeValue.Ldloc_S);
    public static readonly Opcode Ldloca = new Opcode(OpcodeValue.Ldloca);
    public static readonly Opcode Ldloca_s = new Opcode(OpcodeValue.Ldloca_S);
    public static readonly Opcode Ldstr = new Opcode(OpcodeValue.Ldstr);
    public static readonly Opcode Stloc_0 = new Opcode(OpcodeValue.Stloc_0);
    public static readonly Opcode Stloc_1 = new Opcode(OpcodeValue.Stloc_1);
    public static readonly Opcode Stloc_2 = new Opcode(OpcodeValue.Stloc_2);
    public static readonly Opcode Stloc_3 = new Opcode(OpcodeValue.Stloc_3);
    public static readonly Opcode Stloc_s = new Opcode(OpcodeValue.Stloc_S);
    public static readonly Opcode Throw = new Opcode(OpcodeValue.Throw);
    public static readonly Opcode Unbox = new Opcode(OpcodeValue.Unbox);
    public static readonly Opcode Unbox_any = new Opcode(OpcodeValue.Unbox_Any);
    public static readonly Opcode Add = new Opcode(OpcodeValue.Add);
    public static readonly Opcode Sub = new Opcode(OpcodeValue.Sub);
    public static readonly Opcode Mul = new Opcode(OpcodeValue.Mul);
    public static readonly Opcode Div = new Opcode(OpcodeValue.Div);
    public static readonly Opcode Rem = new Opcode(OpcodeValue.Rem);
    public static readonly Opcode Blt = new Opcode(OpcodeValue.Blt);
    public static readonly Opcode Bgt = new Opcode(OpcodeValue.Bgt);
    public static readonly Opcode Beq = new Opcode(OpcodeValue.Beq);
    public static readonly Opcode Ceq = new Opcode(OpcodeValue.Ceq);
    public static readonly Opcode Clt = new Opcode(OpcodeValue.Clt);
    public static readonly Opcode Cgt = new Opcode(OpcodeValue.Cgt);
    public static readonly Opcode Neg = new Opcode(OpcodeValue.Neg);

    private static System.Collections.Generic.Dictionary<OpcodeValue, Opcode> ourByValue;

    /// <summary>The shared instance for a code; codes without a named field get one made once.</summary>
    public static Opcode Get(OpcodeValue value)
    {
      if (ourByValue == null)
      {
        var byValue = new System.Collections.Generic.Dictionary<OpcodeValue, Opcode>();
        // GetFields with no binding flags returns only public fields, so each public static Opcode
        // field is keyed by its Value, and a newly added named field joins the table with no other
        // change.
        foreach (var field in typeof(Opcodes).GetFields())
          if (field.GetValue(null) is Opcode opcode) byValue[opcode.Value] = opcode;
        ourByValue = byValue;
      }
      lock (ourByValue)
      {
        // A code with no named field gets an instance made and stored here, so a second call for
        // that code returns the same instance.
        if (!ourByValue.TryGetValue(value, out var result))
          ourByValue[value] = result = new Opcode(value);
        return result;
      }
    }
  }
}
