using JetBrains.HotReloadAgent.Resources;

namespace JetBrains.HotReloadAgent
{
  /// <summary>
  /// Reloads every live object tracked for a resource: objects of the framework's own kinds (applications,
  /// dictionaries) through <see cref="ReloadSpecialObject"/>, then each of them as a view.
  /// </summary>
  public abstract class HotReloadProviderBase : IHotReloadProvider
  {
    public IHotReloadSender Sender { get; set; }

    public void Reload(ResourceId id)
    {
      foreach (var obj in XamlResourceProvider.GetTrackedObjects(id))
      {
        ReloadSpecialObject(obj, id);
        ReloadView(obj);
      }
    }

    protected abstract void ReloadSpecialObject(object obj, ResourceId id);

    protected abstract void ReloadView(object view);
  }
}
