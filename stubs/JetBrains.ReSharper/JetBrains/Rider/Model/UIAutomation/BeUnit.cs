// Stands in for the IDE's UI model of a length in pixels.
namespace JetBrains.Rider.Model.UIAutomation;

public readonly record struct BeUnit(double Pixels);
