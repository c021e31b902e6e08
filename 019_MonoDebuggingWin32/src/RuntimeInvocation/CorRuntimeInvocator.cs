/*
 * Turns lite metadata into a live call. It finds the module that defines the method and the
 * function for its token, then builds the runtime types of the class and method type arguments in
 * that module's domain. It puts this before the arguments, creates an evaluation on the frame's
 * thread, and hands the call to the session's RuntimeInvoke, wrapping the returned value.
 */
using System.Linq;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Metadata.Reader.API;
using JetBrains.UI.Interop;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Threads;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.JetMetadataLite;
using Mono.Debugging.MetadataLite.Services;
using Mono.Debugging.Win32.CorMethodCalls;
using Mono.Debugging.Win32.Threads;

namespace Mono.Debugging.Win32.RuntimeInvocation
{
  /// <summary>
  /// Calls a method that metadata describes in the debuggee: finds its function in the loaded module that defines it and
  /// its generic arguments' runtime types in that module's application domain, and runs a <see cref="CorParameterizedMethodCall"/> on the frame's thread.
  /// </summary>
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorRuntimeInvocator : IMetadataLiteInvocator<ICorValue>
  {
    [Injected] public CorDebuggerSession Session { get; protected internal set; }

    public ICorValue CallMethod(IStackFrame frame, IValueFetchOptions options, IMetadataTypeLite constructedType,
      IMetadataMethodLite method, IMetadataTypeLite[] methodTypeArguments, ICorValue thisObject, params ICorValue[] arguments)
    {
      // Only methods backed by the metadata reader can be called, because the token and the
      // declaring assembly come from it; any other lite method throws.
      if (method is not JetMetadataMethodLite jetMethod)
        throw new NotSupportedException($"Cannot call {method.Name}: it has no metadata of a loaded module");
      var declaringType = jetMethod.Method.DeclaringType;
      // The module is matched by reference to its metadata assembly object. If several loaded
      // modules share that object, the first one the manager lists wins.
      var module = Session.AppDomainsManager.GetAllModules().FirstOrDefault(m => m.Metadata?.MetadataAssembly == declaringType.Assembly)
                   ?? throw new InvalidOperationException($"No loaded module defines {declaringType.FullName}");
      var function = module.Module.GetFunctionFromToken(jetMethod.Method.Token.Value);
      var appDomain = module.AppDomain.AppDomain;
      // Type arguments are taken only when the constructed type is a metadata class type;
      // otherwise none are passed. For example, List<int> gives one argument, int, constructed in
      // the module's domain.
      var typeArgs = ((constructedType as JetMetadataTypeLite)?.MetadataType as IMetadataClassType)?.Arguments
        .Select(t => CorMetadataUtil.ConstructCorType(t, appDomain, Session, null)).ToArray() ?? Array.Empty<ICorDebugType>();
      var methodArgs = methodTypeArguments
        .Select(t => CorMetadataUtil.ConstructCorType(((JetMetadataTypeLite) t).MetadataType, appDomain, Session, null)).ToArray();
      // For an instance call, this goes first: this with arguments (a, b) gives (this, a, b). Null
      // arguments stay null.
      var args = (thisObject == null ? arguments : arguments.Prepend(thisObject)).Select(a => a?.Value).ToArray();
      var thread = frame.CallStack.Thread;
      ((IThread<ICorThread>) thread).Thread.CorDebugThread.CreateEval(out var eval).AssertSucceeded("thread.CreateEval");
      var call = new CorParameterizedMethodCall(Session, function, typeArgs, methodArgs, args, thread, options, eval);
      return SimpleCorValue.Create(Session.RuntimeInvoke(frame, call, options));
    }
  }
}
