/*
 * Supplies the interpreter's handlers for comparisons and conditional branches, indirect loads and
 * stores, virtual call targets and reads of Nullable fields, along with a set of method hooks.
 * Binary operations pop the right operand first and the left operand second. Each store writes
 * through an AddressStackValue and adds that destination to MutatedValues. MethodHooks wraps one
 * interpreter and shares its context and its MutatedValues list. Its static members either return
 * null for skipped calls, forward the call to the debugger runtime (returning any thrown exception
 * in place of the result), or answer thread, IntPtr and array members directly from interpreter
 * values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Diagnostics;
using JetBrains.Metadata.IL;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.Interfaces;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.MethodHooking;
using Mono.Debugging.Utils;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution
{
  public partial class ILCodeInterpreter
  {
    /// <summary>
    /// Pairs the exception that is currently propagating with a flag telling whether a handler for
    /// it is already running; SetActiveException replaces the whole wrapper instead of changing its
    /// fields.
    /// </summary>
    private class MyActiveExceptionStateWrapper
    {
      public readonly ThrownExceptionStackValue ActiveException;
      public readonly bool InProcessOfHandling;


      public MyActiveExceptionStateWrapper(ThrownExceptionStackValue activeException, bool inProcessOfHandling)
      {
        ActiveException = activeException;
        InProcessOfHandling = inProcessOfHandling;
      }
    }
    
    /// <summary>
    /// Links an exception handler of a method body with the exception value it received, which may
    /// be null.
    /// </summary>
    public class ExceptionContext
    {
      public IMethodBodyExceptionHandler Handler;
      [CanBeNull]
      public ThrownExceptionStackValue Exception;
    }

    /// <summary>
    /// The first value popped is the top of the stack, which is the right operand of the IL
    /// instruction; the second is the left. Example: after pushing 3 and then 5, first is 5 and
    /// second is 3.
    /// </summary>
    private (object first, object second) Pop2PrimitivesForOp()
    {
      // An address becomes an integer whose width follows the target's bitness, a real value
      // yields its address, and null becomes 0L so it compares like a zero pointer; any other kind
      // of value throws.
      object GetPrimitive(IInterpreterStackValue value)
      {
        switch (value)
        {
          case AddressStackValue stackValue:
            return stackValue.GetAsPrimitiveDependingOfBitnessIfAddress(myInterpreterContext.TargetIs64Bit);
          case PrimitiveStackValue stackValue:
            return stackValue.Value;
          case IRealInterpreterStackValue stackValue:
            return stackValue.Address;
          case NullStackValue _:
            return 0L;
          default:
            throw new NotImplementedException();
        }
      }

      var first = GetPrimitive(PopStackValue());
      var second = GetPrimitive(PopStackValue());

      return (first, second);
    }

    private void Branch2(Instruction instruction)
    {
      // value2 is passed first so ShouldBranch sees the operands in push order; IP changes only
      // when the condition holds, otherwise execution falls through.
      var (value1, value2) = Pop2PrimitivesForOp();
      if (myClrArithmetic.ShouldBranch(instruction.Code, value2, value1))
        IP = instruction.GetBranchTargetInstructionIndex(Instructions);
    }

    private void Compare2AndPushResult(Opcode opcode)
    {
      // result is an int, so the pushed value gets the known type mapped from Int32.
      var result = Compare2(opcode);
      PushValue(new PrimitiveStackValue(result,
        KnownTypesProvider.GetKnownType(result.GetType().ToElementType())));
    }

    private int Compare2(Opcode opcode)
    {
      var (value1, value2) = Pop2PrimitivesForOp();
      // Uses the same left/right order as Branch2.
      return myClrArithmetic.Compare(opcode, value2, value1);
    }

    private IInterpreterStackValue LdInd([CanBeNull] IMetadataType type)
    {
      // Unwraps the popped value twice to reach the address; the cast throws InvalidCastException
      // if the value is not an address.
      var stackElement = (AddressStackValue) PopStackValue().GetStackValue().GetStackValue();
      var nullReferenceExceptionValue = stackElement.CheckNullReferenceException(KnownTypesProvider);
      // For a null address the check yields an exception value, which is returned in place of a
      // loaded value, so callers push whatever comes back.
      if (nullReferenceExceptionValue != null)
        return nullReferenceExceptionValue;

      return stackElement.Dereference(type);
    }

    private void LdIndRef()
    {
      var stackValue = PopStackValue().GetStackValue();

      // The loaded type comes from the address value itself, not from the instruction, and unlike
      // LdInd there is no null check.
      var metadataType = stackValue.Type;

      if (stackValue is AddressStackValue addressValue)
        PushValue(addressValue.Dereference(metadataType));
      else
        throw new NotSupportedException();
    }

    /// <summary>
    /// Just forwards to LdInd with the required type.
    /// </summary>
    private IInterpreterStackValue LdIndValueType(IMetadataType requiredMetadataType)
    {
      return LdInd(requiredMetadataType);
    }

    /// <summary>
    /// Same path as StObj: pop the value, pop the address, then store.
    /// </summary>
    private void StIndRef()
    {
      StValue();
    }

    private void StInd(ElementType elementType)
    {
      // The value sits above the address, so it is popped first and must be primitive.
      if (!(PopStackValue().GetStackValue() is PrimitiveStackValue primitiveStackValue))
        throw new InterpreterException("StInd parameter should be a PrimitiveStackValue");

      // Narrows the value to the known type of elementType before the store.
      var value = primitiveStackValue
        .TruncateValueIfNeeded(KnownTypesProvider.GetKnownType(elementType));

      var addressStackValue = (AddressStackValue) PopStackValue();

      StOperation(addressStackValue, value);
    }

    /// <summary>
    /// metadataType is not used; the value's own stack value is stored.
    /// </summary>
    private void StObj(IMetadataType metadataType)
    {
      StValue();
    }

    private void StValue()
    {
      // IL pushes the address before the value, so the value is popped first.
      var value = PopStackValue();
      var destinationStackValue = (AddressStackValue) PopStackValue();

      StOperation(destinationStackValue, value);
    }

    private void StOperation(AddressStackValue dstAddressStackValue, IInterpreterStackValue newValue)
    {
      // Stores the unwrapped value, then records the destination; the list does not filter
      // duplicates, so repeated stores to one address add it again.
      dstAddressStackValue.SetByRef(newValue.GetStackValue());
      MutatedValues.Add(dstAddressStackValue);
    }

    private void SetActiveException(ThrownExceptionStackValue exceptionStackValue, bool inProcessOfHandling = false)
    {
      myActiveExceptionData = new MyActiveExceptionStateWrapper(exceptionStackValue, inProcessOfHandling);
    }

    /// <summary>
    /// Non-virtual calls keep the named method unchanged. Virtual calls are resolved against the
    /// runtime type of this.
    /// </summary>
    private MethodInstantiation ResolveCallTarget(MethodInstantiation mi, IMetadataType realThisType, bool virtualCall)
    {
      if (!virtualCall)
        return mi;

      // Rank 1 with no lower bounds is a single-dimension zero-based array; interface methods with
      // generic arguments on such arrays go through the context's own lookup instead of ordinary
      // virtual resolution.
      if (realThisType is IMetadataArrayType at && at.Rank == 1 && at.LBounds.Length == 0 &&
          mi.MethodSpecification.OwnerType.GetGenericArgumentsForType().Any())
        // Calling an interface method on sz_array
        return myInterpreterContext.LookupGenericInterfaceMethodOnArray(mi);

      return MethodResolutionUtil.LookupVirtualMethod(mi, realThisType);
    }

    private static IInterpreterStackValue GetNullableValue(IMetadataClassType ownerType,
      ObjectStackValue dereferencedNullableThis)
    {
      // Reads the field literally named "value"; NotNull throws with the given message if the type
      // has no such field.
      var field = ownerType.Type.GetFields().FirstOrDefault(static @field => @field.Name == "value");
      var valueField = field.NotNull($"Couldn't find \"value\" field on \"{ownerType}\"");

      return dereferencedNullableThis.GetField(new FieldSpecification(valueField, ownerType));
    }

    private static IInterpreterStackValue GetNullableHasValue(ObjectStackValue nullableStruct, IMetadataClassType ownerType)
    {
      // Accepts either field name, and the first match wins; a missing field throws through
      // NotNull.
      var field = ownerType.Type.GetFields()
        .FirstOrDefault(static @field => @field.Name is "hasValue" or "has_value");
      var hasValueField = field.NotNull($"Couldn't find either \"hasValue\" or \"has_value\" on \"{ownerType}\"");

      return nullableStruct.GetField(
        new FieldSpecification(hasValueField, ownerType));
    }
    
    private partial class MethodHooks
    {
      public readonly ILCodeInterpreter Interpreter;
      private readonly IInterpreterContext myInterpreterContext;
      /// <summary>
      /// The same list object as the interpreter's MutatedValues, so additions made here are
      /// visible to the interpreter.
      /// </summary>
      private readonly List<IInterpreterStackValue> myMutatedValues;

      /// <summary>
      /// Static, so it is shared by every MethodHooks instance: class match descriptor, then method
      /// descriptor, then hook delegate.
      /// </summary>
      public static IDictionary<ClassMatchConditionDescriptor, IDictionary<MethodMatchConditionDescriptor, Delegate>>
        Delegates;

      public MethodHooks(ILCodeInterpreter interpreter)
      {
        Interpreter = interpreter;
        myInterpreterContext = Interpreter.myInterpreterContext;
        myMutatedValues = Interpreter.MutatedValues;
      }

      /// <summary>
      /// The skip stubs ignore their arguments and return null.
      /// </summary>
      private static IInterpreterStackValue SkippedMethodStub(MethodInstantiation methodInstantiation)
      {
        return null;
      }

      private static IInterpreterStackValue SkippedMethodStub1(MethodInstantiation methodInstantiation,
        IInterpreterStackValue p1)
      {
        return null;
      }

      private static IInterpreterStackValue SkippedMethodStub2(MethodInstantiation methodInstantiation,
        IInterpreterStackValue p1,
        IInterpreterStackValue p2)
      {
        return null;
      }

      private static IInterpreterStackValue CallMethodOnDebuggerRuntime(ILCodeInterpreter.MethodHooks methodHooks,
        MethodInstantiation m,
        System.Globalization.CultureInfo cultureInfo,
        params IInterpreterStackValue[] parameters)
      {
        // Runs the method in the debugger's own runtime; an exception reported through the out
        // parameter takes precedence over the result. cultureInfo may be null.
        var result = MethodHookingUtils.CallMethodOnDebuggerRuntime(m, parameters, out var exception,
          methodHooks.myInterpreterContext, cultureInfo);
        return (IInterpreterStackValue) exception ?? result;
      }

      /// <summary>
      /// The fixed-arity wrappers pass a null culture and pack their arguments into the params
      /// array.
      /// </summary>
      private static IInterpreterStackValue CallMethodOnDebuggerRuntime1(ILCodeInterpreter.MethodHooks hooks,
        MethodInstantiation m, IInterpreterStackValue parameter0)
      {
        return CallMethodOnDebuggerRuntime(hooks,
          m, null,
          parameter0);
      }

      private static IInterpreterStackValue CallMethodOnDebuggerRuntime2(ILCodeInterpreter.MethodHooks hooks,
        MethodInstantiation m, IInterpreterStackValue parameter0, IInterpreterStackValue parameter1)
      {
        return CallMethodOnDebuggerRuntime(hooks,
          m, null,
          parameter0, parameter1);
      }

      private static IInterpreterStackValue CallMethodOnDebuggerRuntime3(ILCodeInterpreter.MethodHooks hooks,
        MethodInstantiation m, IInterpreterStackValue parameter0, IInterpreterStackValue parameter1,
        IInterpreterStackValue parameter2)
      {
        return CallMethodOnDebuggerRuntime(hooks,
          m, null,
          parameter0, parameter1, parameter2);
      }

      private static IInterpreterStackValue CallMethodOnDebuggerRuntime4(ILCodeInterpreter.MethodHooks hooks,
        MethodInstantiation m, IInterpreterStackValue parameter0, IInterpreterStackValue parameter1,
        IInterpreterStackValue parameter2, IInterpreterStackValue parameter3)
      {
        return CallMethodOnDebuggerRuntime(hooks,
          m, null,
          parameter0, parameter1, parameter2, parameter3);
      }

      /// <summary>
      /// The culture variants resolve the target culture from a null provider.
      /// </summary>
      private static IInterpreterStackValue CallMethodOnDebuggerRuntimeWithCulture1(
        ILCodeInterpreter.MethodHooks methodHooks, MethodInstantiation m,
        IInterpreterStackValue parameter0)
      {
        return CallMethodOnDebuggerRuntime(methodHooks,
          m, methodHooks.GetTargetCultureInfo(null),
          parameter0);
      }

      private static IInterpreterStackValue CallMethodOnDebuggerRuntimeWithCulture2(
        ILCodeInterpreter.MethodHooks methodHooks, MethodInstantiation m,
        IInterpreterStackValue parameter0, IInterpreterStackValue parameter1)
      {
        return CallMethodOnDebuggerRuntime(methodHooks,
          m, methodHooks.GetTargetCultureInfo(null),
          parameter0, parameter1);
      }

      public static IInterpreterStackValue MemoryMarshalGetArrayDataReference(ILCodeInterpreter.MethodHooks hooks,
        MethodInstantiation m, SZArrayStackValue szArray)
      {
        // Builds the address of element 0, using SizeOf of the element type as the element stride.
        return AddressStackValue.CreateArrayElementValue(szArray, 0, (int)hooks.SizeOf(szArray.ElementType), hooks.myInterpreterContext);
      }
      
      public static IInterpreterStackValue System_IntPtr_OpExplicit(ILCodeInterpreter.MethodHooks hooks,
        MethodInstantiation methodInstantiation, IInterpreterStackValue thisValue)
      {
        // The cast throws unless the argument is primitive; the value is widened to a 64-bit
        // integer and wrapped as a native-int address.
        var value = Convert.ToInt64(((PrimitiveStackValue) thisValue).Value);
        return AddressStackValue.CreateValueWithAddress(
          hooks.Interpreter.KnownTypesProvider.GetKnownType(ElementType.I), hooks.myInterpreterContext, value);
      }

      public static IInterpreterStackValue SystemThreadingThread_GetCurrentThread(
        ILCodeInterpreter.MethodHooks methodHooks, MethodInstantiation methodInstantiation)
      {
        return methodHooks.myInterpreterContext.GetCurrentThreadObject();
      }

      public static IInterpreterStackValue SystemThreadingThread_GetDomainID(
        ILCodeInterpreter.MethodHooks methodHooks, MethodInstantiation methodInstantiation)
      {
        return methodHooks.myInterpreterContext.GetAppDomainId();
      }

      public static IInterpreterStackValue SystemThreadingThread_get_ManagedThreadId(
        MethodInstantiation methodInstantiation, ObjectStackValue threadObject)
      {
        // Accepts either field name; First throws if the thread type has neither.
        var field = ((IMetadataClassType) threadObject.Type).Type.GetFields().First(x =>
          x.Name is "_managedThreadId" or "m_ManagedThreadId");
        return (PrimitiveStackValue) threadObject.GetField(
          new FieldSpecification(field, (IMetadataClassType) threadObject.Type));
      }
      
      public static IInterpreterStackValue SystemThreadingThread_nativeGetSafeCulture(
        MethodInstantiation methodInstantiation, ObjectStackValue currentThread,
        IInterpreterStackValue appDomainId,
        IInterpreterStackValue isUI, AddressStackValue safeCulture)
      {
        // The return type has generic arguments substituted so the pushed true gets a concrete
        // type.
        var returnValue =
          methodInstantiation.MethodSpecification.Method.ReturnValue
            .Type.SubstituteGenericArguments(methodInstantiation);
        // appDomainId and isUI are not used, so this always copies m_CurrentCulture into the out
        // address and returns true.
        var currentCultureField = new FieldSpecification(((IMetadataClassType) currentThread.Type).Type.GetFields()
          .First(x => x.Name == "m_CurrentCulture"));
        
        var field = currentThread.GetField(currentCultureField);
        safeCulture.SetByRef(field);

        return new PrimitiveStackValue(true, returnValue);
      }

      public static IInterpreterStackValue SystemThreadingThread_GetCurrentThreadNative(
        ILCodeInterpreter.MethodHooks methodHooks, MethodInstantiation methodInstantiation)
      {
        return methodHooks.myInterpreterContext.GetCurrentThreadObject();
      }

      public static IInterpreterStackValue ToStringOnPrimitives_IFormatProvider(
        ILCodeInterpreter.MethodHooks methodHooks,
        MethodInstantiation methodInstantiation, AddressStackValue primitiveAsAddress,
        IInterpreterStackValue provider)
      {
        // Replaces provider with the target culture resolved from it, wrapped as a
        // debugger-runtime object that keeps provider's type; the primitive's address is passed as
        // this.
        var result = MethodHookingUtils.CallMethodOnDebuggerRuntime(
          methodInstantiation,
          new IInterpreterStackValue[]
          {
            primitiveAsAddress,
            new DebuggerRuntimeObjectStackValue(methodHooks.GetTargetCultureInfo(provider), provider.Type)
          },
          out var exception, methodHooks.myInterpreterContext);
        // As in CallMethodOnDebuggerRuntime, a reported exception is returned in place of the
        // result.
        return (IInterpreterStackValue) exception ?? result;
      }
    }
  }
}
