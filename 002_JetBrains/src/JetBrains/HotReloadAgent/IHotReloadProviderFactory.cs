namespace JetBrains.HotReloadAgent
{
  /// <summary>
  /// Makes the UI framework's hot-reload provider; a non-null compatibility answer says why the app can't be reloaded.
  /// </summary>
  public interface IHotReloadProviderFactory
  {
    string CheckCompatibility();

    IHotReloadProvider CreateProvider();
  }
}
