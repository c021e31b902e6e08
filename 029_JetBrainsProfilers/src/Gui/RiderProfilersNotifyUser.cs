/*
 * Forwards dotMemory notifications to Rider by turning each one into a NotificationModel and
 * firing it on the notifications model's signal. When a notification carries an action, its id,
 * text and its integer, string and boolean data-context parameters are copied into a Rider
 * NotificationAction. Otherwise the model gets no action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.dotMemory.Presentation.Standalone.Notifications;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model;
using JetBrains.Rider.Model.Notifications;
using DmNotificationAction = JetBrains.dotMemory.Presentation.Standalone.Notifications.NotificationAction;
using NotificationAction = JetBrains.Rider.Model.Notifications.NotificationAction;

namespace JetBrains.Profilers.Gui;

public class RiderProfilersNotifyUser(
  [NotNull] NotificationsModel notificationsModel
) : INotifyUser
{
  /// <summary>
  /// A null model fails at construction with ArgumentNullException rather than later, on the first
  /// notification.
  /// </summary>
  private readonly NotificationsModel myNotificationsModel = notificationsModel ?? throw new ArgumentNullException(nameof (notificationsModel));

  public void AddNotification(Lifetime lifetime, Notification notification)
  {
    NotificationAction notificationAction = null;
    if (notification.NotificationAction.HasValue)
    {
      DmNotificationAction dmNotificationAction = notification.NotificationAction.Value;
      // Each (property, value) pair becomes one typed value in the same order; an empty list gives
      // an empty array.
      IntDataCtxVal[] intParams = dmNotificationAction.IntDataContextParams.Select<(string property, int value), IntDataCtxVal>(x => new IntDataCtxVal(x.property, x.value)).ToArray<IntDataCtxVal>();
      StringDataCtxVal[] stringParams = dmNotificationAction.StringDataContextParams.Select<(string property, string value), StringDataCtxVal>(x => new StringDataCtxVal(x.property, x.value)).ToArray<StringDataCtxVal>();
      BooleanDataCtxVal[] boolParams = dmNotificationAction.BoolDataContextParams.Select<(string property, bool value), BooleanDataCtxVal>(x => new BooleanDataCtxVal(x.property, x.value)).ToArray<BooleanDataCtxVal>();
      notificationAction = new NotificationAction(dmNotificationAction.ActionId, dmNotificationAction.Text, intParams, stringParams, boolParams);
    }
    // The model has no project id, the INFO type and an empty hyperlink list; menu text and
    // tooltip are converted to strings.
    NotificationModel notificationModel = new NotificationModel((RdProjectId) null, notification.MenuText.ToString(), notification.Tooltip.ToString(), true, RdNotificationEntryType.INFO, new List<NotificationHyperlink>(), notificationAction: notificationAction);
    this.myNotificationsModel.NotificationSignal.Fire(notificationModel);
  }
}
