// Stands in for the host platform's message boxes: with no window to show, the text goes to the error output and a question is answered no.
using System;

namespace JetBrains.Util;

public static class MessageBox
{
  public static void ShowError(string text) => Console.Error.WriteLine(text);

  public static bool ShowYesNo(string text)
  {
    Console.Error.WriteLine(text);
    return false;
  }

  public static bool ShowYesNo(string text, string caption, bool defaultButton = true) => ShowYesNo(text);
}
