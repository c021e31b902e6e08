/*
 * Adds no behavior to DotCoverOptionsPageAttribute; only its distinct type marks the filtering and
 * general pages.
 */
using System;
using JetBrains.Annotations;

namespace JetBrains.dotCover.EntryPoints.Common.Options
{
  public class DotCoverStandaloneCompatibleOptionsPageAttribute : DotCoverOptionsPageAttribute
  {
    public DotCoverStandaloneCompatibleOptionsPageAttribute([NotNull] string id, Type typeOfIcon)
      : base(id, typeOfIcon)
    {
    }
  }
}
