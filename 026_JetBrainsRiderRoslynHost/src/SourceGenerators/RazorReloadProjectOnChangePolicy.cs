/*
 * Asks for a project reload only when the changed item is a project file that is a Razor
 * component, and only in a project that resolves and is a Razor SDK project.
 */
using JetBrains.Application;
using JetBrains.Application.Parts;
using JetBrains.DocumentManagers.Transactions.ProjectHostActions;
using JetBrains.ProjectModel;
using JetBrains.Rider.Backend.Features.ProjectModel.Xamarin;
using JetBrains.Roslyn.Host.Utils;

namespace JetBrains.Rider.Roslyn.Host.SourceGenerators
{
  [ShellComponent(Instantiation.DemandAnyThreadUnsafe)]
  public class RazorReloadProjectOnChangePolicy : IReloadProjectOnChangePolicy
  {
    public bool ShouldReload(IProjectItem projectItem)
    {
      var project = projectItem.GetProject();
      if (project == null || !XamarinUtils.IsRazorSdkProject(project))
        return false;

      // Items that are not project files, such as folders, never trigger a reload, even inside a
      // Razor SDK project.
      return projectItem is IProjectFile file && file.IsRazorComponent();
    }
  }
}
