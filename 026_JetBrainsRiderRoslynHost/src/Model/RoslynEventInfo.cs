/*
 * One entry of LastEvents: a Roslyn event with its details.
 */
using JetBrains.Roslyn.Common.Models;

namespace JetBrains.Rider.Model
{
  public sealed record RoslynEventInfo(RoslynEvent Event, string Details);
}
