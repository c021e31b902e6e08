/*
 * Supplies overridable IDE-specific behaviour with conservative defaults: no action transformer,
 * no ETW-install action, and no Rider mode.
 */
using JetBrains.Annotations;
using JetBrains.IDE.UI;
using JetBrains.ProjectModel;

namespace JetBrains.DPA.Ide.Core.SolutionComponents
{
  [SolutionComponent]
  public class IdeCustomization
  {
    /// <summary>
    /// Callers must handle null, which is the default when no override supplies a transformer.
    /// </summary>
    [CanBeNull]
    public virtual ActionModelTransformer GetActionTransformer()
    {
      return null;
    }
    public virtual bool IsInstallETWActionAvailable()
    {
      return false;
    }

    public virtual bool IsRider()
    {
      return false;
    }
  }
}
