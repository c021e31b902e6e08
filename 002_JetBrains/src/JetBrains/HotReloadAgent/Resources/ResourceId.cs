namespace JetBrains.HotReloadAgent.Resources
{
  /// <summary>
  /// A XAML resource: the assembly that embeds it and its path there.
  /// </summary>
  public record ResourceId(string AssemblyName, string Path);
}
