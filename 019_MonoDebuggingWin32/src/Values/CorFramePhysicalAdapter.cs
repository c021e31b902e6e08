using Mono.Debugging.Win32.CallStacks;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Backend.Threads;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client.AppDomainsInfo;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.JetMetadataLite;
using Mono.Debugging.TypeSystem;
using Mono.Debugging.Win32.Frames;
using Mono.Debugging.Win32.Threads;
using Mono.Debugging.Win32.Values.ValueReferences;

namespace Mono.Debugging.Win32.Values
{
  /// <summary>
  /// One frame of the CLR debugging API engine as the core reads it: its offset, method, generic context, this,
  /// arguments and locals (named from the symbols where they give names, else by index), on the thread and application
  /// domain it runs in.
  /// </summary>
  public class CorFramePhysicalAdapter : IFramePhysicalAdapter<ICorValue>
  {
    [NotNull] protected readonly IStackFrame<ICorFrame> myFrame;
    [NotNull] private readonly IValueServicesFacade<ICorValue> myValueServicesFacade;
    [NotNull] private readonly CorDebuggerSession mySession;

    public CorFramePhysicalAdapter(IStackFrame<ICorFrame> frame, IValueServicesFacade<ICorValue> valueServicesFacade,
      CorDebuggerSession session)
    {
      myFrame = frame;
      myValueServicesFacade = valueServicesFacade;
      mySession = session;
    }

    /// <summary>The thread the frame runs on.</summary>
    public ICorDebugThread Thread => myFrame.GetCorThread().CorDebugThread;

    /// <summary>The application domain of the frame's method's assembly.</summary>
    public ICorDebugAppDomain AppDomain => myFrame.Frame.GetFunction().GetModule().GetAssembly().GetAppDomain();

    private ICorIlFrame IlFrame => myFrame.Frame as ICorIlFrame;

    [CanBeNull]
    private MethodSpecification MethodSpecification => myFrame.Frame.GetFunctionSafe()?.GetMethodInfo(mySession);

    public int IP => (int) (IlFrame?.GetIPAndMappingResultSafe()?.IP ?? 0);

    public int LocalVariableCount => (int) (IlFrame?.GetLocalsCount() ?? 0);

    public int ArgumentCount => (int) (IlFrame?.GetArgumentsCount() ?? 0);

    public ulong AppDomainId => AppDomain.GetID();

    public bool IsManaged => IlFrame != null;

    public IModuleInfo ModuleInfo => myFrame.Frame.GetFunctionSafe() is { } function
      ? mySession.AppDomainsManager.GetOrCreateModuleInfo(function.GetModule())
      : null;

    public IMetadataMethodLite Method => MethodSpecification is { Method: { } method } specification
      ? method.ToLite(specification.OwnerType)
      : null;

    /// <summary>The frame's generic context: the class's type parameters, then the method's, with their arguments.</summary>
    private IDictionary<IMetadataTypeParameter, IMetadataType> GetSubstitution([CanBeNull] IMetadataMethod method)
    {
      var substitution = new Dictionary<IMetadataTypeParameter, IMetadataType>();
      if (method == null)
        return substitution;
      var parameters = (method.DeclaringType?.TypeParameters ?? []).Concat(method.TypeParameters).ToArray();
      var arguments = GetTypeArguments().Select(type => type.GetMetadataType(mySession)).ToArray();
      for (var i = 0; i < parameters.Length && i < arguments.Length; i++)
        substitution[parameters[i]] = arguments[i];
      return substitution;
    }

    private IList<ICorDebugType> GetTypeArguments() =>
      myFrame.Frame is ICorIlFrame2 ilFrame2 ? ilFrame2.EnumerateTypeParameters() : [];

    private IReadOnlyList<IReifiedType> GetReifiedTypes(IEnumerable<ICorDebugType> types) =>
      types.Select(type => ((TypeUniverseBase<ICorValue>) myValueServicesFacade.TypeUniverse)
        .GetReifiedType(AppDomainId, type.GetMetadataType(mySession).ToLite())).ToList();

    private int ClassTypeParameterCount => MethodSpecification?.Method?.DeclaringType?.TypeParameters.Length ?? 0;

    public IReadOnlyList<IReifiedType> TypeGenericArguments => GetReifiedTypes(GetTypeArguments().Take(ClassTypeParameterCount));

    public IReadOnlyList<IReifiedType> MethodGenericArguments => GetReifiedTypes(GetTypeArguments().Skip(ClassTypeParameterCount));

    public IReifiedType ContainingType => MethodSpecification?.OwnerType is { } ownerType
      ? ((TypeUniverseBase<ICorValue>) myValueServicesFacade.TypeUniverse).GetReifiedType(AppDomainId, ownerType.ToLite())
      : null;

    public IEnumerable<IValueReference<ICorValue>> GetArguments()
    {
      if (MethodSpecification is not { Method: { } method })
        yield break;
      var substitution = GetSubstitution(method);
      // An instance method's first argument is this.
      var first = method.IsStatic ? 0 : 1;
      for (var i = 0; i < method.Parameters.Length; i++)
        yield return new CorArgumentReference(myFrame, method.Parameters[i], substitution, first + i, myValueServicesFacade.RoleFactory);
    }

    public IEnumerable<IValueReference<ICorValue>> GetLocalVariables()
    {
      var substitution = GetSubstitution(MethodSpecification?.Method);
      for (var i = 0; i < LocalVariableCount; i++)
        yield return new CorLocalVariableReference(null, null, substitution, i, myFrame, myValueServicesFacade.RoleFactory);
    }

    public IEnumerable<IValueReference<ICorValue>> GetCompilerGeneratedVariables()
    {
      // The locals above already hold the compiler's; none are kept apart.
      yield break;
    }

    public virtual IValueReference<ICorValue> GetThis() =>
      MethodSpecification is { Method: { IsStatic: false } } specification
        ? new CorThisReference(myFrame, specification.OwnerType.ToLite(), myValueServicesFacade.RoleFactory)
        : null;

    /// <summary>Hoisted locals' scopes are not read from these symbols: every one counts as in scope.</summary>
    public bool ScopeMatchesCurrentIP(int fieldScopeIndex0Based) => true;

    IEnumerable<IValueReference> IFramePhysicalAdapter.GetLocalVariables() => GetLocalVariables();

    IEnumerable<IValueReference> IFramePhysicalAdapter.GetCompilerGeneratedVariables() => GetCompilerGeneratedVariables();

    IEnumerable<IValueReference> IFramePhysicalAdapter.GetArguments() => GetArguments();

    IValueReference IFramePhysicalAdapter.GetThis() => GetThis();
  }
}
