// Stands in for the protocol framework's PrettyPrinter: builds indented, multi-line text of protocol values.
using System;
using System.Text;

namespace JetBrains.Rd.Util
{
  public class PrettyPrinter
  {
    private readonly StringBuilder myBuilder = new StringBuilder();
    private int myIndent;
    private bool myLineStart = true;

    protected virtual string NewLine => Environment.NewLine;

    public void Print(string text)
    {
      if (myLineStart && text.Length > 0)
      {
        if (NewLine.Length > 0) myBuilder.Append(' ', myIndent * 2);
        myLineStart = false;
      }
      myBuilder.Append(text);
    }

    public void Println(string text = "")
    {
      Print(text);
      myBuilder.Append(NewLine);
      myLineStart = true;
    }

    public IDisposable IndentCookie()
    {
      myIndent++;
      return new Cookie(() => myIndent--);
    }

    public override string ToString() => myBuilder.ToString();

    private sealed class Cookie : IDisposable
    {
      private readonly Action myAction;

      public Cookie(Action action) => myAction = action;

      public void Dispose() => myAction();
    }
  }
}
