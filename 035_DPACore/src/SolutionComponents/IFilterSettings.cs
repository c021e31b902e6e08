/*
 * Exposes the current FilterState as a read-only observable property, so consumers can read it and
 * subscribe to it but cannot assign it.
 */
using DPA.Core.Processing.Impl;
using JetBrains.Annotations;
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.Application.Parts;
using JetBrains.Collections.Viewable;
using JetBrains.Diagnostics;
using JetBrains.Rider.Model;

namespace DPA.Core.SolutionComponents
{
  public interface IFilterSettings
  {
    IReadonlyProperty<FilterState> FilterState { get; }

  }
}
