namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services
{
  /// <summary>
  /// Tells the loader whether a flush has designer changes to send.
  /// </summary>
  public interface IDesignerChangeService
  {
    bool DesignerStateChanged { get; }
  }
}
