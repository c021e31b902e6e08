using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.Application.Parts;
using JetBrains.ReSharper.Feature.Services.Intentions;
using JetBrains.ReSharper.Resources.Shell;

namespace JetBrains.DPA.Ide.Core.FrontendControllerScope
{
  /// <summary>
  /// Notifications shown to the user.
  /// </summary>
  public interface INotificationsPublisher
  {
    /// <summary>
    /// Shown when ETW lacks resources.
    /// </summary>
    void ShowInsufficientResourceEtwNotification();
    void ShowMessageBox(string title, string message);
  }
}
