/*
 * Issue payload with no data: every instance equals every other and hashes to 0, so all empty
 * payloads act as one key.
 */
using System;
using DPA.Core.Model.Session;

namespace DPA.Core.Model.Issues
{
  public readonly struct EmptyIssuePayload : IIssuePayload<EmptyIssuePayload>, IEquatable<EmptyIssuePayload>
  {
    public bool Equals(EmptyIssuePayload other)
    {
      return true;
    }

    public override bool Equals(object obj)
    {
      return obj is EmptyIssuePayload;
    }

    public override int GetHashCode()
    {
      return 0;
    }

    /// <summary>
    /// Dispatches to the visitor overload for EmptyIssuePayload.
    /// </summary>
    public TOut Accept<TOut, TArgs>(IIssuePayloadVisitor<TOut, TArgs> visitor, TArgs args)
    {
      return visitor.Accept(this, args);
    }
  }
}
