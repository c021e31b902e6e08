using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Globalization;
using System.Linq;
using System.Resources;
using JetBrains.Collections.Viewable;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services.Resources;
using JetBrains.ReSharper.Features.WinForms.Designer.Protocol.Model;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services
{
  /// <summary>
  /// The form's resx files by culture, as the IDE sent them; a culture without one gets an empty file when written.
  /// Flush hands out the files written since the last flush.
  /// </summary>
  public class JetResourceService : IResourceService
  {
    private readonly Dictionary<CultureInfo, ResourceFile> myFiles;
    private readonly IViewableProperty<ExternalDesignerState> myDesignerState;
    private readonly System.IServiceProvider myServiceProvider;

    public JetResourceService(Dictionary<CultureInfo, ResourceFile> files, IViewableProperty<ExternalDesignerState> designerState, System.IServiceProvider serviceProvider)
    {
      myFiles = files;
      myDesignerState = designerState;
      myServiceProvider = serviceProvider;
    }

    public IResourceReader? GetResourceReader(CultureInfo info) => myFiles.TryGetValue(info, out var file) ? file.GetReader(myServiceProvider) : null;

    public IResourceWriter GetResourceWriter(CultureInfo info)
    {
      if (!myFiles.TryGetValue(info, out var file))
        myFiles[info] = file = new ResourceFile(myDesignerState);
      return file.GetWriter();
    }

    public List<DesignerResourceFile> Flush() =>
      myFiles.Where(f => f.Value.State == ResourceFile.ResourceState.Dirty).Select(f => new DesignerResourceFile(f.Key.Name, f.Value.Buffer)).ToList();
  }
}
