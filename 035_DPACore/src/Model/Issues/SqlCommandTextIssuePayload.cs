/*
 * Holds SQL command text as an issue payload, equal when the texts match ordinally, hashed with
 * HashEx.ComputeStringHash, and dispatched to visitors by its own type.
 */
using System;
using DPA.Core.Model.Session;
using DPA.Core.Util;

namespace DPA.Core.Model.Issues
{
  public readonly struct SqlCommandTextIssuePayload
    : IIssuePayload<SqlCommandTextIssuePayload>, IEquatable<SqlCommandTextIssuePayload>
  {
    public SqlCommandTextIssuePayload(string commandText)
    {
      CommandText = commandText;
    }

    public string CommandText { get; }

    /// <summary>
    /// Comparison is case-sensitive, so "select 1" and "SELECT 1" are different payloads.
    /// </summary>
    public bool Equals(SqlCommandTextIssuePayload other)
    {
      return CommandText == other.CommandText;
    }

    public override bool Equals(object obj)
    {
      return obj is SqlCommandTextIssuePayload other && Equals(other);
    }

    public override int GetHashCode()
    {
      return HashEx.ComputeStringHash(CommandText);
    }

    public TOut Accept<TOut, TArgs>(IIssuePayloadVisitor<TOut, TArgs> visitor, TArgs args)
    {
      return visitor.Accept(this, args);
    }
  }
}
