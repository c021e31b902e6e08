// Stands in for the IDE's windowless text control shown in popups (captions, banners).
namespace JetBrains.Application.UI.Controls;

public class WindowlessControlAutomation
{
  private WindowlessControlAutomation(string text) => Text = text;

  public string Text { get; }

  public static WindowlessControlAutomation Create(string text) => new(text);

  public override string ToString() => Text;
}
