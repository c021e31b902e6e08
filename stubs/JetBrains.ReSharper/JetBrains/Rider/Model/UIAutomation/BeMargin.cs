// Stands in for the IDE's UI model of the space around a control.
namespace JetBrains.Rider.Model.UIAutomation;

public sealed record BeMargin(int Left, int Top, int Right, int Bottom);
