namespace Mono.Debugging.Client
{
  /// <summary>
  /// The debugger host's check of a source file against the hash its PDB records. The program that loads the
  /// engine hands it into each session.
  /// </summary>
  public interface ISourceHashCheckerProvider
  {
  }
}
