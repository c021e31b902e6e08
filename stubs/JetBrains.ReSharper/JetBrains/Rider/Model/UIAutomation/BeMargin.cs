// Stands in for the IDE's UI model of the space around a control.
namespace JetBrains.Rider.Model.UIAutomation;

public record BeMargin(BeUnit Left, BeUnit Top, BeUnit Right, BeUnit Bottom);
