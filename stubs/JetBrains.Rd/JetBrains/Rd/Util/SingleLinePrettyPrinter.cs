// Stands in for the protocol framework's SingleLinePrettyPrinter: a PrettyPrinter that keeps everything on one line.
namespace JetBrains.Rd.Util
{
  public class SingleLinePrettyPrinter : PrettyPrinter
  {
    protected override string NewLine => " ";
  }
}
