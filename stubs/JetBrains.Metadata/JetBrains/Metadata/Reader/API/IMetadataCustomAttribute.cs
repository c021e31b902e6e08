// Stand-in for the host metadata reader's custom attribute usage, as an assembly's attribute list hands it out.
namespace JetBrains.Metadata.Reader.API
{
  public interface IMetadataCustomAttribute
  {
  }
}
