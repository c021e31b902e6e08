// Stands in for the out-of-process UI framework's kinds of UI process: which IDE hosts it and how it may render.
using System;

namespace JetBrains.AvaloniaExternal.Backend;

[Flags]
public enum ExternalProcessKind
{
  None = 0,
  Rider = 1,
  AllowGpuRenderer = 2,
}
