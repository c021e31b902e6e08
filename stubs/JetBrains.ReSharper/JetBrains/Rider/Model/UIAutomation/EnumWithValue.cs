// Stands in for the IDE's UI model of a choice: its number and its text.

namespace JetBrains.Rider.Model.UIAutomation;

public sealed record EnumWithValue(int Value, string Text);
