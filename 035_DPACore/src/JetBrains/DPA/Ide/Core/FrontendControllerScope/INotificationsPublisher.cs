/*
 * Declares two user notifications: a fixed insufficient-resource ETW notice and a message box
 * whose title and text the caller supplies.
 */
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.Application.Parts;

namespace JetBrains.DPA.Ide.Core.FrontendControllerScope
{
  public interface INotificationsPublisher
  {
    void ShowInsufficientResourceEtwNotification();
    void ShowMessageBox(string title, string message);
  }
}
