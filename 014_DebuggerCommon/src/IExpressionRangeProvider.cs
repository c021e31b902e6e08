namespace Debugger.Common
{
  /// <summary>
  /// The debugger host's source of expression ranges in a document (the IDE parses the code). The program that
  /// loads the engine hands it into each session.
  /// </summary>
  public interface IExpressionRangeProvider
  {
  }
}
