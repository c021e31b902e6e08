using System;
using System.Collections.Generic;
using JetBrains.Lifetimes;
using JetBrains.Metadata.IL;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.Arithmeticals;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackFrames;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterStackValues.Interfaces;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.Marshaller;
using Mono.Debugging.MetadataLite.Services;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution
{
  /// <summary>
  /// The target as the interpreter sees it while it runs a compiled expression over the frame's primitive and string
  /// values, for any engine: arithmetic and options. Reading the target's memory, objects and statics and calling into it are refused.
  /// </summary>
  public class FrameValuesInterpreterContext : IInterpreterContext
  {
    public FrameValuesInterpreterContext(IEvaluationOptions options)
    {
      EvaluationOptions = options;
    }

    /// <summary>Runs the compiled method over the frame's values and turns its primitive, string or null result into the engine's value.</summary>
    public static TValue Execute<TValue>(IStackFrame frame, ExecutionDataBase executionData, IEvaluationOptions options, IInterpreterKnownTypes knownTypes,
      IInterpreterStackValue[] arguments, IValueFactory<TValue> valueFactory, Lifetime lf)
    {
      var interpreter = new ILCodeInterpreter(new FrameValuesInterpreterContext(options), knownTypes, lf);
      switch (interpreter.Execute(executionData.MethodBody, arguments))
      {
        case ThrownExceptionStackValue thrown:
          throw new ExpectedInterpreterException(thrown.Exception.Type.FullName, thrown.Exception.ToString());
        case StringStackValue text:
          return valueFactory.CreateString(frame, options, text.Value);
        case PrimitiveStackValue primitive:
          return valueFactory.CreatePrimitive(frame, options, primitive.Value);
        case NullStackValue:
          return valueFactory.CreateNullReference(frame, options);
        case var other:
          throw new InterpreterException($"A result of type {other?.Type?.FullName} is not handed back to the target runtime");
      }
    }

    private static Exception Refused(string what) => new InterpreterException(what + " is not interpreted against the target runtime");

    public IValueFetchOptions Options => EvaluationOptions;
    public IEvaluationOptions EvaluationOptions { get; }
    public IClrArithmetic ClrArithmetic => Mono.Debugging.Evaluation.NewGen.VirtualExecution.Arithmeticals.ClrArithmetic.Instance;
    /// <summary>The runtime the debugger started or attached to runs on this machine.</summary>
    public bool TargetIs64Bit => Environment.Is64BitOperatingSystem;
    public bool IsDump => false;

    public IMethodBody GetMethodBody(MethodInstantiation methodInstantiation) => throw Refused("A call");
    public MethodInstantiation LookupGenericInterfaceMethodOnArray(MethodInstantiation methodInstantiation) => throw Refused("An array's interface method");
    public int GetLocalsCount() => throw Refused("The frame's locals count");
    public uint SizeOf(IMetadataClassType metadataType) => throw Refused("sizeof");
    public ISet<IMetadataType> GetComInterfaces(IInterpreterStackValue value) => throw Refused("COM");
    public IInterpreterStackValue GetArrayElement(RealSZArrayBase arrayReference, params int[] indices) => throw Refused("An array element");
    public IInterpreterStackValue GetArrayElement(IInterpreterStackValue arrayReference, params int[] indices) => throw Refused("An array element");
    public IInterpreterStackValue[] GetSZArrayElements(RealSZArrayBase arrayReference, int start, int length, Lifetime lf) => throw Refused("An array element");
    public IReadOnlyList<IInterpreterStackValue> ExtractArrayFromFieldLdToken(MethodInstantiation methodInstantiation, IMetadataType elementType,
      FieldSpecification specification, Lifetime lf, SZArrayStackValue extractToArrayStackValue = null) => throw Refused("An array initializer");
    public IInterpreterStackValue GetStaticFieldValue(FieldSpecification fieldSpecification, IDictionary<IMetadataTypeParameter, IMetadataType> substitution) => throw Refused("A static field");
    public (IInterpreterStackValue, IMetadataType) GetSyntheticVariable(string name) => throw Refused("A synthetic variable");
    public int OffsetFromStrStartToStrContent() => throw Refused("A string's address");
    public PrimitiveStackValue GetAppDomainId() => throw Refused("The domain's id");
    public IInterpreterStackValue GetCurrentThreadObject() => throw Refused("The current thread");
    public MethodInstantiation ExtractMethodFromDelegate(IInterpreterStackValue delegateStack) => throw Refused("A delegate");
    public bool IsRuntimeInitializedType(IMetadataClassType type) => throw Refused("A type's initialization");
    public long? GetArrayFirstElementAddress(RealSZArrayBase array) => throw Refused("An address");
    public long GetValueAddress(IInterpreterStackValue value) => throw Refused("An address");
    public long AddressOfFirstCharStringField(StringStackValue stackValue) => throw Refused("An address");
    public IInterpreterStackValue DereferenceValueByAddress(long address, IMetadataType asType) => throw Refused("An address");
    public IInterpreterStackValue GetReferenceFromAddress(long address) => throw Refused("An address");
    public ulong GetReferenceAddress(IInterpreterStackValue referenceValue) => throw Refused("An address");
    public IInterpreterStackValue GetUserObject(string name) => throw Refused("A user object");
    public IInterpreterStackValuesMarshaller CreateMarshaller(Lifetime lf) => throw Refused("A call");
    public IInterpreterStackValue GetMethodInfo(MethodInstantiation method, IMetadataType genericType) => throw Refused("Reflection");
    public void CreateSyntheticVariable(string name, IMetadataType metadataTypeInfo) => throw Refused("A synthetic variable");
    public IInterpreterStackValue GetFieldInfo(FieldSpecification field, IMetadataType genericType) => throw Refused("Reflection");
    public IInterpreterStackValue CallMethodInternal(MethodInstantiation methodInstantiation, IMetadataType[] substitutedParameters,
      IInterpreterStackValue[] interpreterArguments, IInterpreterStackValue thisValue, IMetadataType constrainedTo, IILInterpreterStackFrame stackFrame,
      IInterpreterStackValuesMarshaller marshaller, out IInterpreterStackValue restoredThis, bool virtualCall = false) => throw Refused("A call");
    public ObjectStackValue CreateObjectValue(IMetadataClassType type, MethodSpecification ms, IInterpreterContext context, IInterpreterStackValue thisToCopy,
      IInterpreterStackValue[] stackValueArgs, IMetadataType[] substitutedParameters, IILInterpreterStackFrame interpreterStackFrame,
      IInterpreterStackValuesMarshaller marshaller) => throw Refused("An object's creation");
    public string ReadStackTraceFromExceptionValue(RealObjectStackValue realObjectStackValue) => throw Refused("A stack trace");
  }
}
