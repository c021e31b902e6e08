// Stands in for the platform's kinds of line separator.

namespace JetBrains.Util.Text;

public enum LineEnding
{
  Lf,
  CrLf,
  Cr
}
