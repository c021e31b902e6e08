/*
 * Lists the manager's break events that are catchpoints, skipping every other kind.
 */
using System.Collections.Generic;
using System.Linq;
using Mono.Debugging.Client;
using Mono.Debugging.Client.Breakpoints;

namespace Mono.Debugging.Utils;

public static class BreakpointsManagerUtil
{
  public static IEnumerable<Catchpoint> GetCatchpoints(this IBreakpointsManager manager) => manager.BreakEvents.OfType<Catchpoint>();
}
