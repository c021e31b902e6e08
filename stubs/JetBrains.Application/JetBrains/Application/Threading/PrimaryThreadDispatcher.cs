// Stands in for the host platform's dispatcher of the primary thread: the host here plays that thread, so an action runs at once.
using System;

namespace JetBrains.Application.Threading;

public sealed class PrimaryThreadDispatcher
{
  public static readonly PrimaryThreadDispatcher Instance = new();

  public void Invoke(string name, Action action) => action();
}
