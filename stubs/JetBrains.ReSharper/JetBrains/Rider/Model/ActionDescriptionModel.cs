// Stands in for the IDE's protocol model of an action as the frontend shows it: its id and shortcut text.
namespace JetBrains.Rider.Model;

public sealed record ActionDescriptionModel(string ActionId, string? ShortcutText);
