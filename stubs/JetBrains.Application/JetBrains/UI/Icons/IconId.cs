// Stands in for the host platform's identity of an icon.

namespace JetBrains.UI.Icons;

public class IconId
{
  public IconId(string name) => Name = name;

  public string Name { get; }

  public override string ToString() => Name;
}
