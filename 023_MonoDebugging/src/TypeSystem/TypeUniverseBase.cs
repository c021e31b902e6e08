using System;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Client;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.JetMetadataLite;
using Mono.Debugging.MetadataLite.Services;
using Mono.Debugging.TypeSystem.KnownTypes;

namespace Mono.Debugging.TypeSystem
{
  /// <summary>
  /// The engine-neutral half of a session's type universe: names are parsed here, the engine finds the
  /// types in the debuggee's modules and makes their reified types.
  /// </summary>
  public abstract class TypeUniverseBase<TValue> : ITypeUniverse where TValue : class
  {
    private ILogger myLogger;

    [Injected] public IValueServicesFacade<TValue> ValueServices { get; protected internal set; }

    [Injected] public IMetadataLiteInvocator<TValue> Invocator { get; protected internal set; }

    [Injected] public IDebuggingHelper<TValue> DebuggingHelper { get; protected internal set; }

    [Injected] public IKnownTypes<TValue> KnownTypes { get; protected internal set; }

    protected ILogger Logger => myLogger ??= JetBrains.Util.Logging.Logger.GetLogger(GetType());

    /// <summary>The type in the application domain; null when none of its modules has it.</summary>
    public abstract IMetadataTypeLite GetTypeByAssemblyQualifiedName(ulong appDomainId, IMetadataType parsedTypeName);

    public abstract IMetadataTypeLite GetTypeByFullName(IStackFrame frame, string fullName);

    public abstract IMetadataTypeLite GetTypeByAssemblyQualifiedName(IStackFrame frame, IMetadataType parsedTypeName);

    public IMetadataTypeLite GetTypeByAssemblyQualifiedName(IStackFrame frame, string assemblyQualifiedName) =>
      GetTypeByAssemblyQualifiedName(frame, assemblyQualifiedName.ParseTypeName());

    public abstract IReifiedType GetReifiedType(ulong appDomain, IMetadataTypeLite metadataType);

    public IReifiedType GetReifiedTypeStrict(ulong appDomainId, string fullName) =>
      GetReifiedType(appDomainId, GetTypeByAssemblyQualifiedName(appDomainId, fullName.ParseTypeName())
        ?? throw new InvalidOperationException($"Type {fullName} is not found in app domain {appDomainId}"));

    /// <summary>Whether the debugger already ran the type's static constructor in the debuggee.</summary>
    protected abstract bool IsTypeInitialized(IReifiedType reifiedType);

    protected abstract void MarkTypeInitialized(IReifiedType reifiedType);
  }
}
