// Stands in for the IDE's read lock cookie: the read lock is not modelled, the cookie only marks the scope.
using System;

namespace JetBrains.ReSharper.Resources.Shell;

public sealed class ReadLockCookie : IDisposable
{
  public static ReadLockCookie Create() => new();

  public void Dispose()
  {
  }
}
