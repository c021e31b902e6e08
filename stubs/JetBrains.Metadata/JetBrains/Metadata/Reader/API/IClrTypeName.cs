// Stand-in for the host metadata reader's CLR type name.
namespace JetBrains.Metadata.Reader.API
{
  public interface IClrTypeName
  {
    string FullName { get; }

    string ShortName { get; }
  }
}
