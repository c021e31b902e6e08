// Stands in for the host platform's description of one entry of a settings key.
using System;

namespace JetBrains.Application.Settings;

public record SettingsEntry(Type KeyType, string Name);
