// Stands in for the IDE's status bar text.
namespace JetBrains.Application.StdApplicationUI.StatusBars;

public interface IStatusBar
{
  void ClearText();

  void SetText(string text, bool important);
}
