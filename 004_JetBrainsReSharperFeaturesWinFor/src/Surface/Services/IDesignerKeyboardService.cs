using System.Windows.Forms;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services
{
  /// <summary>
  /// Runs the designer command bound to a key.
  /// </summary>
  public interface IDesignerKeyboardService
  {
    void HandleKey(Keys keyCode);
  }
}
