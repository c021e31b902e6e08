// Stands in for the IDE's UI model of one severity a severity control offers, with its colour.

namespace JetBrains.Rider.Model.UIAutomation;

public sealed record SeverityElement(EnumWithValue Value, RdColor Color);
