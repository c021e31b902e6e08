/*
 * Plain data holders for issue filtering. IssueFilter holds four name parts: process, module,
 * namespace-and-type and method. FilterState pairs include and exclude filter lists. Neither type
 * does any matching itself.
 */
using System.Collections.Generic;
using JetBrains.Annotations;

namespace DPA.Core.Processing.Impl
{
  public class IssueFilter
  {
    [NotNull] public readonly string ProcessName;
    [NotNull] public readonly string ModuleName;
    [NotNull] public readonly string NamespaceAndType;
    [NotNull] public readonly string MethodName;

    public IssueFilter([NotNull] string processName, [NotNull] string moduleName, [NotNull] string namespaceAndType, [NotNull] string methodName)
    {
      this.ProcessName = processName;
      this.ModuleName = moduleName;
      this.NamespaceAndType = namespaceAndType;
      this.MethodName = methodName;
    }

    /// <summary>
    /// Values are wrapped in backticks so empty or space-padded parts stay visible in logs.
    /// </summary>
    public override string ToString()
    {
      return $"ProcessName: `{ProcessName}`, ModuleName: `{ModuleName}`, NamespaceAndType: `{NamespaceAndType}`, MethodName: `{MethodName}`";
    }
  }

  public class FilterState
  {
    [NotNull]
    public IReadOnlyList<IssueFilter> Include { get; }
    [NotNull]
    public IReadOnlyList<IssueFilter> Exclude { get; }

    public FilterState([NotNull] IReadOnlyList<IssueFilter> include, [NotNull] IReadOnlyList<IssueFilter> exclude)
    {
      Include = include;
      Exclude = exclude;
    }

    /// <summary>
    /// Reports only the list sizes, not the filters themselves.
    /// </summary>
    public override string ToString()
    {
      return $"Include.Count: {Include.Count}, Exclude.Count: {Exclude.Count}";
    }
  }
}
