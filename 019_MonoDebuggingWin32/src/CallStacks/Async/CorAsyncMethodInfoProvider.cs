/*
 * Builds an AsyncMethodInfo for an async state machine: the source location of its current await,
 * plus the name, token, module version id and DebuggerHidden flag of the kickoff method. Both
 * public Retrieve overloads resolve a module, then fetch the MoveNext method, and CreateMethodInfo
 * gathers the remaining parts. Each lookup step logs a warning and yields null when symbols or
 * metadata are missing, so the result can be partial rather than absent. The kickoff method is
 * taken from the kickoff token in the MoveNext debug info when one exists. Otherwise it is deduced
 * by scanning the state machine's enclosing type for a method whose AsyncStateMachine attribute
 * names that type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Debugger.Common;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.MetadataAndPdb;
using Debugger.Common.Utils;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Diagnostics.StringInterpolation;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.CallStacks.Async;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.JetMetadataLite;
using Mono.Debugging.ModuleSymbols;
using Mono.Debugging.Utils;
using Mono.Debugging.Win32.Frames;
using Mono.Debugging.Win32.Utils;
using JetBrains.Metadata.Access;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Reader.Impl.CustomDebugInformation;
using JetBrains.Metadata.Utils.CodeTextWriter;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace Mono.Debugging.Win32.CallStacks.Async;

[DebuggerSessionComponent(typeof(CorDebuggerType))]
public class CorAsyncMethodInfoProvider(CorDebuggerSession session, ModuleByNameProvider<ICorDebugModule> moduleByNameProvider)
  : IAsyncMethodInfoProvider<ICorValue, ICorDebugModule, ICorFrame>
{
  private static readonly ILogger ourLogger = Logger.GetLogger<CorAsyncMethodInfoProvider>();
  private CorDebuggerSession mySession = session;
  private readonly ModuleByNameProvider<ICorDebugModule> myModuleByNameProvider = moduleByNameProvider;

  /// <summary>
  /// Here the module comes only from the state machine type's assembly name, so the result is null
  /// when that name is unknown or no loaded module has it.
  /// </summary>
  public AsyncMethodInfo? Retrieve(AsyncStateMachineDecorator<ICorValue> asyncStateMachine, SymbolsSourceType symbolsSourceType)
  {
    ICorDebugModule? stateMachineModule = FindModuleForStateMachine(asyncStateMachine);
    if (stateMachineModule == null)
      return null;

    return Retrieve(asyncStateMachine, stateMachineModule, symbolsSourceType);
  }

  public AsyncMethodInfo? Retrieve(AsyncStackFrame<ICorFrame> frame, SymbolsSourceType symbolsSourceType)
  {
    AsyncStateMachineDecorator<ICorValue> stateMachine = (AsyncStateMachineDecorator<ICorValue>) frame.AsyncAsyncStateMachine;
    // The module of the physical MoveNext frame is used only as a fallback, when the state machine
    // type has no assembly name.
    ICorDebugModule? moduleOfMoveNextMethodPhysicalFrame = frame.Frame.GetFunctionSafe()?.GetModule();

    ICorDebugModule? stateMachineModule = FindModuleForStateMachine(stateMachine, moduleOfMoveNextMethodPhysicalFrame);
    if (stateMachineModule == null)
      return null;

    return Retrieve(stateMachine, stateMachineModule, symbolsSourceType);
  }

  [CanBeNull]
  private AsyncMethodInfo? Retrieve([NotNull] AsyncStateMachineDecorator<ICorValue> asyncStateMachine, [NotNull] ICorDebugModule module, SymbolsSourceType symbolsSourceType)
  {
    IMetadataMethodLite? moveNextMethod = GetMoveNextMethod(asyncStateMachine);
    return moveNextMethod is not null ? CreateMethodInfo(module, asyncStateMachine, moveNextMethod, symbolsSourceType) : null;
  }

  [CanBeNull]
  private ICorDebugModule? FindModuleForStateMachine([NotNull] AsyncStateMachineDecorator<ICorValue> asyncStateMachine, [CanBeNull] ICorDebugModule? moduleOfMoveNextMethodPhysicalFrame = null)
  {
    // When the assembly name is known, the fallback is ignored and the first module registered
    // under that name, matched case-insensitively, is used; if no module is registered under it,
    // the result is null.
    string? stateMachineAssemblyName = GetStateMachineType(asyncStateMachine).ToLite().Assembly?.FullName;
    if (stateMachineAssemblyName is null)
      return moduleOfMoveNextMethodPhysicalFrame;

    return myModuleByNameProvider.GetByName(stateMachineAssemblyName).FirstOrDefault()?.Module;
  }

  [CanBeNull]
  private static IMetadataMethodLite? GetMoveNextMethod([NotNull] AsyncStateMachineDecorator<ICorValue> asyncStateMachine)
  {
    IMetadataMethodLite? moveNextMethod = asyncStateMachine.GetMoveNextMethod();
    if (moveNextMethod is not null)
      return moveNextMethod;

    ourLogger.Warn("moveNextMethod is null");
    return null;
  }

  [CanBeNull]
  private IManagedSymbolMethod? GetMoveNextMethodDebugInfo([NotNull] IMetadataMethodLite moveNextMethodMetadata, [NotNull] ICorDebugModule module, SymbolsSourceType symbolsSourceType)
  {
    IReadonlyModuleSymbols? reader = mySession.GetModuleSymbols(module);
    // A missing symbol reader and a method absent from the symbols both give null; the warning
    // records which of the two happened.
    IManagedSymbolMethod? debugMethod = reader?.GetMethod(moveNextMethodMetadata.MetadataToken, symbolsSourceType);

    if (debugMethod is null)
      ourLogger.Warn($"{nameof(debugMethod)} is null, reader is null: {reader is null}");

    return debugMethod;
  }

  [NotNull]
  private AsyncMethodInfo CreateMethodInfo(
    [NotNull] ICorDebugModule module,
    [NotNull] AsyncStateMachineDecorator<ICorValue> asyncStateMachine,
    [NotNull] IMetadataMethodLite moveNextMethod,
    SymbolsSourceType symbolsSourceType)
  {
    string moduleName = module.GetNameSafe();

    IManagedSymbolMethod? moveNextMethodDebugInfo = GetMoveNextMethodDebugInfo(moveNextMethod, module, symbolsSourceType);
    // A null debug info is passed on as is, and GetSequencePointAtAwait then returns null without
    // throwing.
    IManagedSequencePoint? sequencePointAtAwait = GetSequencePointAtAwait(moveNextMethodDebugInfo, module, asyncStateMachine);

    IMetadataMethod? kickoffMethodMetadata = GetMetadataForKickoffMethod(module, moveNextMethod, moveNextMethodDebugInfo);
    var (namespaceName, typeName, methodName) = GetFullName(asyncStateMachine, kickoffMethodMetadata);

    // The token, MVID and DebuggerHidden flag stay null, meaning unknown, when no kickoff method
    // is found, rather than defaulting to zero, an empty GUID or false.
    uint? methodToken = kickoffMethodMetadata?.Token.Value;
    Guid? mvid = GetMvid(kickoffMethodMetadata);
    bool? hasDebuggerHidden
      = kickoffMethodMetadata is null ? null : FrameUtil.IsDebuggerHidden(kickoffMethodMetadata, mySession);

    return new AsyncMethodInfo(
      sequencePointAtAwait,
      moduleName, 
      methodName, 
      typeName, 
      namespaceName, 
      methodToken, 
      mvid,
      hasDebuggerHidden);
  }

  [CanBeNull]
  private IManagedSequencePoint? GetSequencePointAtAwait(
    [CanBeNull] IManagedSymbolMethod? moveNextMethodDebugInfo,
    [NotNull] ICorDebugModule module,
    [NotNull] AsyncStateMachineDecorator<ICorValue> asyncStateMachine)
  {
    AsyncMethodSteppingInformationData? asyncMethodSteppingInformation = moveNextMethodDebugInfo?.AsyncMethodSteppingInformation;
    if (asyncMethodSteppingInformation is null)
    {
      ourLogger.Warn("Unable to get AsyncMethodSteppingInformation");
      return null;
    }

    // The null-forgiving operator holds because stepping information was read from this same debug
    // info, so it cannot be null here; the MoveNext IL code is fetched from the module by its
    // token.
    ICorDebugCode ilCode = module.GetFunctionFromToken(moveNextMethodDebugInfo!.Token).GetILCode();

    // The state machine's current state selects which await's IL offset to use, and the sequence
    // point covering that offset gives the reported location.
    int awaitILOffset = AsyncUtils.GetAwaitILOffset(asyncStateMachine.GetState(), asyncMethodSteppingInformation, ilCode);
    return ManagedSymbolsUtil.GetSequencePoint(moveNextMethodDebugInfo, (uint)awaitILOffset, true);
  }

  [CanBeNull]
  private IMetadataMethod? DeduceKickoffMethod([NotNull] IMetadataMethodLite moveNextMethod)
  {
    // The state machine type is nested in the type that declares the async method, so that outer
    // type is searched; the result is null if there is no outer type, no method matches, or the
    // match is not a JetMetadataMethodLite.
    IMetadataTypeLite stateMachineType = moveNextMethod.DeclaringType;
    IMetadataTypeLite? declaringType = stateMachineType.DeclaringType;
    IMetadataMethodLite? declaredMethod = declaringType?.GetMethods().FirstOrDefault(x => HasAsyncStateMachineAttribute(x, stateMachineType));
    return (declaredMethod as JetMetadataMethodLite)?.Method;
  }

  private bool HasAsyncStateMachineAttribute([NotNull] IMetadataMethodLite metadataMethodLite, [NotNull] IMetadataTypeLite stateMachineType)
  {
    // The state machine type is reduced to its generic definition before it is compared with the
    // attribute's type argument.
    stateMachineType = stateMachineType.GetGenericTypeDefinition();

    foreach (IMetadataCustomAttributeLite metadataCustomAttributeLite in metadataMethodLite.CustomAttributes)
    {
      // Only the first AsyncStateMachine attribute on the method is examined: its first
      // constructor argument alone decides the result, and an attribute with no arguments means no
      // match.
      if (IsAsyncStateMachineAttribute(metadataCustomAttributeLite))
      {
        if (metadataCustomAttributeLite.ConstructorArguments.Count < 1)
          return false;

        object? customAttributeTypeObject = metadataCustomAttributeLite.ConstructorArguments[0].Value;
        return customAttributeTypeObject is not null && customAttributeTypeObject.Equals(stateMachineType);
      }
    }

    return false;
  }

  private bool IsAsyncStateMachineAttribute([NotNull] IMetadataCustomAttributeLite attribute)
    => attribute.UsedConstructor?.DeclaringType.FullName == typeof(AsyncStateMachineAttribute).FullName;

  [CanBeNull]
  private IMetadataMethod? GetMetadataForKickoffMethod([NotNull] ICorDebugModule module, [NotNull] IMetadataMethodLite moveNextMethod, [CanBeNull] IManagedSymbolMethod? moveNextMethodDebugInfo)
    => GetKickoffMethodFromDebugInfo(module, moveNextMethodDebugInfo) ?? DeduceKickoffMethod(moveNextMethod);

  private IMetadataMethod? GetKickoffMethodFromDebugInfo([NotNull] ICorDebugModule module, [CanBeNull] IManagedSymbolMethod? moveNextMethodDebugInfo)
  {
    uint? kickoffMethodToken = moveNextMethodDebugInfo?.KickoffMethod;
    // There is no kickoff token when the debug info itself is null or carries none.
    if (!kickoffMethodToken.HasValue)
      return null;

    IMetadataAssemblyInternals? metadataAssembly = mySession.GetMetadataForModule(module);
    if (metadataAssembly is null)
    {
      ourLogger.Warn("Metadata for module is null");
      return null;
    }

    IMetadataMethod? metadataMethod = metadataAssembly.GetMethodFromToken(new MetadataToken(kickoffMethodToken.Value))?.Method;
    if (metadataMethod is null)
      ourLogger.Warn("Metadata method is null");

    return metadataMethod;
  }

  private static Guid? GetMvid([CanBeNull] IMetadataMethod? kickoffMethodMetadata)
  {
    return kickoffMethodMetadata?.Assembly?.Id;
  }

  private (string? namespaceName, string? typeName, string methodName) GetFullName(
    [NotNull] AsyncStateMachineDecorator<ICorValue> asyncStateMachine,
    [CanBeNull] IMetadataMethod? kickoffMethodMetadata)
  {
    // Without a kickoff method, all three parts are empty strings rather than nulls.
    if (kickoffMethodMetadata is null)
      return (string.Empty, string.Empty, string.Empty);

    IMetadataClassType stateMachineType = GetStateMachineType(asyncStateMachine);

    var (namespaceName, typeName) = GetNamespaceAndType(stateMachineType, kickoffMethodMetadata);
    string methodName = GetMethodNameWithGenericArguments(kickoffMethodMetadata, stateMachineType);

    return (namespaceName, typeName, methodName);
  }

  private static IMetadataClassType GetStateMachineType([NotNull] AsyncStateMachineDecorator<ICorValue> asyncStateMachine) => (IMetadataClassType)((JetMetadataTypeLite)asyncStateMachine.Type).MetadataType;

  private static (string? namespaceName, string typeName) GetNamespaceAndType([NotNull] IMetadataClassType stateMachineType, [NotNull] IMetadataMethod kickoffMethodMetadata)
  {
    // If the async method is declared inside a generic type then we need to remove some generic arguments from state machine type.
    // Because of that, the state machine class has a lot of generic arguments which are the same generic arguments of owning type of async method.
    // In order to get the original type arguments from the generic type of state machine class we need to remove generic arguments that correspond to the generic arguments of async method.

    // For example:

    // class Outer<TOuter> 
    // {
    //  async Task<List<TOuter>> AsyncMethod() 
    //  { ...
    //
    // class Outer<T>.<AsyncMethod>d__0<T>
    //
    // The original type arguments of state machine class is <TOuter>
    // So, <AsyncMethod>d__0 declared inside Outer<TOuter> class

    IMetadataClassType type = MetadataTypeFactory.CreateClassType(stateMachineType.Type.DeclaringType!, DropSuffix(stateMachineType.GetGenericArgumentsForType(), kickoffMethodMetadata.TypeParameters.Length));

    string namespaceName = type.Type.NamespaceName;
    string typeName = type.RenderToCSharp(true);

    return (namespaceName, typeName);
  }

  [NotNull]
  private static string GetMethodNameWithGenericArguments([NotNull] IMetadataMethod method, [NotNull] IMetadataClassType owner)
  {
    // Every argument in the state machine type's Arguments is appended, so a method "Run" whose
    // state machine has int and string arguments renders as "Run<int, string>".
    if (owner.Arguments.IsEmpty())
      return method.Name;

    string methodWithGenericArguments = method.Name + "<" + string.Join(", ", owner.Arguments.Select(type => type.RenderToCSharp(false))) + ">";

    return methodWithGenericArguments;
  }

  [NotNull]
  private static T[] DropSuffix<T>([NotNull] IReadOnlyCollection<T> array, int suffixLength)
  {
    // Asking to drop more arguments than exist throws; dropping exactly Count returns an empty
    // array.
    if (suffixLength > array.Count)
      throw new ArgumentOutOfRangeException("suffixLength should be less than or equal to Count");

    return array.Take(array.Count - suffixLength).ToArray();
  }
}
