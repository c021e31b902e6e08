/*
 * Carries the allocated type name as an issue payload, with equality on the name and visitor
 * dispatch.
 */
using System;
using DPA.Core.Model.Session;
using DPA.Core.Util;

namespace DPA.Core.Model.Issues
{
  public readonly struct AllocationIssuePayload
    : IIssuePayload<AllocationIssuePayload>, IEquatable<AllocationIssuePayload>
  {
    public AllocationIssuePayload(string allocatedTypeName)
    {
      AllocatedTypeName = allocatedTypeName;
    }

    public string AllocatedTypeName { get; }

    /// <summary>
    /// Compares names with ordinal string equality, so two null names are equal.
    /// </summary>
    public bool Equals(AllocationIssuePayload other)
    {
      return AllocatedTypeName == other.AllocatedTypeName;
    }

    public override bool Equals(object obj)
    {
      return obj is AllocationIssuePayload other && Equals(other);
    }

    public override int GetHashCode()
    {
      return HashEx.ComputeStringHash(AllocatedTypeName);
    }

    /// <summary>
    /// Passes itself to the visitor overload for AllocationIssuePayload and returns whatever that
    /// overload returns.
    /// </summary>
    public TOut Accept<TOut, TArgs>(IIssuePayloadVisitor<TOut, TArgs> visitor, TArgs args)
    {
      return visitor.Accept(this, args);
    }
  }
}
