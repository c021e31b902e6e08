// Stands in for the IDE's UI model of a control's fixed size.
namespace JetBrains.Rider.Model.UIAutomation;

public record BeControlSize(BeControlSizeType Width, BeControlSizeType Height);
