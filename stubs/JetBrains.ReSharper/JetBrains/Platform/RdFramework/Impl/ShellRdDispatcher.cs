// Stands in for the IDE backend's dispatcher of the protocol thread; the host plays that thread, so queued work runs at once.
using System;
using JetBrains.Application;

namespace JetBrains.Platform.RdFramework.Impl;

[ShellComponent]
public class ShellRdDispatcher
{
  public void Queue(Action action) => action();
}
