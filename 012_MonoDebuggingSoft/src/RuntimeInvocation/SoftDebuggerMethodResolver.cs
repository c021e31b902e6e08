using System.Collections.Concurrent;
using Mono.Debugger.Soft;
using Mono.Debugging.Autofac;
using Mono.Debugging.Evaluation.RuntimeInvocation;

namespace Mono.Debugging.Soft.RuntimeInvocation
{
  /// <summary>The runtime's methods found for evaluations, by application domain (its mirror id) and method name.</summary>
  [DebuggerSessionComponent(typeof(SoftDebuggerType))]
  public class SoftDebuggerMethodResolver : IDebuggerMethodResolver
  {
    private readonly ConcurrentDictionary<long, ConcurrentDictionary<string, MethodMirror>> myMethodsByDomain = new();

    /// <summary>Forgets the domain's methods: an assembly loaded into it may hold better matches.</summary>
    public void ResetCache(AppDomainMirror domain) => myMethodsByDomain.TryRemove(domain.Id, out _);
  }
}
