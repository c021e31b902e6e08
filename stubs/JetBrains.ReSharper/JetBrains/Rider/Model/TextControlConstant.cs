// Stands in for the IDE's protocol description of an editor handed to an action.

namespace JetBrains.Rider.Model;

public class TextControlConstant : RdDataConstant
{
  public TextControlConstant(TextControlId id) => Id = id;

  public TextControlId Id { get; }
}
