/*
 * Presentation choices for a designer error, sent over the protocol as an int.
 */
namespace JetBrains.ReSharper.Features.WinForms.Designer.Protocol.Model
{
  public enum ExceptionPresentation
  {
    None,
    BANNER,
    PUSH_PARENT_VIEW,
    Popup,
    AsException,
  }
}
