// Stands in for the IDE's UI model of one side of a control's margin.
namespace JetBrains.Rider.Model.UIAutomation;

public record BeMarginItem(BeMarginType Type, int Size);
