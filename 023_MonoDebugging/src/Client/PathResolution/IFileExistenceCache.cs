namespace Mono.Debugging.Client.PathResolution
{
  /// <summary>
  /// Answers whether a file exists on this machine, remembering each answer.
  /// </summary>
  public interface IFileExistenceCache
  {
    bool ExistsFile(string path);
  }
}
