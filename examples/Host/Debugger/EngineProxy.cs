// The engine's objects (session, module) as the host plays them: only the members the host answers work, others throw.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Host.Debugger
{
  public class EngineProxy : DispatchProxy
  {
    private readonly Dictionary<string, Func<object[], object>> myAnswers = new();

    /// <summary>An object of interface <typeparamref name="T"/> whose members named in <paramref name="answers"/> work.</summary>
    public static T Create<T>(Dictionary<string, Func<object[], object>> answers)
    {
      var proxy = DispatchProxy.Create<T, EngineProxy>();
      foreach (var (name, answer) in answers) ((EngineProxy) (object) proxy).myAnswers[name] = answer;
      return proxy;
    }

    protected override object Invoke(MethodInfo targetMethod, object[] args) =>
      myAnswers.TryGetValue(targetMethod.Name, out var answer)
        ? answer(args)
        : throw new NotSupportedException($"The host's engine does not play {targetMethod.DeclaringType?.Name}.{targetMethod.Name}");
  }
}
