// Stands in for the memory profiler's notification action: the action's id and text, and the data-context values it runs with.
using System.Collections.Generic;

namespace JetBrains.dotMemory.Presentation.Standalone.Notifications;

public readonly record struct NotificationAction(string ActionId, string Text,
  IReadOnlyList<(string property, int value)> IntDataContextParams,
  IReadOnlyList<(string property, string value)> StringDataContextParams,
  IReadOnlyList<(string property, bool value)> BoolDataContextParams);
