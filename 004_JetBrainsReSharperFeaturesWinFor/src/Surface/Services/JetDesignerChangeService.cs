using System.ComponentModel.Design;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services
{
  /// <summary>
  /// Counts a component added, removed, renamed or changed as a designer change; reading DesignerStateChanged
  /// answers whether one came since the last read.
  /// </summary>
  public class JetDesignerChangeService : IDesignerChangeService
  {
    private bool myChanged;

    public JetDesignerChangeService(Surface.JetDesignSurface surface)
    {
      if (surface.GetService(typeof(IComponentChangeService)) is not IComponentChangeService changeService)
        return;
      changeService.ComponentAdded += (_, _) => myChanged = true;
      changeService.ComponentRemoved += (_, _) => myChanged = true;
      changeService.ComponentRename += (_, _) => myChanged = true;
      changeService.ComponentChanged += (_, _) => myChanged = true;
    }

    public virtual bool DesignerStateChanged
    {
      get
      {
        var changed = myChanged;
        myChanged = false;
        return changed;
      }
    }
  }
}
