// Stands in for the platform's one aspect of an icon theme: its kind, priority and value.
namespace JetBrains.Util.Icons;

public class IconThemeAspect(string kind, int priority, string value)
{
  public string Kind { get; } = kind;

  public int Priority { get; } = priority;

  public string Value { get; } = value;
}
