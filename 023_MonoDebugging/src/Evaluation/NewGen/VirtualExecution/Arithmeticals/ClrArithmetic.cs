/*
 * Interprets the CLR's numeric opcodes on boxed primitive values for the IL interpreter. Each
 * operation first brings its operands to their stack form through Normalize (int, long or double)
 * and then dispatches on that form and on the opcode. Binary and unary results come back in stack
 * form, conversions come back as the target element type, and comparisons come back as int 1 or 0.
 * Opcode names are read as strings: "_Un", "Ovf" and "_S" in a name select unsigned reading,
 * overflow checking and short branch forms. The class keeps no state, so the single Instance
 * serves every caller.
 */
using System;
using JetBrains.Metadata.IL;
using JetBrains.Metadata.Reader.API;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.Arithmeticals
{
  /// <summary>
  /// CLR evaluation-stack arithmetic on boxed primitives: operands widen to int32, int64 or float
  /// as on the stack, the _Un and _Ovf opcode forms read operands as unsigned and check overflow.
  /// The first operand is the one pushed first.
  /// </summary>
  public class ClrArithmetic : IClrArithmetic
  {
    public static readonly ClrArithmetic Instance = new ClrArithmetic();

    /// <summary>
    /// Maps a conversion opcode to its target element type by name, then takes the unchecked,
    /// unsigned-source or checked path; e.g. Conv_Ovf_U1_Un on int -1 reads it as 4294967295 and
    /// throws OverflowException in the checked byte narrowing.
    /// </summary>
    public object Conv(Opcode conv, object value)
    {
      var name = conv.Value.ToString();
      // Conv_R_Un has no element type of its own, so every Conv_R form except Conv_R4 targets R8;
      // other names lose their Conv_, Ovf_ and _Un parts, so Conv_Ovf_I4_Un becomes I4.
      var target = name switch
      {
        _ when name.StartsWith("Conv_R") => name == "Conv_R4" ? ElementType.R4 : ElementType.R8,
        _ => Enum.Parse<ElementType>(name.Replace("Conv_", "").Replace("Ovf_", "").Replace("_Un", ""))
      };
      bool unsignedSource = name.EndsWith("_Un");
      // Without overflow checking an unsigned source is zero-extended first: Conv_R_Un on int -1
      // becomes 4294967295UL and then 4294967295.0, while floats pass through unchanged.
      if (!name.Contains("Ovf"))
        return unsignedSource ? Conv(IsFloat(value) ? value : (object) ToUInt64(value), target) : Conv(value, target);

      if (IsFloat(value))
        return ConvChecked(Convert.ToDouble(value), target);
      return unsignedSource ? ConvChecked(ToUInt64(value), target) : ConvChecked(ToInt64(value), target);
    }

    /// <summary>
    /// Unchecked conversion; the result is boxed as the target type itself (sbyte, ushort...), not
    /// in stack form.
    /// </summary>
    public object Conv(object value, ElementType toType)
    {
      if (IsFloat(value))
      {
        double d = Convert.ToDouble(value);
        // Floats go to 64 bits and are then narrowed; U8 and U go through ulong, so 1e19 keeps its
        // magnitude instead of passing through an out-of-range long cast.
        return unchecked(toType switch
        {
          ElementType.R4 => (float) d,
          ElementType.R8 => d,
          ElementType.U8 or ElementType.U => FromInt64((long) (ulong) d, toType),
          _ => FromInt64((long) d, toType)
        });
      }

      // An int32 stack value widens to the unsigned 64-bit forms by zero extension.
      if (toType is ElementType.U8 or ElementType.U && Normalize(value) is int i)
        return FromInt64((uint) i, toType);
      // A ulong or UIntPtr converts by its unsigned value; through ToInt64, ulong.MaxValue would
      // become -1 and give -1.0.
      if (value is ulong or UIntPtr && toType is ElementType.R4 or ElementType.R8)
        return toType == ElementType.R4 ? (float) ToUInt64(value) : (object) (double) ToUInt64(value);
      // Other integers sign-extend to long and FromInt64 truncates them, so long 300 to U1 gives
      // 44.
      return FromInt64(ToInt64(value), toType);
    }

    /// <summary>
    /// Neg wraps, so int.MinValue stays int.MinValue; Not on a double, like any other unlisted
    /// pair, throws InterpreterException.
    /// </summary>
    public object EvaluateUnary(Opcode unaryOperation, object value, bool signed)
    {
      var operand = Normalize(value);
      return (unaryOperation.Value, operand) switch
      {
        (OpcodeValue.Neg, int i) => (object) unchecked(-i),
        (OpcodeValue.Neg, long l) => unchecked(-l),
        (OpcodeValue.Neg, double d) => -d,
        (OpcodeValue.Not, int i) => ~i,
        (OpcodeValue.Not, long l) => ~l,
        _ => throw new InterpreterException($"Unsupported unary operation {unaryOperation} on {value?.GetType()}")
      };
    }

    /// <summary>
    /// The first matching family handles the operands: shifts, then floating point when either side
    /// is a double, then two int32s, and otherwise 64-bit arithmetic with any int32 operand
    /// sign-extended.
    /// </summary>
    public object EvaluateBinary(Opcode binaryOperation, object value1, object value2, bool signed)
    {
      var op = binaryOperation.Value;
      var name = op.ToString();
      bool unsigned = !signed || name.EndsWith("_Un");
      bool overflow = name.Contains("Ovf");
      var (left, right) = (Normalize(value1), Normalize(value2));

      // The shifted value keeps its own width and the count comes from the second operand; C#
      // masks the count to 5 bits for int and 6 for long, so an int shifted by 33 moves by 1.
      if (op is OpcodeValue.Shl or OpcodeValue.Shr or OpcodeValue.Shr_Un)
      {
        int shift = (int) ToInt64(right);
        // Shr with a signed reading shifts arithmetically; Shr_Un, or Shr read as unsigned, shifts
        // through uint or ulong so zeros fill from the top: -8 gives 2147483644.
        return (op, left) switch
        {
          (OpcodeValue.Shl, int i) => (object) (i << shift),
          (OpcodeValue.Shl, long l) => l << shift,
          (OpcodeValue.Shr, int i) when !unsigned => i >> shift,
          (OpcodeValue.Shr, long l) when !unsigned => l >> shift,
          (_, int i) => (int) ((uint) i >> shift),
          (_, long l) => (long) ((ulong) l >> shift),
          _ => throw new InterpreterException($"Unsupported shift of {value1?.GetType()}")
        };
      }

      // Floating point ignores the Ovf forms and follows IEEE rules, so Div by 0.0 gives infinity
      // rather than an exception; bitwise opcodes on doubles throw.
      if (left is double || right is double)
      {
        double a = Convert.ToDouble(left), b = Convert.ToDouble(right);
        return op switch
        {
          OpcodeValue.Add or OpcodeValue.Add_Ovf => a + b,
          OpcodeValue.Sub or OpcodeValue.Sub_Ovf => a - b,
          OpcodeValue.Mul or OpcodeValue.Mul_Ovf => a * b,
          OpcodeValue.Div => a / b,
          OpcodeValue.Rem => a % b,
          _ => throw new InterpreterException($"Unsupported operation {binaryOperation} on floating point values")
        };
      }

      if (left is int x && right is int y)
      {
        // Two int32s are reinterpreted as uint and then brought back to 32 bits: Div_Un of -2 by 2
        // works on 4294967294 and gives 2147483647.
        if (unsigned)
          return unchecked((int) EvaluateUnsigned(op, overflow, (uint) x, (uint) y, uint.MaxValue));
        // Range-checked against int bounds, so Add_Ovf of int.MaxValue and 1 throws, while plain
        // Add wraps to int.MinValue.
        return (int) EvaluateSigned(op, overflow, x, y, int.MinValue, int.MaxValue);
      }

      // Mixed int32 and int64 operands reach this point, and both branches below return a long.
      long lx = ToInt64(left), ly = ToInt64(right);
      if (unsigned)
        return unchecked((long) EvaluateUnsigned(op, overflow, unchecked((ulong) lx), unchecked((ulong) ly), ulong.MaxValue));
      return EvaluateSigned(op, overflow, lx, ly, long.MinValue, long.MaxValue);
    }

    public int Compare(Opcode opcode, object primitive1, object primitive2)
    {
      var op = opcode.Value;
      // Only Cgt_Un and Clt_Un compare integers as unsigned; Ceq gives the same answer either way.
      int order = CompareValues(primitive1, primitive2, op is OpcodeValue.Cgt_Un or OpcodeValue.Clt_Un, out bool unordered);
      // A NaN operand makes the pair unordered: the plain forms then give false and the _Un forms
      // true.
      bool result = op switch
      {
        OpcodeValue.Ceq => !unordered && order == 0,
        OpcodeValue.Cgt => !unordered && order > 0,
        OpcodeValue.Clt => !unordered && order < 0,
        OpcodeValue.Cgt_Un => unordered || order > 0,
        OpcodeValue.Clt_Un => unordered || order < 0,
        _ => throw new InterpreterException($"Unsupported comparison {opcode}")
      };
      // The stack has no bool, so the result is pushed as int 1 or 0.
      return result ? 1 : 0;
    }

    public bool ShouldBranch(Opcode branchInstruction, object value1, object value2)
    {
      // Short forms act as long ones: Bge_Un_S becomes Bge_Un.
      var name = branchInstruction.Value.ToString().Replace("_S", "");
      bool unsigned = name.EndsWith("_Un");
      int order = CompareValues(value1, value2, unsigned, out bool unordered);
      // With a NaN operand only the _Un branches are taken.
      if (unordered)
        return unsigned;
      return name.Replace("_Un", "") switch
      {
        "Beq" => order == 0,
        "Bne" => order != 0,
        "Bge" => order >= 0,
        "Bgt" => order > 0,
        "Ble" => order <= 0,
        "Blt" => order < 0,
        _ => throw new InterpreterException($"Unsupported branch {branchInstruction}")
      };
    }

    /// <summary>
    /// Works in long for both widths; min and max carry the width's range, and a max of
    /// int.MaxValue also makes an unchecked result wrap to 32 bits.
    /// </summary>
    private static long EvaluateSigned(OpcodeValue op, bool overflow, long a, long b, long min, long max)
    {
      if (b == 0 && op is OpcodeValue.Div or OpcodeValue.Rem)
        throw new DivideByZeroException();
      // For int32, int.MinValue / -1 fits in a long and would not throw by itself, so the overflow
      // is raised here for Div and Rem alike.
      if (op is OpcodeValue.Div or OpcodeValue.Rem && a == min && b == -1)
        throw new OverflowException();
      long result = op switch
      {
        OpcodeValue.Add or OpcodeValue.Add_Ovf => overflow ? checked(a + b) : unchecked(a + b),
        OpcodeValue.Sub or OpcodeValue.Sub_Ovf => overflow ? checked(a - b) : unchecked(a - b),
        OpcodeValue.Mul or OpcodeValue.Mul_Ovf => overflow ? checked(a * b) : unchecked(a * b),
        OpcodeValue.Div => a / b,
        OpcodeValue.Rem => a % b,
        OpcodeValue.And => a & b,
        OpcodeValue.Or => a | b,
        OpcodeValue.Xor => a ^ b,
        _ => throw new InterpreterException($"Unsupported binary operation {op}")
      };
      // Checked 64-bit operators throw on their own; this bound catches 32-bit results such as
      // 2147483648.
      if (overflow && (result < min || result > max))
        throw new OverflowException();
      return max == int.MaxValue ? unchecked((int) result) : result;
    }

    /// <summary>
    /// int32 operands arrive zero-extended with max uint.MaxValue, int64 ones with ulong.MaxValue;
    /// plain Div and Rem arrive here too when the caller reads operands as unsigned.
    /// </summary>
    private static ulong EvaluateUnsigned(OpcodeValue op, bool overflow, ulong a, ulong b, ulong max)
    {
      if (b == 0 && op is OpcodeValue.Div_Un or OpcodeValue.Rem_Un or OpcodeValue.Div or OpcodeValue.Rem)
        throw new DivideByZeroException();
      ulong result = op switch
      {
        OpcodeValue.Add or OpcodeValue.Add_Ovf or OpcodeValue.Add_Ovf_Un => overflow ? checked(a + b) : unchecked(a + b),
        OpcodeValue.Sub or OpcodeValue.Sub_Ovf or OpcodeValue.Sub_Ovf_Un => overflow ? checked(a - b) : unchecked(a - b),
        OpcodeValue.Mul or OpcodeValue.Mul_Ovf or OpcodeValue.Mul_Ovf_Un => overflow ? checked(a * b) : unchecked(a * b),
        OpcodeValue.Div or OpcodeValue.Div_Un => a / b,
        OpcodeValue.Rem or OpcodeValue.Rem_Un => a % b,
        OpcodeValue.And => a & b,
        OpcodeValue.Or => a | b,
        OpcodeValue.Xor => a ^ b,
        _ => throw new InterpreterException($"Unsupported binary operation {op}")
      };
      // Checked ulong operators throw by themselves, including Sub_Ovf_Un going below zero; for 32
      // bits the result is compared with uint.MaxValue.
      if (overflow && result > max)
        throw new OverflowException();
      // Unchecked 32-bit results are masked back to 32 bits: 0xFFFFFFFF + 1 gives 0.
      return result & max;
    }

    /// <summary>
    /// Returns the sign of value1 against value2; when unordered is set, the returned order carries
    /// no meaning.
    /// </summary>
    private static int CompareValues(object value1, object value2, bool unsigned, out bool unordered)
    {
      var (left, right) = (Normalize(value1), Normalize(value2));
      unordered = false;
      if (left is double || right is double)
      {
        double a = Convert.ToDouble(left), b = Convert.ToDouble(right);
        unordered = double.IsNaN(a) || double.IsNaN(b);
        return a.CompareTo(b);
      }

      // Unsigned comparison reinterprets the bits: -1 becomes 4294967295, which is greater than 1.
      if (left is int x && right is int y)
        return unsigned ? ((uint) x).CompareTo((uint) y) : x.CompareTo(y);
      long lx = ToInt64(left), ly = ToInt64(right);
      return unsigned ? ((ulong) lx).CompareTo((ulong) ly) : lx.CompareTo(ly);
    }

    /// <summary>
    /// The value as the evaluation stack holds it: int for 32 bits and less, long for 64 bits and
    /// native ints, double for floating point.
    /// </summary>
    private static object Normalize(object value) => value switch
    {
      bool b => b ? 1 : 0,
      char c => (int) c,
      sbyte or byte or short or ushort or int => Convert.ToInt32(value),
      uint u => unchecked((int) u),
      long or ulong or IntPtr or UIntPtr => ToInt64(value),
      float f => (double) f,
      double => value,
      _ => throw new InterpreterException($"Not a primitive value: {value?.GetType()}")
    };

    private static bool IsFloat(object value) => value is float or double;

    /// <summary>
    /// Sign-extends signed values, zero-extends char, and keeps the bits of ulong and UIntPtr, so
    /// ulong.MaxValue becomes -1.
    /// </summary>
    private static long ToInt64(object value) => value switch
    {
      bool b => b ? 1 : 0,
      char c => c,
      ulong u => unchecked((long) u),
      IntPtr p => (long) p,
      UIntPtr p => unchecked((long) (ulong) p),
      _ => Convert.ToInt64(value)
    };

    /// <summary>
    /// Narrow signed values are zero-extended through their unsigned twin: sbyte -1 gives 255 and
    /// int -1 gives 4294967295; other values keep their bits.
    /// </summary>
    private static ulong ToUInt64(object value) => value switch
    {
      sbyte v => (byte) v,
      short v => (ushort) v,
      int v => (uint) v,
      _ => unchecked((ulong) ToInt64(value))
    };

    /// <summary>
    /// Truncating conversion from 64 bits; Boolean is true for any non-zero value, and the float
    /// targets convert the signed value.
    /// </summary>
    private static object FromInt64(long value, ElementType toType) => unchecked(toType switch
    {
      ElementType.Boolean => value != 0,
      ElementType.Char => (char) value,
      ElementType.I1 => (sbyte) value,
      ElementType.U1 => (byte) value,
      ElementType.I2 => (short) value,
      ElementType.U2 => (ushort) value,
      ElementType.I4 => (int) value,
      ElementType.U4 => (uint) value,
      ElementType.I8 => value,
      ElementType.U8 => (ulong) value,
      ElementType.R4 => (float) value,
      ElementType.R8 => (double) value,
      ElementType.I => (IntPtr) value,
      ElementType.U => (UIntPtr) (ulong) value,
      _ => throw new InterpreterException($"Can't convert to {toType}")
    });

    /// <summary>
    /// NaN or an out-of-range value throws OverflowException; Conv_Ovf_U1 of -1.5 truncates to long
    /// -1 and then fails the byte check.
    /// </summary>
    private static object ConvChecked(double value, ElementType toType) => checked(toType switch
    {
      ElementType.U8 or ElementType.U => FromInt64(unchecked((long) checked((ulong) value)), toType),
      _ => ConvChecked((long) value, toType)
    });

    /// <summary>
    /// Checked narrowing of a signed value; negatives throw for U8 and U, and the remaining targets
    /// go through FromInt64.
    /// </summary>
    private static object ConvChecked(long value, ElementType toType) => checked(toType switch
    {
      ElementType.I1 => (sbyte) value,
      ElementType.U1 => (byte) value,
      ElementType.I2 => (short) value,
      ElementType.U2 => (ushort) value,
      ElementType.I4 => (int) value,
      ElementType.U4 => (uint) value,
      ElementType.U8 or ElementType.U => FromInt64(unchecked((long) checked((ulong) value)), toType),
      _ => FromInt64(value, toType)
    });

    private static object ConvChecked(ulong value, ElementType toType) => checked(toType switch
    {
      ElementType.I1 => (sbyte) value,
      ElementType.U1 => (byte) value,
      ElementType.I2 => (short) value,
      ElementType.U2 => (ushort) value,
      ElementType.I4 => (int) value,
      ElementType.U4 => (uint) value,
      ElementType.I8 or ElementType.I => FromInt64((long) value, toType),
      _ => FromInt64(unchecked((long) value), toType)
    });
  }
}
