using JetBrains.Annotations;
using JetBrains.Lifetimes;
using Mono.Debugger.Soft;
using Mono.Debugging.Client.Breakpoints;

namespace Mono.Debugging.Soft.Breakpoints
{
  /// <summary>
  /// A break event bound into one module as a request of the runtime; the request is dropped when the binding's
  /// lifetime (its break event's and its module's) ends.
  /// </summary>
  public abstract class SoftDebuggerBindingRequestBase : IBindingBreakEvent<ModuleMirror>
  {
    protected SoftDebuggerBindingRequestBase(Lifetime lifetime, [NotNull] EventRequest request, [NotNull] SoftDebuggerSession session)
    {
      Request = request;
      Session = session;
      DebuggerBreakEvent = new DebuggerBreakEvent<EventRequest>(request);
      // Once the process has exited there is no runtime left to ask.
      lifetime.OnTermination(() =>
      {
        if (!session.HasExited && request.Enabled)
          request.Disable();
      });
    }

    [NotNull]
    public EventRequest Request { get; }

    [NotNull]
    public SoftDebuggerSession Session { get; }

    public IDebuggerBreakEvent DebuggerBreakEvent { get; }

    public abstract bool IsInternalBreakEvent { get; }

    public bool Enabled
    {
      get => Request.Enabled;
      set => Request.Enabled = value;
    }

    public abstract bool Equals(IBindingBreakEvent<ModuleMirror> bindingBreakEvent);

    public abstract bool ModuleEquals(ModuleMirror module);
  }
}
