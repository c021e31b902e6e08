// Stands in for the protocol framework's IPrintable: a value that prints itself to a PrettyPrinter.
namespace JetBrains.Rd.Util
{
  public interface IPrintable
  {
    void Print(PrettyPrinter printer);
  }
}
