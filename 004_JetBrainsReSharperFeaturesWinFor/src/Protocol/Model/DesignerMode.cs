/*
 * Names the designer's mode: WinForms or Extended.
 */
namespace JetBrains.ReSharper.Features.WinForms.Designer.Protocol.Model
{
  public enum DesignerMode
  {
    WinForms,
    Extended,
  }
}
