namespace JetBrains.HotReloadAgent.Resources
{
  /// <summary>
  /// The XAML to load in place of the embedded resource.
  /// </summary>
  public class ResourceLoadingResponseAdapter
  {
    public string ResourceContent { get; set; }
  }
}
