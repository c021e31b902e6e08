// Stands in for the IDE's item of a string list with check boxes.

namespace JetBrains.IDE.UI.Options;

public sealed class StringListItem
{
  public StringListItem(BeStringList list, string value, bool isChecked)
  {
    List = list;
    Value = value;
    Checked = isChecked;
  }

  public BeStringList List { get; }

  public string Value { get; }

  public bool Checked { get; }
}
