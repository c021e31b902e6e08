using System;

namespace DPA.Core.Model.Session
{
  /// <summary>
  /// An issue payload that compares with payloads of its own type, so equal payloads on equal
  /// stacks make one issue.
  /// </summary>
  public interface IIssuePayload<T> : IIssuePayload, IEquatable<T>
  {
  }
}
