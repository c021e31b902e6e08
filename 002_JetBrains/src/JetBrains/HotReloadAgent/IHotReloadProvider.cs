using JetBrains.HotReloadAgent.Resources;

namespace JetBrains.HotReloadAgent
{
  /// <summary>
  /// Reloads the objects built from a XAML resource once its new content is known.
  /// </summary>
  public interface IHotReloadProvider
  {
    IHotReloadSender Sender { get; set; }

    void Reload(ResourceId id);
  }
}
