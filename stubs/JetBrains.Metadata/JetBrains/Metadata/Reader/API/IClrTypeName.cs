// Stand-in for the host metadata reader's CLR type name.
namespace JetBrains.Metadata.Reader.API
{
  public interface IClrTypeName
  {
    string FullName { get; }

#if NETCOREAPP
    string ShortName => FullName.Substring(FullName.LastIndexOf('.') + 1);
#endif
  }
}
