// Stands in for the IDE's protocol model of the action a notification offers, with its data-context values.
namespace JetBrains.Rider.Model.Notifications;

public sealed record NotificationAction(string ActionId, string Text, IntDataCtxVal[] IntValues, StringDataCtxVal[] StringValues,
  BooleanDataCtxVal[] BooleanValues);
