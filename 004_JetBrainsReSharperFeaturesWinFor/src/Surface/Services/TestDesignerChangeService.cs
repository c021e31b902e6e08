namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services
{
  /// <summary>
  /// In tests every flush sends its update, changed or not.
  /// </summary>
  public class TestDesignerChangeService : JetDesignerChangeService
  {
    public TestDesignerChangeService(Surface.JetDesignSurface surface) : base(surface)
    {
    }

    public override bool DesignerStateChanged => true;
  }
}
