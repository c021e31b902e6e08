/*
 * Holds one value per IssueType in an array indexed by the enum's integer value and sized to cover
 * values 0 through MaxIssueTypeValue.
 */
using System.Collections.Generic;
using DPA.Core.Model;
using JetBrains.Util;

namespace DPA.Core.Assembler
{
  public readonly struct IssueTypeVector<T>
  {
    private readonly T[] myEntries;


    public IssueTypeVector()
    {
      myEntries = new T[IssueTypeEx.MaxIssueTypeValue + 1];
    }


    /// <summary>
    /// Returns a ref to the slot, so callers can assign through the indexer.
    /// </summary>
    public ref T this[IssueType issueType] => ref myEntries[(int)issueType];


    public ICollection<T> AllEntries => myEntries.WhereNotNull();
  }
}
