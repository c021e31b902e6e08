using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValueOrigins;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.Interfaces;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues
{
  /// <summary>
  /// A managed or native pointer: to a slot the interpreter holds (a local, an argument, an array
  /// element, a variable) or to a raw address of the debuggee, read through the interpreter context.
  /// </summary>
  public class AddressStackValue : InterpreterStackValueBase
  {
    private readonly IInterpreterStackValueOrigin myTarget;
    private readonly long? myAddress;
    private readonly IInterpreterContext myContext;

    public AddressStackValue(IInterpreterStackValueOrigin target, IMetadataType type) : base(type)
    {
      myTarget = target;
    }

    private AddressStackValue(long address, IMetadataType type, IInterpreterContext context) : base(type)
    {
      myAddress = address;
      myContext = context;
    }

    /// <summary>A pointer to a fresh slot holding the value, such as the receiver of a struct method.</summary>
    public static AddressStackValue CreateFromResult(IInterpreterStackValue value, IMetadataType type) =>
      new AddressStackValue(new VariableStackValueOrigin(value), type);

    public static AddressStackValue CreateSyntheticVarAddress(SyntheticStackValue variable) =>
      new AddressStackValue(variable, variable.Type);

    public static AddressStackValue CreateArrayElementValue(SZArrayStackValue array, int index, int elementSize, IInterpreterContext context) =>
      new AddressStackValue(new ArrayElementOrigin(array, index), array.ElementType);

    public static AddressStackValue CreateValueWithAddress(IMetadataType type, IInterpreterContext context, long address) =>
      new AddressStackValue(address, type, context);

    public bool IsNull => myTarget == null && myAddress == 0;

    public IInterpreterStackValue Dereference(IMetadataType type) =>
      myTarget != null ? myTarget.GetStackValue() : myContext.DereferenceValueByAddress(myAddress.Value, type);

    public IInterpreterStackValue DereferenceThisOfStruct(MethodInstantiation methodInstantiation) =>
      Dereference(methodInstantiation.MethodSpecification.OwnerType);

    public void SetByRef(IInterpreterStackValue value)
    {
      if (myTarget == null)
        throw new InterpreterException("Writing through a raw address is not supported");
      myTarget.SetValue(value);
    }

    /// <summary>A raw address as the target's native int: int32 on a 32-bit target, int64 on a 64-bit one.</summary>
    public object GetAsPrimitiveDependingOfBitnessIfAddress(bool targetIs64Bit)
    {
      if (myAddress == null)
        throw new InterpreterException("A managed pointer to an interpreter slot has no numeric address");
      return targetIs64Bit ? myAddress.Value : (object) (int) myAddress.Value;
    }

    /// <summary>A null pointer gives the NullReferenceException to throw; any other gives null.</summary>
    public IInterpreterStackValue CheckNullReferenceException(IInterpreterKnownTypes knownTypes) =>
      IsNull ? NullReferenceException(knownTypes) : null;

    /// <summary>The NullReferenceException the interpreter throws for a null reference or pointer.</summary>
    public static IInterpreterStackValue NullReferenceException(IInterpreterKnownTypes knownTypes) =>
      new ThrownExceptionStackValue(new ObjectStackValue(knownTypes.GetKnownType("System.NullReferenceException")));

    private class ArrayElementOrigin : IInterpreterStackValueOrigin
    {
      private readonly SZArrayStackValue myArray;
      private readonly int myIndex;

      public ArrayElementOrigin(SZArrayStackValue array, int index)
      {
        myArray = array;
        myIndex = index;
      }

      public IInterpreterStackValue GetStackValue() => myArray.Elements[myIndex];

      public void SetValue(IInterpreterStackValue value) => myArray.Elements[myIndex] = value;
    }
  }
}
