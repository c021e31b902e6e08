namespace DPA.Core.PsiComponents
{
  /// <summary>
  /// The highlighting group of the DPA highlightings in the editor.
  /// </summary>
  public sealed class DpaErrors
  {
  }
}
