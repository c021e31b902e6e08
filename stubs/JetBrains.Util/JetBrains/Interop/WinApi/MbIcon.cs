// Stands in for the platform's message box icons.
namespace JetBrains.Interop.WinApi
{
  public enum MbIcon
  {
    NONE,
    INFORMATION,
    WARNING,
    ERROR,
    QUESTION
  }
}
