// Stands in for the IDE's UI model of the kinds of a control's fixed size.
namespace JetBrains.Rider.Model.UIAutomation;

public enum BeControlSizeType
{
  Auto,
  Small,
  Absent,
  Constant,
  Height,
  Height26,
  Width200,
  ElementDefaultSize,
}
