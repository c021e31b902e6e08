// Stands in for the host metadata reader's walk over a method body's IL: decodes ECMA-335 bytes into instructions.
using System;
using System.Collections.Generic;

namespace JetBrains.Metadata.IL.Visitor
{
  public static class ILDecoder
  {
    /// <summary>
    /// Decodes the IL bytes; branch operands become their absolute target offsets, tokens become
    /// metadata tokens for the caller to resolve.
    /// </summary>
    public static Instruction[] Decode(byte[] il)
    {
      var result = new List<Instruction>();
      int position = 0;
      while (position < il.Length)
      {
        int offset = position;
        int code = il[position++];
        if (code == 0xFE)
          code = 0xFE00 | il[position++];
        var value = (OpcodeValue) code;
        object operand = null;
        switch (OperandSize(value))
        {
          case 1:
            operand = value is OpcodeValue.Ldc_I4_S ? (int) (sbyte) il[position] : IsShortBranch(value) ? position + 1 + (sbyte) il[position] : il[position];
            break;
          case 2:
            operand = (int) BitConverter.ToUInt16(il, position);
            break;
          case 4:
            int word = BitConverter.ToInt32(il, position);
            operand = value == OpcodeValue.Ldc_R4 ? BitConverter.ToSingle(il, position) : IsLongBranch(value) ? position + 4 + word
              : value == OpcodeValue.Ldc_I4 ? word : new JetBrains.Metadata.Access.MetadataToken((uint) word);
            break;
          case 8:
            operand = value == OpcodeValue.Ldc_R8 ? BitConverter.ToDouble(il, position) : BitConverter.ToInt64(il, position);
            break;
        }
        position += OperandSize(value);
        result.Add(new Instruction(offset, Opcodes.Get(value), operand));
      }
      return result.ToArray();
    }

    private static bool IsShortBranch(OpcodeValue value) => value is >= OpcodeValue.Br_S and <= OpcodeValue.Blt_Un_S or OpcodeValue.Leave_S;

    private static bool IsLongBranch(OpcodeValue value) => value is >= OpcodeValue.Br and <= OpcodeValue.Blt_Un or OpcodeValue.Leave;

    private static int OperandSize(OpcodeValue value)
    {
      switch (value)
      {
        case OpcodeValue.Ldarg_S: case OpcodeValue.Ldarga_S: case OpcodeValue.Starg_S: case OpcodeValue.Ldloc_S:
        case OpcodeValue.Ldloca_S: case OpcodeValue.Stloc_S: case OpcodeValue.Ldc_I4_S:
          return 1;
        case OpcodeValue.Ldarg: case OpcodeValue.Ldarga: case OpcodeValue.Starg: case OpcodeValue.Ldloc:
        case OpcodeValue.Ldloca: case OpcodeValue.Stloc:
          return 2;
        case OpcodeValue.Ldc_I8: case OpcodeValue.Ldc_R8:
          return 8;
      }
      if (IsShortBranch(value)) return 1;
      if (IsLongBranch(value) || value is OpcodeValue.Ldc_I4 or OpcodeValue.Ldc_R4) return 4;
      // call, newobj, ldstr, ldfld, box and the other token-taking opcodes carry a 4-byte token
      if (value is OpcodeValue.Call or OpcodeValue.Callvirt or OpcodeValue.Newobj or OpcodeValue.Ldstr or OpcodeValue.Castclass
          or OpcodeValue.Isinst or OpcodeValue.Unbox or OpcodeValue.Ldfld or OpcodeValue.Ldflda or OpcodeValue.Ldsfld
          or OpcodeValue.Ldsflda or OpcodeValue.Box or OpcodeValue.LdelemAny or OpcodeValue.Unbox_Any)
        return 4;
      // Opcodes outside the lists above, such as stfld, newarr, ldtoken and switch, get no operand
      // in this stub, so their operand bytes are read as further opcodes; the host reader decodes
      // each opcode's operand as ECMA-335 lays it out.
      return 0;
    }
  }
}
