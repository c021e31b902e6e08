namespace JetBrains.Rider.Model.HotReloadAgentModel
{
  /// <summary>
  /// New content of a XAML resource, sent by the IDE when the file is edited.
  /// </summary>
  public class RdXamlUpdate
  {
    public RdXamlUpdate(string assemblyName, string resourcePath, string content)
    {
      AssemblyName = assemblyName;
      ResourcePath = resourcePath;
      Content = content;
    }

    public string AssemblyName { get; }

    public string ResourcePath { get; }

    public string Content { get; }
  }
}
