/*
 * Shows an error text in a notification that carries the integration's display name and is scoped
 * to the solution's Rd project id.
 */
using System.Collections.Generic;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Feature.Services.Protocol;
using JetBrains.DotTrace.DataStructures.Resources;
using JetBrains.Rider.Model.Notifications;

namespace JetBrains.DotTrace.Ide.Rider.SolutionComponents.Local.Snapshot
{
  public static class Notifications
  {
    public static void ShowIncompatibleDotTraceVersionError(ISolution solution,
      NotificationsModel notificationsModel,
      string errorRichText)
    {
      // The entry is typed INFO and has an empty hyperlink list, so the notification offers no
      // links.
      var notification = new NotificationModel(solution.GetRdProjectId(),
        UIResources.RiderIntegrationPresentableName,
        errorRichText,
        true,
        RdNotificationEntryType.INFO,
        new List<NotificationHyperlink>(),
        null,
        null);
      notificationsModel.Notification(notification);
    }
  }
}
