using JetBrains.Metadata.Reader.API;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.TypeSystem.KnownTypes;

namespace Mono.Debugging.Client
{
  /// <summary>
  /// Base of the engines' helpers: they work on the debuggee's objects through the session's known types.
  /// </summary>
  public abstract class DebuggingHelper<TValue> : IDebuggingHelper<TValue> where TValue : class
  {
    protected DebuggingHelper(ILogger logger) => Logger = logger;

    protected ILogger Logger { get; }

    [Injected] public IKnownTypes<TValue> KnownTypes { get; set; }

    public abstract TValue GetTypeObject(IStackFrame frame, IMetadataType type);

    public abstract TValue MakeArrayType(IStackFrame frame, TValue elementType);

    public abstract TValue LoadAssembly(IStackFrame frame, byte[] assembly, byte[] symbols);

    public void LoadLinq(IStackFrame frame) =>
      KnownTypes.ForFrame(frame).Assembly.Load("System.Linq").Call(frame, frame.DebuggerSession.EvaluationOptions);

    /// <summary>This base holds nothing per application domain; an engine's helper that does drops it here.</summary>
    public virtual void RemoveAppDomain(ulong appDomainId)
    {
    }
  }
}
