namespace DPA.Core.Assembler
{
  /// <summary>
  /// The solution-wide DPA scope.
  /// </summary>
  public interface ISolutionScope
  {
  }
}
