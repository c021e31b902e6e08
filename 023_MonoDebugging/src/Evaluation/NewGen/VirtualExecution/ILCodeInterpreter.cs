/*
 * Executes IL call instructions inside the debugger's interpreter. The callee is resolved first,
 * using virtual dispatch, the constrained prefix, or generic interface lookup on arrays. Arguments
 * are popped from the evaluation stack. The call is then handled in one of three ways: by an
 * in-process hook (intrinsics, multi-dimensional arrays, Nullable), by a real invocation in the
 * debuggee when target invokes are allowed, or by starting a new interpreted frame. After a real
 * invoke, a mutated `this` is written back everywhere the old value is referenced on the stack, in
 * locals and in arguments. Small helpers handle stack push and pop, primitive conversion,
 * branching and SizeOf.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.Metadata.IL;
using JetBrains.Metadata.IL.Visitor;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Utils;
using JetBrains.Util;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Emit;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.DfaHelpers;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterDiagnostic;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackFrames;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValueOrigins;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.Interfaces;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.Marshaller;
using Mono.Debugging.Utils;
using ObjectStackValue = Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.ObjectStackValue;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution
{
  public partial class ILCodeInterpreter
  {
    /// <summary>
    /// Returns the call result, an exception value for a null `this`, or null with
    /// newMethodInterpLaunched set when the callee will run as a new interpreted frame. The caller
    /// must check that flag before using the result. ConstrainedTo is cleared on every path that
    /// reaches a hook, a real invoke or a new frame, so the prefix applies only to this call.
    /// </summary>
    private IInterpreterStackValue CallMethod(
      MethodInstantiation methodInstantiation,
      out bool newMethodInterpLaunched,
      bool virtualCall = false)
    {
      newMethodInterpLaunched = false;

      // Parameter types are substituted only with the method's own generic arguments; the
      // type-parameter dictionary passed here is empty.
      var argumentTypes = GetSubstitutedParameterTypes(methodInstantiation.MethodSpecification, methodInstantiation.GenericArguments, EmptyDictionary<IMetadataTypeParameter, IMetadataType>.Instance);

      // Pops only the declared parameters; for instance methods `this` is still below them on the
      // stack and is popped next.
      var argumentValues = PopStackValues(methodInstantiation.MethodSpecification.Method.Signature.ParamCount);

      // With virtualCall, the target is chosen from the runtime type of `this`. Single-dimension,
      // zero-based arrays calling a method of a generic owner type (such as an IList<T> member) go
      // through the array-specific generic interface lookup instead of ordinary virtual lookup.
      MethodInstantiation ResolveMethod(MethodInstantiation mi, IMetadataType realThisType)
      {
        if (virtualCall)
        {
          if (realThisType is IMetadataArrayType arrayType
            && arrayType.Rank == 1
            && arrayType.LBounds.Length == 0
            && mi
              .MethodSpecification
              .OwnerType
              .GetGenericArgumentsForType()
              .Any())
          {
            return myInterpreterContext.LookupGenericInterfaceMethodOnArray(mi);
          }
          else
          {
            return MethodResolutionUtil.LookupVirtualMethod(mi, realThisType);
          }
        }
        else
        {
          return mi;
        }
      }

      IInterpreterStackValue thisValue = null;

      // push this as the first argument if the method is not static
      if (!methodInstantiation.MethodSpecification.Method.IsStatic)
      {
        // `this` was pushed before the arguments, so it is popped after them.
        thisValue = PopStackValue().GetStackValue();

        // A null receiver ends the call here, returning the exception value instead of invoking
        // anything.
        if (ThrowIfNullReference(thisValue) is { } exception)
          return exception;

        // Handle Constrained prefix

        if (ConstrainedTo is not null)
        {
          // Constrained prefix is similar to dereferencing ref pointer if possible
          // and Resolving Virtual Method
          var virtualMethod = MethodResolutionUtil.LookupVirtualMethod(methodInstantiation, ConstrainedTo);

          // For a value type, `this` is an address. It is boxed only when the resolved method is
          // not declared on the struct itself (for example an inherited object.ToString).
          // Otherwise the address is kept so the struct's own method can mutate it in place.
          if (ConstrainedTo.IsValueType())
          {
            // https://learn.microsoft.com/en-us/dotnet/api/system.reflection.emit.opcodes.constrained?view=netframework-4.8.1
            if (!ConstrainedTo.IsEqualTo(virtualMethod.MethodSpecification.OwnerType))
            {
              thisValue = ((IBoxableValue) ((AddressStackValue) thisValue).Dereference(thisValue.Type)).Box(ConstrainedTo);
            }
          }
          else
          {
            // For a reference type, the address holds an object reference, which is loaded and
            // used directly as `this`.
            thisValue = ((AddressStackValue) thisValue).Dereference(thisValue.Type);
          }

          methodInstantiation = virtualMethod;
        }
        else
        {
          //Force resolve O dynamic target virtual method
          methodInstantiation = ResolveMethod(methodInstantiation, thisValue.Type);

          // A struct method expects `this` as an address, so a boxed receiver is turned back into
          // an address of its unboxed contents.
          if (methodInstantiation.MethodSpecification.OwnerType.Type.IsValueType())
          {
            if (thisValue is ObjectStackValue {IsBoxed: true} objValue)
            {
              //thisValue is already boxed, so unbox it back
              thisValue = AddressStackValue.CreateFromResult(objValue.UnBox(), objValue.Type);
            }
          }
        }

        // From here on, argument index 0 is `this` for instance methods, which the hooks rely on
        // (for example args[0] in the Nullable hooks).
        argumentValues = argumentValues.Prepend(thisValue).ToArray();
      }
      else if (methodInstantiation.MethodSpecification.Method.IsVirtual)
      {
        // A static virtual method (a static abstract interface member) is only dispatched when a
        // constrained prefix names the implementing type.
        if (ConstrainedTo is { } type)
        {
          methodInstantiation = MethodResolutionUtil.LookupVirtualMethod(methodInstantiation, type);
        }
      }

      // Under DFA options, methods from the DFA assembly skip type initialization, because their
      // results are overridden.
      var overridenResult = myInterpreterContext.Options.IsDFA() && MethodHooks.IsMethodFromDfaAssembly(methodInstantiation.MethodSpecification.Method);

      if (!overridenResult)
      {
        InitTypeBeforeMethodCallIfNeeded(methodInstantiation.MethodSpecification.OwnerType);
      }

      // Origins such as locals or arguments are resolved to their current values before being
      // passed to hooks or invokes.
      IInterpreterStackValue[] concreteArguments = argumentValues.Select(x => x.GetStackValue()).ToArray();

      if (TryHookMethods(methodInstantiation, concreteArguments, out IInterpreterStackValue result, out newMethodInterpLaunched))
      {
        ConstrainedTo = null;
        return result;
      }

      if (myInterpreterContext.Options.AllowTargetInvoke)
      {
        // The marshaller is bound to this interpreter's lifetime, and pending side effects are
        // applied through it before the real call.
        IInterpreterStackValuesMarshaller marshaller = myInterpreterContext.CreateMarshaller(myLifetime);

        ApplySideEffectsIfNeeded(marshaller);

        IInterpreterStackValue[] corValuesForMarshalling;

        if (methodInstantiation.MethodSpecification.Method.IsStatic)
        {
          corValuesForMarshalling = concreteArguments.ToArray();

          result = myInterpreterContext.CallMethodInternal(methodInstantiation, argumentTypes, concreteArguments, null, ConstrainedTo, InterpreterStackFrame, marshaller, out _);

          ConstrainedTo = null;
        }
        else
        {
          myDiagnostics.LogRuntimeCall(methodInstantiation.MethodSpecification.Method, methodInstantiation.MethodSpecification.OwnerType);

          // Drops `this` from the argument list, because CallMethodInternal receives it as a
          // separate parameter.
          concreteArguments = concreteArguments.Skip(1).ToArray();
          corValuesForMarshalling = concreteArguments.ToArray();

          result = myInterpreterContext.CallMethodInternal(methodInstantiation, argumentTypes, concreteArguments, thisValue, ConstrainedTo,  InterpreterStackFrame, marshaller,  out var thisValueAfterMethodCall, virtualCall);

          // A non-null returned `this` means the receiver may have changed during the call, for
          // example a struct mutated by the debuggee. Every slot still holding the old value is
          // redirected to it.
          if (thisValueAfterMethodCall is not null)
          {
            // For an address receiver, the struct value it points to is what the stack, locals and
            // arguments reference, so that value is the one replaced.
            if (thisValue is AddressStackValue asv)
              // If thisValue is ref value, we need pass an address to dereferenced variable
              RestoreInterpreterStackValues((asv.DereferenceThisOfStruct(methodInstantiation), thisValueAfterMethodCall));
            else
              RestoreInterpreterStackValues((thisValue, thisValueAfterMethodCall));
          }

          ConstrainedTo = null;
        }

        // Lets values marshalled into the debuggee be reflected back into the interpreter's copies
        // after the call.
        RestoreValuesAfterRealCall(corValuesForMarshalling, concreteArguments);

        return result;
      }

      ConstrainedTo = null;
      // Without target invokes, the callee's IL is interpreted in a new frame. No result is
      // available yet, hence the null return and the flag.
      StartMethodViaInterpreterNoRecursion(methodInstantiation, concreteArguments);
      newMethodInterpLaunched = true;
      return null;
    }

    /// <summary>
    /// Hooks are tried in order and the first one that handles the call wins. Only the last hook
    /// can start a new interpreted frame.
    /// </summary>
    bool TryHookMethods(
      MethodInstantiation methodInstantiation,
      IInterpreterStackValue[] args,
      out IInterpreterStackValue result,
      out bool newInterpLaunch)
    {
      newInterpLaunch = false;

      return 
        TryHookIntrinsics(methodInstantiation, args, out result)
        || Hooks.TryHookMultiDimArrayMethods(methodInstantiation, args, out result)
        || TryHookNullableMethods(methodInstantiation, args, out result)
        || Hooks.TryHookMethodsWithoutInvoke(methodInstantiation, args, out result, out newInterpLaunch);
    }

    /// <summary>
    /// Handles every method of the debugger's intrinsic type: it returns true for any method name
    /// there. Names not listed below leave result null, and so does CreateVariable.
    /// </summary>
    private bool TryHookIntrinsics(MethodInstantiation methodInstantiation, IInterpreterStackValue[] args, out IInterpreterStackValue result)
    {
      result = null;

      var methodSpecification = methodInstantiation.MethodSpecification;

      if (methodSpecification.OwnerType.FullName == "Microsoft.VisualStudio.Debugger.Clr.IntrinsicMethods")
      {
        string intrinsicName = methodSpecification.Method.Name;
        switch (intrinsicName)
        {
          case "GetObjectByAlias":
          {
            if (args.Length != 1)
              throw InterpreterErrors.InternalError("Unexpected argument count for intrinsic " + intrinsicName);

            string alias = ((StringStackValue) args[0]).Value;
            // For GetObjectByAlias, a registered user object takes precedence over the synthetic
            // variable of the same alias.
            var (value, type) = myInterpreterContext.GetSyntheticVariable(alias);

            var userObject = myInterpreterContext.GetUserObject(alias);
            if (userObject == null)
            {
              result = new SyntheticStackValue(alias, type, value, true);
            }
            else
            {
              result = userObject;
            }

            break;
          }
          case "GetObjectAtAddress":
          {
            if (args.Length != 1)
              throw InterpreterErrors.InternalError("Unexpected argument count for intrinsic " + intrinsicName);

            // The raw address is read as a 64-bit integer whatever the target's bitness.
            long address = args[0].GetPrimitiveValue<long>();
            var value = myInterpreterContext.GetReferenceFromAddress(address);
            result = value;
            break;
          }
          case "CreateVariable":
          {
            if (args.Length != 4)
              throw InterpreterErrors.InternalError("Unexpected argument count for intrinsic " + intrinsicName);

            // CreateVariable takes the type from argument 0 and the alias from argument 1; the
            // other two of its four arguments are not read.
            string alias = ((StringStackValue) args[1]).Value;
            IMetadataType type = ((TypeObjectStackValue) args[0]).MetadataTypeValue;
            myInterpreterContext.CreateSyntheticVariable(alias, type);
            break;
          }
          case "GetVariableAddress":
          {
            if (args.Length != 1)
              throw InterpreterErrors.InternalError("Unexpected argument count for intrinsic " + intrinsicName);

            string alias = ((StringStackValue)args[0]).Value;
            var (value, type) = myInterpreterContext.GetSyntheticVariable(alias);

            // The synthetic value here is built with false as the last argument, whereas
            // GetObjectByAlias passes true.
            result = AddressStackValue.CreateSyntheticVarAddress(new SyntheticStackValue(alias, type, value, false));
            break;
          }
        }

        return true;
      }

      return false;
    }
    

    /// <summary>
    /// Intercepts Nullable&lt;T&gt; members of the core library, computing them from the
    /// dereferenced struct in the interpreter instead of invoking the debuggee. args[0] is the
    /// address of the nullable `this`.
    /// </summary>
    private bool TryHookNullableMethods(MethodInstantiation methodInstantiation, IInterpreterStackValue[] args, out IInterpreterStackValue result)
    {
      result = null;

      var ownerType = methodInstantiation.MethodSpecification.OwnerType.NotNull();

      if (ownerType.IsRuntimeCoreLibType() && ownerType.IsNullable())
      {
        var targetMethod = methodInstantiation.MethodSpecification.Method.NotNull();


        string methodName = targetMethod.Name;
        switch (methodName)
        {
          case "get_HasValue":
          {
            var dereferencedNullableThis = ((AddressStackValue) args[0]).DereferenceThisOfStruct(methodInstantiation);

            result = HasValue(dereferencedNullableThis);

            return true;
          }
          case "GetValueOrDefault":
          {
            var dereferencedNullableThis = ((AddressStackValue) args[0]).DereferenceThisOfStruct(methodInstantiation);

            // The parameterless overload returns the contained value or default(T). The other
            // overload returns args[1] when there is no value.
            if (!targetMethod.Parameters.Any())
            {
              result = GetValueOrDefault(dereferencedNullableThis);
              return true;
            }

            //else method has defaultValue argument
            bool hasValue = HasValue(dereferencedNullableThis).GetStackValue().GetPrimitiveValue<bool>();

            result = hasValue
              ? GetValueOrDefault(dereferencedNullableThis)
              : args[1]; //defaultValue

            return true;
          }
          case "get_Value":
            // Let built-in Nullable.Value throw InvalidOperationException for real semantics
            return false; // not hooked, invokes real runtime method
        }
      }

      return false;
    }

    /// <summary>
    /// Emulates RuntimeHelpers.InitializeArray by filling the array from the field's static data,
    /// without invoking the real method. It pops two values: the field token on top, then the array
    /// beneath it, matching the IL push order of array first.
    /// </summary>
    private bool TryArrayInitializeCall(MethodInstantiation methodInstantiation)
    {
      var methodSpecification = methodInstantiation.MethodSpecification;

      if (methodSpecification.Method.Name == "InitializeArray" &&
          methodSpecification.OwnerType.FullName == "System.Runtime.CompilerServices.RuntimeHelpers")
      {
        var ldtokenOperand = PopStackValue().GetStackValue() as LdtokenOperandValue;
        if (ldtokenOperand == null || !(ldtokenOperand.Operand is FieldSpecification))
        {
          throw new Exception("Unexpected parameters for InitializeArray method");
        }

        var szArrayValue = (SZArrayStackValue) PopStackValue().GetStackValue();

        var fieldSpecification = (FieldSpecification) ldtokenOperand.Operand;

        myInterpreterContext.ExtractArrayFromFieldLdToken(methodInstantiation, szArrayValue.ElementType,
          fieldSpecification, myLifetime, szArrayValue);

        return true;
      }

      return false;
    }

    /// <summary>
    /// Each pair's first element is replaced by its second, comparing by reference identity, across
    /// the live stack slots, the current frame's locals and its arguments. Equal but distinct
    /// instances are left untouched.
    /// </summary>
    private void RestoreInterpreterStackValues(params (IInterpreterStackValue oldValue, IInterpreterStackValue newValue)[] values)
    {
      IValueFetchOptionsEx.AssertTargetInvokeAllowed(myInterpreterContext.Options);
      foreach (var (valueToRestore, oldValue) in values)
      {
        for (int i = 0; i < Sp; i++)
        {
          if (ReferenceEquals(DebuggerStack[i], valueToRestore))
          {
            DebuggerStack[i] = oldValue;
          }
        }

        for (int i = 0; i < InterpreterStackFrame.MethodBody.LocalVariables.Length; i++)
        {
          var localVariableValue = InterpreterStackFrame.GetLocal(i);
          if (ReferenceEquals(localVariableValue.GetStackValue(), valueToRestore))
          {
            localVariableValue.SetValue(oldValue);
          }
        }

        for (int i = 0; i < InterpreterStackFrame.MethodBody.Method.Parameters.Length; i++)
        {
          var argValue = InterpreterStackFrame.GetArgument(i);
          if (ReferenceEquals(argValue.GetStackValue(), valueToRestore))
          {
            argValue.SetValue(oldValue);
          }
        }
      }
    }

    /// <summary>
    /// Returns null on an empty stack instead of failing as PopStackValue does.
    /// </summary>
    private IInterpreterStackValueOrigin TryPopDebuggerStackValue()
    {
      if (Sp == 0)
      {
        return null;
      }

      return PopStackValue();
    }

    /// <summary>
    /// Fills the array from the end, so the deepest popped value lands at index 0 and the original
    /// push order is preserved. For example, pushes a, b, c with count 3 give [a, b, c].
    /// </summary>
    private IInterpreterStackValueOrigin[] PopStackValues(int count)
    {
      var newArgs = new IInterpreterStackValueOrigin[count];
      for (int i = count - 1; i >= 0; i--)
      {
        newArgs[i] = PopStackValue();
      }

      return newArgs;
    }

    /// <summary>
    /// The method's generic arguments are substituted first, then any type-parameter mappings from
    /// the dictionary.
    /// </summary>
    public static IMetadataType[] GetSubstitutedParameterTypes(MethodSpecification methodSpecification,
      IMetadataType[] methodGenericParameters, IDictionary<IMetadataTypeParameter, IMetadataType> mySubstitution)
    {
      return methodSpecification.Method.Parameters.Select(x =>
        x.Type.SubstituteGenericArguments(methodSpecification, methodGenericParameters).SubstituteGenericArguments(mySubstitution)).ToArray();
    }

    /// <summary>
    /// Sp always points one past the top value; there is no bounds check against DebuggerStack's
    /// length.
    /// </summary>
    private void PushValue(IInterpreterStackValue value)
    {
      DebuggerStack[Sp++] = value;
    }

    /// <summary>
    /// The result is retyped to the known type for toType, so for example converting to I4 yields
    /// an int-typed value.
    /// </summary>
    private PrimitiveStackValue ConvertPrimitive(PrimitiveStackValue value, ElementType toType)
    {
      return new PrimitiveStackValue(myClrArithmetic.Conv(value.Value, toType),
        KnownTypesProvider.GetKnownType(toType));
    }

    /// <summary>
    /// An address is read as a 4- or 8-byte value depending on target bitness and then truncated to
    /// int. A primitive is converted with CLR conv.i4 semantics. Any other stack value is rejected.
    /// </summary>
    private int PopAsInt32()
    {
      var value = PopStackValue();
      return value switch
      {
        AddressStackValue addressStackValue => (int) addressStackValue.GetAsPrimitiveDependingOfBitnessIfAddress(myInterpreterContext.TargetIs64Bit),
        PrimitiveStackValue primitiveStackValue => (int) myClrArithmetic.Conv(primitiveStackValue.Value, ElementType.I4),
        _ => throw new InvalidOperationException()
      };
    }

    private IInterpreterStackValue PopStackValue()
    {
      if (Sp == 0)
      {
        Assertion.Fail("Can't pop value: stack is empty");
      }

      return DebuggerStack[--Sp];
    }

    /// <summary>
    /// i = 1 is the top of the stack and i = 2 the value beneath it. Returns null if fewer than i
    /// values are present.
    /// </summary>
    private IInterpreterStackValueOrigin TopStackValue(int i = 1)
    {
      if (Sp < i)
      {
        return null;
      }

      return DebuggerStack[Sp - i];
    }

    /// <summary>
    /// Both slots then hold the same instance, which matters to the reference comparisons in
    /// RestoreInterpreterStackValues.
    /// </summary>
    private void DupValue()
    {
      DebuggerStack[Sp] = DebuggerStack[Sp - 1];
      Sp++;
    }

    [CanBeNull]
    private Instruction GetCurrentInstructionOfFrameAbove(int frameAboveLevel = 1)
    {
      // Takes the call-stack entry at position frameAboveLevel in enumeration order, and returns
      // null when there are not enough frames.
      if (myCallStack.Count > frameAboveLevel)
      {
        var previousState = myCallStack.Take(frameAboveLevel + 1).LastOrDefault();
        if (previousState != null)
        {
          // The saved Ip is one past the instruction being executed in that frame, hence the minus
          // one.
          return previousState.Frame.MethodBody.Instructions[previousState.Ip - 1];
        }
      }

      return null;
    }

    /// <summary>
    /// Implements brtrue and brfalse style branching. With branchIfTrue it jumps on a non-default
    /// value; otherwise it jumps on a default one. For example, a popped 0 with branchIfTrue false
    /// jumps to the target, while a 5 falls through.
    /// </summary>
    private void Branch1(Instruction instruction, bool branchIfTrue)
    {
      var icanBeDefaultvalue = (ICanBeDefaultValue) PopStackValue().GetStackValue();

      if (branchIfTrue && !icanBeDefaultvalue.IsDefaultValue || !branchIfTrue && icanBeDefaultvalue.IsDefaultValue)
      {
        IP = instruction.GetBranchTargetInstructionIndex(Instructions);
      }
    }

    /// <summary>
    /// Reference types and native-sized integers (ElementType.I and U) are pointer sized: 4 bytes
    /// on a 32-bit target and 8 on a 64-bit one. Other value types are measured by the context. Any
    /// non-class metadata type is a verification error.
    /// </summary>
    public static uint SizeOf(IInterpreterContext context, IMetadataType metadataType)
    {
      if (metadataType is IMetadataClassType classType)
      {
        bool isPointerSized = !metadataType.IsValueType();
        if (!isPointerSized)
        {
          isPointerSized = metadataType.ToElementType() is ElementType.I or ElementType.U;
        }

        if (isPointerSized)
        {
          if (!context.TargetIs64Bit)
          {
            return 4;
          }

          return 8;
        }

        return context.SizeOf(classType);
      }

      throw InterpreterErrors.VerificationError("Class type is expected as argument of 'SizeOf'");
    }
  }
}
