// A covering test: its session and its element.
using System;

namespace JetBrains.Rider.Model
{
  public sealed record RdDotCoverCoveringTestId(Guid SessionId, int ElementId);
}
