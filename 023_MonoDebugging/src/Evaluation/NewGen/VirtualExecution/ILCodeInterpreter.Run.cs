using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using JetBrains.Lifetimes;
using JetBrains.Metadata.IL;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.DfaHelpers;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterDiagnostic;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackFrames;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.Interfaces;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.Marshaller;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.MethodHooking;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution
{
  /// <summary>
  /// Runs a method's IL on the interpreter's own stack, frames, locals and arguments. Calls go to
  /// hooks, to the target (when target invocation is allowed) or to a new interpreted frame.
  /// </summary>
  public partial class ILCodeInterpreter
  {
    private const int MaxStackDepth = 1024;

    private readonly IInterpreterContext myInterpreterContext;
    private readonly Lifetime myLifetime;
    private readonly NullInterpreterDiagnostics myDiagnostics;
    private readonly IClrArithmetic myClrArithmetic;
    private readonly Stack<CallState> myCallStack = new Stack<CallState>();
    private MyActiveExceptionStateWrapper myActiveExceptionData;

    public ILCodeInterpreter(IInterpreterContext interpreterContext, IInterpreterKnownTypes knownTypesProvider,
      Lifetime lifetime, NullInterpreterDiagnostics diagnostics = null)
    {
      myInterpreterContext = interpreterContext;
      KnownTypesProvider = knownTypesProvider;
      myLifetime = lifetime;
      myDiagnostics = diagnostics ?? new NullInterpreterDiagnostics();
      myClrArithmetic = interpreterContext.ClrArithmetic;
      Hooks = new MethodHooks(this);
    }

    public IInterpreterKnownTypes KnownTypesProvider { get; }

    /// <summary>Values changed through addresses during the run.</summary>
    public List<IInterpreterStackValue> MutatedValues { get; } = new List<IInterpreterStackValue>();

    private MethodHooks Hooks { get; }

    private IInterpreterStackValue[] DebuggerStack { get; } = new IInterpreterStackValue[MaxStackDepth];

    private int Sp { get; set; }

    private int IP { get; set; }

    private IILInterpreterStackFrame InterpreterStackFrame { get; set; }

    private Instruction[] Instructions => InterpreterStackFrame.MethodBody.Instructions;

    /// <summary>The type a constrained. prefix names for the call after it.</summary>
    private IMetadataType ConstrainedTo { get; set; }

    /// <summary>
    /// Runs the method body with the given arguments (this first for an instance method) and returns
    /// what it returns: null for a void method, a <see cref="ThrownExceptionStackValue"/> when an
    /// exception leaves it.
    /// </summary>
    public IInterpreterStackValue Execute(IMethodBody methodBody, IInterpreterStackValue[] arguments)
    {
      Sp = 0;
      EnterFrame(methodBody, arguments);
      while (true)
      {
        myLifetime.ThrowIfNotAlive();
        if (IP >= Instructions.Length)
          throw InterpreterErrors.VerificationError("execution ran past the end of the method body");

        var instruction = Instructions[IP++];
        myDiagnostics.LogInstruction(IP - 1, instruction, DebuggerStack, InterpreterStackFrame.MethodBody.Method, Sp);
        var thrown = ExecuteInstruction(instruction, out bool returned);
        if (thrown != null)
        {
          myDiagnostics.ExceptionThrown(thrown, InterpreterStackFrame.MethodBody.Method);
          SetActiveException(thrown);
          // No handler runs here: the exception leaves every interpreted frame.
          myCallStack.Clear();
          myDiagnostics.LeaveMethod(thrown, true);
          return thrown;
        }

        if (!returned)
          continue;

        // A value above the caller's stack (the bottom for the first frame) is the return value.
        var stackBase = myCallStack.Count > 0 ? myCallStack.Peek().Sp : 0;
        var result = Sp > stackBase ? PopStackValue().GetStackValue() : null;
        myDiagnostics.LeaveMethod(result, false);
        if (myCallStack.Count == 0)
          return result;

        var caller = myCallStack.Pop();
        InterpreterStackFrame = caller.Frame;
        IP = caller.Ip;
        Sp = caller.Sp;
        if (result != null)
          PushValue(result);
      }
    }

    private void EnterFrame(IMethodBody methodBody, IInterpreterStackValue[] arguments)
    {
      InterpreterStackFrame = new ILInterpreterStackFrame(methodBody, arguments);
      IP = 0;
      myDiagnostics.EnterMethod(methodBody.Method, null, InterpreterStackFrame);
    }

    private void StartMethodViaInterpreterNoRecursion(MethodInstantiation methodInstantiation, IInterpreterStackValue[] arguments)
    {
      myCallStack.Push(new CallState(InterpreterStackFrame, IP, Sp));
      EnterFrame(myInterpreterContext.GetMethodBody(methodInstantiation), arguments);
    }

    /// <summary>Runs one instruction; returns the exception it throws, if any.</summary>
    private ThrownExceptionStackValue ExecuteInstruction(Instruction instruction, out bool returned)
    {
      returned = false;
      var code = instruction.Code;
      switch (code.Value)
      {
        case OpcodeValue.Nop:
          break;
        case OpcodeValue.Ldarg_0: case OpcodeValue.Ldarg_1: case OpcodeValue.Ldarg_2: case OpcodeValue.Ldarg_3:
          PushValue(InterpreterStackFrame.GetArgument(code.Value - OpcodeValue.Ldarg_0).GetStackValue());
          break;
        case OpcodeValue.Ldarg_S: case OpcodeValue.Ldarg:
          PushValue(InterpreterStackFrame.GetArgument(Convert.ToInt32(instruction.Operand)).GetStackValue());
          break;
        case OpcodeValue.Ldarga_S: case OpcodeValue.Ldarga:
          PushAddress(InterpreterStackFrame.GetArgument(Convert.ToInt32(instruction.Operand)));
          break;
        case OpcodeValue.Starg_S: case OpcodeValue.Starg:
          InterpreterStackFrame.GetArgument(Convert.ToInt32(instruction.Operand)).SetValue(PopStackValue().GetStackValue());
          break;
        case OpcodeValue.Ldloc_0: case OpcodeValue.Ldloc_1: case OpcodeValue.Ldloc_2: case OpcodeValue.Ldloc_3:
          PushValue(InterpreterStackFrame.GetLocal(code.Value - OpcodeValue.Ldloc_0).GetStackValue());
          break;
        case OpcodeValue.Ldloc_S: case OpcodeValue.Ldloc:
          PushValue(InterpreterStackFrame.GetLocal(Convert.ToInt32(instruction.Operand)).GetStackValue());
          break;
        case OpcodeValue.Ldloca_S: case OpcodeValue.Ldloca:
          PushAddress(InterpreterStackFrame.GetLocal(Convert.ToInt32(instruction.Operand)));
          break;
        case OpcodeValue.Stloc_0: case OpcodeValue.Stloc_1: case OpcodeValue.Stloc_2: case OpcodeValue.Stloc_3:
          InterpreterStackFrame.GetLocal(code.Value - OpcodeValue.Stloc_0).SetValue(PopStackValue().GetStackValue());
          break;
        case OpcodeValue.Stloc_S: case OpcodeValue.Stloc:
          InterpreterStackFrame.GetLocal(Convert.ToInt32(instruction.Operand)).SetValue(PopStackValue().GetStackValue());
          break;
        case OpcodeValue.Ldnull:
          PushValue(new NullStackValue());
          break;
        case >= OpcodeValue.Ldc_I4_M1 and <= OpcodeValue.Ldc_I4_8:
          PushPrimitive((int) code.Value - (int) OpcodeValue.Ldc_I4_0);
          break;
        case OpcodeValue.Ldc_I4_S: case OpcodeValue.Ldc_I4:
          PushPrimitive(Convert.ToInt32(instruction.Operand));
          break;
        case OpcodeValue.Ldc_I8:
          PushPrimitive(Convert.ToInt64(instruction.Operand));
          break;
        case OpcodeValue.Ldc_R4:
          PushPrimitive(Convert.ToSingle(instruction.Operand));
          break;
        case OpcodeValue.Ldc_R8:
          PushPrimitive(Convert.ToDouble(instruction.Operand));
          break;
        case OpcodeValue.Ldstr when instruction.Operand is string text:
          PushValue(new StringStackValue(text, KnownTypesProvider.GetKnownType(ElementType.String)));
          break;
        case OpcodeValue.Dup:
          DupValue();
          break;
        case OpcodeValue.Pop:
          PopStackValue();
          break;
        case OpcodeValue.Ret:
          returned = true;
          break;
        case OpcodeValue.Br_S: case OpcodeValue.Br: case OpcodeValue.Leave_S: case OpcodeValue.Leave:
          IP = instruction.GetBranchTargetInstructionIndex(Instructions);
          break;
        case OpcodeValue.Brfalse_S: case OpcodeValue.Brfalse:
          Branch1(instruction, false);
          break;
        case OpcodeValue.Brtrue_S: case OpcodeValue.Brtrue:
          Branch1(instruction, true);
          break;
        case >= OpcodeValue.Beq_S and <= OpcodeValue.Blt_Un_S:
        case >= OpcodeValue.Beq and <= OpcodeValue.Blt_Un:
          Branch2(instruction);
          break;
        case OpcodeValue.Ceq: case OpcodeValue.Cgt: case OpcodeValue.Cgt_Un: case OpcodeValue.Clt: case OpcodeValue.Clt_Un:
          Compare2AndPushResult(code);
          break;
        case >= OpcodeValue.Add and <= OpcodeValue.Shr_Un:
        case >= OpcodeValue.Add_Ovf and <= OpcodeValue.Sub_Ovf_Un:
        {
          var (right, left) = Pop2PrimitivesForOp();
          var signed = code.Value is not (OpcodeValue.Div_Un or OpcodeValue.Rem_Un or OpcodeValue.Shr_Un
            or OpcodeValue.Add_Ovf_Un or OpcodeValue.Mul_Ovf_Un or OpcodeValue.Sub_Ovf_Un);
          if (TryArithmetic(() => myClrArithmetic.EvaluateBinary(code, left, right, signed), out var thrown))
            return thrown;
          break;
        }
        case OpcodeValue.Neg: case OpcodeValue.Not:
        {
          var operand = PopPrimitive();
          if (TryArithmetic(() => myClrArithmetic.EvaluateUnary(code, operand, true), out var thrown))
            return thrown;
          break;
        }
        case >= OpcodeValue.Conv_I1 and <= OpcodeValue.Conv_U8:
        case OpcodeValue.Conv_R_Un:
        case >= OpcodeValue.Conv_Ovf_I1_Un and <= OpcodeValue.Conv_Ovf_U_Un:
        case >= OpcodeValue.Conv_Ovf_I1 and <= OpcodeValue.Conv_Ovf_U8:
        case >= OpcodeValue.Conv_U2 and <= OpcodeValue.Conv_Ovf_U:
        case OpcodeValue.Conv_U:
        {
          var value = PopPrimitive();
          if (TryArithmetic(() => myClrArithmetic.Conv(code, value), out var thrown))
            return thrown;
          break;
        }
        case OpcodeValue.Call: case OpcodeValue.Callvirt:
        {
          var method = instruction.Operand as MethodInstantiation
                       ?? (instruction.Operand is MethodSpecification specification ? new MethodInstantiation(specification) : null)
                       ?? throw new InterpreterException($"The operand of {code} at IL_{instruction.Offset:X4} is not a resolved method");
          var result = CallMethod(method, out bool newFrame, code.Value == OpcodeValue.Callvirt);
          if (result is ThrownExceptionStackValue thrownByCall)
            return thrownByCall;
          if (!newFrame && result != null)
            PushValue(result);
          break;
        }
        case OpcodeValue.Throw:
        {
          var exception = PopStackValue().GetStackValue();
          return exception as ThrownExceptionStackValue ?? (ThrownExceptionStackValue) ThrowIfNullReference(exception) ?? new ThrownExceptionStackValue(exception);
        }
        default:
          throw new InterpreterException($"Opcode {code} at IL_{instruction.Offset:X4} is not supported by the interpreter");
      }

      return null;
    }

    private object PopPrimitive() => ((PrimitiveStackValue) PopStackValue().GetStackValue()).Value;

    /// <summary>
    /// Pushes the result of an arithmetic operation; an overflow or a division by zero becomes the
    /// exception the runtime would throw.
    /// </summary>
    private bool TryArithmetic(Func<object> operation, out ThrownExceptionStackValue thrown)
    {
      thrown = null;
      try
      {
        var result = operation();
        PushPrimitive(result);
        return false;
      }
      catch (Exception e) when (e is OverflowException or DivideByZeroException)
      {
        thrown = new ThrownExceptionStackValue(new ObjectStackValue(KnownTypesProvider.GetKnownType(e.GetType().FullName)));
        return true;
      }
    }

    private void PushPrimitive(object value) =>
      PushValue(new PrimitiveStackValue(value, KnownTypesProvider.GetKnownType(value.GetType().ToElementType())));

    private void PushAddress(InterpreterStackValueOrigins.IInterpreterStackValueOrigin slot) =>
      PushValue(new AddressStackValue(slot, slot.GetStackValue()?.Type));

    private IInterpreterStackValue ThrowIfNullReference(IInterpreterStackValue value) =>
      value is NullStackValue ? AddressStackValue.NullReferenceException(KnownTypesProvider) : (value as AddressStackValue)?.CheckNullReferenceException(KnownTypesProvider);

    private void InitTypeBeforeMethodCallIfNeeded(IMetadataClassType ownerType)
    {
      // A type the target has not initialized runs its static constructor there on the real call;
      // interpreted code reads statics through the context, which initializes the type itself.
    }

    private void ApplySideEffectsIfNeeded(IInterpreterStackValuesMarshaller marshaller)
    {
      // Writes through addresses already went to the slots they point at; the marshaller carries
      // those slots' current values into the real call.
      MutatedValues.Clear();
    }

    private void RestoreValuesAfterRealCall(IInterpreterStackValue[] valuesForMarshalling, IInterpreterStackValue[] arguments)
    {
      // By-reference arguments are addresses of interpreter slots, which the real call updated
      // through the marshaller; plain values cannot change.
    }

    private IInterpreterStackValue HasValue(IInterpreterStackValue nullable) =>
      GetNullableHasValue((ObjectStackValue) nullable, (IMetadataClassType) nullable.Type);

    private IInterpreterStackValue GetValueOrDefault(IInterpreterStackValue nullable)
    {
      var ownerType = (IMetadataClassType) nullable.Type;
      if (HasValue(nullable).GetPrimitiveValue<bool>())
        return GetNullableValue(ownerType, (ObjectStackValue) nullable);
      var valueType = ownerType.GetGenericArgumentsForType().FirstOrDefault();
      return ILInterpreterStackFrame.DefaultValue(valueType);
    }

    private class CallState
    {
      public CallState(IILInterpreterStackFrame frame, int ip, int sp)
      {
        Frame = frame;
        Ip = ip;
        Sp = sp;
      }

      public IILInterpreterStackFrame Frame { get; }
      public int Ip { get; }
      public int Sp { get; }
    }

    private partial class MethodHooks
    {
      public static bool IsMethodFromDfaAssembly(IMetadataMethod method) => DfaAssemblyUtil.IsFromDfaAssembly(method);

      public uint SizeOf(IMetadataType type) => ILCodeInterpreter.SizeOf(myInterpreterContext, type);

      /// <summary>The culture a formatting call uses: the one the code passed, else the current one.</summary>
      public CultureInfo GetTargetCultureInfo(IInterpreterStackValue provider) =>
        provider?.GetStackValue() is DebuggerRuntimeObjectStackValue { Value: CultureInfo culture } ? culture : CultureInfo.CurrentCulture;

      /// <summary>The interpreter makes only single-dimension arrays, so there is nothing to hook.</summary>
      public bool TryHookMultiDimArrayMethods(MethodInstantiation methodInstantiation, IInterpreterStackValue[] args, out IInterpreterStackValue result)
      {
        result = null;
        return false;
      }

      /// <summary>
      /// Runs the hook registered for the method, passing the hooks (when the hook takes them), the
      /// method and the arguments.
      /// </summary>
      public bool TryHookMethodsWithoutInvoke(MethodInstantiation methodInstantiation, IInterpreterStackValue[] args,
        out IInterpreterStackValue result, out bool newInterpLaunch)
      {
        result = null;
        newInterpLaunch = false;
        var specification = methodInstantiation.MethodSpecification;
        var hook = Delegates?.Where(pair => pair.Key.Matches(specification.OwnerType))
          .SelectMany(pair => pair.Value)
          .FirstOrDefault(pair => pair.Key.Matches(specification.Method)).Value;
        if (hook == null)
          return false;

        var parameters = hook.Method.GetParameters();
        var hookArguments = new List<object>();
        if (parameters[0].ParameterType == typeof(MethodHooks))
          hookArguments.Add(this);
        hookArguments.Add(methodInstantiation);
        hookArguments.AddRange(args);
        result = (IInterpreterStackValue) hook.DynamicInvoke(hookArguments.ToArray());
        Interpreter.myDiagnostics.HookedMethodExecuted(specification.Method, specification.OwnerType, result);
        return true;
      }
    }
  }
}
