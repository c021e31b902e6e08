// The covering tests popups the frontend shows.
using System;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Reflection;

namespace JetBrains.Rider.Model
{
  [RdModel]
  public class RdDotCoverCoveringTestsPopupsHost : RdReflectionBindableBase
  {
    public RdMap<Guid, RdDotCoverCoveringTestsPopupWithContext> Popups { get; }
  }
}
