using System.Collections.Generic;
using System.Linq;
using JetBrains.Collections.Viewable;
using JetBrains.ReSharper.Features.WinForms.Designer.Protocol.Model;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services.Resources
{
  /// <summary>
  /// The project's resx files (the ones with a strongly typed class), and the files the resource editor adds to
  /// them, which the IDE copies into the project.
  /// </summary>
  public class JetProjectResourceService
  {
    private readonly List<ProjectResourceFile> myFiles;
    private readonly ISignal<AddedProjectResource> myAddProjectResourceItem;

    public JetProjectResourceService(ProjectResourceInfo[] resources, string projectFolder, ISignal<AddedProjectResource> addProjectResourceItem)
    {
      myFiles = resources.Select(r => new ProjectResourceFile(r.Content, r.RelativePath, r.StrongTypeName, projectFolder)).ToList();
      myAddProjectResourceItem = addProjectResourceItem;
    }

    public IEnumerable<ProjectResourceFile> GetAllProjectResourceFiles() => myFiles;

    public ProjectResourceFile? GetProjectResourceFile(string strongTypeName) => myFiles.FirstOrDefault(f => f.StrongTypeName == strongTypeName);

    public void AddProjectResourceItem(CreatedProjectResource resource) =>
      myAddProjectResourceItem.Fire(new AddedProjectResource(resource.ResourcePath, resource.ResourceName, resource.File.RelativePath, resource.TypeName));
  }
}
