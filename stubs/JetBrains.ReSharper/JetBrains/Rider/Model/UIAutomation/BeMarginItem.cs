// Stands in for the IDE's UI model of one side of a control's margin.
namespace JetBrains.Rider.Model.UIAutomation;

public readonly record struct BeMarginItem(BeMarginType Type, double Value);
