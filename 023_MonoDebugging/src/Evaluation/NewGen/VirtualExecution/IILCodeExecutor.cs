/*
 * Declares both sides of the IL interpreter. One is an executor that runs a method and returns a
 * non-null value of the caller's value type. The other is the context the interpreter asks for
 * everything outside its own stack: method bodies, array elements, static fields, addresses,
 * synthetic and user variables, marshallers and calls into the target. The context also carries
 * the fetch and evaluation options and the arithmetic. It reports whether the target is 64-bit and
 * whether it is a dump.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Lifetimes;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Backend;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.Marshaller;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackFrames;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.Interfaces;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution
{
  /// <summary>
  /// TValue is covariant, so an executor of a derived value type can be used as one of its base
  /// type.
  /// </summary>
  public interface IILCodeExecutor<out TValue> where TValue : class
  {
    [NotNull]
    TValue ExecuteMethod(IStackFrame frame, ExecutionDataBase executionData, IEvaluationOptions options, Lifetime lf);
  }

  public interface IInterpreterContext
  {
    IMethodBody GetMethodBody(MethodInstantiation methodInstantiation);
    MethodInstantiation LookupGenericInterfaceMethodOnArray(MethodInstantiation methodInstantiation);

    IValueFetchOptions Options { get; }
    IEvaluationOptions EvaluationOptions { get; }

    IClrArithmetic ClrArithmetic { get; }
    bool TargetIs64Bit { get; }
    bool IsDump { get; }

    int GetLocalsCount();
    uint SizeOf(IMetadataClassType metadataType);

    ISet<IMetadataType> GetComInterfaces(IInterpreterStackValue value);

    /// <summary>
    /// Indices are a params array, so a caller can pass one index or several without building an
    /// array; the next overload takes any stack value instead of a typed array.
    /// </summary>
    IInterpreterStackValue GetArrayElement(RealSZArrayBase arrayReference, params int[] indices);
    IInterpreterStackValue GetArrayElement(IInterpreterStackValue arrayReference, params int[] indices);
    /// <summary>
    /// Fetches length elements from start in one call rather than one call per element.
    /// </summary>
    IInterpreterStackValue[] GetSZArrayElements(RealSZArrayBase arrayReference, int start, int length, Lifetime lf);

    /// <summary>
    /// extractToArrayStackValue defaults to null, so callers without a target array can omit it.
    /// </summary>
    IReadOnlyList<IInterpreterStackValue> ExtractArrayFromFieldLdToken(MethodInstantiation methodInstantiation,
      IMetadataType elementType, FieldSpecification specification, Lifetime lf,
      SZArrayStackValue extractToArrayStackValue = null);

    /// <summary>
    /// The substitution maps type parameters to concrete types, so a static field of a generic type
    /// is read for one instantiation.
    /// </summary>
    IInterpreterStackValue GetStaticFieldValue(FieldSpecification fieldSpecification,
      IDictionary<IMetadataTypeParameter, IMetadataType> substitution);

    (IInterpreterStackValue, IMetadataType) GetSyntheticVariable(string name);

    int OffsetFromStrStartToStrContent();

    PrimitiveStackValue GetAppDomainId();
    IInterpreterStackValue GetCurrentThreadObject();

    MethodInstantiation ExtractMethodFromDelegate(IInterpreterStackValue delegateStack);
    bool IsRuntimeInitializedType(IMetadataClassType type);
    /// <summary>
    /// Nullable, so callers must handle an array for which no address comes back.
    /// </summary>
    long? GetArrayFirstElementAddress(RealSZArrayBase array);
    long GetValueAddress(IInterpreterStackValue value);
    long AddressOfFirstCharStringField(StringStackValue stackValue);

    /// <summary>
    /// This reads a value at an address as the given type. The two calls below convert between a
    /// reference value and its numeric address, taking a long and returning a ulong.
    /// </summary>
    IInterpreterStackValue DereferenceValueByAddress(long address, IMetadataType asType);
    IInterpreterStackValue GetReferenceFromAddress(long address);
    ulong GetReferenceAddress(IInterpreterStackValue referenceValue);
    IInterpreterStackValue GetUserObject(string name);

    /// <summary>
    /// CallMethodInternal and CreateObjectValue each take a marshaller, which is made here for a
    /// given lifetime.
    /// </summary>
    IInterpreterStackValuesMarshaller CreateMarshaller(Lifetime lf);

    IInterpreterStackValue GetMethodInfo(MethodInstantiation method, IMetadataType genericType);
    void CreateSyntheticVariable(string name, IMetadataType metadataTypeInfo);

    IInterpreterStackValue GetFieldInfo(FieldSpecification field, [CanBeNull] IMetadataType genericType);
    /// <summary>
    /// thisValue may be null, restoredThis hands a this value back out, and virtualCall defaults to
    /// false, so the call is non-virtual unless asked for.
    /// </summary>
    IInterpreterStackValue CallMethodInternal(MethodInstantiation methodInstantiation,
      IMetadataType[] substitutedParameters, IInterpreterStackValue[] interpreterArguments,
      [CanBeNull] IInterpreterStackValue thisValue, IMetadataType constrainedTo, IILInterpreterStackFrame stackFrame,
      IInterpreterStackValuesMarshaller marshaller, out IInterpreterStackValue restoredThis, bool virtualCall = false);

    /// <summary>
    /// Also takes a context as an argument, together with a this value to copy, constructor
    /// arguments, substituted parameters, the interpreter frame and a marshaller.
    /// </summary>
    ObjectStackValue CreateObjectValue(IMetadataClassType type, MethodSpecification ms, IInterpreterContext context,
      IInterpreterStackValue thisToCopy, IInterpreterStackValue[] stackValueArgs, IMetadataType[] substitutedParameters,
      IILInterpreterStackFrame interpreterStackFrame, IInterpreterStackValuesMarshaller marshaller);
    
    string ReadStackTraceFromExceptionValue(RealObjectStackValue realObjectStackValue);
  }
}
