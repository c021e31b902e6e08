namespace Mono.Debugging.Client
{
  /// <summary>
  /// The debugger host's source of debug data for a module's types and methods (symbols the IDE holds for
  /// modules whose PDB the session can't read). The program that loads the engine hands it into each session.
  /// </summary>
  public interface ITypeDebugInfoProvider
  {
  }
}
