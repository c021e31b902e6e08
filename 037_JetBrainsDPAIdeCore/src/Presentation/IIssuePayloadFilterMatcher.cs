/*
 * Contract that decides whether an issue payload satisfies a string predicate used for filtering.
 */
using System;
using DPA.Core.Model.Session;

namespace JetBrains.DPA.Ide.Core.Presentation
{
  public interface IIssuePayloadFilterMatcher
  {
    bool Matches(IIssuePayload issuePayload, Func<string, bool> filter);
  }
}
