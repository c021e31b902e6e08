/*
 * Low-level access to one stack frame: instruction pointer, variable counts, app domain, module
 * and method, references to locals, arguments and this, and the reified generic context. A factory
 * builds one adapter per typed frame, and a typed variant returns typed references.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client.AppDomainsInfo;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.TypeSystem;

namespace Mono.Debugging.Backend.Values;

public interface IFramePhysicalAdapter
{
    int IP { get; }
    
    int LocalVariableCount { get; }
    
    int ArgumentCount { get; }
    
    ulong AppDomainId { get; }
    
    bool IsManaged { get; }
    
    /// <summary>
    /// ModuleInfo and Method may be null, as may GetThis and ContainingType.
    /// </summary>
    [CanBeNull]
    IModuleInfo ModuleInfo { get; }
    
    [CanBeNull]
    IMetadataMethodLite Method { get; }

    /// <remarks>
    /// Possibly includes compiler-generated variables
    /// </remarks>
    IEnumerable<IValueReference> GetLocalVariables();
    
    IEnumerable<IValueReference> GetCompilerGeneratedVariables();

    IEnumerable<IValueReference> GetArguments();
    
    [CanBeNull]
    IValueReference GetThis();

    IReadOnlyList<IReifiedType> TypeGenericArguments { get; }
    
    IReadOnlyList<IReifiedType> MethodGenericArguments { get; }
    
    [CanBeNull]
    IReifiedType ContainingType { get; }

    /// <summary>
    /// The field scope index is zero-based and is checked against the current IP.
    /// </summary>
    bool ScopeMatchesCurrentIP(int fieldScopeIndex0Based);
}

public interface IFramePhysicalAdapterFactory<in TFrame>
{
    IFramePhysicalAdapter CreateAdapter(CallStacks.IStackFrame<TFrame> frame);
}

public interface IFramePhysicalAdapter<TValue> : IFramePhysicalAdapter
{
    /// <summary>
    /// These hide the untyped methods of the same names and return typed value references.
    /// </summary>
    IEnumerable<IValueReference<TValue>> GetLocalVariables();

    IEnumerable<IValueReference<TValue>> GetArguments();
    
    IEnumerable<IValueReference<TValue>> GetCompilerGeneratedVariables();

    [CanBeNull]
    IValueReference<TValue> GetThis();
}
