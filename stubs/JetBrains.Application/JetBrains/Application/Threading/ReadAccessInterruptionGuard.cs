// Stands in for the host platform's guard that turns off read-access interruption checks in a scope; nothing interrupts here.
using System;
using JetBrains.Lifetimes;

namespace JetBrains.Application.Threading;

public static class ReadAccessInterruptionGuard
{
  public static IDisposable DisableChecks(string reason) => new LifetimeDefinition();
}
