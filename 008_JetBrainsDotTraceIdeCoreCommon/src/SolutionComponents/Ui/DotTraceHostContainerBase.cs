using JetBrains.Annotations;
using JetBrains.ProjectModel;
using JetBrains.Rider.Model;

namespace JetBrains.DotTrace.Ide.Core.Common.SolutionComponents.Ui;

/// <summary>
/// RD host container to prevent loading of whole DotTraceHost instance
/// and try to renew ret model instead
/// </summary>
[SolutionComponent]
public class DotTraceHostContainerBase
{
  /// <summary>
  /// <see cref="DotTraceHost"/> instance once it created and activated
  /// </summary>
  [CanBeNull]
  public DotTraceHost RdHost { get; protected set; }
}
