/*
 * Bit flags for dotTrace filtering; each value is a distinct power of two, so values combine.
 */
using System;

namespace JetBrains.DPA.Protocol.Core
{
  [Flags]
  public enum DotTraceFilterFlags
  {
    Allocations = 1,
    UiFreeze = 2,
    OnlyRunningTime = 4
  }
}
