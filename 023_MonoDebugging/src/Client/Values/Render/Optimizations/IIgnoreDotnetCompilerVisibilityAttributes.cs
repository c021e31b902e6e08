namespace Mono.Debugging.Client.Values.Render.Optimizations
{
  /// <summary>
  /// Marks a value reference whose member is shown whatever visibility attributes the compiler put on it.
  /// </summary>
  public interface IIgnoreDotnetCompilerVisibilityAttributes
  {
  }
}
