// Stands in for the IDE's UI model of a column's width.
namespace JetBrains.Rider.Model.UIAutomation;

public readonly record struct BeUnitSize(BeSizingType Type, int Value);
