using System.Reflection;

namespace JetBrains.HotReloadAgent.Resources
{
  /// <summary>
  /// The UI framework's request for a XAML resource, made while the instance loads it.
  /// </summary>
  public class ResourceLoadingQueryAdapter
  {
    public AssemblyName AssemblyName { get; set; }

    public string ResourcePath { get; set; }

    public object Instance { get; set; }
  }
}
