using JetBrains.Application;
using JetBrains.Application.Parts;

namespace JetBrains.dotCover.EntryPoints.Common.Options
{
  /// <summary>
  /// Provides host/context information for both Standalone UI and VS UI
  /// </summary>
  [ShellComponent(Instantiation.ContainerAsyncPrimaryThread)]
  public class DotCoverOptionsPageContext
  {
    /// <summary>
    /// Every flag defaults to false; a host-specific subclass overrides the one that applies.
    /// </summary>
    public virtual bool IsRider => false;
    public virtual bool IsVisualStudio => false;

    public virtual bool IsStandalone => false;
  }
}
