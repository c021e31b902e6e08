// Stands in for the host platform's description of a settings entry holding values by index.
using System;

namespace JetBrains.Application.Settings;

public record SettingsIndexedEntry(Type KeyType, string Name) : SettingsEntry(KeyType, Name);
