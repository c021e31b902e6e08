/*
 * Checks whether an issue payload's main text satisfies a filter predicate, using the payload
 * visitor so each payload type picks which string is tested.
 */
using System;
using DPA.Core.Model.Session;
using DPA.Core.Model.Issues;

namespace JetBrains.DPA.Ide.Core.Presentation
{
  public class IssuePayloadFilterMatcher : IIssuePayloadFilterMatcher, IIssuePayloadVisitor<bool, Func<string, bool>>
  {
    public bool Matches(IIssuePayload issuePayload, Func<string, bool> filter)
    {
      // Double dispatch: the payload calls back into the Accept overload for its own type with the
      // same filter.
      return issuePayload.Accept(this, filter);
    }

    public bool Accept(EmptyIssuePayload payload, Func<string, bool> filter)
    {
      // An empty payload has no text to test, so it never matches, whatever the filter.
      return false;
    }

    public bool Accept(AllocationIssuePayload payload, Func<string, bool> filter)
    {
      return filter(payload.AllocatedTypeName);
    }

    public bool Accept(SqlCommandTextIssuePayload payload, Func<string, bool> filter)
    {
      return filter(payload.CommandText);
    }

    public bool Accept(SqlConnectionStringIssuePayload payload, Func<string, bool> filter)
    {
      return filter(payload.ConnectionString);
    }
  }
}
