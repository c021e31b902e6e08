/*
 * Holds a SQL connection string as an issue payload, comparing it ordinally, hashing it with
 * HashEx.ComputeStringHash and passing itself to the matching visitor overload.
 */
using System;
using DPA.Core.Model.Session;
using DPA.Core.Util;
using JetBrains.Annotations;

namespace DPA.Core.Model.Issues
{
  public readonly struct SqlConnectionStringIssuePayload
    : IIssuePayload<SqlConnectionStringIssuePayload>, IEquatable<SqlConnectionStringIssuePayload>
  {
    public SqlConnectionStringIssuePayload(string commandString)
    {
      ConnectionString = commandString;
    }

    public string ConnectionString { get; }

    /// <summary>
    /// Any character difference, including case or spacing inside the string, makes two payloads
    /// unequal.
    /// </summary>
    public bool Equals(SqlConnectionStringIssuePayload other)
    {
      return ConnectionString == other.ConnectionString;
    }

    public override bool Equals(object obj)
    {
      return obj is SqlConnectionStringIssuePayload other && Equals(other);
    }

    public override int GetHashCode()
    {
      return HashEx.ComputeStringHash(ConnectionString);
    }

    public TOut Accept<TOut, TArgs>(IIssuePayloadVisitor<TOut, TArgs> visitor, TArgs args)
    {
      return visitor.Accept(this, args);
    }
  }
}
