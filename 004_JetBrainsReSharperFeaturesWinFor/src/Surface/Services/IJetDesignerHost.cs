using System.ComponentModel.Design;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services
{
  /// <summary>
  /// The designer host that the surface hands out to most callers (see ProxyIDesignerHost).
  /// </summary>
  public interface IJetDesignerHost : IDesignerHost
  {
  }
}
