namespace Debugger.Common.EnC
{
  /// <summary>
  /// One edit-and-continue update, handed on to the symbol readers of a module.
  /// </summary>
  public class EnCDelta
  {
  }
}
