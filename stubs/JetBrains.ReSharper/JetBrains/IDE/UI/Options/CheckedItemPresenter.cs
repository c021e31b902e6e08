// Stands in for the IDE's item of a checked list bound to an indexed setting (its text and check box).
namespace JetBrains.IDE.UI.Options;

public sealed class CheckedItemPresenter
{
  public CheckedItemPresenter(BeStringList list, string value, bool isChecked)
  {
    List = list;
    Value = value;
    Checked = isChecked;
  }

  public BeStringList List { get; }

  public string Value { get; }

  public bool Checked { get; }
}
