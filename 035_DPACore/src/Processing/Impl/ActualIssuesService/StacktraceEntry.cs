/*
 * A mutable value type that pairs a module's name and MVID with a method's name and long hash, all
 * as public fields.
 */
using System;

namespace DPA.Core.Processing.Impl.ActualIssuesService
{
  public struct StacktraceEntry
  {
    public string ModuleName;
    public Guid ModuleMVID;
    public string MethodName;
    public long MethodHash;
  }
}
